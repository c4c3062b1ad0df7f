/*
 * Describes a stackable health pod item as serialized asset data: localization keys, rarity,
 * action tags, a character class filter, required player-record conditions and a fixed-point heal
 * amount paired with an optional stat. Several item properties return constants instead of fields,
 * so a pod reports no drop, no sale, no icon, no color set, no overflow and EntityType.HealthPod.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using FixedPointy;
using UnityEngine.AddressableAssets;
using UnityEngine.Serialization;

namespace LansaLix.Ares.SharedSOs
{
    public sealed class HealthPodData : BaseData, IItemable
    {
        public string NameKey => healthPodName;

        /// <summary>
        /// Joins asset name, raw name key and Guid into a log string; NameKey is the key itself,
        /// not localized text.
        /// </summary>
        public string DebugName => "HealthPodData-" + name + " (" + NameKey + " " + Guid + ")";

        public string DescriptionKey => description;

        public string FlavorTextKey => flavorText;

        public string AssetAddressIcon => string.Empty;

        public IReadOnlyList<ActionTagData> ActionTags => actionTags;

        public bool CanDrop => false;

        public RarityType Rarity => rarity;

        public bool IsStackable => true;

        /// <summary>
        /// Yields the Addressables GUID of the loot asset, or an empty string when no reference is
        /// assigned.
        /// </summary>
        public string AssetAddressLoot => assetAddressLoot?.AssetGUID ?? string.Empty;

        [SerializeField]
        [Localize(false)]
        private string healthPodName = string.Empty;
        [Localize(false)]
        [Description]
        [SerializeField]
        private string description = string.Empty;
        [SerializeField]
        [Localize(false)]
        [Description]
        private string flavorText = string.Empty;
        [SerializeField]
        private List<ActionTagData> actionTags = new List<ActionTagData>();
        [SerializeField]
        private RarityType rarity = RarityType.Common;

        [SerializeField, Header("Visuals")]
        private AssetReference assetAddressLoot;

        public EquipmentColorSetData GetColorSet()
        {
            return null;
        }

        /// <summary>
        /// The stack limit comes from GetMaxStackSizeDefault rather than from a per-asset field.
        /// </summary>
        public int MaxStackSize => this.GetMaxStackSizeDefault();

        public bool ShouldUseInventoryOverflow => false;

        public EntityType EntityType => EntityType.HealthPod;

        [SerializeField]
        private List<CharacterClassTypeWrapper> characterClassFilter = new List<CharacterClassTypeWrapper>();

        public IReadOnlyList<CharacterClassType> CharacterClassFilter
        {
            // Unwraps each serialized wrapper into a new list on every read, so each access
            // allocates; an empty filter yields an empty list.
            get
            {
                var characterClassTypes = new List<CharacterClassType>();
                foreach (var classTypeWrapper in characterClassFilter)
                {
                    characterClassTypes.Add(classTypeWrapper.characterClassType);
                }

                return characterClassTypes;
            }
        }

        [SerializeField]
        private List<PlayerRecordCondition> requiredPlayerRecordConditions = new List<PlayerRecordCondition>();

        public IReadOnlyList<PlayerRecordCondition> RequiredPlayerRecordConditions => requiredPlayerRecordConditions;

        /// <summary>
        /// FormerlySerializedAs lets assets saved under the old field name percentTotalHealth still
        /// load into this field.
        /// </summary>
        [SerializeField, FormerlySerializedAs("percentTotalHealth")]
        private FixWrapper percentTotalHealthOrStatMultiplier = FixWrapper.Zero;

        [SerializeField]
        private StatData healByStat;

        public Fix PercentTotalHealthOrStatMultiplier => percentTotalHealthOrStatMultiplier.ToFix();

        /// <summary>
        /// Reports whether a heal-by stat is assigned; value receives the field even when it is
        /// null, so the return value decides.
        /// </summary>
        public bool TryGetHealByStat(out StatData value)
        {
            var found = healByStat != null;
            value = healByStat;
            return found;
        }

        public bool IsSellable => false;
        public IReadOnlyList<HelperData> AdditionalHelperDatas => Array.Empty<HelperData>();
    }
}
