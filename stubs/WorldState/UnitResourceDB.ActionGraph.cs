// Stand-in for the simulation engine's unit resource database (not rebuilt here): the reads of the
// action-graph nodes. Nothing here grants resources, so every unit has none.
namespace LansaLix.Ares
{
    public sealed partial class UnitResourceDB : UnitResourceDB.IReadonly
    {
        public int GetResourceCount(EntityHandle unit, ResourceType resourceType) => 0;

        public partial interface IReadonly
        {
            int GetResourceCount(EntityHandle unit, ResourceType resourceType);
        }
    }
}
