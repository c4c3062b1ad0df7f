/*
 * Holds serialized replacement name, description and art keys for an ability, plus a guid and
 * rarity copied from an AbilityData, so the override can serve the naming, description, guid and
 * rarity interfaces. SetRarityAndGuid has to run first, or Guid is empty and Rarity is the enum
 * default.
 */
using System;
using UnityEngine;
using UnityEngine.AddressableAssets;

namespace LansaLix.Ares
{
    [Serializable]
    public class AbilityDataVisualStateOverride : IDescribeable, INameable, IGuid, IRarity
    {
        [SerializeField, Localize(false)]
        private string abilityNameOverride = string.Empty;
        [SerializeField, Localize(false), Description]
        private string descriptionOverride = string.Empty;

        [SerializeField] private AssetReferenceSprite assetAddressArtOverride = null;
        [SerializeField] private AssetReferenceSprite assetAddressArtLargeOverride = null;

        [ScriptableObjectToGuid(typeof(StatusEffectData))]
        [SerializeField]
        private string overrideRequiredStatusEffect;

        /// <summary>
        /// This field has no SerializeField, so it holds only what SetRarityAndGuid wrote during
        /// the current session.
        /// </summary>
        private string id = String.Empty;

        private RarityType rarity;

        public void SetRarityAndGuid(AbilityData abilityData)
        {
            rarity = abilityData.Rarity;
            id = abilityData.Guid;
        }

        public string NameKey => abilityNameOverride;
        public string DescriptionKey => descriptionOverride;
        /// <summary>
        /// Yields an empty string when no sprite reference is assigned or its runtime key is not a
        /// string.
        /// </summary>
        public string AssetAddressIconOverride => assetAddressArtOverride?.RuntimeKey as string ?? string.Empty;
        public string AssetAddressIconLargeOverride => assetAddressArtLargeOverride?.RuntimeKey as string ?? string.Empty;
        public string OverrideRequiredStatusEffect => overrideRequiredStatusEffect;
        public string Guid => id;
        public RarityType Rarity => rarity;
    }
}
