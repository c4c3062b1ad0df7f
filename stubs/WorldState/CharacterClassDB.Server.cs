// Stand-in for the simulation's CharacterClassDB (continued; not rebuilt here): the class a unit is
// registered with and the class to give back after a daily challenge.
using System.Collections.Generic;

namespace LansaLix.Ares
{
    public sealed partial class CharacterClassDB
    {
        private readonly Dictionary<EntityHandle, string> classIdsForDailyChallengeRestoration = new Dictionary<EntityHandle, string>();

        /// <summary>
        /// A registered unit has no class until one is set.
        /// </summary>
        public void RegisterEntity(EntityHandle unit) => characterClassDataIds[unit] = null;

        public void SetCharacterClass(EntityHandle unit, CharacterClassData characterClassData) => SetCharacterClassDataId(unit, characterClassData.Guid);

        public void SetCharacterClassForDailyChallengeRestoration(EntityHandle unit, string characterClassDataId) => classIdsForDailyChallengeRestoration[unit] = characterClassDataId;

        public bool TryGetCharacterClassIdForDailyChallengeRestoration(EntityHandle unit, out string characterClassDataId, bool noErrorIfMissing)
        {
            return classIdsForDailyChallengeRestoration.TryGetValue(unit, out characterClassDataId) && !string.IsNullOrEmpty(characterClassDataId);
        }

        public partial interface IReadonly
        {
            bool TryGetCharacterClassIdForDailyChallengeRestoration(EntityHandle unit, out string characterClassDataId, bool noErrorIfMissing);
        }
    }
}
