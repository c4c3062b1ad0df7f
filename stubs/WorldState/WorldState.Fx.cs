// Stand-in for the simulation engine's world state (continued): the entity database, as the effects read it.
namespace LansaLix.Ares
{
    public sealed partial class WorldState
    {
        public EntityDB.IReadonly GetEntityDBRo() => entityDB;

        public partial interface IReadonly
        {
            EntityDB.IReadonly GetEntityDBRo();
        }
    }

    public sealed partial class WorldEngine
    {
        public partial interface IReadonly
        {
            WorldStateNavigation.IReadonly GetNavigationRo();
        }
    }
}
