// Stand-in for the simulation's CharacterClassDB (not rebuilt here): the character class each
// player unit plays.
using System.Collections.Generic;

namespace LansaLix.Ares
{
    public sealed partial class CharacterClassDB : CharacterClassDB.IReadonly
    {
        private readonly Dictionary<EntityHandle, string> characterClassDataIds = new Dictionary<EntityHandle, string>();

        public void SetCharacterClassDataId(EntityHandle unit, string characterClassDataId) => characterClassDataIds[unit] = characterClassDataId;

        public bool GetHasEntity(EntityHandle unit) => characterClassDataIds.ContainsKey(unit);

        public bool TryGetCharacterClassDataId(EntityHandle unit, out string characterClassDataId, bool expectToFind = true) => characterClassDataIds.TryGetValue(unit, out characterClassDataId);

        public partial interface IReadonly
        {
            bool GetHasEntity(EntityHandle unit);
            bool TryGetCharacterClassDataId(EntityHandle unit, out string characterClassDataId, bool expectToFind = true);
        }
    }
}
