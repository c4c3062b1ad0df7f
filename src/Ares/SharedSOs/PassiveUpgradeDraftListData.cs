/*
 * Serialized draft-pool data for passive upgrades. A list asset groups entries under one rarity
 * and one required character class. Each entry names a status effect plus the other status effects
 * it lists as required matches. A rarity boost resolves a stored status-effect id through an
 * AssetLibrary to report a replacement rarity. Every member is a read-only accessor over an
 * inspector-set field, except TryGetReplacement, which does a lookup.
 */
using System.Collections.Generic;
using LansaLix.SharedDataLoader;
using UnityEngine;

namespace LansaLix.Ares.SharedSOs
{
    public sealed class PassiveUpgradeDraftListData : BaseData
    {
        public RarityType Rarity => rarity;
        public CharacterClassType RequiredCharacterClassType => requiredCharacterClassType;
        public IReadOnlyList<PassiveUpgradeDraftEntryData> Items => items;
        [SerializeField]
        private RarityType rarity;
        [SerializeField]
        private CharacterClassType requiredCharacterClassType;
        [SerializeField]
        private List<PassiveUpgradeDraftEntryData> items = new List<PassiveUpgradeDraftEntryData>();

    }

    [System.Serializable]
    public sealed class PassiveUpgradeDraftEntryData
    {
        public StatusEffectData StatusEffectData => statusEffectData;
        public IReadOnlyList<StatusEffectData> RequiredMatchingStatusEffects => requiredMatchingStatusEffects;
        [SerializeField]
        [AssertNotNull]
        private StatusEffectData statusEffectData;
        [SerializeField]
        private List<StatusEffectData> requiredMatchingStatusEffects = new List<StatusEffectData>();
    }

    [System.Serializable]
    public sealed class PassiveUpgradeRarityBoost
    {
        /// <summary>
        /// Succeeds only when the stored id is non-empty and assetLibrary resolves it; then value
        /// is boostedRarity and requiredStatusEffect is the resolved asset. In every other case the
        /// outs stay RarityType.None and null and the result is false, so callers can read the outs
        /// without checking them first.
        /// </summary>
        public bool TryGetReplacement(out RarityType value, out StatusEffectData requiredStatusEffect, AssetLibrary assetLibrary)
        {
            bool returnValue = false;
            
            value = RarityType.None;
            requiredStatusEffect = null;
            if (string.IsNullOrEmpty(requiredStatusEffectDataId) == false)
            {
                StatusEffectData statusEffectData;
                if (assetLibrary.TryGetData(requiredStatusEffectDataId, out statusEffectData, true)) 
                {
                    value = boostedRarity;
                    requiredStatusEffect = statusEffectData;
                
                    returnValue = true;
                }
            }
            
            return returnValue;
        }
        
        [SerializeField]
        [ScriptableObjectToGuid("Required Status Effect", typeof(StatusEffectData))]
        [AssertNotNull]
        private string requiredStatusEffectDataId = string.Empty;

        [SerializeField]
        private RarityType boostedRarity;

    }
}
