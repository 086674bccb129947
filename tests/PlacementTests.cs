using my;
using Xunit;

public class PlacementTests : GameTest
{
    static int Coins => DataController.instance.EnemyCoin;
    static int Units => UnitController.instance.allianceUnitList.Count;

    /// Stage 0: Start waits for a placed unit and the hint's turn to "TOUCH!!"; the hint goes at battle start.
    [Fact]
    public void TutorialStartWaitsForAPlacedUnit()
    {
        Play();
        Run("click Start", "wait 1");
        Assert.Contains("state: Wait", Show());
        Run("drag Warrior Tile7", "click Start", "wait 1");
        Assert.Contains("state: Wait", Show());
        Run("wait 1");
        Assert.Contains("hint: TOUCH!!", Show());
        Run("click Start", "wait 1");
        string screen = Show();
        Assert.Contains("state: Fight", screen);
        Assert.DoesNotContain("hint:", screen);
    }

    /// Dragging an icon shows its status, buys the unit and stands it on the nearest tile; with no coins left nothing is bought.
    [Fact]
    public void DraggingAnIconBuysAndPlacesTheUnit()
    {
        Play();
        output.GetStringBuilder().Clear();
        Run("drag Warrior 0.4,-4.6");
        Assert.Contains("popup: StatusPopup job WARRIOR hp 100 damage 10 sword img_sword strong img_wizard, img_spearman weak img_archer, img_healer", output.ToString());
        Run("wait 1");
        string screen = Show();
        Assert.Equal(0, Coins);
        Assert.Contains("unit alliance Warrior hp 100/100 at (0.00,-4.80) tile Tile7", screen);
        Assert.Contains("tiles: Tile7 img_tile_new", screen);
        Assert.DoesNotContain("StatusPopup", screen);

        output.GetStringBuilder().Clear();
        Run("drag Warrior Tile6", "wait 1");
        Assert.DoesNotContain("popup:", output.ToString());
        Assert.Equal(1, Units);
        Assert.Contains("tiles: Tile7 img_tile_new", Show());
    }

    /// A locked (black) icon buys nothing even when its price is covered.
    [Fact]
    public void LockedIconBuysNothing()
    {
        Saved(3, Unit("Warrior", "Tile7", 100));
        Play();
        Run("drag Wizard Tile6", "wait 1");
        Assert.Equal(150, Coins);
        Assert.Equal(1, Units);
    }

    /// A new unit released in the enemy half or on the sell zone is refunded and its tile freed.
    [Fact]
    public void NewUnitReleasedAboveOrSoldIsRefunded()
    {
        Play();
        Run("drag Warrior 0,0", "wait 1");
        Assert.Equal(50, Coins);
        Assert.Equal(0, Units);

        Run("drag Warrior Tile7", "wait 1", "drag 0,-4.8 0,-9", "wait 1");
        Assert.Equal(50, Coins);
        Assert.Equal(0, Units);
        Assert.Contains("tiles: none", Show());
    }

    /// Placed units swap tiles when one is dropped on the other; a kept unit dropped in the enemy half moves to the nearest tile, unsold.
    [Fact]
    public void PlacedUnitsMoveAndSwap()
    {
        Saved(3, Unit("Warrior", "Tile7", 100), Unit("Archer", "Tile9", 60));
        Play();
        Run("drag 0,-4.8 Tile9", "wait 1");
        string screen = Show();
        Assert.Contains("unit alliance Warrior hp 100/100 at (4.00,-4.80) tile Tile9", screen);
        Assert.Contains("unit alliance Archer hp 60/60 at (0.00,-4.80) tile Tile7", screen);

        Run("drag 0,-4.8 -2,0", "wait 1");
        screen = Show();
        Assert.Contains("unit alliance Archer hp 60/60 at (-2.00,-3.30) tile Tile1", screen);
        Assert.Contains("tiles: Tile1 img_tile_kept, Tile9 img_tile_kept", screen);
        Assert.Equal(150, Coins);
    }

    /// A new unit dropped on a kept unit is refunded; dropped on a new one, it takes the tile and the other is refunded.
    [Fact]
    public void NewUnitDroppedOnAnOccupiedTile()
    {
        Saved(3, Unit("Warrior", "Tile7", 100));
        Play();
        Run("drag Archer Tile7", "wait 1");
        Assert.Equal(150, Coins);
        Assert.Equal(1, Units);

        Run("drag Archer Tile6", "wait 1", "drag Warrior Tile6", "wait 1");
        Assert.Equal(100, Coins);
        Assert.Contains("unit alliance Warrior hp 100/100 at (-2.00,-4.80) tile Tile6", Show());
        Assert.Equal(2, Units);
    }

    /// Back removes the units bought this stage and refunds them in Wait, and does nothing in a battle.
    [Fact]
    public void BackRefundsPlacedUnitsOnlyInWait()
    {
        Saved(3, Unit("Warrior", "Tile7", 100));
        Play();
        Run("drag Archer Tile6", "wait 1");
        Assert.Equal(90, Coins);
        Run("click Back", "wait 1");
        string screen = Show();
        Assert.Equal(150, Coins);
        Assert.Contains("tiles: Tile7 img_tile_kept", screen);
        Assert.Contains("unit alliance Warrior hp 100/100 at (0.00,-4.80) tile Tile7", screen);
        Assert.Equal(1, Units);

        Run("drag Archer Tile6", "wait 1", "click Start", "wait 1", "click Back", "wait 0.5");
        Assert.Contains("state: Fight", Show());
        Assert.Equal(2, Units);
        Assert.Equal(90, Coins);
    }
}
