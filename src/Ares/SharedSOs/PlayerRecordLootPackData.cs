/*
 * Defines a loot pack that carries a player-record variable and may be consumed when added to the
 * bag. Its inventory behavior is fixed in code rather than data: not stackable, stack size 1,
 * always routed to overflow, not droppable, not sellable and without a color set. The remaining
 * members read inspector fields, and CharacterClassFilter builds a fresh list of unwrapped class
 * types.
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

namespace LansaLix.Ares.SharedSOs
{
    public sealed class PlayerRecordLootPackData : BaseData, IItemable
    {
        public string NameKey => itemName;
        public string DebugName => $"PlayerRecordLootPackData-{name} ({NameKey} {Guid})";
        public string ItemTypeName => itemTypeName;
        public string DescriptionKey => description;
        public string FlavorTextKey => flavorText;
        public IReadOnlyList<ActionTagData> ActionTags => actionTags;
        public bool CanDrop => false;
        public string MessageOnOpen => messageOnOpen;

        /// <summary>
        /// An icon key that is not a string, or a missing reference, gives an empty string; the
        /// loot address uses the asset GUID instead.
        /// </summary>
        public string AssetAddressIcon => assetAddressIcon?.RuntimeKey as string ?? String.Empty;
        public string AssetAddressLoot => assetAddressLoot?.AssetGUID ?? String.Empty;
        public RarityType Rarity => rarity;
        public bool IsStackable => false;
        public int MaxStackSize => 1;
        /// <summary>
        /// Fixed to true for every pack; there is no field to turn it off.
        /// </summary>
        public bool ShouldUseInventoryOverflow => true;
        
        public EntityType EntityType => EntityType.PlayerRecordLootPack;

        public PlayerRecordVariableData GetPlayerRecord()
        {
            return playerRecord;
        }

        /// <summary>
        /// Only reports the serialized flag; nothing in this class consumes the pack.
        /// </summary>
        public bool GetWillAutoConsumeOnAddToBag()
        {
            return willAutoConsumeOnAddToBag;
        }

        public EquipmentColorSetData GetColorSet()
        {
            return null;
        }

        [SerializeField]
        private string itemName = string.Empty;
        [SerializeField]
        private string itemTypeName = string.Empty;
        [SerializeField, Description]
        private string description = string.Empty;
        [SerializeField, Description]
        private string flavorText = string.Empty;
        [SerializeField] private List<ActionTagData> actionTags = new List<ActionTagData>();
        
        [Header("Visuals")]
        [SerializeField] private AssetReference assetAddressLoot;
        [SerializeField] private AssetReferenceSprite assetAddressIcon;

        [SerializeField]
        private string messageOnOpen = string.Empty;
        [SerializeField] private RarityType rarity = RarityType.Common;

        [Header("Player Record Pack")]
        [SerializeField] private PlayerRecordVariableData playerRecord;
        [SerializeField] private bool willAutoConsumeOnAddToBag;

        /// <summary>
        /// Allocates a new list on every read, unwrapping each CharacterClassTypeWrapper in order.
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

        public bool IsSellable => false;

        public IReadOnlyList<HelperData> AdditionalHelperDatas => Array.Empty<HelperData>();
    }
}
