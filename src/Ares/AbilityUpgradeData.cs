/*
 * An upgrade entry that wraps a status effect. Its name key, description key and both icon
 * addresses all come from that status effect, and each one falls back to an empty string when no
 * effect is assigned. Rarity, the unlock requirement and the duplicates flag are its own
 * serialized values. Every setter goes through EditorOnlySetter.Set.
 */
using System;
using UnityEngine;
using LansaLix;

namespace LansaLix.Ares
{
    public class AbilityUpgradeData : BaseData, INameable, IDescribeable, IRarity, IAssetAddressIcon, IAssetAddressIconLarge
    {
        [SerializeField, AssertNotNull]
        private StatusEffectData statusEffect;

        [SerializeField] private RarityType rarity;
        [SerializeField] private StatusEffectData statusEffectRequiredToUnlock;
        [SerializeField] private bool allowDuplicates;

        public StatusEffectData StatusEffect
        {
            get => statusEffect;
            set => EditorOnlySetter.Set(ref statusEffect, value);
        }

        public RarityType Rarity
        {
            get => rarity;
            set => EditorOnlySetter.Set(ref rarity, value);
        }

        public StatusEffectData StatusEffectRequiredToUnlock
        {
            get => statusEffectRequiredToUnlock;
            set => EditorOnlySetter.Set(ref statusEffectRequiredToUnlock, value);
        }

        public bool AllowDuplicates
        {
            get => allowDuplicates;
            set => EditorOnlySetter.Set(ref allowDuplicates, value);
        }

        /// <summary>
        /// The null checks mean an unassigned statusEffect yields empty strings instead of
        /// throwing, even though the field is marked AssertNotNull.
        /// </summary>
        public string NameKey => statusEffect != null ? statusEffect.NameKey : string.Empty;
        public string DebugName => $"{nameof(AbilityUpgradeData)}-{name} ({NameKey} {Guid})";
        public string DescriptionKey => statusEffect != null ? statusEffect.DescriptionKey : string.Empty;
        public string AssetAddressIcon => statusEffect != null ? statusEffect.AssetAddressIcon : string.Empty;
        public string AssetAddressIconLarge => statusEffect != null ? statusEffect.AssetAddressIconLarge : string.Empty;
    }
}
