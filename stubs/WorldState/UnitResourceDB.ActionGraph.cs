// Stand-in for the simulation engine's unit resource database (not rebuilt here): the reads of the
// action-graph nodes, answered from the resources set.
namespace LansaLix.Ares
{
    public sealed partial class UnitResourceDB : UnitResourceDB.IReadonly
    {
        public int GetResourceCount(EntityHandle unit, ResourceType resourceType) => resources.TryGetValue((unit, resourceType), out int value) ? value : 0;

        public partial interface IReadonly
        {
            int GetResourceCount(EntityHandle unit, ResourceType resourceType);
        }
    }
}
