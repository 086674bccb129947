/*
 * In Awake, loads the unit table and stage table from Resources and the saved alliance units from
 * ObscuredPrefs. It builds enemy and alliance prefabs from a job, and holds the live unit lists
 * that other scripts add to and clear. Unit data is looked up by Enum.Job ordinal, so the order of
 * entries in Unit.json must follow the enum.
 */
using System;
using System.Collections.Generic;
using my;
using UnityEngine;

public class UnitController : MonoBehaviour
{
    public static UnitController instance;
    public const int MAX_UNIT = 3;
    public const int MAX_STAGE = 20;

    public Unit[] units;
    public AllianceModel[] alliances;
    public Stages[] stages;

	public List<GameObject> allianceUnitList = new List<GameObject>();
    public List<GameObject> enemyUnitList = new List<GameObject>();


    private void Awake()
    {
        // LoadAllianceData reads DataController.instance, so that singleton must already be set
        // when this Awake runs.
        instance = this;
        LoadUnitData();
        LoadStageData();
        LoadAllianceData();
    }

    // 스테이지 정보를 담고 있는 JSON load
    private void LoadStageData()
    {
        TextAsset textAsset = Resources.Load("JsonData/Stage") as TextAsset;
        stages = JsonHelper.FromJson<Stages>(textAsset.text);
    }

    // 유닛 정보를 담고 있는 JSON load
    private void LoadUnitData()
    {
        TextAsset textAsset = Resources.Load("JsonData/Unit") as TextAsset;
        units = JsonHelper.FromJson<Unit>(textAsset.text);
    }

    // 세이브된 유닛 load
    public void LoadAllianceData()
    {
        try
        {
            // The key is the same per-stage key SaveCharacterData writes; a missing key yields the
            // string.Empty default.
            string f = CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.GetString("Character" + DataController.instance.CurrentStageNumber, string.Empty);
            alliances = JsonHelper.FromJson<AllianceModel>(f);
        }
        catch (Exception e)
        {
            // Any failure leaves alliances null, which StageController treats as having no saved
            // units.
            alliances = null;
            Debug.Log(e);
        }
    }

    // 몬스터 생성 function
    public GameObject MakeEnemyUnit(string job)
    {
        // The returned object is the loaded prefab asset itself with its unit data set; callers
        // instantiate it.
        GameObject unit = Resources.Load("Units/Enemy/" + job) as GameObject;
        unit.GetComponent<Enemy>().SetUnit(units[(int) System.Enum.Parse(typeof(Enum.Job), job)]);
        return unit;
    }
	
	// 사용자의 유닛 생성 function
    public GameObject MakeAllianceUnit(Enum.Job job)
    {
        GameObject unit = Resources.Load("Units/Alliance/" + job.ToString()) as GameObject;
        unit.GetComponent<Alliance>().SetUnit(units[(int) job]);
        return unit;
    }

    // 저장, 불러오기 경로 반환 function
    public string PathForDocumentsFile(string filename)
    {
        if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            // On iOS the last five characters of dataPath are dropped, then one more folder level,
            // and Documents is appended: /a/b/App/Data becomes /a/b/Documents/filename.
            string path = Application.dataPath.Substring(0, Application.dataPath.Length - 5);
            path = path.Substring(0, path.LastIndexOf('/'));
            return System.IO.Path.Combine(System.IO.Path.Combine(path, "Documents"), filename);
        }
        if (Application.platform == RuntimePlatform.Android)
        {
            // On Android the file goes in the parent folder of persistentDataPath; on every other
            // platform, in the parent folder of dataPath.
            string path = Application.persistentDataPath;
            path = path.Substring(0, path.LastIndexOf('/'));
            return System.IO.Path.Combine(path, filename);
        }
        else
        {
            string path = Application.dataPath;
            path = path.Substring(0, path.LastIndexOf('/'));
            return System.IO.Path.Combine(path, filename);
        }
    }
}
