// Stand-in for the simulation engine's interfaces of a world-state system (not rebuilt here).
namespace LansaLix.Ares
{
    public interface IWorldStateSystem
    {
    }

    public interface IWorldStateSystemReadonly
    {
    }
}
