/*
 * Describes a plain item as serialized settings read through IItemable: localization keys, action
 * tags, stack and overflow flags, loot and icon asset keys, rarity, class and player-record
 * filters, and sell multipliers. Several members are fixed: these items can't be dropped, have no
 * color set, add no helper data and report EntityType.PlainItem.
 */
using System;
using System.Collections.Generic;
using FixedPointy;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.Serialization;

namespace LansaLix.Ares
{
    public sealed class PlainItemData : BaseData, IItemable
    {
        public string NameKey => itemName;
        public string DebugName => "PlainItemData-" + name + " (" + NameKey + " " + Guid + ")";
        public string DescriptionKey => description;
        public string FlavorTextKey => flavorText;
        public IReadOnlyList<ActionTagData> ActionTags => actionTags;
        public bool CanDrop => false;

        [SerializeField]
        private bool isQuestItem;

        [SerializeField]
        [Tooltip("If true, this item will not persist in a player's inventory, and will be pruned out when loading a character's data")]
        private bool isTemporaryRunItem;

        [Header("Stackable")]
        [SerializeField]
        private bool isStackable = false;

        /// <summary>
        /// Min(2) only limits inspector input, and the field is shown only while isStackable is
        /// true; MaxStackSize still guards the value when it is read.
        /// </summary>
        [SerializeField]
        [DisplayIfTrue(nameof(isStackable))]
        [Min(2)]
        private int maxStackSize = 99;

        [Header("Overflow")]
        [Tooltip("If there's no room in Bag, put this item in Overflow")]
        [SerializeField]
        private bool isOverflowItem = false;

        [SerializeField]
        [Localize]
        private string itemName = string.Empty;

        [SerializeField]
        [Description]
        [Localize]
        private string description = string.Empty;
        [SerializeField, Localize, Description]
        private string flavorText = string.Empty;
        [SerializeField]
        private List<ActionTagData> actionTags = new List<ActionTagData>();

        [Header("Visuals")]
        [SerializeField]
        private AssetReference assetAddressLoot;
        [SerializeField]
        private AssetReferenceSprite assetAddressIcon;


        [SerializeField]
        private RarityType rarity = RarityType.Common;

        [SerializeField]
        private List<CharacterClassTypeWrapper> characterClassFilter = new List<CharacterClassTypeWrapper>();

        [SerializeField]
        private List<PlayerRecordCondition> requiredPlayerRecordConditions = new List<PlayerRecordCondition>();

        /// <summary>
        /// Starts with one CurrencyMultiplier.Default entry, so a new item has a multiplier without
        /// any designer setup.
        /// </summary>
        [SerializeField]
        private List<CurrencyMultiplier> sellValueMultipliers = new List<CurrencyMultiplier>
        {
            CurrencyMultiplier.Default
        };

        /// <summary>
        /// RuntimeKey is cast with as, so a key that is not a string yields the empty string, just
        /// like a missing reference.
        /// </summary>
        public string AssetAddressIcon => assetAddressIcon?.RuntimeKey as string ?? string.Empty;
        public string AssetAddressLoot => assetAddressLoot?.AssetGUID ?? string.Empty;
        public RarityType Rarity => rarity;
        public bool IsStackable => isStackable;
        /// <summary>
        /// A non-stackable item reports 1 whatever maxStackSize holds; a stackable one reports
        /// maxStackSize clamped up to 1, so 99 gives 99 and a stored 0 or -5 gives 1.
        /// </summary>
        public int MaxStackSize => isStackable ? Math.Max(1, maxStackSize) : 1;
        public bool ShouldUseInventoryOverflow => isOverflowItem;
        public EntityType EntityType => EntityType.PlainItem;
        public EquipmentColorSetData GetColorSet()
        {
            return null;
        }

        public bool IsTemporaryRunItem => isTemporaryRunItem;
        /// <summary>
        /// Builds a new list on every read by unwrapping each wrapper's characterClassType in
        /// order; an empty filter gives an empty list, and changing the result does not touch the
        /// serialized data.
        /// </summary>
        public IReadOnlyList<CharacterClassType> CharacterClassFilter
        {
            get
            {
                var CharacterClasses = new List<CharacterClassType>();
                foreach (var characterClassType in characterClassFilter)
                {
                    CharacterClasses.Add(characterClassType.characterClassType);
                }
                return CharacterClasses;
            }
        }
        public IReadOnlyList<PlayerRecordCondition> RequiredPlayerRecordConditions => requiredPlayerRecordConditions;

        /// <summary>
        /// Quest items are never sellable; every other plain item is.
        /// </summary>
        public bool IsSellable => !isQuestItem;
        public IReadOnlyList<CurrencyMultiplier> SellValueMultipliers => sellValueMultipliers;
        public IReadOnlyList<HelperData> AdditionalHelperDatas => Array.Empty<HelperData>();
    }
}
