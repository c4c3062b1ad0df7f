// Stand-in for the simulation's tag of why a change happened (not rebuilt here): the values named
// in the tree.
namespace LansaLix.Ares
{
    public enum GameplayChangeContext
    {
        None = 0,
        NONE = None,
        Initialization,
        LevelUp,
        Respawn,
        StartOfCombatTurn,
        StatusEffectAdded,
    }
}
