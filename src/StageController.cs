/*
 * Builds each stage on Start. Enemies come from the stage table at CurrentStageNumber modulo 45,
 * and saved alliance units are respawned onto their named shadow tiles. Stage 0 also runs a touch
 * tutorial, and obstacles are placed for every stage. State is shared through singletons:
 * UnitController holds the tables and live unit lists, DataController the stage number and enemy
 * coin, BatchController the shadow tiles and touch lock. SaveCharacterData writes surviving units
 * to ObscuredPrefs under a per-stage key that UnitController.LoadAllianceData reads back, so both
 * must see the same CurrentStageNumber.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;
using DG.Tweening;
using my;
using UnityEngine;
using UnityEngine.SceneManagement;
using Random = UnityEngine.Random;

public class StageController : MonoBehaviour
{
    /// <summary>
    /// Set in Awake so other scripts can reach the stage controller. A later instance's Awake would
    /// overwrite it.
    /// </summary>
    public static StageController instance;

    public GameObject enemyParent;
    public GameObject allianceParent;

    /// <summary>
    /// Set true on stage 0 and checked each frame by the Tutorial coroutine, which removes the
    /// touch prompt once it turns false.
    /// </summary>
    public bool tutorial;
    /// <summary>
    /// Checked by Tutorial: it must turn true and then false again before the tutorial's end is
    /// checked at all.
    /// </summary>
    public bool makeUnit;
    public bool sell;
    public GameObject tutorialObject;

    private void Awake()
    {
        instance = this;
    }

    private void Start()
    {
        // 저장일 때 이 과정을 무시
        if (!GameController.instance.save)
        {
            // Enemies spawn with first left false, so they drop in from 20 units above over 1.5 s.
            MakeEnemy();
            
            // Stage가 튜토리얼이 아니면서 저장된 유닛이 있을 때
            if (DataController.instance.CurrentStageNumber != 0 && UnitController.instance.alliances != null)
            {
                // Saved units are restored only past stage 0 and only when LoadAllianceData
                // produced a list.
                MakeAlliance();
            }

            // Stage가 튜토리얼일 때
            if (DataController.instance.CurrentStageNumber == 0)
            {
                // Stage가 Tutorial이면 튜토리얼을 실행
                tutorial = true;
                // Touch is unlocked here because on stage 0 MakeAlliance is not called, so no
                // CallBackShadow will unlock it.
                BatchController.instance.preventTouch = false;
                StartCoroutine(Tutorial());
            }
            // Stage에 따른 장애물 생성
            MapController.instance.MakeObstacle();
        }
    }

    // Stage에 따른 몬스터 생성 메소드
    public void MakeEnemy(bool first = false)
    {
        // The stage table wraps every 45 stages: stage 47 uses index 2. UpdateMoney picks the coin
        // value with the same modulo. The table needs at least 45 entries.
        int stageIndex = DataController.instance.CurrentStageNumber % 45;
        Stages stages = UnitController.instance.stages[stageIndex];
        // Enemy coin is set for this stage before any enemy is spawned.
        UpdateMoney();
        // Stage에 따른 몬스터를 생성
        foreach (var item in stages.enemy)
        {
            // MakeEnemyUnit returns the prefab asset with its unit data applied; only the
            // instantiated copy is placed in the scene.
            GameObject unit = UnitController.instance.MakeEnemyUnit(item.job);
            // With worldPositionStays false, the coordinates set below are local to enemyParent.
            unit = Instantiate(unit, enemyParent.transform, false);

            Vector2 position = new Vector2(item.x, item.y);

            // 필드에 있을 때는 Stage이동 애니메이션
            if (!first)
            {
                // z copies item.y, so depth follows the row. Only y is tweened afterwards, so z
                // already holds its final value.
                unit.transform.localPosition = new Vector3(item.x, item.y + 20f, item.y);
                unit.transform.DOLocalMoveY(position.y, 1.5f);
            }
            // 게임 시작 시 Stage이동 애니메이션
            else
            {
                // With first true, the start is higher and the slide slower: a slot at y = 3
                // starts at 25.8 and takes 2.5 s.
                unit.transform.localPosition = new Vector3(item.x, item.y + 22.8f, item.y);
                unit.transform.DOLocalMoveY(position.y, 2.5f);
            }

            // Every spawned enemy is tracked in enemyUnitList, which EndPopup clears before
            // changing scenes.
            UnitController.instance.enemyUnitList.Add(unit);
        }
    }

    // 이전 Stage에 따른 몬스터 생성 메소드
    public void MakePrevEnemy()
    {
        // Wraps every 45 stages like MakeEnemy and needs CurrentStageNumber of at least 1; at stage
        // 0 the index is -1 and throws.
        Stages stages = UnitController.instance.stages[(DataController.instance.CurrentStageNumber - 1) % 45];
        // Stage에 따른 몬스터를 생성
        foreach (var item in stages.enemy)
        {
            // Spawns the same way as MakeEnemy but from the previous stage's layout. It does not
            // call UpdateMoney, so the coin value stays the current stage's.
            GameObject unit = UnitController.instance.MakeEnemyUnit(item.job);
            unit = Instantiate(unit, enemyParent.transform, false);

            Vector2 position = new Vector2(item.x, item.y);

            // 필드에 있을 때는 Stage이동 애니메이션
            unit.transform.localPosition = new Vector3(item.x, item.y - 22.8f, item.y);
            // Units start 22.8 below their slot and rise into place, the opposite direction of
            // MakeEnemy's drop, over GameController.prevUiSpeed seconds.
            unit.transform.DOLocalMoveY(position.y, GameController.instance.prevUiSpeed);

            UnitController.instance.enemyUnitList.Add(unit);
        }
    }

    // 저장된 유닛을 생성하는 메소드
    public void MakeAlliance(bool rewind = false)
    {
        // A non-null list means saved data was loaded; when it is null, the else branch runs the
        // same restore.
        if (UnitController.instance.alliances != null)
        {
            // Rewinding reloads the saved list from ObscuredPrefs first, replacing the array the
            // loop below walks.
            if (rewind)
            {
                // 세이브 데이터 load
                UnitController.instance.LoadAllianceData();
            }

            // 저장된 유닛 생성
            foreach (var item in UnitController.instance.alliances)
            {
                // The saved job string is parsed into Enum.Job. Enum.Parse throws if it is not a
                // member name, which aborts the rest of the restore.
                GameObject unit =
                    UnitController.instance.MakeAllianceUnit((Enum.Job)System.Enum.Parse(typeof(Enum.Job), item.job));
                unit = Instantiate(unit, allianceParent.transform, false);
                // Both the unit and its sprite child are put on the Default layer.
                unit.layer = LayerMask.NameToLayer("Default");
                unit.GetComponent<Alliance>().spriteRenderer.gameObject.layer = LayerMask.NameToLayer("Default");

                Alliance alliance = unit.GetComponent<Alliance>();
                // Only current HP is taken from the save; other status values stay as
                // MakeAllianceUnit left them.
                alliance.status.currentHp = item.currentHp;
                // Shadow tiles are matched by GameObject name. With several matches the last one
                // wins; with none, currentShadow keeps the prefab's value.
                foreach (var shadow in BatchController.instance.shadow)
                {
                    if (item.currentShadow == shadow.name)
                    {
                        alliance.characterPattern.currentShadow = shadow;
                    }
                }

                // madeStage is kept so SaveCharacterData can tell restored units from units made
                // in the current stage.
                alliance.madeStage = item.madeStage;

                Vector2 position = alliance.characterPattern.currentShadow.transform.position;

                // 로드일 때
                if (!rewind)
                {
                    // The collider stays off while the unit rises 10 units into place over 1.5 s.
                    // CallBackShadow turns it back on when the tween completes.
                    unit.GetComponent<BoxCollider2D>().enabled = false;
                    unit.transform.localPosition = new Vector3(position.x, position.y - 10f, position.y);
                    // The final height is 0.2 above the shadow, the same offset the rewind branch
                    // uses.
                    unit.transform.DOLocalMoveY(position.y + 0.2f, 1.5f).OnComplete(() => CallBackShadow(unit));
                }
                // 되감기 시
                else
                {
                    // Rewind places the unit at once with no callback, so the collider is left as
                    // instantiated and touch is not unlocked here.
                    unit.transform.localPosition = new Vector3(position.x, position.y + 0.2f, position.y);

                    // Marks every saved unit's shadow with shadowSprite[2]. This inner pass runs
                    // once for each restored unit.
                    foreach (var item1 in UnitController.instance.alliances)
                    {
                        foreach (var shadow in BatchController.instance.shadow)
                        {
                            if (item1.currentShadow == shadow.name)
                            {
                                shadow.GetComponent<SpriteRenderer>().sprite = BatchController.instance.shadowSprite[2];
                            }
                        }
                    }
                }

                alliance.makeNew = false;
                // Restored units join allianceUnitList, which SaveCharacterData later scans.
                UnitController.instance.allianceUnitList.Add(unit);
            }
        }
        // 초기 실행시 진입
        else
        {
            // Reached when LoadAllianceData left alliances null. With rewind, the list is reloaded
            // before the loop reads it.
            if (rewind)
            {
                // 세이브 데이터 load
                UnitController.instance.LoadAllianceData();
            }

            // 저장된 유닛 생성
            foreach (var item in UnitController.instance.alliances)
            {
                GameObject unit =
                    UnitController.instance.MakeAllianceUnit((Enum.Job)System.Enum.Parse(typeof(Enum.Job), item.job));
                unit = Instantiate(unit, allianceParent.transform, false);
                unit.layer = LayerMask.NameToLayer("Default");
                unit.GetComponent<Alliance>().spriteRenderer.gameObject.layer = LayerMask.NameToLayer("Default");

                Alliance alliance = unit.GetComponent<Alliance>();
                alliance.status.currentHp = item.currentHp;
                foreach (var shadow in BatchController.instance.shadow)
                {
                    if (item.currentShadow == shadow.name)
                    {
                        alliance.characterPattern.currentShadow = shadow;
                    }
                }

                alliance.madeStage = item.madeStage;

                Vector2 position = alliance.characterPattern.currentShadow.transform.position;

                // 로드일 때
                if (!rewind)
                {
                    unit.GetComponent<BoxCollider2D>().enabled = false;
                    unit.transform.localPosition = new Vector3(position.x, position.y - 10f, position.y);
                    unit.transform.DOLocalMoveY(position.y + 0.2f, 1.5f).OnComplete(() => CallBackShadow(unit));
                }
                // 되감기 시
                else
                {
                    unit.transform.localPosition = new Vector3(position.x, position.y + 0.2f, position.y);

                    foreach (var item1 in UnitController.instance.alliances)
                    {
                        foreach (var shadow in BatchController.instance.shadow)
                        {
                            if (item1.currentShadow == shadow.name)
                            {
                                shadow.GetComponent<SpriteRenderer>().sprite = BatchController.instance.shadowSprite[2];
                            }
                        }
                    }
                }

                alliance.makeNew = false;
                UnitController.instance.allianceUnitList.Add(unit);
            }
        }

    }
    // Tutorial 진행 코루틴
    private IEnumerator Tutorial()
    {
        // tutorialObject의 anim을 성공, 실패에 따라 bool 값을 알맞게 변환
        tutorialObject = Instantiate(Resources.Load("Touch") as GameObject, allianceParent.transform, false);
        // The Touch prompt's Animator is driven only through its MakeUnit bool.
        Animator tutorialAnim = tutorialObject.GetComponent<Animator>();

        //  유닛을 만들었을 때
        while (true)
        {
            // Phase one waits, checking once per frame, for makeUnit to become true.
            if (makeUnit)
            {
                tutorialAnim.SetBool("MakeUnit", true);
                break;
            }
            yield return null;
        }

        while (true)
        {
            // Phase two waits for makeUnit to go false again and resets the animation bool.
            if (!makeUnit)
            {
                tutorialAnim.SetBool("MakeUnit", false);
                break;
            }
            yield return null;
        }

        // 튜토리얼을 끝냈을 때
        while (true)
        {
            // tutorial is checked only after both phases, so clearing it earlier leaves the prompt
            // up until makeUnit has toggled.
            if (!tutorial)
            {
                // The prompt shrinks to zero over 0.5 s and is destroyed when that tween
                // completes.
                tutorialObject.transform.DOScale(0f, 0.5f).OnComplete(() => DestroyGameObject(tutorialObject));
                break;
            }
            yield return null;
        }
    }

    // Tutorial 게임 오브젝트 삭제
    private void DestroyGameObject(GameObject g)
    {
        Destroy(g);
    }

    // 유닛 생성 후 spawn 함수인 CallBack 함수를 만들어서 Unit이 올라가는 함수가 완전히 끝난 후 CallBack이 실행되게 함.
    // 유닛 생성 후 shadow를 되돌리는 함수 
    private void CallBackShadow(GameObject g)
    {
        // Runs when each restored unit finishes rising. Each call re-marks every saved unit's
        // shadow, not only this unit's.
        foreach (var item in UnitController.instance.alliances)
        {
            foreach (var shadow in BatchController.instance.shadow)
            {
                if (item.currentShadow == shadow.name)
                {
                    shadow.GetComponent<SpriteRenderer>().sprite = BatchController.instance.shadowSprite[2];
                }
            }
        }
        // Re-enables the collider that MakeAlliance switched off for the rise.
        g.GetComponent<BoxCollider2D>().enabled = true;
        PortraitController.instance.SetTrueNew();
        // With several restored units, the first one to land already unlocks touch.
        BatchController.instance.preventTouch = false;
    }

    // 앱이 종료시 유닛 저장
    private void OnApplicationQuit()
    {
        // Units are saved only when the app quits during the Fight state.
        if (GameController.instance.gameState == Enum.Game.Fight)
        {
            SaveCharacterData();
        }
    }

    public void SaveCharacterData()
    {
        // Two passes over allianceUnitList: the first counts units made in an earlier stage to
        // size the array, the second fills it. The list must not change between the passes.
        int size = 0;

        // 각 유닛 리스트에서 하나씩 불러와서 스테이지와 같지 않은 유닛 수 만큼으로 배열의 크기 정하기
        foreach (var item in UnitController.instance.allianceUnitList)
        {
            // A unit whose madeStage equals the current stage is left out. At stage 5, units made
            // at stages 2, 5 and 5 give size 1.
            if (item.GetComponent<Alliance>().madeStage != DataController.instance.CurrentStageNumber)
            {
                size++;
            }
        }

        // With nothing to save it returns without writing, so any earlier JSON under this stage's
        // key stays.
        if (size == 0)
        {
            return;
        }

        AllianceModel[] temp = new AllianceModel[size];
        int count = 0;

        // Status 세팅
        // 스테이지가 같지 않은 유닛의 status를 json으로 저장
        for (int i = 0; i < UnitController.instance.allianceUnitList.Count; i++)
        {
            Alliance a = UnitController.instance.allianceUnitList[i].GetComponent<Alliance>();
            if (a.madeStage != DataController.instance.CurrentStageNumber)
            {
                temp[count] = new AllianceModel();
                temp[count].job = a.status.job;
                temp[count].currentHp = a.status.currentHp;
                temp[count].madeStage = a.madeStage;
                // The shadow is stored by name, which MakeAlliance matches against
                // BatchController.shadow on load.
                temp[count].currentShadow = a.characterPattern.currentShadow.name;
                count++;
            }
        }

        string jsonString = JsonHelper.ToJson(temp, true);
        // The key is "Character" plus the stage number, e.g. "Character5", the same key
        // LoadAllianceData reads for that stage.
        ObscuredPrefs.SetString("Character" + DataController.instance.CurrentStageNumber, jsonString);
    }


    public void UpdateMoney()
    {
        DataController.instance.EnemyCoin = 0;
        // Uses the same 45-stage wrap as MakeEnemy: stage 46 gives case 1 and 100 coin. In C# a
        // negative stage number gives a negative remainder, which falls to default.
        switch (DataController.instance.CurrentStageNumber % 45)
        {
            case 0:
                DataController.instance.EnemyCoin = 50;
                break;
            case 1:
                DataController.instance.EnemyCoin = 100;
                break;
            case 2:
                DataController.instance.EnemyCoin = 150;
                break;
            case 3:
                DataController.instance.EnemyCoin = 150;
                break;
            case 4:
                DataController.instance.EnemyCoin = 200;
                break;
            case 5:
                DataController.instance.EnemyCoin = 100;
                break;
            case 6:
                DataController.instance.EnemyCoin = 100;
                break;
            case 7:
                DataController.instance.EnemyCoin = 100;
                break;
            case 8:
                DataController.instance.EnemyCoin = 250;
                break;
            case 9:
                DataController.instance.EnemyCoin = 200;
                break;
            case 10:
                DataController.instance.EnemyCoin = 300;
                break;
            case 11:
                DataController.instance.EnemyCoin = 400;
                break;
            case 12:
                DataController.instance.EnemyCoin = 500;
                break;
            case 13:
                DataController.instance.EnemyCoin = 600;
                break;
            case 14:
                DataController.instance.EnemyCoin = 250;
                break;
            case 15:
                DataController.instance.EnemyCoin = 500;
                break;
            case 16:
                DataController.instance.EnemyCoin = 600;
                break;
            case 17:
                DataController.instance.EnemyCoin = 500;
                break;
            case 18:
                DataController.instance.EnemyCoin = 700;
                break;
            case 19:
                DataController.instance.EnemyCoin = 1000;
                break;
            case 20:
                DataController.instance.EnemyCoin = 900;
                break;
            case 21:
                DataController.instance.EnemyCoin = 1200;
                break;
            case 22:
                DataController.instance.EnemyCoin = 1400;
                break;
            case 23:
                DataController.instance.EnemyCoin = 850;
                break;
            case 24:
                DataController.instance.EnemyCoin = 1300;
                break;
            case 25:
                DataController.instance.EnemyCoin = 3000;
                break;
            case 26:
                DataController.instance.EnemyCoin = 900;
                break;
            case 27:
                DataController.instance.EnemyCoin = 1450;
                break;
            case 28:
                DataController.instance.EnemyCoin = 600;
                break;
            case 29:
                DataController.instance.EnemyCoin = 700;
                break;
            case 30:
                DataController.instance.EnemyCoin = 1050;
                break;
            case 31:
                DataController.instance.EnemyCoin = 3500;
                break;
            case 32:
                DataController.instance.EnemyCoin = 800;
                break;
            case 33:
                DataController.instance.EnemyCoin = 1550;
                break;
            case 34:
                DataController.instance.EnemyCoin = 1550;
                break;
            case 35:
                DataController.instance.EnemyCoin = 500;
                break;
            case 36:
                DataController.instance.EnemyCoin = 3000;
                break;
            case 37:
                DataController.instance.EnemyCoin = 1500;
                break;
            case 38:
                DataController.instance.EnemyCoin = 800;
                break;
            case 39:
                DataController.instance.EnemyCoin = 4400;
                break;
            case 40:
                DataController.instance.EnemyCoin = 2350;
                break;
            case 41:
                DataController.instance.EnemyCoin = 1000;
                break;
            case 42:
                DataController.instance.EnemyCoin = 3150;
                break;
            case 43:
                DataController.instance.EnemyCoin = 4000;
                break;
            case 44:
                DataController.instance.EnemyCoin = 5000;
                break;
            default:
                DataController.instance.EnemyCoin = 5000;
                break;
        }
    }
}
