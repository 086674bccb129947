/*
 * Boots a Unity-style player and drives it from text commands. Boot resets the Host, sends logging
 * to the given writer and parses the options. It then registers the scenes and steps frames until
 * the Lobby is current, or the Game under --save. Execute turns each command line into frames,
 * touches, a key press or a reflected button call, and Show prints the current state as lines. The
 * buttons list is filled through AddButton while scenes are built, and Click and Show read it, so
 * Boot must run before any Execute.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using my;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// The Unity player's part: boots the scenes, turns command lines into frames, touches, keys and
/// button clicks, and prints the screen as text.
/// </summary>
public static class Player
{
    /// <summary>
    /// Set by Boot. Say writes every message through it, so nothing may print before Boot has run.
    /// </summary>
    static TextWriter output;
    /// <summary>
    /// Each entry pairs a button object with the component and public method name its click calls.
    /// Entries whose object has been destroyed compare equal to null, so they are pruned in
    /// AddButton and skipped in Click and Show.
    /// </summary>
    static readonly List<(GameObject go, MonoBehaviour target, string method)> buttons = new List<(GameObject, MonoBehaviour, string)>();

    /// <summary>
    /// Starts the player: options --save N (stage editor on stage N) and --reset (progress deleted
    /// on quit). Returns with the Lobby up, or with the Game up under --save.
    /// </summary>
    public static void Boot(string[] args, TextWriter output, string prefsFolder = null)
    {
        Host.Reset(prefsFolder);
        Host.log = output;
        Player.output = output;
        Directory.SetCurrentDirectory(Host.RepoRoot);
        Host.SetScreen(1080, 2220);
        int save = -1;
        bool reset = false;
        // Unknown options are ignored, and a trailing --save with no value is dropped. "--reset
        // --save 3" gives reset true and save 3. A non-numeric stage makes int.Parse throw, and
        // nothing here catches it.
        for (int i = 0; i < args.Length; i++)
        {
            if (args[i] == "--reset")
            {
                reset = true;
            }
            else if (args[i] == "--save" && i + 1 < args.Length)
            {
                save = int.Parse(args[++i], CultureInfo.InvariantCulture);
            }
        }
        // Cleared before the scenes are registered, so buttons from an earlier Boot do not stay;
        // the scene builders add their buttons again as they run.
        buttons.Clear();
        Scenes.Register(save, reset);
        Host.LoadScene("boot");
        StepUntil("Lobby");
        if (save >= 0)
        {
            // Under --save the Game scene is loaded directly instead of waiting for the Play
            // button.
            SceneManager.LoadScene("Game");
            StepUntil("Game");
        }
    }

    /// <summary>
    /// Steps at most 600 frames while the named scene is not current, which is ten seconds at the
    /// 60 steps per second that wait uses. It then always steps once more so the new scene gets a
    /// frame. If the scene never appears it returns quietly.
    /// </summary>
    static void StepUntil(string scene)
    {
        for (int i = 0; i < 600 && Host.SceneName != scene; i++)
        {
            Host.Step();
        }
        Host.Step();
    }

    internal static void AddButton(GameObject go, MonoBehaviour target, string method)
    {
        // Pruning here keeps the list from growing with dead entries across scene loads. Duplicate
        // names are allowed, and Click picks the active one.
        buttons.RemoveAll(b => b.go == null);
        buttons.Add((go, target, method));
    }

    /// <summary>
    /// Runs one command line; false after quit.
    /// </summary>
    public static bool Execute(string line)
    {
        // Splits on spaces and tabs and drops empty pieces, so a blank line yields no words and is
        // a no-op that keeps the loop going.
        string[] w = line.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
        if (w.Length == 0)
        {
            return true;
        }
        // drag needs three words; wait, tap, click and key need two; every other command needs
        // one. Extra words are ignored.
        int need = w[0] == "drag" ? 3 : w[0] == "wait" || w[0] == "tap" || w[0] == "click" || w[0] == "key" ? 2 : 1;
        if (w.Length < need)
        {
            Say("missing argument: " + line);
            return true;
        }
        try
        {
            Vector2 a, b;
            switch (w[0])
            {
                case "wait":
                    // Seconds become frames at 60 per second and are rounded: "wait 0.5" gives 30
                    // steps and "wait 0.01" gives 1.
                    Host.Step((int)Math.Round(double.Parse(w[1], CultureInfo.InvariantCulture) * 60));
                    break;
                case "tap":
                    if (Target(w[1], out a))
                    {
                        // A tap is a Began and an Ended at the same point, each in its own frame.
                        Touch(TouchPhase.Began, a);
                        Touch(TouchPhase.Ended, a);
                    }
                    break;
                case "drag":
                    if (Target(w[1], out a) && Target(w[2], out b))
                    {
                        Touch(TouchPhase.Began, a);
                        // Ten Moved touches at 10% to 100% of the way, so the last one is exactly
                        // at b. From (0,0) to (2,4) the first is at (0.2,0.4). A drag takes twelve
                        // frames in all.
                        for (int i = 1; i <= 10; i++)
                        {
                            Touch(TouchPhase.Moved, a + (b - a) * (i / 10f));
                        }
                        // Printed before the release, while the held drag can still have the
                        // status popup open.
                        if (BatchController.instance != null && BatchController.instance.statusPopup.activeInHierarchy)
                        {
                            Say(StatusLine());
                        }
                        Touch(TouchPhase.Ended, b);
                    }
                    break;
                case "click":
                    Click(w[1]);
                    break;
                case "key":
                    // Only Escape is known. It is held for exactly one frame and released without
                    // another step.
                    if (w[1] == "Escape")
                    {
                        Host.SetKey(KeyCode.Escape, true);
                        Host.Step();
                        Host.SetKey(KeyCode.Escape, false);
                    }
                    else
                    {
                        Say("unknown key: " + w[1]);
                    }
                    break;
                case "show":
                    Show();
                    break;
                case "quit":
                    Host.Quit();
                    // false tells the reading loop to stop.
                    return false;
                default:
                    Say("unknown command: " + w[0]);
                    break;
            }
        }
        catch (Exception e)
        {
            // Reflection in Click wraps a thrown exception in an outer one, so the inner one is
            // shown when present. Any failure is reported and Execute still returns true.
            Say("error: " + (e.InnerException ?? e));
        }
        return true;
    }

    static void Touch(TouchPhase phase, Vector2 position)
    {
        // Each touch phase gets its own frame, so the game sees every phase separately.
        Host.Touch(phase, position);
        Host.Step();
    }

    /// <summary>
    /// An object's name (the first active one) or "x,y" in world units.
    /// </summary>
    static bool Target(string s, out Vector2 p)
    {
        string[] xy = s.Split(',');
        // "x,y" is tried first with the invariant culture, so "-2.5,3" is the point (-2.5, 3). An
        // object whose name parses this way can only be reached as coordinates.
        if (xy.Length == 2 && float.TryParse(xy[0], NumberStyles.Float, CultureInfo.InvariantCulture, out float x)
            && float.TryParse(xy[1], NumberStyles.Float, CultureInfo.InvariantCulture, out float y))
        {
            p = new Vector2(x, y);
            return true;
        }
        // Inactive objects are skipped. On failure p is zero, the failure is reported and the
        // caller skips the touch.
        GameObject go = Host.Objects.FirstOrDefault(o => o.activeInHierarchy && o.name == s);
        p = go != null ? (Vector2)go.transform.position : Vector2.zero;
        if (go == null)
        {
            Say("unknown target: " + s);
        }
        return go != null;
    }

    /// <summary>
    /// Calls the button's method as its OnClick would, then runs the frame.
    /// </summary>
    static void Click(string name)
    {
        // Live entries with the name are gathered first so that "unknown" and "not active" can be
        // told apart. Several buttons can share a name, for example Home in two popups.
        List<(GameObject go, MonoBehaviour target, string method)> named = buttons.Where(b => b.go != null && b.go.name == name).ToList();
        if (named.Count == 0)
        {
            Say("unknown button: " + name);
            return;
        }
        var button = named.FirstOrDefault(b => b.go.activeInHierarchy);
        // With no active match, FirstOrDefault returns the default tuple, whose go is null. With
        // several active matches, the first one registered wins.
        if (button.go == null)
        {
            Say("button " + name + " is not active");
            return;
        }
        // Looks up a public parameterless method by name and calls it with no arguments, then
        // steps one frame so its effects show.
        button.target.GetType().GetMethod(button.method).Invoke(button.target, null);
        Host.Step();
    }

    static void Say(string text)
    {
        output.WriteLine(text);
    }

    static string F(float v)
    {
        // Up to two decimals with trailing zeros dropped: 3.456 gives "3.46", 12.5 gives "12.5"
        // and 7 gives "7".
        return v.ToString("0.##", CultureInfo.InvariantCulture);
    }

    static string At(GameObject go)
    {
        Vector3 p = go.transform.position;
        // Always two decimals: a position of (1.5, -2) gives "(1.50,-2.00)".
        return string.Format(CultureInfo.InvariantCulture, "({0:0.00},{1:0.00})", p.x, p.y);
    }

    static string Name(GameObject go)
    {
        // Stripping the suffix lets pooled copies group under their template's name.
        return go.name.Replace("(Clone)", "");
    }

    static string List(IEnumerable<string> items)
    {
        string text = string.Join(", ", items);
        // An empty sequence joins to "" and prints as "none".
        return text == "" ? "none" : text;
    }

    static void Show()
    {
        // The scene, music, effect and button lines always print. The rest prints only in the Game
        // scene with a GameController present.
        Say("scene: " + Host.SceneName);
        SoundController sound = SoundController.instance;
        Say("music: " + (sound != null && sound.music.isPlaying && sound.music.clip != null ? sound.music.clip.name : "none"));
        Say("effect: " + (sound != null && sound.effect.lastOneShot != null ? sound.effect.lastOneShot.name : "none"));
        // Distinct merges buttons that share a name, such as the two Home buttons.
        Say("buttons: " + List(buttons.Where(b => b.go != null && b.go.activeInHierarchy).Select(b => b.go.name).Distinct()));
        GameController gc = GameController.instance;
        if (Host.SceneName != "Game" || gc == null)
        {
            return;
        }
        Say("state: " + gc.gameState);
        Say("stage: " + gc.stageText.text);
        Say("coin: " + gc.coinText.text);
        Say("speed: " + gc.fastText.text);
        EndPopup end = gc.endPopup.GetComponent<EndPopup>();
        if (gc.endPopup.activeInHierarchy)
        {
            Say("popup: EndPopup score " + end.currentScore.text + " best " + end.bestScore.text);
        }
        if (end.creditPopup.activeInHierarchy)
        {
            Say("popup: Credit");
        }
        if (gc.pausePopup.activeInHierarchy)
        {
            Say("popup: Pause");
        }
        if (gc.goToMain.activeInHierarchy)
        {
            Say("popup: GoToMain");
        }
        if (BatchController.instance.statusPopup.activeInHierarchy)
        {
            Say(StatusLine());
        }
        GameObject hint = StageController.instance.tutorialObject;
        if (hint != null)
        {
            Say("hint: " + hint.GetComponent<Tutorial>().text.GetComponent<TextMesh>().text);
        }
        PortraitController portraits = PortraitController.instance;
        // Each active icon prints its name, the price label under it and its colour as black,
        // white or grey.
        Say("icons: " + List(portraits.portraits.Where(i => i.activeInHierarchy).Select(i => i.name + " " + Price(i) + " " + Shade(i.GetComponent<SpriteRenderer>().color))));
        if (portraits.newObject.activeInHierarchy)
        {
            // Names the icon nearest the New marker by distance.
            Say("new: " + portraits.portraits.OrderBy(i => Vector2.Distance(i.transform.position, portraits.newObject.transform.position)).First().name);
        }
        // Lists only tiles whose sprite differs from shadowSprite[0], each with its sprite name.
        Say("tiles: " + List(BatchController.instance.shadow.Where(t => t.GetComponent<SpriteRenderer>().sprite != BatchController.instance.shadowSprite[0])
            .Select(t => t.name + " " + t.GetComponent<SpriteRenderer>().sprite.name)));
        foreach (GameObject unit in UnitController.instance.allianceUnitList.Where(u => u != null))
        {
            Alliance a = unit.GetComponent<Alliance>();
            GameObject tile = a.characterPattern.currentShadow;
            // Alliance units also print the tile they stand on, or none. Destroyed units are
            // skipped by the null filter.
            Say("unit alliance " + a.status.job + " hp " + F(a.status.currentHp) + "/" + F(a.status.hp) + " at " + At(unit) + " tile " + (tile != null ? tile.name : "none"));
        }
        foreach (GameObject unit in UnitController.instance.enemyUnitList.Where(u => u != null))
        {
            Enemy e = unit.GetComponent<Enemy>();
            Say("unit enemy " + e.status.job + " hp " + F(e.status.currentHp) + "/" + F(e.status.hp) + " at " + At(unit));
        }
        foreach (GameObject obstacle in MapController.instance.obstacle.Where(o => o != null && o.activeInHierarchy))
        {
            Say("obstacle " + Name(obstacle) + " at " + At(obstacle));
        }
        // Null pools, left by gaps in the pool array, are skipped. Active objects are grouped by
        // name, so three active arrows print as "Arrow x3".
        Say("objects: " + List(gc.objectPools.Where(p => p != null).SelectMany(p => p.ObjectList).Where(o => o != null && o.activeInHierarchy)
            .GroupBy(Name).Select(g => g.Count() > 1 ? g.Key + " x" + g.Count() : g.Key)));
        // Counts every object named "Body(Clone)", active or not.
        Say("bodies: " + Host.Objects.Count(o => o.name == "Body(Clone)"));
    }

    /// <summary>
    /// The status popup as one line: job, hp, damage, the sword or splash sprite, the strong and weak icons.
    /// </summary>
    static string StatusLine()
    {
        StatusPopup status = BatchController.instance.statusPopup.GetComponent<StatusPopup>();
        return "popup: StatusPopup job " + status.job.text + " hp " + status.hp.text + " damage " + status.damage.text
            + " sword " + status.sword.sprite.name + " strong " + status.strong1.sprite.name + ", " + status.strong2.sprite.name
            + " weak " + status.weak1.sprite.name + ", " + status.weak2.sprite.name;
    }

    /// <summary>
    /// The price label under an icon: the slot's second child (the price holder) holds it.
    /// </summary>
    static string Price(GameObject icon)
    {
        // Depends on the slot layout: the icon's parent is the slot, whose child 1 is the price
        // holder with the label as its child 0. Reordering the children breaks this lookup.
        return icon.transform.parent.GetChild(1).GetChild(0).GetComponent<TextMesh>().text;
    }

    static string Shade(Color c)
    {
        // Exact equality only, so any tint other than pure black or white prints as grey.
        return c == Color.black ? "black" : c == Color.white ? "white" : "grey";
    }
}
