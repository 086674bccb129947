/// <summary>
/// The game's own enums: the battle state, a unit's state, the placeable jobs and the pooled
/// objects. Job values index UnitController.units and Object values index GameController.objectPools.
/// </summary>
namespace Enum
{
    public enum Game
    {
        Wait = 0,
        Fight,
        Win,
        Fail
    }

    public enum UnitCase
    {
        Move,
        Fight,
        Dead
    }

    public enum Job
    {
        Warrior,
        Archer,
        Wizard,
        Giant,
        Healer,
        Horse,
        Shield,
        Catapult,
        Spearman,
        Musketeer,
        Wise,
        Golem,
        Bard,
        Ninja,
        Witch,
        BBBoy
    }

    public enum Object
    {
        Arrow,
        Magic,
        Stone,
        Bullet,
        Heal,
        Meteo,
        Ball = 7,
        Win = 10,
        Tomb,
        Flag
    }
}
