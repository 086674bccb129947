/*
 * Tests single combat rules by placing units by hand. Lay builds a stage from saved units and
 * collects the spawned Enemy and Alliance components. Freeze and Put pin enemies to chosen spots.
 * Until advances the game in 0.05-second waits until a condition holds. The assertions then read
 * hp, attack, targets and the active effect objects attached under each unit.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class CombatTests : GameTest
{
    /// <summary>
    /// Filled by Lay in the order of UnitController's lists, so an index such as foes[1] always
    /// names the same unit for a given stage.
    /// </summary>
    Enemy[] foes;
    Alliance[] team;

    // Saved units at a stage, then Play; foes and team in the game's spawn order.
    void Lay(int stage, params AllianceModel[] units)
    {
        Saved(stage, units);
        Play();
        foes = UnitController.instance.enemyUnitList.Select(u => u.GetComponent<Enemy>()).ToArray();
        team = UnitController.instance.allianceUnitList.Select(u => u.GetComponent<Alliance>()).ToArray();
    }

    void Freeze()
    {
        // Zero movingSpeed keeps enemies where Put left them, so the distances each test relies on
        // hold.
        foreach (Enemy e in foes) e.status.movingSpeed = 0;
    }

    static void Put(Component c, float x, float y) => c.transform.position = new Vector3(x, y, y);

    /// <summary>
    /// Joins the names of active children only; effect objects such as Skull(Clone) appear here.
    /// </summary>
    static string Kids(Component c) => string.Join(",", c.transform.Cast<Transform>().Where(t => t.gameObject.activeSelf).Select(t => t.name));

    void Until(System.Func<bool> done)
    {
        // Runs at most 300 steps of 0.05 s, which is 15 seconds of game time, and fails if done
        // still returns false.
        for (int i = 0; i < 300 && !done(); i++) Run("wait 0.05");
        Assert.True(done());
    }

    [Fact]
    public void WizardShotDealsCounterDamageAndSplashesHalfOnNeighbours()
    {
        Lay(11, Unit("Wizard", "Tile7", 60));
        Enemy giant = foes[0], warrior = foes[1];
        Freeze();
        Put(warrior, 0, 2.5f);
        Put(giant, 0.7f, 2.8f);
        Run("click Start");
        Until(() => warrior.status.currentHp < 100);
        // The warrior at (0,2.5) takes 60 from the direct shot, while the giant, about 0.76 away,
        // loses 7.5.
        Assert.Equal(40f, warrior.status.currentHp);
        Assert.Equal(242.5f, giant.status.currentHp);
        Until(() => warrior.status.currentHp <= 0);
        Until(() => giant.status.currentHp < 235);
        // Once the warrior falls, the giant is hit directly: 242.5 minus 22.5 gives 220.
        Assert.Equal(220f, giant.status.currentHp);
    }

    [Fact]
    public void WiseGathersThenDropsMeteorsThatSplashTheirOwnTarget()
    {
        Lay(35, Unit("Wise", "Tile7", 80));
        Enemy golem = foes[0], warrior = foes[1];
        Freeze();
        Put(golem, -0.5f, 2);
        Put(warrior, 0.5f, 2);
        Run("click Start", "wait 1.5");
        Assert.Contains("Gather(Clone)", Kids(team[0]));
        Assert.Equal(-4.8f, team[0].transform.position.y, 3);
        Until(() => golem.status.currentHp < 300);
        // The golem falls from 300 to 210, and the warrior 1 unit beside it loses 7.5.
        Assert.Equal(210f, golem.status.currentHp);
        Assert.Equal(92.5f, warrior.status.currentHp);
        Assert.Contains("MeteoHit(Clone)", Kids(golem));
        Assert.Contains("MeteoHit(Clone)", Kids(warrior));
    }

    [Fact]
    public void HealerHealsBardBuffsAndWitchRaisesSkulls()
    {
        Lay(42, Unit("Warrior", "Tile7", 50), Unit("Healer", "Tile12", 60), Unit("Bard", "Tile2", 80), Unit("Witch", "Tile6", 120));
        Alliance warrior = team[0], bard = team[2], witch = team[3];
        warrior.status.movingSpeed = witch.status.movingSpeed = 0;
        Freeze();
        Run("click Start", "wait 2.7");
        Assert.Equal(60f, warrior.status.currentHp);
        Assert.Equal(15f, warrior.status.attack);
        Assert.Equal(7.5f, bard.status.attack);
        Assert.Equal(20f, witch.status.attack);
        Assert.Contains("HealEffect(Clone)", Kids(warrior));
        Assert.Contains("Buff(Clone)", Kids(warrior));
        Assert.Equal(2, Kids(witch).Split(',').Count(n => n == "Skull(Clone)"));
        Run("wait 7");
        // Seven more seconds add no skull, so the count stays at 2.
        Assert.Equal(2, Kids(witch).Split(',').Count(n => n == "Skull(Clone)"));
    }

    [Fact]
    public void GolemTauntsNearEnemiesButNotNinjaOrHealerAndNinjaGoesForTheHighest()
    {
        Lay(43, Unit("Golem", "Tile5", 300), Unit("Ninja", "Tile9", 100));
        Enemy ninja = foes[1], warrior = foes[2], healer = foes[7];
        Put(warrior, 0.5f, -3);
        Put(ninja, -2, -3);
        Put(healer, -3, -2);
        Run("click Start", "wait 1.5");
        Assert.Contains("ComeOn(Clone)", Kids(team[0]));
        Assert.Contains("Angry(Clone)", Kids(warrior));
        // Its x has dropped from 0.5, so the taunt has moved it.
        Assert.True(warrior.transform.position.x < 0.3f);
        Assert.DoesNotContain("Angry", Kids(ninja) + Kids(healer));
        // The Ninja's target sits at the highest y of all foes.
        Assert.Equal(foes.Max(e => e.transform.position.y), team[1].characterPattern.target.transform.position.y);
    }

    [Fact]
    public void CatapultsSkipEnemiesWithinOneUnitAndWaitWhenAllAreThatClose()
    {
        Lay(29, Unit("Catapult", "Tile7", 100), Unit("Catapult", "Tile2", 100));
        Enemy musketeer = foes[0], catapult = foes[1], healer = foes[2];
        Put(catapult, 0, -4.05f);
        Put(musketeer, -0.5f, -5.5f);
        Put(healer, 0.6f, -5.5f);
        Run("click Start", "wait 1.1");
        // Tile7 is at (0,-4.8), so the enemy catapult (0.75 away), musketeer (0.86) and healer
        // (0.92) are all within one unit, and the first catapult has no target.
        Assert.Null(team[0].characterPattern.target);
        Assert.Null(catapult.characterPattern.target);
        Assert.Same(musketeer.gameObject, team[1].characterPattern.target);
        Run("wait 2");
        // Two more seconds without a target must neither throw nor end the fight.
        Assert.DoesNotContain("Exception", output.ToString());
        Assert.Contains("state: Fight", Show());
    }

    [Fact]
    public void ObstaclesLetUnitsThroughWhilePlacingAndBlockInTheFight()
    {
        Lay(1, Unit("Warrior", "Tile7", 100));
        CircleCollider2D[] rocks = MapController.instance.obstacle.Select(o => o.GetComponent<CircleCollider2D>()).ToArray();
        Assert.Equal(2, rocks.Length);
        // The colliders stay off before Start and are turned on once the fight runs.
        Assert.All(rocks, c => Assert.False(c.enabled));
        Run("click Start", "wait 1");
        Assert.All(rocks, c => Assert.True(c.enabled));
    }
}
