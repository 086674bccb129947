/*
 * Drives the battle menu controls through the player's command loop and checks time scale, popups,
 * speed and the stage number after each step. Each test seeds progress with Saved, enters the Game
 * scene with Play, then issues click, key and wait commands and reads results from Show's text or
 * the controller singletons.
 */
using System.Linq;
using my;
using UnityEngine;
using Xunit;

public class MenuTests : GameTest
{
    /// <summary>
    /// Joins every alliance and then enemy unit position into one string, so two snapshots compare
    /// equal only if no unit moved.
    /// </summary>
    static string Units()
    {
        return string.Join(" ", UnitController.instance.allianceUnitList.Concat(UnitController.instance.enemyUnitList).Select(u => u.transform.position));
    }

    /// Pause stops time and every unit, Resume goes on, Restart in the pause popup reloads the Game.
    [Fact]
    public void PauseFreezesTheBattleAndRestartReloads()
    {
        Saved(1, Unit("Giant", "Tile7", 250));
        Play();
        Run("click Start", "wait 1", "click Pause");
        string before = Units();
        Run("wait 2");
        Assert.Equal(0f, Time.timeScale);
        Assert.Contains("popup: Pause", Show());
        // The snapshot taken at Pause must still match two seconds later, so units stop along with
        // the time scale.
        Assert.Equal(before, Units());

        Run("click Resume", "wait 1");
        Assert.Equal(1f, Time.timeScale);
        Assert.DoesNotContain("popup: Pause", Show());
        Assert.NotEqual(before, Units());

        Run("click Pause", "click Restart", "wait 3");
        string screen = Show();
        Assert.Contains("state: Wait", screen);
        Assert.Contains("unit alliance Giant hp 250/250 at (0.00,-4.80) tile Tile7", screen);
        Assert.Equal(1f, Time.timeScale);
        // The one Restart in this run is expected to leave adButtonClick at 1.
        Assert.Equal(1, DataController.instance.adButtonClick);
    }

    /// Fast turns X 1 into X 2; X 4 needs BuyNoAds.
    [Fact]
    public void FastDoublesSpeedAndX4OnlyWithoutAds()
    {
        Saved(1, Unit("Giant", "Tile7", 250));
        Play();
        Run("click Start", "wait 1", "click Fast");
        Assert.Contains("speed: X 2", Show());
        Run("click Fast");
        // Without BuyNoAds a second Fast click stays at X 2 and does not reach X 4.
        Assert.Contains("speed: X 2", Show());
        DataController.instance.BuyNoAds = true;
        Run("click Fast");
        Assert.Contains("speed: X 4", Show());
        Assert.Equal(0.25f, GameController.instance.gameSpeed);
    }

    /// Escape opens the back-to-main popup; No closes it; Yes goes Home to stage 0.
    [Fact]
    public void EscapeOpensTheBackToMainPopup()
    {
        Saved(3, Unit("Warrior", "Tile7", 100));
        Play();
        Run("key Escape");
        Assert.Contains("popup: GoToMain", Show());
        Run("click No");
        Assert.DoesNotContain("popup: GoToMain", Show());
        Run("key Escape", "click Yes", "wait 1");
        Assert.Contains("scene: Lobby", Show());
        Assert.Equal(0, DataController.instance.CurrentStageNumber);
    }
}
