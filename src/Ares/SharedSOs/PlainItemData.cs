/*
 * Defines a plain inventory item that is never droppable and has no color set. It serves
 * localization keys, icon and loot addresses, rarity, stacking rules, overflow placement, class
 * and player-record restrictions, and sell multipliers. Most members read inspector fields
 * directly; MaxStackSize and CharacterClassFilter derive their values, and IsSellable is the
 * inverse of the quest-item flag.
 */
using System;
using System.Collections.Generic;
using LansaLix.Ares;
using LansaLix.SharedDataLoader;
using UnityEngine.AddressableAssets;
using UnityEngine.ResourceManagement.ResourceLocations;
using UnityEngine.Serialization;
using Tooltip = UnityEngine.TooltipAttribute;
using Space = UnityEngine.SpaceAttribute;
using Header = UnityEngine.HeaderAttribute;
using Range = UnityEngine.RangeAttribute;
using DisplayIf = DisplayIfTrueAttribute;

namespace LansaLix.Ares.SharedSOs
{
    public sealed class PlainItemData : BaseData, IItemable, ISellable
    {
        public string NameKey => itemName;
        public string DebugName => $"PlainItemData-{name} ({NameKey} {Guid})";
        public string DescriptionKey => description;
        public string FlavorTextKey => flavorText;
        public IReadOnlyList<ActionTagData> ActionTags => actionTags;
        public bool CanDrop => false;

        /// <summary>
        /// RuntimeKey is cast with as, so a key that is not a string, or a missing reference, gives
        /// an empty string; the loot address below uses the GUID instead.
        /// </summary>
        public string AssetAddressIcon => assetAddressIcon?.RuntimeKey as string ?? String.Empty;
        public string AssetAddressLoot => assetAddressLoot?.AssetGUID ?? String.Empty;
        public RarityType Rarity => rarity;
        public bool IsStackable => isStackable;
        /// <summary>
        /// Non-stackable items report 1; stackable ones clamp the stored value to at least 1, so 99
        /// stays 99 and 0 becomes 1, since the inspector Min(2) only limits what the inspector lets
        /// you enter.
        /// </summary>
        public int MaxStackSize
        {
            get
            {
                if (!isStackable)
                {
                    return 1;
                }
                return Math.Max(1, maxStackSize);
            }
        }
        public bool ShouldUseInventoryOverflow => isOverflowItem;

        public EntityType EntityType => EntityType.PlainItem;

        public EquipmentColorSetData GetColorSet()
        {
            return null;
        }
        
        public bool IsTemporaryRunItem => isTemporaryRunItem;

        [SerializeField, Localize(isSharedData: false)]
        private string itemName = string.Empty;
        [SerializeField, Localize(isSharedData: false), Description]
        private string description = string.Empty;
        [SerializeField, Localize(isSharedData: false), Description]
        private string flavorText = string.Empty;
        [SerializeField] private List<ActionTagData> actionTags = new List<ActionTagData>();
        [SerializeField] private bool isQuestItem;
        [Tooltip("If true, this item will not persist in a player's inventory, and will be pruned out when loading a character's data")]
        [SerializeField] private bool isTemporaryRunItem;
        
        [Header("Visuals")]
        [SerializeField] private AssetReference assetAddressLoot;
        [SerializeField] private AssetReferenceSprite assetAddressIcon;
        
        [SerializeField] private RarityType rarity = RarityType.Common;
        
        [Header("Stackable")]
        [SerializeField] private bool isStackable;
        /// <summary>
        /// Shown in the inspector only when isStackable is set, and MaxStackSize ignores it when
        /// isStackable is false.
        /// </summary>
        [SerializeField, DisplayIf(nameof(isStackable)), Min(2)] private int maxStackSize = 99;
        
        [Header("Overflow"), Tooltip("If there's no room in Bag, put this item in Overflow")]
        [SerializeField] private bool isOverflowItem;

        /// <summary>
        /// Builds a new list on every read by unwrapping each CharacterClassTypeWrapper in order,
        /// so callers get a copy they may keep but each access allocates.
        /// </summary>
        public IReadOnlyList<CharacterClassType> CharacterClassFilter
        {
            get
            {
                var list = new List<CharacterClassType>();
                foreach (var classFilter in characterClassFilter)
                {
                    list.Add(classFilter.characterClassType);
                }

                return list;
            }
        } 
        
        [SerializeField] private List<CharacterClassTypeWrapper> characterClassFilter = new List<CharacterClassTypeWrapper>();
        public IReadOnlyList<PlayerRecordCondition> RequiredPlayerRecordConditions => requiredPlayerRecordConditions;
        [SerializeField] private List<PlayerRecordCondition> requiredPlayerRecordConditions = new List<PlayerRecordCondition>();
        
        /// <summary>
        /// Sellability depends on nothing but the quest-item flag.
        /// </summary>
        public bool IsSellable => !isQuestItem;
        /// <summary>
        /// Defaults to one entry holding CurrencyMultiplier.Default.
        /// </summary>
        [SerializeField] private List<CurrencyMultiplier> sellValueMultipliers = new List<CurrencyMultiplier> { CurrencyMultiplier.Default };
        public IReadOnlyList<CurrencyMultiplier> SellValueMultipliers => sellValueMultipliers;

        public IReadOnlyList<HelperData> AdditionalHelperDatas => Array.Empty<HelperData>();
    }
}
