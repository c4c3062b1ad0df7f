// Stand-in for the simulation engine's database of the data objects entities are made from (not
// rebuilt here): the reads of the action-graph nodes. Nothing here creates entities, so it holds none.
namespace LansaLix.Ares
{
    public sealed partial class ScriptableObjectDB : ScriptableObjectDB.IReadonly
    {
        public bool TryGetGuid(EntityHandle entity, out string guid, bool expectToFind)
        {
            guid = null;
            return false;
        }

        public partial interface IReadonly
        {
            bool TryGetGuid(EntityHandle entity, out string guid, bool expectToFind);
        }
    }
}
