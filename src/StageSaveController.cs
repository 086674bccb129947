/*
 * Runs only when GameController's save flag is set, and snapshots the scene's layout at Start.
 * Each child of enemy becomes an EnemyModel and each child of obstacle a MapObjectModel. Both are
 * written as JSON to two temp files under Assets/Resources/JsonData. The enemy file has the same
 * Stages array shape that UnitController.LoadStageData parses.
 */
using System.IO;
using UnityEngine;

public class StageSaveController : MonoBehaviour
{
    public int stageNumber;
    public GameObject enemy;
    public GameObject map;
    public GameObject obstacle;

    private void Start()
    {
        EnemySave();
        ObjectSave();
    }

    // Enemy Save
    private void EnemySave()
    {
        if (GameController.instance.save)
        {
            Stages[] temp = new Stages[1];
            temp[0] = new Stages();
 
            // The array follows the child count, so an enemy parent with no children writes an
            // empty enemy list.
            temp[0].enemy = new EnemyModel[enemy.transform.childCount];

            for (int i = 0; i < temp[0].enemy.Length; i++)
            {
                temp[0].enemy[i] = new EnemyModel();
                // Only local x and y are kept; MakeEnemy rebuilds z from y when spawning.
                temp[0].enemy[i].x = enemy.transform.GetChild(i).localPosition.x;
                temp[0].enemy[i].y = enemy.transform.GetChild(i).localPosition.y;
                // The child's GameObject name is stored as the job. It must be an Enum.Job member
                // and an enemy prefab name for MakeEnemyUnit to load it.
                temp[0].enemy[i].job = enemy.transform.GetChild(i).name;
            }

            // The old file is deleted first because FileMode.CreateNew throws if the file already
            // exists.
            if (File.Exists("Assets/Resources/JsonData/TempStageData.json"))
            {
                File.Delete("Assets/Resources/JsonData/TempStageData.json");
            }
            
            // The path is relative, so it resolves against the process's current working
            // directory.
            using(FileStream file = new FileStream("Assets/Resources/JsonData/TempStageData.json", FileMode.CreateNew))
            using (StreamWriter writer = new StreamWriter(file))
            {
                writer.Write(JsonHelper.ToJson(temp, true));
                writer.Close();
                file.Close();
            }
        }
    }

    // Tile, Obstacle Save
    private void ObjectSave()
    {
        if (GameController.instance.save)
        {
            Map[] temp = new Map[1];
            temp[0] = new Map();
            // Obstacles are saved by name and local x, y, in the same way as the enemy snapshot.
            temp[0].mapObject = new MapObjectModel[obstacle.transform.childCount];
            for (int i = 0; i < temp[0].mapObject.Length; i++)
            {
                temp[0].mapObject[i] = new MapObjectModel();
                temp[0].mapObject[i].name = obstacle.transform.GetChild(i).name;
                temp[0].mapObject[i].x = obstacle.transform.GetChild(i).localPosition.x;
                temp[0].mapObject[i].y = obstacle.transform.GetChild(i).localPosition.y;
            }
            
            if (File.Exists("Assets/Resources/JsonData/TempMapData.json"))
            {
                File.Delete("Assets/Resources/JsonData/TempMapData.json");
            }
            
            using(FileStream file = new FileStream("Assets/Resources/JsonData/TempMapData.json", FileMode.CreateNew))
            using (StreamWriter writer = new StreamWriter(file))
            {
                writer.Write(JsonHelper.ToJson(temp, true));
                writer.Close();
                file.Close();
            }
        }
    }
}
