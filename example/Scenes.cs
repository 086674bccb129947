/*
 * Builds in code every object the player needs. Register first makes the unit, body, tutorial and
 * pool-template prefabs inside a Host asset scope. It then registers three scene builders as
 * closures that capture the stage and reset options. Each builder creates GameObjects and fills
 * the game components' public fields directly, and registers its buttons with Player so commands
 * can click them. templates is filled while the prefabs are made and read by Pool when the Game
 * scene builds its pools, so the prefabs must exist before Game loads.
 */
using System.Collections.Generic;
using EZObjectPools;
using my;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Builds the boot, Lobby and Game scenes and the prefabs in code, as the project's scene and
/// prefab files would lay them out. Art is blank: every sprite is a named placeholder.
/// </summary>
public static class Scenes
{
    /// <summary>
    /// The names follow the enum's declaration order, so Jobs[i] matches Job value i. The sixteen
    /// names fill the sixteen icon slots in Game one to one.
    /// </summary>
    static readonly string[] Jobs = System.Enum.GetNames(typeof(Enum.Job));
    /// <summary>
    /// The index equals the Enum.Object value: Ball is 7, and Win, Tomb and Flag are 10 to 12. The
    /// null entries at 6, 8 and 9 have no member and leave null pools.
    /// </summary>
    static readonly string[] Objects = { "Arrow", "Magic", "Stone", "Bullet", "Heal", "Meteo", null, "Ball", null, null, "Win", "Tomb", "Flag" };
    /// <summary>
    /// Each name gets a template in MakeAssets and a pool in Game, in this order, in effectPools.
    /// </summary>
    static readonly string[] Effects = { "HealEffect", "LargeHeal", "Buff", "LargeBuff", "MeteoHit", "Angry", "Gather", "Skull", "ComeOn" };
    /// <summary>
    /// Each name must be a public field of SoundController. For a name without one, GetField
    /// returns null and the SetValue call throws.
    /// </summary>
    static readonly string[] Sounds = { "wait", "battle", "uiEffect", "buttonClick", "win", "lose", "coin", "batch", "die", "bbTan" };
    /// <summary>
    /// Static and rebuilt by MakeAssets. Pool looks names up here, so an unknown name throws
    /// KeyNotFoundException.
    /// </summary>
    static readonly Dictionary<string, GameObject> templates = new Dictionary<string, GameObject>();

    /// <summary>
    /// Makes the prefabs and registers the three scenes. saveStage below 0 leaves the stage editor
    /// off; reset is DataController's flag.
    /// </summary>
    public static void Register(int saveStage, bool reset)
    {
        // Made once per Register, before any scene is loaded, so the Game builder's Pool calls
        // find their templates.
        using (Host.Assets())
        {
            MakeAssets();
        }
        // Each builder is a closure that runs again on every load of its scene, with the options
        // captured at Register.
        Host.RegisterScene("boot", () => Boot(reset));
        Host.RegisterScene("Lobby", Lobby);
        Host.RegisterScene("Game", () => Game(saveStage));
    }

    static void Boot(bool reset)
    {
        Go("ADController").AddComponent<ADController>();
        Go("GPGS").AddComponent<GPGS>();
        Go("DataController").AddComponent<DataController>().reset = reset;
        GameObject go = Go("SoundController");
        SoundController sound = go.AddComponent<SoundController>();
        // Music and effect are two AudioSources on one object. Show reads music.clip and
        // effect.lastOneShot from them.
        sound.music = go.AddComponent<AudioSource>();
        sound.music.loop = true;
        sound.effect = go.AddComponent<AudioSource>();
        foreach (string name in Sounds)
        {
            typeof(SoundController).GetField(name).SetValue(sound, Snd(name));
        }
    }

    static void Lobby()
    {
        LobbyController lobby = Go("LobbyController").AddComponent<LobbyController>();
        Button("Play", null, lobby, "GameStart");
        Button("Leaderboard", null, lobby, "LeaderBoard");
        Button("Achievements", null, lobby, "Achievement");
        // The arrow is a scene object, not a prefab, and starts at the archer's spot, (-3, -2).
        GameObject arrow = Go("Arrow", null, -3f, -2f);
        Sr(arrow, "img_arrow");
        arrow.AddComponent<Rigidbody2D>();
        arrow.AddComponent<Arrow>();
        GameObject archer = Go("Archer", null, -3f, -2f);
        Sr(archer, "img_archer");
        Archer script = archer.AddComponent<Archer>();
        script.arrow = arrow;
        script.sprites = new[] { new Sprite("img_archer"), new Sprite("img_archer_shoot") };
    }

    static void Game(int saveStage)
    {
        GameObject cam = Go("Main Camera");
        cam.tag = "MainCamera";
        // z of -30 keeps the camera behind the sprites, which all sit at z 0.
        cam.transform.position = new Vector3(0f, 0f, -30f);
        cam.AddComponent<Camera>();
        cam.AddComponent<CameraScript>();

        UnitController units = Go("UnitController").AddComponent<UnitController>();
        PortraitController portraits = Go("PortraitController").AddComponent<PortraitController>();
        MapController map = Go("MapController").AddComponent<MapController>();
        GameController gc = Go("GameController").AddComponent<GameController>();
        StageController stage = Go("StageController").AddComponent<StageController>();
        BatchController batch = Go("BatchController").AddComponent<BatchController>();
        StageSaveController saver = Go("StageSaveController").AddComponent<StageSaveController>();

        // Chained assignment: one Enemy object is shared by the GameController, the
        // StageController and the saver.
        gc.enemy = stage.enemyParent = saver.enemy = Go("Enemy");
        gc.alliance = stage.allianceParent = Go("Alliance");
        saver.map = Go("Map");
        // The obstacle parent hangs under Map and is the same object for MapController and the
        // saver.
        map.obstacleParent = saver.obstacle = Go("Obstacle", saver.map);

        // Top and bottom walls are 13 wide at y ±11, and the sides are 22 tall at x ±6. Together
        // they leave an open area from -5.5 to 5.5 across and -10.5 to 10.5 up. Only the top wall
        // is kept on the GameController.
        gc.top = Wall("WallTop", 0f, 11f, 13f, 1f);
        Wall("WallBottom", 0f, -11f, 13f, 1f);
        Wall("WallLeft", -6f, 0f, 1f, 22f);
        Wall("WallRight", 6f, 0f, 1f, 22f);

        // Entry 0 is the plain tile every tile starts with. Player lists only tiles showing
        // another sprite.
        batch.shadowSprite = new[] { new Sprite("img_tile"), new Sprite("img_tile_new"), new Sprite("img_tile_kept") };
        batch.shadow = new GameObject[15];
        GameObject tiles = Go("Tiles");
        for (int i = 0; i < 15; i++)
        {
            // Five columns by three rows: the x is -4 + 2 × (i % 5) and the y is -3.5 - 1.5 × (i /
            // 5). Tile7 is column 2, row 1, so it sits at (0, -5).
            batch.shadow[i] = Go("Tile" + i, tiles, -4f + 2f * (i % 5), -3.5f - 1.5f * (i / 5));
            batch.shadow[i].AddComponent<SpriteRenderer>().sprite = batch.shadowSprite[0];
        }
        // The sell area starts inactive at (0, -9), with the "sell" tag and an 11 × 3 trigger box.
        batch.sell = Go("Sell", null, 0f, -9f, false);
        batch.sell.tag = "sell";
        Box(batch.sell, 11f, 3f, true);

        GameObject ui = Go("Canvas");
        gc.topView = Go("TopView", ui);
        gc.stageText = Txt("StageText", gc.topView, "1");
        gc.coinText = Txt("CoinText", gc.topView, "0");
        Button("Pause", gc.topView, gc, "ClickArrowButton");
        gc.musicBtn = Button("Music", gc.topView, gc, "BGM");
        gc.musicBtn.AddComponent<Image>();
        gc.soundBtn = Button("Sound", gc.topView, gc, "Effect");
        gc.soundBtn.AddComponent<Image>();
        gc.musicSprite = new[] { new Sprite("img_music_on"), new Sprite("img_music_off") };
        gc.soundSprite = new[] { new Sprite("img_sound_on"), new Sprite("img_sound_off") };
        gc.waitSound = Snd("wait");
        gc.battleSound = Snd("battle");
        gc.touchSprite = new Sprite("img_touch");
        gc.greenHp = new Sprite("img_hp_green");
        gc.redHp = new Sprite("img_hp_red");

        gc.startButton = Button("Start", ui, gc, "BattleStart");
        // Buttons made with active false are still registered; Click reports them as not active
        // until the game shows them.
        gc.backButton = Button("Back", ui, gc, "BackButton", false);
        gc.goToBackStage = Button("GoToBackStage", ui, gc, "GoToBackStage", false);
        // Both go-back buttons call the same GoToBackStage method.
        gc.goToBackStageNoAds = Button("GoToBackStageNoAds", ui, gc, "GoToBackStage", false);
        gc.fastButton = Button("Fast", ui, gc, "FastButton", false);
        gc.fastText = Txt("FastText", gc.fastButton, "X 1");
        gc.retryButton = Button("Retry", ui, gc, "Regame", false);
        gc.leftButton = Button("Left", ui, gc, "LeftButton", false);
        // A negative x scale mirrors the Left button.
        gc.leftButton.transform.localScale = new Vector3(-1f, 1f, 1f);
        gc.rightButton = Button("Right", ui, gc, "RightButton");
        gc.alphabg = Go("AlphaBg", ui);

        gc.pausePopupBackground = Go("PausePopupBackground", ui, 0f, 0f, false);
        gc.pausePopup = Go("PausePopup", ui, 0f, 0f, false);
        // Resume calls No, the same method as the GoToMain popup's No button. Both Home buttons
        // share a name, so Click picks whichever is active.
        Button("Resume", gc.pausePopup, gc, "No");
        Button("Home", gc.pausePopup, gc, "Home");
        Button("Restart", gc.pausePopup, gc, "Regame");
        gc.goToMain = Go("GoToMain", ui, 0f, 0f, false);
        Button("Yes", gc.goToMain, gc, "Home");
        Button("No", gc.goToMain, gc, "No");

        gc.endPopup = Go("EndPopup", ui, 0f, 0f, false);
        EndPopup end = gc.endPopup.AddComponent<EndPopup>();
        end.currentScore = Txt("CurrentScore", gc.endPopup, "0");
        end.bestScore = Txt("BestScore", gc.endPopup, "0");
        Button("Again", gc.endPopup, end, "Again");
        Button("Home", gc.endPopup, end, "Home");
        Button("Credit", gc.endPopup, end, "CreditButton");
        end.background = Go("CreditBackground", gc.endPopup, 0f, 0f, false);
        end.creditPopup = Go("CreditPopup", gc.endPopup, 0f, 0f, false);
        // A zero scale makes the credit popup start at nothing even once it is active.
        end.creditPopup.transform.localScale = Vector3.zero;
        Button("Close", end.creditPopup, end, "CloseButton");

        batch.statusPopup = Go("StatusPopup", ui, 0f, 0f, false);
        StatusPopup status = batch.statusPopup.AddComponent<StatusPopup>();
        status.job = Txt("Job", batch.statusPopup, "");
        status.hp = Txt("Hp", batch.statusPopup, "");
        status.damage = Txt("Damage", batch.statusPopup, "");
        status.heart = Img("Heart", batch.statusPopup, "img_heart");
        status.sword = Img("Sword", batch.statusPopup, "img_sword");
        status.portrait = Img("Portrait", batch.statusPopup, "img_warrior");
        status.weak1 = Img("Weak1", batch.statusPopup, "img_empty");
        status.weak2 = Img("Weak2", batch.statusPopup, "img_empty");
        status.strong1 = Img("Strong1", batch.statusPopup, "img_empty");
        status.strong2 = Img("Strong2", batch.statusPopup, "img_empty");
        status.swordSprite = new Sprite("img_sword");
        status.splashSprite = new Sprite("img_splash");
        status.emptySprite = new Sprite("img_empty");

        // Two pages of eight slots; a slot is [icon named after its Job, price holder [label]].
        gc.selectPopup = Go("SelectPopup", ui);
        gc.onePage = Go("OnePage", gc.selectPopup);
        gc.twoPage = Go("TwoPage", gc.selectPopup, 15f, 0f, false);
        portraits.portraits = new GameObject[16];
        portraits.portraitSprite = new Object[16];
        for (int i = 0; i < 16; i++)
        {
            // i < 8 picks the page. The column i % 4 gives x from -3.6 in steps of 2.4, and i % 8
            // < 4 picks the row at y -8.3 or -9.7. Slot9 is on TwoPage, column 1, row one, at
            // local (-1.2, -8.3), and TwoPage itself sits 15 to the right.
            GameObject slot = Go("Slot" + i, i < 8 ? gc.onePage : gc.twoPage, -3.6f + 2.4f * (i % 4), i % 8 < 4 ? -8.3f : -9.7f);
            // The icon is named after its job, and its sprite is the lower-case name: Warrior uses
            // "img_warrior".
            GameObject icon = Go(Jobs[i], slot);
            icon.tag = "ui";
            portraits.portraitSprite[i] = Sr(icon, "img_" + Jobs[i].ToLower()).sprite;
            Box(icon, 1f, 1f, false);
            icon.AddComponent<Portrait>();
            portraits.portraits[i] = icon;
            // Made after the icon so that the price holder is the slot's child 1, which
            // Player.Price relies on.
            GameObject label = Go("Label", Go("Price", slot, 0f, -0.6f));
            label.AddComponent<MeshRenderer>();
            label.AddComponent<TextMesh>();
            label.AddComponent<TextMeshScript>();
        }
        portraits.newObject = Go("New", gc.selectPopup, 0f, 0f, false);
        Sr(portraits.newObject, "img_new");

        GameObject pools = Go("Pools");
        gc.objectPools = new EZObjectPool[Objects.Length];
        for (int i = 0; i < Objects.Length; i++)
        {
            if (Objects[i] != null)
            {
                // Ball's pool (index 7) holds 30, Win and Flag (10 and 12) hold 5, and the rest
                // hold 20. Null names get no pool.
                gc.objectPools[i] = Pool(Objects[i], pools, i == 7 ? 30 : i == 10 || i == 12 ? 5 : 20);
            }
        }
        // MapController finds these by template name, Rock or Tree.
        gc.obstaclePools = new[] { Pool("Rock", pools, 10), Pool("Tree", pools, 10) };
        gc.effectPools = new EZObjectPool[Effects.Length];
        for (int i = 0; i < Effects.Length; i++)
        {
            gc.effectPools[i] = Pool(Effects[i], pools, 20);
        }

        if (saveStage >= 0)
        {
            // The stage editor: the stage's enemies and obstacles as plain objects named by job
            // and obstacle name, for StageSaveController to write back.
            gc.save = true;
            saver.stageNumber = saveStage;
            // The index wraps over the array: with n stages, stage n + 2 loads entry 2. The Map
            // lookup below wraps the same way.
            Stages[] stages = JsonHelper.FromJson<Stages>(((TextAsset)Resources.Load("JsonData/Stage")).text);
            foreach (EnemyModel item in stages[saveStage % stages.Length].enemy)
            {
                // Plain objects named by job at the stored positions, with no components, for the
                // saver to read back.
                Go(item.job, saver.enemy, item.x, item.y);
            }
            Map[] maps = JsonHelper.FromJson<Map>(((TextAsset)Resources.Load("JsonData/Map")).text);
            foreach (MapObjectModel item in maps[saveStage % maps.Length].mapObject)
            {
                Go(item.name, saver.obstacle, item.x, item.y);
            }
        }
    }

    /// <summary>
    /// Unit prefabs, the dead body, the tutorial hint and the pool templates; made as assets, so
    /// nothing runs in them.
    /// </summary>
    static void MakeAssets()
    {
        // Cleared so a second Register rebuilds every template instead of mixing in old ones.
        templates.Clear();
        foreach (string job in Jobs)
        {
            // Two prefabs per job, registered under "Units/Alliance/<job>" and
            // "Units/Enemy/<job>".
            Host.RegisterPrefab("Units/Alliance/" + job, Unit(job, true));
            Host.RegisterPrefab("Units/Enemy/" + job, Unit(job, false));
        }
        GameObject body = Go("Body");
        Sr(body, "img_body");
        // Bodies start falling at 6 units per second.
        body.AddComponent<Rigidbody2D>().velocity = new Vector2(0f, -6f);
        Host.RegisterPrefab("Units/Dead/Body", body);

        GameObject touch = Go("Touch", null, -2f, -5f);
        touch.transform.localScale = new Vector3(2f, 2f, 1f);
        Tutorial tutorial = touch.AddComponent<Tutorial>();
        tutorial.image = Go("Image", touch);
        Sr(tutorial.image, "img_drag");
        tutorial.text = Go("Text", touch, 0f, -0.5f);
        tutorial.text.AddComponent<MeshRenderer>();
        tutorial.text.AddComponent<TextMesh>().text = "DRAG!!";
        touch.AddComponent<Animator>().AddEvent("MakeUnit", true, 1f, "UpdateImageAndText");
        Host.RegisterPrefab("Touch", touch);

        // The five projectiles share a 0.3 trigger box and ObjectMove. Heal gets an Animator
        // below, after the loop has made its template.
        foreach (string name in new[] { "Arrow", "Magic", "Stone", "Bullet", "Heal" })
        {
            GameObject shot = Template(name);
            Box(shot, 0.3f, 0.3f, true);
            shot.AddComponent<ObjectMove>();
        }
        templates["Heal"].AddComponent<Animator>().AddEvent("Collider", true, 0.3f, "SetActiveFale");
        Template("Meteo").AddComponent<ObjectMove>();
        GameObject ball = Template("Ball");
        ball.tag = "object";
        ball.AddComponent<ObjectMove>();
        ball.AddComponent<Rigidbody2D>();
        // Two boxes of the same size, one solid and one trigger.
        Box(ball, 0.3f, 0.3f, false);
        Box(ball, 0.3f, 0.3f, true);
        Template("Win");
        Template("Tomb");
        Flag flag = Template("Flag").AddComponent<Flag>();
        flag.stage = Sr(Go("Stage", flag.gameObject, 0f, 1f), "img_stage").gameObject;
        flag.clear = Sr(Go("Clear", flag.gameObject, 0f, 0.5f), "img_clear").gameObject;
        flag.flag = Sr(Go("FlagPole", flag.gameObject), "img_flag").gameObject;
        flag.particle = Go("Particle", flag.gameObject);
        foreach (string name in Effects)
        {
            Template(name);
        }
        foreach (string name in new[] { "Rock", "Tree" })
        {
            GameObject obstacle = Template(name);
            // Obstacles collide through a circle of radius 0.5.
            obstacle.AddComponent<CircleCollider2D>().radius = 0.5f;
            obstacle.AddComponent<Obstacle>();
        }
    }

    static GameObject Unit(string job, bool ally)
    {
        GameObject go = Go(job);
        // The tag decides the side: "alliance" for allies, "enemy" otherwise.
        go.tag = ally ? "alliance" : "enemy";
        Box(go, 0.8f, 0.8f, false);
        CharacterPattern pattern = go.AddComponent<CharacterPattern>();
        GameObject sprite = Go("Sprite", go);
        // Enemies take the "_enemy" sprite variant, so an enemy Archer uses "img_archer_enemy".
        SpriteRenderer renderer = Sr(sprite, "img_" + job.ToLower() + (ally ? "" : "_enemy"));
        // Only these two jobs get an Animator with an Attack event and a CharacterAnimation.
        if (job == "Catapult" || job == "BBBoy")
        {
            sprite.AddComponent<Animator>().AddEvent("Attack", true, 0.5f, "Attack");
            sprite.AddComponent<CharacterAnimation>();
        }
        // The hp bar is a child 0.6 above the unit, scaled to 0.15.
        GameObject hp = Go("Hp", go, 0f, 0.6f);
        Sr(hp, "img_hp");
        hp.transform.localScale = new Vector3(0.15f, 0.15f, 1f);
        if (ally)
        {
            Alliance a = go.AddComponent<Alliance>();
            a.spriteRenderer = renderer;
            a.hp = hp;
            a.characterPattern = pattern;
            // Allies get two sprites: the base one and the "_fight" variant.
            a.sprites = new[] { renderer.sprite, new Sprite("img_" + job.ToLower() + "_fight") };
        }
        else
        {
            Enemy e = go.AddComponent<Enemy>();
            e.spriteRenderer = renderer;
            e.hp = hp;
            e.characterPattern = pattern;
        }
        return go;
    }

    static GameObject Go(string name, GameObject parent = null, float x = 0f, float y = 0f, bool active = true)
    {
        GameObject go = new GameObject(name);
        if (parent != null)
        {
            go.transform.parent = parent.transform;
        }
        // Set after parenting, so x and y are relative to the parent, or world positions when
        // there is none.
        go.transform.localPosition = new Vector3(x, y, 0f);
        go.SetActive(active);
        return go;
    }

    static GameObject Template(string name)
    {
        GameObject go = Go(name);
        Sr(go, "img_" + name.ToLower());
        // A repeated name replaces the earlier template.
        templates[name] = go;
        return go;
    }

    static EZObjectPool Pool(string name, GameObject parent, int size)
    {
        // The pool object is named "<name>Pool" and takes its template from templates.
        EZObjectPool pool = Go(name + "Pool", parent).AddComponent<EZObjectPool>();
        pool.Template = templates[name];
        pool.PoolSize = size;
        return pool;
    }

    static SpriteRenderer Sr(GameObject go, string sprite)
    {
        SpriteRenderer renderer = go.AddComponent<SpriteRenderer>();
        renderer.sprite = new Sprite(sprite);
        return renderer;
    }

    static BoxCollider2D Box(GameObject go, float width, float height, bool trigger)
    {
        BoxCollider2D box = go.AddComponent<BoxCollider2D>();
        box.size = new Vector2(width, height);
        box.isTrigger = trigger;
        return box;
    }

    static BoxCollider2D Wall(string name, float x, float y, float width, float height)
    {
        GameObject go = Go(name, null, x, y);
        go.tag = "wall";
        go.AddComponent<Walls>();
        return Box(go, width, height, false);
    }

    static Text Txt(string name, GameObject parent, string text)
    {
        Text t = Go(name, parent).AddComponent<Text>();
        t.text = text;
        return t;
    }

    static Image Img(string name, GameObject parent, string sprite)
    {
        Image image = Go(name, parent).AddComponent<Image>();
        image.sprite = new Sprite(sprite);
        return image;
    }

    static Sound Snd(string name)
    {
        return new Sound { name = name, clip = new AudioClip(name) };
    }

    /// <summary>
    /// A button: its GameObject, wired by name to target's method as a scene's OnClick would be.
    /// </summary>
    static GameObject Button(string name, GameObject parent, MonoBehaviour target, string method, bool active = true)
    {
        GameObject go = Go(name, parent, 0f, 0f, active);
        // Registered whether active or not. The button object carries no component; the click
        // reaches target only through Player.
        Player.AddButton(go, target, method);
        return go;
    }
}
