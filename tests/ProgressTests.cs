/*
 * Checks what survives between boots of the player: stage units, sound toggles, achievements, and
 * the stage editor's JSON output. Tests seed ObscuredPrefs through Saved, boot with Play or Boot,
 * and restart with quit followed by another Play in the same prefs folder. Results come from
 * Show's text, the whole output log, controller singletons and files under Data.
 */
using System.IO;
using System.Linq;
using CodeStage.AntiCheat.ObscuredTypes;
using my;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class ProgressTests : GameTest
{
    const string Data = "Assets/Resources/JsonData/";

    [Fact]
    public void RewardedVideoGoesBackAStageAndWrapsPastStage45()
    {
        // Seeds units under stages 46 and 47, leaving 47 current; going back is expected to load
        // the stage-46 Archer with its saved 30 hp while the screen still reads stage 47.
        Saved(46, Unit("Archer", "Tile3", 30));
        Saved(47, Unit("Warrior", "Tile7", 100));
        Play();
        Run("click GoToBackStage", "wait 2");
        // Reads the whole log since boot, which the next Show would clear.
        Assert.DoesNotContain("Exception", output.ToString());
        string screen = Show();
        Assert.Contains("stage: 47", screen);
        Assert.Contains("coin: 100", screen);
        Assert.Contains("unit alliance Archer hp 30/60 at (2.00,-3.30) tile Tile3", screen);
        Assert.DoesNotContain("alliance Warrior", screen);
        // The joined lines pin the order: the enemy Warrior, then the Rock and Tree obstacles,
        // then objects.
        Assert.Contains("unit enemy Warrior hp 150/150 at (0.00,3.50)\nobstacle Rock at (-3.00,0.00)\nobstacle Tree at (1.50,0.50)\nobjects", screen);
        Assert.False(BatchController.instance.preventTouch);
    }

    [Fact]
    public void MusicAndEffectTogglesSurviveARestart()
    {
        Play();
        // quit keeps the prefs folder, so the next Play reads the toggles back from it.
        Run("click Music", "click Sound", "quit");
        Play();
        string screen = Show();
        Assert.Contains("music: none\neffect: none", screen);
        Assert.Equal("img_music_off", GameController.instance.musicBtn.GetComponent<Image>().sprite.name);
        Assert.Equal("img_sound_off", GameController.instance.soundBtn.GetComponent<Image>().sprite.name);
        Run("click Music", "click Sound", "drag Warrior Tile7", "wait 1");
        Assert.Contains("music: wait\neffect: batch", Show());
    }

    [Fact]
    public void QuittingMidBattleSavesTheUnitsAndResetDeletesProgress()
    {
        Saved(1, Unit("Warrior", "Tile7", 100));
        Play();
        Run("click Start", "wait 6");
        float hp = UnitController.instance.allianceUnitList[0].GetComponent<Alliance>().status.currentHp;
        Assert.Contains("state: Fight", Show());
        Assert.True(hp < 100);
        Run("quit");
        // Booting with --reset still restores the quit battle with the Warrior at its captured hp;
        // the progress is expected gone only on the boot after it.
        Play("--reset");
        string screen = Show();
        Assert.Contains("stage: 2", screen);
        Assert.Contains("unit alliance Warrior hp ", screen);
        Assert.Contains("/100 at (0.00,-4.80) tile Tile7", screen);
        Assert.Equal(hp, UnitController.instance.allianceUnitList[0].GetComponent<Alliance>().status.currentHp);
        Run("quit");
        Play();
        screen = Show();
        Assert.Contains("stage: 1", screen);
        Assert.DoesNotContain("unit alliance", screen);
    }

    [Fact]
    public void PortraitsAreBlackWhenLockedGreyWhenTooDearAndMarkTheNewJob()
    {
        // With stage 6 current, affordable unlocked jobs show white, the locked Giant black and
        // Wizard is marked new; buying a Wizard then greys every unlocked icon.
        Saved(5, Unit("Warrior", "Tile12", 100));
        Saved(6, Unit("Warrior", "Tile12", 100));
        Play();
        string screen = Show();
        Assert.Contains("icons: Warrior 50 white, Archer 60 white, Wizard 80 white, Giant 120 black", screen);
        Assert.Contains("new: Wizard", screen);
        Run("drag Wizard Tile7");
        screen = Show();
        Assert.Contains("icons: Warrior 50 grey, Archer 60 grey, Wizard 80 grey, Giant 120 black", screen);
        Assert.DoesNotContain("new:", screen);
        Run("click GoToBackStage", "wait 1.2");
        Assert.Contains("icons: Warrior 50 white, Archer 60 white, Wizard 80 black", Show());
    }

    [Fact]
    public void StageEditorWritesTheStageItLaysOut()
    {
        Boot("--save", "19");
        Stages stage = JsonHelper.FromJson<Stages>(File.ReadAllText(Data + "TempStageData.json"))[0];
        Map map = JsonHelper.FromJson<Map>(File.ReadAllText(Data + "TempMapData.json"))[0];
        // The temp files are deleted before any assertion, so a failing test leaves none behind.
        File.Delete(Data + "TempStageData.json");
        File.Delete(Data + "TempMapData.json");
        Stages wantStage = JsonHelper.FromJson<Stages>(File.ReadAllText(Data + "Stage.json"))[19];
        Map wantMap = JsonHelper.FromJson<Map>(File.ReadAllText(Data + "Map.json"))[19];
        Assert.Equal(7, stage.enemy.Length);
        Assert.Equal(wantStage.enemy.Select(e => (e.job, e.x, e.y)), stage.enemy.Select(e => (e.job, e.x, e.y)));
        Assert.Equal(wantMap.mapObject.Select(o => (o.name, o.x, o.y)), map.mapObject.Select(o => (o.name, o.x, o.y)));
    }

    [Fact]
    public void ReachingStage11AndThe50thKillUnlockAchievementsAndTheBestStageStays()
    {
        Saved(9, Unit("Giant", "Tile7", 250));
        // At 49 the next kill is the 50th, expected to unlock achievment8 alongside achievment1
        // and a leaderboard score of 11.
        ObscuredPrefs.SetInt("DefeatEnemy", 49);
        Play();
        Run("click Start", "wait 15");
        Assert.Equal(10, DataController.instance.CurrentStageNumber);
        Run("click Pause", "click Home", "click Leaderboard", "click Achievements");
        string printed = output.ToString();
        Assert.Contains("Leaderboard leaderboard: 11\n", printed);
        Assert.Contains("Achievement unlocked: achievment1\n", printed);
        Assert.Contains("Achievement unlocked: achievment8\n", printed);
    }

    [Fact]
    public void FirstNinjaInABattleUnlocksAchievment5()
    {
        Saved(39, Unit("Ninja", "Tile7", 100));
        Play();
        Run("click Start", "wait 1", "click Pause", "click Home", "click Achievements");
        Assert.Contains("Achievement unlocked: achievment5", output.ToString());
        Assert.True(DataController.instance.UseNinja);
    }

    [Fact]
    public void CameraAspectIsFixedArrowFliesNoseFirstAndLabelsShowPrices()
    {
        Boot();
        Run("wait 0.1");
        GameObject arrow = Host.Objects.First(o => o.name == "Arrow");
        Vector2 v = arrow.GetComponent<Rigidbody2D>().velocity;
        // The arrow's up axis, rotated into world space, must point the same way as its velocity,
        // so their slopes agree to three decimals.
        Vector3 nose = arrow.transform.rotation * new Vector3(0, 1, 0);
        Assert.True(arrow.transform.position.x > -3 && nose.x > 0 && v.x > 0);
        Assert.Equal(v.y / v.x, nose.y / nose.x, 3);
        Run("click Play", "wait 3", "click Right", "wait 1");
        Assert.Equal(0.5625f, Camera.main.aspect);
        // Each portrait's price label, at child 1 then child 0 of its parent, must read the
        // Unit.json price in the same order.
        Assert.Equal(JsonHelper.FromJson<Unit>(File.ReadAllText(Data + "Unit.json")).Select(u => u.price.ToString()),
            PortraitController.instance.portraits.Select(p => p.transform.parent.GetChild(1).GetChild(0).GetComponent<TextMesh>().text));
    }
}
