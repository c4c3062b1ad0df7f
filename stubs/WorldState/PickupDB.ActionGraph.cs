// Stand-in for the simulation engine's pickup database (not rebuilt here): the reads of the
// action-graph nodes. Nothing here spawns pickups, so it holds none.
namespace LansaLix.Ares
{
    public sealed partial class PickupDB : PickupDB.IReadonly
    {
        public bool GetHasEntity(EntityHandle pickup) => false;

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
