// Stand-in for the client's world connection (no world server or simulation here): the navigation the client's simulation moves units on, and whether the world joined is a run being resumed (never: the stand-in world is joined fresh).
namespace LansaLix.Ares
{
    public sealed partial class WorldClient
    {
        public WorldStateNavigation.IReadonly GetNavigationRo() => worldEngine.GetNavigationRo();

        public bool GetIsResumingRun() => false;

        public partial interface IReadonly
        {
            WorldStateNavigation.IReadonly GetNavigationRo();
        }
    }
}
