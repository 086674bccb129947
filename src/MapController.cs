using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using EZObjectPools;
using my;
using UnityEngine;

/// <summary>
/// Lays out each stage's obstacles from Map.json (wrapping every 45 stages like the enemies) under
/// obstacleParent, taking them from the obstacle pool whose template has the object's name.
/// </summary>
public class MapController : MonoBehaviour
{
    public static MapController instance;

    public GameObject obstacleParent;
    public List<GameObject> obstacle = new List<GameObject>();

    Map[] maps;

    /// <summary>
    /// The scroll distance of a stage change, the same as GameController's.
    /// </summary>
    const float Scroll = 22.8f;

    private void Awake()
    {
        instance = this;
        TextAsset textAsset = Resources.Load("JsonData/Map") as TextAsset;
        maps = JsonHelper.FromJson<Map>(textAsset.text);
    }

    public void MakeObstacle()
    {
        Place(DataController.instance.CurrentStageNumber % 45, 0f, 0f);
    }

    /// <summary>
    /// Called after a win, with the stage number already raised: the new obstacles drop in.
    /// </summary>
    public void NextStage()
    {
        Place(DataController.instance.CurrentStageNumber % 45, Scroll, 2.5f);
    }

    /// <summary>
    /// The previous stage's obstacles rise into place while touch is blocked; EndPrevStage follows
    /// once the move is over, even when the stage has no obstacle.
    /// </summary>
    public void BackStage()
    {
        BatchController.instance.preventTouch = true;
        Place((DataController.instance.CurrentStageNumber - 1) % 45, -Scroll, GameController.instance.prevUiSpeed);
        StartCoroutine(EndBackStage());
    }

    IEnumerator EndBackStage()
    {
        yield return new WaitForSeconds(GameController.instance.prevUiSpeed);
        GameController.instance.EndPrevStage();
    }

    /// <summary>
    /// Places the stage's obstacles offset by offsetY and, for a positive time, moves them to their
    /// places over that time.
    /// </summary>
    void Place(int stage, float offsetY, float time)
    {
        foreach (MapObjectModel item in maps[stage].mapObject)
        {
            EZObjectPool pool = FindPool(item.name);
            GameObject g;
            if (pool != null && pool.TryGetNextObject(obstacleParent.transform.position, Quaternion.Euler(0f, 0f, 0f), out g))
            {
                g.transform.parent = obstacleParent.transform;
                g.transform.localPosition = new Vector3(item.x, item.y + offsetY);
                if (time > 0)
                {
                    g.transform.DOLocalMoveY(item.y, time);
                }
                obstacle.Add(g);
            }
        }
    }

    EZObjectPool FindPool(string name)
    {
        foreach (EZObjectPool pool in GameController.instance.obstaclePools)
        {
            if (pool.Template.name == name)
            {
                return pool;
            }
        }
        return null;
    }
}
