/*
 * Describes a health pod as an item asset: designer-set fields are exposed through IItemable
 * properties, and several item traits are fixed in code instead of read from data. The pod is
 * always stackable, cannot be dropped or sold, and has no icon, color set or helper datas. It
 * never uses inventory overflow. Healing is described by a Fix multiplier and an optional stat,
 * read through PercentTotalHealthOrStatMultiplier and TryGetHealByStat.
 */
using System.Collections.Generic;
using FixedPointy;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.Serialization;
using LansaLix.Ares.SharedSOs;

namespace LansaLix.Ares
{
    public sealed class HealthPodData : BaseData, IItemable
    {
        [Header("Visuals")]
        [SerializeField]
        private AssetReference assetAddressLoot = null;

        public string NameKey           => healthPodName;
        public string DebugName         => "HealthPodData-" + name + " (" + NameKey + " " + Guid + ")";
        public string DescriptionKey    => description;
        public string FlavorTextKey     => flavorText;
        public string AssetAddressIcon  => string.Empty;

        public IReadOnlyList<ActionTagData> ActionTags      => actionTags;
        public bool CanDrop                                 => false;
        public RarityType Rarity                            => rarity;
        public bool IsStackable                             => true;
        /// <summary>
        /// Null-conditional, so an unassigned loot reference yields an empty string instead of
        /// throwing.
        /// </summary>
        public string AssetAddressLoot                      => assetAddressLoot?.AssetGUID ?? string.Empty;
        
        public EquipmentColorSetData GetColorSet()
        {
            return null;
        }
        
        /// <summary>
        /// Comes from the GetMaxStackSizeDefault extension called on this instance, not from a
        /// serialized value.
        /// </summary>
        public int MaxStackSize => this.GetMaxStackSizeDefault();
        public bool ShouldUseInventoryOverflow => false;

        public EntityType EntityType => EntityType.HealthPod;
        public IReadOnlyList<CharacterClassType> CharacterClassFilter
        {
            get
            {
                // Builds a new list on every read by unwrapping each serialized wrapper. Callers
                // get a separate copy they can hold, but repeated reads allocate.
                List<CharacterClassType> characterClasses = new List<CharacterClassType>();
                foreach (var characterClassTypeWrapper in characterClassFilter)
                {
                    characterClasses.Add(characterClassTypeWrapper.characterClassType);
                }
                return characterClasses;
            }
        }
        
        public IReadOnlyList<PlayerRecordCondition> RequiredPlayerRecordConditions => requiredPlayerRecordConditions;
        /// <summary>
        /// Converted from the serialized wrapper to Fix on each read, and defaults to zero.
        /// </summary>
        public Fix PercentTotalHealthOrStatMultiplier => percentTotalHealthOrStatMultiplier.ToFix();

        public bool TryGetHealByStat(out StatData value)
        {
            // Returns false and outputs null when no stat is assigned.
            bool result = healByStat != null;
            value = healByStat;
            return result;
        }
        public bool IsSellable => false;
        public IReadOnlyList<HelperData> AdditionalHelperDatas => System.Array.Empty<HelperData>();

        [Localize]
        [SerializeField]
        private string healthPodName = string.Empty;

        [Description]
        [Localize]
        [SerializeField]
        private string description = string.Empty;

        [Description, Localize]
        [SerializeField]
        private string flavorText = string.Empty;

        [SerializeField]
        private List<ActionTagData> actionTags = new List<ActionTagData>();

        [SerializeField]
        private RarityType rarity = RarityType.Common;

        [SerializeField]
        StatData healByStat;

        [SerializeField]
        private List<CharacterClassTypeWrapper> characterClassFilter = new List<CharacterClassTypeWrapper>();

        [SerializeField]
        private List<PlayerRecordCondition> requiredPlayerRecordConditions = new List<PlayerRecordCondition>();

        /// <summary>
        /// FormerlySerializedAs keeps values saved under the old name percentTotalHealth when
        /// assets load.
        /// </summary>
        [FormerlySerializedAs("percentTotalHealth")]
        [SerializeField]
        private FixWrapper percentTotalHealthOrStatMultiplier = FixWrapper.Zero;
    }
}
