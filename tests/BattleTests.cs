/*
 * Each test stores units with Saved and sets prefs, starts with Play, and drives the game with Run
 * commands such as click and wait. It then checks the text that Show returns, along with
 * DataController counters and ObscuredPrefs. The expected strings depend on the game data's exact
 * positions, hp and stage layouts.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using my;
using Xunit;

public class BattleTests : GameTest
{
    /// A won battle saves the survivors under the next stage, counts the kill and lays out the next stage.
    [Fact]
    public void WinSavesSurvivorsAndOpensTheNextStage()
    {
        Saved(1, Unit("Giant", "Tile7", 250));
        Play();
        Run("click Start", "wait 25");
        string screen = Show();
        Assert.Contains("state: Wait", screen);
        Assert.Contains("stage: 3", screen);
        // The screen shows one more than CurrentStageNumber: saved at 1, won to 2, shown as stage
        // 3.
        Assert.Equal(2, DataController.instance.CurrentStageNumber);
        Assert.Equal(1, DataController.instance.DefeatEnemy);
        // Survivors are stored under Character plus the new stage number, which is Character2
        // here.
        AllianceModel[] saved = JsonHelper.FromJson<AllianceModel>(ObscuredPrefs.GetString("Character2", ""));
        Assert.Equal("Giant Tile7", saved[0].job + " " + saved[0].currentShadow);
        // The giant's remaining hp is taken from the save, so this line does not depend on the
        // damage dealt in the fight.
        Assert.Contains("unit alliance Giant hp " + saved[0].currentHp + "/250 at (0.00,-4.80) tile Tile7", screen);
        Assert.Contains("unit enemy Warrior hp 100/100 at (0.00,3.50)", screen);
        Assert.Contains("obstacle Tree at (3.00,0.00)\nobstacle Rock at (-1.50,0.50)\nobstacle Tree at (-4.00,-1.00)\nobjects", screen);
    }

    /// A lost battle shows the score and the stored best; Again reloads, the third time through the interstitial; Credit opens and closes; Home resets.
    [Fact]
    public void LossShowsScoreAndAgainRestarts()
    {
        Saved(4, Unit("Warrior", "Tile7", 5));
        ObscuredPrefs.SetInt("BestStageNumber", 9);
        Play();
        for (int i = 1; i <= 3; i++)
        {
            Run("click Start", "wait 8");
            // Score and best both read one above the stored numbers: stage 4 gives 5 and best 9
            // gives 10.
            Assert.Contains("popup: EndPopup score 5 best 10", Show());
            Run("click Again", "wait 3");
            // Only the third Again shows the interstitial, and adButtonClick then wraps from 2
            // back to 0, which i % 3 tracks.
            Assert.Equal(i == 3, output.ToString().Contains("GoogleMobileAd: interstitial shown"));
            string screen = Show();
            Assert.Contains("state: Wait", screen);
            Assert.Contains("unit alliance Warrior hp 5/100", screen);
            Assert.Equal(i % 3, DataController.instance.adButtonClick);
        }

        Run("click Start", "wait 8", "click Credit", "wait 1");
        Assert.Contains("popup: Credit", Show());
        Run("click Close", "wait 1");
        Assert.DoesNotContain("popup: Credit", Show());
        Run("click Home", "wait 1");
        Assert.Contains("scene: Lobby", Show());
        Assert.Equal(0, DataController.instance.CurrentStageNumber);
    }
}
