/*
 * Describes a loot item tied to a PlayerRecordVariableData, with a message string for opening and
 * a flag for consuming it as it enters the bag. It implements IItemable like other items but fixes
 * most inventory behaviour: one per slot, never stackable, droppable or sellable, always routed to
 * overflow, and without a color set or helper data.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AddressableAssets;

namespace LansaLix.Ares
{
    public sealed class PlayerRecordLootPackData : BaseData, IItemable
    {
        public string NameKey => itemName;
        public string DebugName => "PlayerRecordLootPackData-" + name + " (" + NameKey + " " + Guid + ")";
        public string ItemTypeName => itemTypeName;
        public string DescriptionKey => description;
        public string FlavorTextKey => flavorText;
        public IReadOnlyList<ActionTagData> ActionTags => actionTags;
        public bool CanDrop => false;
        public string MessageOnOpen => messageOnOpen;

        [SerializeField]
        private string itemName = string.Empty;

        [SerializeField]
        private string itemTypeName = string.Empty;

        [SerializeField]
        [Description]
        private string description = string.Empty;

        [SerializeField]
        [Description]
        private string flavorText = string.Empty;

        [SerializeField]
        private List<ActionTagData> actionTags = new List<ActionTagData>();

        [SerializeField]
        private string messageOnOpen = string.Empty;

        [Header("Visuals")]
        [SerializeField]
        private AssetReference assetAddressLoot;
        [SerializeField]
        private AssetReferenceSprite assetAddressIcon;


        /// <summary>
        /// GetPlayerRecord returns this reference as assigned, so it is null when none is set.
        /// </summary>
        [Header("Player Record Pack")]
        [SerializeField]
        private PlayerRecordVariableData playerRecord;

        /// <summary>
        /// Only stored here; GetWillAutoConsumeOnAddToBag exposes it and nothing in this class acts
        /// on it.
        /// </summary>
        [SerializeField]
        private bool willAutoConsumeOnAddToBag = false;

        [SerializeField]
        private RarityType rarity = RarityType.Common;

        [SerializeField]
        private List<CharacterClassTypeWrapper> characterClassFilter = new List<CharacterClassTypeWrapper>();

        [SerializeField]
        private List<PlayerRecordCondition> requiredPlayerRecordConditions = new List<PlayerRecordCondition>();

        /// <summary>
        /// A RuntimeKey that isn't a string and a missing reference both give an empty string.
        /// </summary>
        public string AssetAddressIcon => assetAddressIcon?.RuntimeKey as string ?? string.Empty;
        public string AssetAddressLoot => assetAddressLoot?.AssetGUID ?? string.Empty;
        public RarityType Rarity => rarity;
        public bool IsStackable => false;
        public int MaxStackSize => 1;
        /// <summary>
        /// Reports true for every pack, unlike PlainItemData where a serialized flag decides this.
        /// </summary>
        public bool ShouldUseInventoryOverflow => true;

        public EntityType EntityType => EntityType.PlayerRecordLootPack;

        public PlayerRecordVariableData GetPlayerRecord()
        {
            return playerRecord;
        }
        public bool GetWillAutoConsumeOnAddToBag()
        {
            return willAutoConsumeOnAddToBag;
        }

        public EquipmentColorSetData GetColorSet()
        {
            return null;
        }
        /// <summary>
        /// Returns a fresh list on each read, unwrapping every wrapper in order; an empty filter
        /// gives an empty list.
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
        /// No pack can be sold, whatever its rarity or other settings.
        /// </summary>
        public bool IsSellable => false;

        public IReadOnlyList<HelperData> AdditionalHelperDatas => Array.Empty<HelperData>();
    }
}
