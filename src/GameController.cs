/*
 * Runs one stage scene through a placement (Wait), battle (Fight) and victory (Win) cycle, plus
 * defeat, pause and a step back to the previous stage, by scaling UI with DOTween and calling
 * shared singleton controllers. Start pops the UI in; BattleStart waits half a second, then
 * BattleStarts hides that UI, gives each alliance unit the current enemies and starts every unit's
 * coroutine. Win advances the stage and runs WinLogic, which prunes units, scrolls the flag and
 * obstacles away and moves survivors down. SetCharacter then SettingUi run from tween callbacks to
 * restore the UI and return to Wait. The fields click, oneCheck and check make those
 * once-per-phase steps run once, and BattleStarts resets them.
 */
using DG.Tweening;
using EZObjectPools;
using my;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class GameController : MonoBehaviour
{
    /// <summary>
    /// Set in Awake and read both by this class and through GameController.instance, so a scene
    /// needs exactly one; a later Awake would overwrite it.
    /// </summary>
    public static GameController instance;
    /// <summary>
    /// Start and SettingUi set Wait, BattleStarts sets Fight and Win sets Win; BackButton acts only
    /// in Wait and BGM picks its track from this value.
    /// </summary>
    public Enum.Game gameState;

    public GameObject startButton;
    public GameObject endPopup;
    public GameObject goToMain;
    public GameObject goToBackStage;
    public GameObject goToBackStageNoAds;
    public GameObject pausePopup;
    public GameObject pausePopupBackground;
    public GameObject selectPopup;
    public GameObject fastButton;
    public GameObject retryButton;
    public Text fastText;
    public GameObject topView;
    public GameObject backButton;
    public Text coinText;
    public Text stageText;

    [System.NonSerialized]
    public float moveSpeed = 30;
    /// <summary>
    /// FastButton steps this from 1 to 0.5 to 0.25 while the label reads X 1, X 2, X 4; Win and
    /// Fail2 put it back to 1.
    /// </summary>
    [System.NonSerialized]
    public float gameSpeed = 1f;

    /// <summary>
    /// Duration in seconds of the UI pop-in and shrink tweens.
    /// </summary>
    float speed = 0.3f;

    bool dragging;
    /// <summary>
    /// Tween duration for the back-stage sequence; its UI scale tweens use prevUiSpeed - 0.5, so
    /// the default 1 gives 0.5 s scaling and 1 s scrolling.
    /// </summary>
    [System.NonSerialized]
    public float prevUiSpeed = 1f;

    /// <summary>
    /// Parent objects whose child transforms are the units; WinLogic and Fail2 walk their children,
    /// and local variables of the same names shadow these fields inside those loops.
    /// </summary>
    public GameObject enemy;
    public GameObject alliance;

    /// <summary>
    /// Backdrop shown during placement, pause and defeat, hidden while fighting.
    /// </summary>
    public GameObject alphabg;

    /// <summary>
    /// Indexed by casting Enum.Object values (Ball, Win, Flag) to int, so the array order has to
    /// match the enum.
    /// </summary>
    public EZObjectPool[] objectPools;
    public EZObjectPool[] obstaclePools;
    public EZObjectPool[] effectPools;

    public GameObject musicBtn;
    public GameObject soundBtn;

    /// <summary>
    /// Index 0 is the enabled look and index 1 the disabled look, for both arrays.
    /// </summary>
    public Sprite[] musicSprite;
    public Sprite[] soundSprite;

    public Sound waitSound;
    public Sound battleSound;

    public GameObject onePage;
    public GameObject twoPage;

    public GameObject leftButton;
    public GameObject rightButton;

    /// <summary>
    /// Win marker borrowed from the Win pool in WinLogic and returned to it in SettingUi.
    /// </summary>
    GameObject win;
    
    public Sprite touchSprite;

    public BoxCollider2D top;

    public Sprite greenHp;
    public Sprite redHp;

    public bool save;

    /// <summary>
    /// While dragging, every alliance unit's BoxCollider2D becomes a trigger, so overlaps are
    /// reported as trigger events instead of physical contacts; setting false restores solid
    /// colliders on the units currently in the list.
    /// </summary>
    public bool Dragging
    {
        get
        {
            return dragging;
        }
        set
        {
            dragging = value;
            if (dragging)
            {
                foreach (GameObject gameObject in UnitController.instance.allianceUnitList)
                {
                    gameObject.GetComponent<BoxCollider2D>().isTrigger = true;
                }
            }
            else
            {
                foreach (GameObject gameObject in UnitController.instance.allianceUnitList)
                {
                    gameObject.GetComponent<BoxCollider2D>().isTrigger = false;
                }
            }
        }
    }

    /// <summary>
    /// Runs before any Start, so other components can use instance from their own Start.
    /// </summary>
    private void Awake()
    {
        instance = this;
    }

    // Start is called before the first frame update
    void Start()
    {
        gameState = Enum.Game.Wait;
        SoundController.instance.PlayWait();
        // Assigning the property to itself runs its setter with the current value.
        DataController.instance.CurrentStageNumber = DataController.instance.CurrentStageNumber;
        // The stage index is zero-based and shown one-based: index 0 displays "1".
        stageText.text = (DataController.instance.CurrentStageNumber + 1).ToString();
        ShowUi();

        if (DataController.instance.Music)
            musicBtn.GetComponent<Image>().sprite = musicSprite[0];
        else
            musicBtn.GetComponent<Image>().sprite = musicSprite[1];

        if (DataController.instance.Effect)
            soundBtn.GetComponent<Image>().sprite = soundSprite[0];
        else
            soundBtn.GetComponent<Image>().sprite = soundSprite[1];
    }

    // Update is called once per frame
    void Update()
    {
        // On Android the back key arrives as Escape; GetKey is true on every frame it is held,
        // which keeps re-showing the leave-to-main popup that No hides.
        if (Application.platform == RuntimePlatform.Android)
        {
            if (Input.GetKey(KeyCode.Escape))
            {
                goToMain.SetActive(true);
            }
        }
    }

    /// <summary>
    /// DOScale(0, speed).From() snaps each element to scale 0 and grows it back to its current
    /// scale over 0.3 s; NewButton fires when selectPopup finishes. On stage index 0 no back
    /// buttons appear; on index 1 only backButton appears; from index 2 the back-stage button
    /// appears as well, the no-ads variant when BuyNoAds is set.
    /// </summary>
    void ShowUi()
    {
        topView.transform
            .DOScale(0, speed).From();
        startButton.transform
            .DOScale(0, speed).From();
        leftButton.transform
            .DOScale(0, speed).From();
        rightButton.transform
            .DOScale(0, speed).From();
        selectPopup.transform
            .DOScale(0, speed).From()
            .OnComplete(() => NewButton());
        SoundController.instance.PlayUIEffect();

        if (DataController.instance.CurrentStageNumber != 0)
        {
            backButton.SetActive(true);
            backButton.transform
                .DOScale(0, speed).From();
            if (DataController.instance.BuyNoAds)
            {
                if (DataController.instance.CurrentStageNumber == 1)
                {
                    goToBackStageNoAds.SetActive(false);
                }
                else
                {
                    goToBackStageNoAds.SetActive(true);
                    goToBackStageNoAds.transform
                        .DOScale(0, speed).From();
                }
            }
            else
            {
                if (DataController.instance.CurrentStageNumber == 1)
                {
                    goToBackStage.SetActive(false);
                }
                else
                {
                    goToBackStage.SetActive(true);
                    goToBackStage.transform
                        .DOScale(0, speed).From();
                }
            }
        }
    }

    /// <summary>
    /// Blocks repeated taps during the 0.5 s delay before BattleStarts, which clears it.
    /// </summary>
    bool click;

    public void BattleStart()
    {
        // Needs at least one placed alliance unit, no pending start and no running tutorial.
        if (UnitController.instance.allianceUnitList.Count > 0 && !click && !StageController.instance.tutorial)
        {
            StageController.instance.makeUnit = false;
            click = true;
            SoundController.instance.ButtonClick();
            // Invoke resolves the method by name, so renaming BattleStarts would break this call
            // without a compile error; it also runs on scaled time, so a pause delays it.
            Invoke("BattleStarts", 0.5f);
        }
    }
    void BattleStarts()
    {
        gameState = Enum.Game.Fight;
        instance.currentMoving = false;
        SoundController.instance.PlayBattle();
        // DOScale(0) without From shrinks these to nothing; SettingUi and EndPrevStage scale them
        // back.
        startButton.transform
            .DOScale(0, speed);
        selectPopup.transform
            .DOScale(0, speed);
        leftButton.transform
            .DOScale(0, speed);
        rightButton.transform
            .DOScale(0, speed);
        backButton.transform
            .DOScale(0, speed);
        BatchController.instance.statusPopup.SetActive(false);
        if (DataController.instance.BuyNoAds)
            goToBackStageNoAds.transform
                .DOScale(0, speed);
        else
            goToBackStage.transform
                .DOScale(0, speed);
        if (StageController.instance.tutorialObject != null)
        {
            Destroy(StageController.instance.tutorialObject);
        }

        PortraitController.instance.SetFalseNew(false);

        fastButton.SetActive(true);
        retryButton.SetActive(true);
        fastButton.transform
            .DOScale(0, speed).From();
        retryButton.transform
            .DOScale(0, speed).From();
        alphabg.SetActive(false);

        // Each alliance unit moves to the Alliance layer, sets each of the once-only Ninja, Golem
        // and BBBoy flags the first time that job fights, reporting the matching achievement when
        // GPGS is present, and switches to sprite 1, which SettingUi swaps back to sprite 0.
        foreach (GameObject gameObject in UnitController.instance.allianceUnitList)
        {
            Alliance alliance = gameObject.GetComponent<Alliance>();
            gameObject.layer = LayerMask.NameToLayer("Alliance");
            if (!DataController.instance.UseNinja && alliance.status.job == "Ninja")
            {
                DataController.instance.UseNinja = true;
                if (GPGS.instance != null) GPGS.instance.UpdateAchievement("achievment5");
            }
            if (!DataController.instance.UseGolem && alliance.status.job == "Golem")
            {
                DataController.instance.UseGolem = true;
                if (GPGS.instance != null) GPGS.instance.UpdateAchievement("achievment6");
            }
            if (!DataController.instance.UseBBBoy && alliance.status.job == "BBBoy")
            {
                DataController.instance.UseBBBoy = true;
                if (GPGS.instance != null) GPGS.instance.UpdateAchievement("achievment7");
            }
            // Copies the enemy list as it stands now, so enemies added to the list later are not
            // in this array.
            alliance.targetList = new GameObject[UnitController.instance.enemyUnitList.Count];
            for (int i = 0; i < UnitController.instance.enemyUnitList.Count; i++)
            {
                alliance.targetList[i] = UnitController.instance.enemyUnitList[i];
            }
            alliance.spriteRenderer.sprite = alliance.sprites[1];
            // The coroutines are started on this controller, so their lifetime follows this
            // component rather than the unit's own.
            StartCoroutine(alliance.CharacterLogic());
        }

        foreach (GameObject gameObject in UnitController.instance.enemyUnitList)
        {
            Enemy enemy = gameObject.GetComponent<Enemy>();
            gameObject.layer = LayerMask.NameToLayer("Enemy");
            StartCoroutine(enemy.CharacterLogic());
        }

        // Shadows fade out for the fight and SettingUi fades them back to full opacity.
        foreach (var shadow in BatchController.instance.shadow)
        {
            shadow.GetComponent<SpriteRenderer>().DOFade(0, speed);
        }

        // Resets the once-only guards so the next win's callbacks run again.
        check = false;
        click = false;
        oneCheck = false;
    }

    public void Win()
    {
        gameState = Enum.Game.Win;

        SoundController.instance.StopAllMusic();
        SoundController.instance.Win();

        // The stage index is advanced here, before WinLogic runs, so SettingUi later shows the
        // next stage number.
        DataController.instance.CurrentStageNumber++;
        DataController.instance.newCheck = false;

        gameSpeed = 1f;
        fastText.text = "X 1";
        fastButton.SetActive(false);
        retryButton.SetActive(false);

        StartCoroutine(WinLogic());
    }

    /// <summary>
    /// Clears balls, drops dead and Skull units, places the win marker, removes enemies, then
    /// scrolls the stage away and walks survivors down to the next placement.
    /// </summary>
    IEnumerator WinLogic()
    {
        foreach (GameObject obstacle in objectPools[(int)Enum.Object.Ball].ObjectList)
        {
            obstacle.SetActive(false);
        }
        foreach (Transform item in alliance.transform)
        {
            if (item.gameObject.GetComponent<Alliance>() != null)
            {
                Alliance alliance = item.gameObject.GetComponent<Alliance>();
                // Units at zero or less HP, and every Skull, are removed from the list and
                // destroyed; survivors stop attack animations and get the red HP bar and shadow
                // sprite 2.
                if (alliance.status.currentHp <= 0 || alliance.status.job == "Skull")
                {
                    alliance.characterPattern.ClearObject();
                    UnitController.instance.allianceUnitList.Remove(alliance.gameObject);
                    Destroy(item.gameObject);
                }
                else
                {
                    alliance.makeNew = false;
                    if (alliance.status.job == "Catapult" || alliance.status.job == "BBBoy")
                    {
                        alliance.spriteRenderer.GetComponent<Animator>().SetBool("Attack", false);
                        alliance.spriteRenderer.GetComponent<Animator>().enabled = false;
                    }
                    alliance.hp.GetComponent<SpriteRenderer>().sprite = instance.redHp;
                    alliance.characterPattern.currentShadow.GetComponent<SpriteRenderer>().sprite = BatchController.instance.shadowSprite[2];
                    alliance.characterPattern.ClearObject();
                }
            }
        }

        // Runs after the pruning above, with only surviving units left in allianceUnitList.
        StageController.instance.SaveCharacterData();

        // Destroy completes at the end of the frame, so waiting one frame lets the removed units
        // go before the first list entry is used.
        yield return null;

        // Parents the marker to the first remaining unit, 0.8 units above it; allianceUnitList
        // must still hold at least one unit here.
        if (instance.objectPools[(int)Enum.Object.Win].TryGetNextObject(transform.position, Quaternion.Euler(0, 0, 0), out win))
        {
            win.transform.parent = UnitController.instance.allianceUnitList[0].transform;
            win.transform.position = new Vector2(UnitController.instance.allianceUnitList[0].transform.position.x, UnitController.instance.allianceUnitList[0].transform.position.y + 0.8f);
        }

        yield return null;

        // Every child is treated as an Enemy with no null check, so every child of the enemy
        // parent needs that component.
        foreach (Transform item in enemy.transform)
        {
            Enemy enemy = item.gameObject.GetComponent<Enemy>();
            enemy.characterPattern.ClearObject();
            Destroy(item.gameObject);
        }

        // The flag comes from the Flag pool, and the tween below scrolls it away.
        instance.objectPools[(int)Enum.Object.Flag].TryGetNextObject(transform.position, Quaternion.Euler(0, 0, 0), out flag);

        // A 2.5 s pause on scaled time before the scene scrolls.
        yield return new WaitForSeconds(2.5f);

        SoundController.instance.PlayWait();

        // The flag slides down 22.8 units over 2.5 s and is then deactivated; the obstacles below
        // move the same distance in the same time.
        flag.transform.DOLocalMoveY(flag.transform.position.y - 22.8f, 2.5f)
            .OnComplete(() => SetActiveFlag());

        foreach (Transform item in MapController.instance.obstacleParent.transform)
        {
            // foreach gives each iteration its own item, so every callback returns its own
            // obstacle to its pool.
            item.transform.DOLocalMoveY(item.transform.position.y - 22.8f, 2.5f)
                .OnComplete(() => SetActiveObstacle(item.gameObject));
        }

        StageController.instance.MakeEnemy(true);
        MapController.instance.NextStage();
        // Survivors drop 16 units over 1.6 s; every tween calls SetCharacter, but oneCheck lets
        // only the first completion act.
        foreach (GameObject gameObject in UnitController.instance.allianceUnitList)
        {
            gameObject.transform.DOMoveY(gameObject.transform.position.y - 16.0f, 1.6f)
                .OnComplete(() => SetCharacter());
        }

        yield return null;
    }

    bool oneCheck;

    /// <summary>
    /// On the first call, sets every unit back to Move state on the Default layer and moves it over
    /// 1 s to 0.2 above its shadow; each of those tweens calls SettingUi, which check limits to one
    /// run.
    /// </summary>
    void SetCharacter()
    {
        if (!oneCheck)
        {
            oneCheck = true;
            foreach (GameObject gameObject in UnitController.instance.allianceUnitList)
            {
                Alliance alliance = gameObject.GetComponent<Alliance>();
                alliance.characterPattern.state = Enum.UnitCase.Move;
                alliance.gameObject.layer = LayerMask.NameToLayer("Default");
                Vector3 lastPosition = new Vector3(alliance.characterPattern.currentShadow.transform.position.x, alliance.characterPattern.currentShadow.transform.position.y + 0.2f);
                gameObject.transform.DOMove(lastPosition, 1.0f)
                    .OnComplete(() => SettingUi());
            }
        }
    }

    void SetActiveFlag()
    {
        flag.SetActive(false);
    }

    /// <summary>
    /// Returns a pooled obstacle: drops it from MapController's list, reparents it under its pool
    /// and deactivates it.
    /// </summary>
    void SetActiveObstacle(GameObject g)
    {
        MapController.instance.obstacle.Remove(g);
        g.transform.parent = g.GetComponent<PooledObject>().ParentPool.transform;
        g.SetActive(false);
    }

    bool check;
    private GameObject flag;

    /// <summary>
    /// Undoes the battle look once per win: shadows fade in, units get sprite 0, the win marker
    /// goes back to its pool, the camera resets to the origin at z -30, the placement UI grows
    /// back, and the state returns to Wait with the new stage number.
    /// </summary>
    void SettingUi()
    {
        if (!check)
        {
            check = true;

            foreach (var shadow in BatchController.instance.shadow)
            {
                shadow.GetComponent<SpriteRenderer>().DOFade(1, .5f);
            }
            foreach (GameObject gameObject in UnitController.instance.allianceUnitList)
            {
                gameObject.GetComponent<Alliance>().spriteRenderer.sprite = gameObject.GetComponent<Alliance>().sprites[0];
            }
            win.transform.parent = objectPools[(int)Enum.Object.Win].transform;
            win.SetActive(false);

            Camera.main.transform.position = new Vector3(0.0f, 0.0f, -30.0f);
            startButton.transform
                .DOScale(1, speed);
            selectPopup.transform
                .DOScale(1, speed)
                .OnComplete(() => NewButton());
            // A scale of -1 mirrors the left arrow horizontally.
            leftButton.transform
                .DOScale(-1, speed);
            rightButton.transform
                .DOScale(1, speed);

            backButton.SetActive(true);
            backButton.transform
                .DOScale(1, speed);
            // Uses the same stage rule as ShowUi: index 1 hides the back-stage button, higher
            // indices show it.
            if (DataController.instance.BuyNoAds)
            {
                if (DataController.instance.CurrentStageNumber == 1)
                {
                    goToBackStageNoAds.SetActive(false);
                }
                else
                {
                    goToBackStageNoAds.SetActive(true);
                    goToBackStageNoAds.transform
                        .DOScale(1, speed).From();
                    goToBackStageNoAds.transform
                        .DOScale(1, speed);
                }
            }
            else
            {
                if (DataController.instance.CurrentStageNumber == 1)
                {
                    goToBackStage.SetActive(false);
                }
                else
                {
                    goToBackStage.SetActive(true);
                    goToBackStage.transform
                        .DOScale(1, speed).From();
                    goToBackStage.transform
                        .DOScale(1, speed);
                }
            }
            alphabg.SetActive(true);
            stageText.text = (DataController.instance.CurrentStageNumber + 1).ToString();
            gameState = Enum.Game.Wait;
        }
    }

    void NewButton()
    {
        PortraitController.instance.SetTrueNew();
    }

    /// <summary>
    /// Waits 0.8 s of scaled time before running the defeat sequence in Fail2.
    /// </summary>
    public void Fail()
    {
        Invoke("Fail2", 0.8f);
    }
    void Fail2()
    {
        SoundController.instance.StopAllMusic();
        SoundController.instance.Lose();
        gameSpeed = 1f;
        fastText.text = "X 1";
        fastButton.SetActive(false);
        retryButton.SetActive(false);
        // Disabled before FailLogic drops bodies in at y 13.
        top.enabled = false;

        // Only children carrying the component are cleared; unlike WinLogic, nothing is destroyed
        // here.
        foreach (Transform item in alliance.transform)
        {
            if (item.gameObject.GetComponent<Alliance>() != null)
            {
                Alliance alliance = item.gameObject.GetComponent<Alliance>();
                alliance.characterPattern.ClearObject();
            }
        }
        foreach (Transform item in enemy.transform)
        {
            if (item.gameObject.GetComponent<Enemy>() != null)
            {
                Enemy enemy = item.gameObject.GetComponent<Enemy>();
                enemy.characterPattern.ClearObject();
            }
        }
        alphabg.SetActive(true);
        StartCoroutine(FailLogic());
        endPopup.SetActive(true);
    }

    IEnumerator FailLogic()
    {
        // Loads every prefab under Resources/Units/Dead and spawns 20 at random x in -5.89 to
        // 5.89, height 13; the integer Random.Range excludes its upper bound, so indices stay
        // valid only if at least one prefab exists.
        Object[] deadBodys = Resources.LoadAll("Units/Dead", typeof(GameObject));
        for (int i = 0; i < 20; i++)
        {
            Instantiate((GameObject)deadBodys[Random.Range(0, deadBodys.Length)], new Vector3(Random.Range(-5.89f, 5.89f), 13), Quaternion.identity);
        }

        yield return null;
    }

    /// <summary>
    /// A time scale of 0 freezes scaled-time tweens, Invoke timers and physics until No, Home or
    /// Regame sets it back to 1.
    /// </summary>
    public void ClickArrowButton()
    {
        Time.timeScale = 0;
        pausePopup.SetActive(true);
        pausePopupBackground.SetActive(true);
        alphabg.SetActive(true);
    }

    /// <summary>
    /// Resets the stage index to 0 and restores time scale before loading Lobby, because the time
    /// scale is global and carries across scene loads.
    /// </summary>
    public void Home()
    {
        UnitController.instance.allianceUnitList.Clear();
        UnitController.instance.enemyUnitList.Clear();
        DataController.instance.CurrentStageNumber = 0;
        Time.timeScale = 1;
        DataController.instance.rate++;
        SceneManager.LoadScene("Lobby");
    }

    public void No()
    {
        Time.timeScale = 1;
        alphabg.SetActive(false);
        goToMain.SetActive(false);
        pausePopup.SetActive(false);
        pausePopupBackground.SetActive(false);
    }

    /// <summary>
    /// adButtonClick counts reloads: from 0 and from 1 the scene reloads and the count grows; once
    /// it reaches 2 this shows an ad with time paused instead, and nothing here resets the count.
    /// </summary>
    public void Regame()
    {
        if (DataController.instance.adButtonClick == 2)
        {
            Time.timeScale = 0;
            ADController.instance.ShowAd();
        }
        else
        {
            DataController.instance.adButtonClick++;
            Time.timeScale = 1;
            SceneManager.LoadScene("Game");
        }
    }

    /// <summary>
    /// Only during placement: destroys the placed units, resets shadows to sprite 0, zeroes
    /// EnemyCoin and refreshes money, then rebuilds the alliance through MakeAlliance(true).
    /// </summary>
    public void BackButton()
    {
        if (gameState == Enum.Game.Wait)
        {
            DataController.instance.EnemyCoin = 0;
            SoundController.instance.ButtonClick();
            foreach (GameObject item in UnitController.instance.allianceUnitList)
            {
                Destroy(item);
            }
            foreach (GameObject item in BatchController.instance.shadow)
            {
                item.GetComponent<SpriteRenderer>().sprite = BatchController.instance.shadowSprite[0];
            }
            StageController.instance.UpdateMoney();
            // Destroy leaves the entries in the list, so it is cleared separately.
            UnitController.instance.allianceUnitList.Clear();
            StageController.instance.MakeAlliance(true);
        }
    }

    /// <summary>
    /// Slides page one to x -15 and page two to x 0; the callback hides page one and shows the left
    /// arrow once the slide ends.
    /// </summary>
    public void RightButton()
    {
        SoundController.instance.ButtonClick();
        twoPage.SetActive(true);
        rightButton.SetActive(false);
        onePage.transform.DOMoveX(-15.0f, speed);
        twoPage.transform.DOMoveX(0.0f, speed)
            .OnComplete(() => RightButtonCallBack());
    }

    void RightButtonCallBack()
    {
        onePage.SetActive(false);
        leftButton.SetActive(true);
        PortraitController.instance.SetTrueNew();
    }

    void LeftButtonCallBack()
    {
        rightButton.SetActive(true);
        twoPage.SetActive(false);
        PortraitController.instance.SetTrueNew();
    }

    /// <summary>
    /// Reverse slide: page one back to x 0 and page two out to x 15, with page two hidden in the
    /// callback.
    /// </summary>
    public void LeftButton()
    {
        SoundController.instance.ButtonClick();
        PortraitController.instance.SetFalseNew(true);
        onePage.SetActive(true);
        leftButton.SetActive(false);
        onePage.transform.DOMoveX(0.0f, speed);
        twoPage.transform.DOMoveX(15.0f, speed)
            .OnComplete(() => LeftButtonCallBack());
    }

    /// <summary>
    /// Range checks avoid exact float comparison: 1 falls in 0.51 to 1.6 and becomes 0.5; 0.5 falls
    /// in 0.251 to 0.52 and becomes 0.25 only with BuyNoAds; 0.25 matches neither, and only Win or
    /// Fail2 return the speed to 1.
    /// </summary>
    public void FastButton()
    {
        if (gameSpeed < 1.6 && gameSpeed > 0.51)
        {
            gameSpeed = 0.5f;
            fastText.text = "X 2";
        }
        else if (gameSpeed < 0.52f && gameSpeed > 0.251f && DataController.instance.BuyNoAds)
        {
            gameSpeed = 0.25f;
            fastText.text = "X 4";
        }
    }

    public bool currentMoving;

    public void GoToBackStage()
    {
        ADController.instance.ShowRewardedVideo();
    }

    /// <summary>
    /// Scales the placement UI to zero over prevUiSpeed - 0.5, destroys placed units, hides the
    /// alliance parent and back-stage button, and slides obstacles and enemies up 22.8 units over
    /// prevUiSpeed before pooling or destroying them.
    /// </summary>
    public void BackStageEffect()
    {
        startButton.transform
            .DOScale(0, prevUiSpeed - 0.5f);
        selectPopup.transform
            .DOScale(0, prevUiSpeed - 0.5f);
        leftButton.transform
            .DOScale(0, prevUiSpeed - 0.5f);
        rightButton.transform
            .DOScale(0, prevUiSpeed - 0.5f);
        backButton.transform
            .DOScale(0, prevUiSpeed - 0.5f);
        if (PortraitController.instance.newObject != null)
            PortraitController.instance.newObject.SetActive(false);
        foreach (GameObject item in UnitController.instance.allianceUnitList)
        {
            Destroy(item);
        }
        UnitController.instance.allianceUnitList.Clear();
        alliance.SetActive(false);
        if (DataController.instance.BuyNoAds)
        {
            goToBackStageNoAds.SetActive(false);
        }
        else
        {
            goToBackStage.SetActive(false);
        }
        foreach (Transform item in MapController.instance.obstacleParent.transform)
        {
            item.transform.DOLocalMoveY(item.transform.position.y + 22.8f, prevUiSpeed)
                .OnComplete(() => SetActiveObstacle(item.gameObject));
        }
        // The list is not changed during this loop, because DestoryEnemy runs only when each tween
        // completes.
        foreach (var item in UnitController.instance.enemyUnitList)
        {
            item.transform.DOLocalMoveY(item.transform.position.y + 22.8f, prevUiSpeed)
                .OnComplete(() => DestoryEnemy(item.gameObject));
        }
        MapController.instance.BackStage();
        StageController.instance.MakePrevEnemy();
    }

    /// <summary>
    /// Removes the enemy from the list when it is still there, and destroys it either way.
    /// </summary>
    void DestoryEnemy(GameObject g)
    {
        if (UnitController.instance.enemyUnitList.Contains(g))
        {
            UnitController.instance.enemyUnitList.Remove(g);
        }
        Destroy(g);
    }

    /// <summary>
    /// Steps the stage index back by one and restores the placement UI; from index 2 it goes to 1,
    /// displays "2" and hides the back-stage button.
    /// </summary>
    public void EndPrevStage()
    {
        DataController.instance.CurrentStageNumber--;
        stageText.text = (DataController.instance.CurrentStageNumber + 1).ToString();
        alliance.SetActive(true);
        startButton.transform
            .DOScale(1, prevUiSpeed - 0.5f);
        selectPopup.transform
            .DOScale(1, prevUiSpeed - 0.5f)
            .OnComplete(() => NewButton());
        leftButton.transform
            .DOScale(-1, prevUiSpeed - 0.5f);
        rightButton.transform
            .DOScale(1, prevUiSpeed - 0.5f);
        PortraitController.instance.UpdatePrevBlack();
        PortraitController.instance.UpdatePortrait();
        BatchController.instance.preventTouch = false;

        backButton.SetActive(true);
        backButton.transform
            .DOScale(1, prevUiSpeed - 0.5f);
        StageController.instance.UpdateMoney();
        if (DataController.instance.BuyNoAds)
        {
            if (DataController.instance.CurrentStageNumber == 1)
            {
                goToBackStageNoAds.SetActive(false);
            }
            else
            {
                goToBackStageNoAds.SetActive(true);
                goToBackStageNoAds.transform
                    .DOScale(1, speed).From();
                goToBackStageNoAds.transform
                    .DOScale(1, speed);
            }
        }
        else
        {
            if (DataController.instance.CurrentStageNumber == 1)
            {
                goToBackStage.SetActive(false);
            }
            else
            {
                goToBackStage.SetActive(true);
                goToBackStage.transform
                    .DOScale(1, speed).From();
                goToBackStage.transform
                    .DOScale(1, speed);
            }
        }

        // Shadows go back to sprite 0 before MakeAlliance(true) rebuilds the alliance.
        foreach (var shadow in BatchController.instance.shadow)
        {
            shadow.GetComponent<SpriteRenderer>().sprite = BatchController.instance.shadowSprite[0];
        }
        alphabg.SetActive(true);
        stageText.text = (DataController.instance.CurrentStageNumber + 1).ToString();
        StageController.instance.MakeAlliance(true);
    }
    /// <summary>
    /// Toggles music; turning it on restarts the wait track in Wait and Win and the battle track in
    /// Fight, and starts no track in any other state.
    /// </summary>
    public void BGM()
    {
        if (DataController.instance.Music)
        {
            DataController.instance.Music = false;
            musicBtn.GetComponent<Image>().sprite = musicSprite[1];
            SoundController.instance.StopAllMusic();
        }
        else
        {
            DataController.instance.Music = true;
            musicBtn.GetComponent<Image>().sprite = musicSprite[0];
            if (gameState == Enum.Game.Wait)
            {
                SoundController.instance.PlayWait();
            }
            else if (gameState == Enum.Game.Fight)
            {
                SoundController.instance.PlayBattle();
            }
            else if (gameState == Enum.Game.Win)
            {
                SoundController.instance.PlayWait();
            }
        }
    }
    /// <summary>
    /// Only the stored flag and button sprite change here.
    /// </summary>
    public void Effect()
    {
        if (DataController.instance.Effect)
        {
            DataController.instance.Effect = false;
            soundBtn.GetComponent<Image>().sprite = soundSprite[1];
        }
        else
        {
            DataController.instance.Effect = true;
            soundBtn.GetComponent<Image>().sprite = soundSprite[0];
        }
    }
}
