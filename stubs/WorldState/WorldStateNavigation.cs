// Stand-in for the simulation's navigation over the world's navmesh (not rebuilt here).
namespace LansaLix.Ares
{
    public sealed partial class WorldStateNavigation : WorldStateNavigation.IReadonly
    {
        public partial interface IReadonly
        {
        }
    }
}
