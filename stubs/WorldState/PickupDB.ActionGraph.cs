// Stand-in for the simulation engine's pickup database (not rebuilt here): the reads of the
// action-graph nodes. A pickup is an entity of the world of that type; who made it and the turns
// since are the simulation's and are not recorded here.
namespace LansaLix.Ares
{
    public sealed partial class PickupDB : PickupDB.IReadonly
    {
        private readonly EntityDB entityDB;

        public PickupDB(EntityDB setEntityDB)
        {
            entityDB = setEntityDB;
        }

        public bool GetHasEntity(EntityHandle pickup) => entityDB.GetHasEntity(pickup) && entityDB.GetEntityType(pickup) == EntityType.Pickup;

        public bool TryGetCreatorUnitHandle(EntityHandle pickup, out EntityHandle creatorUnit)
        {
            creatorUnit = EntityHandle.InvalidEntity;
            return false;
        }

        public bool TryGetTurnCountSinceSpawned(EntityHandle pickup, out int turnCount)
        {
            turnCount = 0;
            return false;
        }

        public partial interface IReadonly
        {
            bool GetHasEntity(EntityHandle pickup);
            bool TryGetCreatorUnitHandle(EntityHandle pickup, out EntityHandle creatorUnit);
            bool TryGetTurnCountSinceSpawned(EntityHandle pickup, out int turnCount);
        }
    }
}
