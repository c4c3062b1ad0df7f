// Stand-in for the simulation's ScriptableObjectDB (not rebuilt here): the guid of the authored data
// each entity was made from.
using System.Collections.Generic;

namespace LansaLix.Ares
{
    public sealed partial class ScriptableObjectDB : ScriptableObjectDB.IReadonly
    {
        private readonly Dictionary<EntityHandle, string> guids = new Dictionary<EntityHandle, string>();

        public void SetGuid(EntityHandle entity, string guid) => guids[entity] = guid;

        public void Remove(EntityHandle entity) => guids.Remove(entity);

        public bool TryGetGuid(EntityHandle entity, out string guid, bool expectToFind = true) => guids.TryGetValue(entity, out guid);

        public partial interface IReadonly
        {
            bool TryGetGuid(EntityHandle entity, out string guid, bool expectToFind = true);
        }
    }
}
