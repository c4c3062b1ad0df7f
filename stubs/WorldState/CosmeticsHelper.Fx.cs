// Stand-in for the simulation's cosmetics helpers (not rebuilt here): what a unit wears in a slot is the simulation's, and nothing is worn here.
using LansaLix.Ares.SharedSOs;
using LansaLix.SharedDataLoader;

namespace LansaLix.Ares
{
    public static partial class CosmeticsHelper
    {
        public static bool TryGetCosmeticInSlot(EntityHandle unit, CosmeticSlotType slot, InventoryDB.IReadonly inventoryDB, CharacterClassDB.IReadonly characterClassDB,
            AssetLibrary assetLibrary, out CosmeticData cosmeticData)
        {
            cosmeticData = null;
            return false;
        }
    }

    public static partial class AbilityDBHelper
    {
        /// <summary>
        /// Mutations are the simulation's; the ability's own targeting stands.
        /// </summary>
        public static TargetInfo.IReadonly GetTargetInfoDefaultOrMutation(AbilityData abilityData, EntityHandle caster, StatusEffectDB.IReadonly statusEffectDB, out bool isMutated)
        {
            isMutated = false;
            return abilityData.GetTargetInfo();
        }
    }
}
