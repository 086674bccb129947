/*
 * Boots the player to the Lobby, then checks that Play opens the Game scene at stage 1 in Wait,
 * with 50 coins and one enemy unit per entry of the first stage's enemy list.
 */
using my;
using Xunit;

public class StartTests : GameTest
{
    [Fact]
    public void BootReachesTheLobbyAndPlayOpensStageOne()
    {
        Boot();
        Assert.Contains("Player Connected", output.ToString());
        Assert.Contains("scene: Lobby", Show());

        Run("click Play", "wait 3");
        string screen = Show();
        Assert.Contains("scene: Game", screen);
        Assert.Contains("state: Wait", screen);
        Assert.Contains("stage: 1", screen);
        Assert.Contains("coin: 50", screen);
        Assert.Equal(UnitController.instance.stages[0].enemy.Length, UnitController.instance.enemyUnitList.Count);
    }
}
