// Stand-in for the simulation engine's world state (continued): the navigation, as the effects read it.
namespace LansaLix.Ares
{
    public sealed partial class WorldEngine
    {
        public partial interface IReadonly
        {
            WorldStateNavigation.IReadonly GetNavigationRo();
        }
    }
}
