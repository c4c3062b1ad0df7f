/*
 * Describes a currency as serialized item data: name keys, rarity, currency type, a base amount
 * before multipliers, a loot VFX reference and class and player record filters. It implements the
 * item and lootable interfaces but reports itself as stackable, not droppable, not sellable and of
 * the Currency entity type, with its stack limit taken from the ItemableHelper default for this
 * item. The class filter is stored as wrapper entries and unwrapped into plain class types each
 * time it is read.
 */
using System;
using System.Collections.Generic;
using LansaLix.SharedDataLoader;
using UnityEngine;
using UnityEngine.AddressableAssets;

namespace LansaLix.Ares.SharedSOs {
    public sealed class CurrencyData : BaseData, IItemable, INameable, IDescribeable, IFlavorText, IRarity, IGuid, IAssetAddressIcon, ILootable {
        public string NameKey => this.currencyName;
        public string DebugName => $"{nameof(CurrencyData)}-{this.name} ({this.NameKey} {this.Guid})";

        public string DescriptionKey => this.description;
        public string FlavorTextKey => this.flavorText;
        public IReadOnlyList<ActionTagData> ActionTags => this.actionTags;
        public bool CanDrop => false; // Currencies are not droppable, dropped directly through CurrencyChangeEntry
        public string AssetAddressIcon => string.Empty; // Not used, currencies always use an image from CurrencyIconComponent
        public RarityType Rarity => this.rarity;
        public bool IsStackable => true; // Currencies are ALWAYS stackable by default and overwritable if needed.
        public CurrencyType CurrencyType => this.currencyType;
        public int BaseAmountBeforeMultipliers => this.baseAmountBeforeMultipliers;
        public string AssetAddressLoot => this.assetAddressLoot?.AssetGUID ?? string.Empty; // Loot VFX asset path
        public EquipmentColorSetData GetColorSet() {
            return null;
        }
        /// <summary>
        /// Delegates to ItemableHelper with this instance, so the limit follows the helper's
        /// default rule rather than a fixed value like the cosmetics' limit of 1.
        /// </summary>
        public int MaxStackSize => ItemableHelper.GetMaxStackSizeDefault(this);
        public bool ShouldUseInventoryOverflow => false;
        public EntityType EntityType => EntityType.Currency;

        public IReadOnlyList<CharacterClassType> CharacterClassFilter {
            get {
	            // Builds a new list on every read, copying each wrapper's class type in serialized
	            // order; an empty wrapper list gives an empty result, never null.
	            List<CharacterClassType> results = new List<CharacterClassType>();

	            foreach (var characterClassTypeWrapper in this.characterClassFilter) {
		            results.Add(characterClassTypeWrapper.characterClassType);
	            }

	            return results;
            }
        }
        public IReadOnlyList<PlayerRecordCondition> RequiredPlayerRecordConditions => this.requiredPlayerRecordConditions;
        public bool IsSellable => false;

        public IReadOnlyList<HelperData> AdditionalHelperDatas => Array.Empty<HelperData>();

        [SerializeField]
        [Localize(false)]
        private string currencyName = string.Empty;

        [SerializeField]
        [Localize(false)]
        [DescriptionAttribute]
        private string description = string.Empty;

        [SerializeField]
        [Localize(false)]
        [DescriptionAttribute]
        private string flavorText = string.Empty;

        [SerializeField]
        private List<ActionTagData> actionTags = new List<ActionTagData>();

        [SerializeField]
        private RarityType rarity = RarityType.Common;

        /// <summary>
        /// Private list of wrapped class type data as a temporary result to send to the hero data
        /// </summary>
        [SerializeField]
        private List<CharacterClassTypeWrapper> characterClassFilter = new List<CharacterClassTypeWrapper>();
        [SerializeField]
        private List<PlayerRecordCondition> requiredPlayerRecordConditions = new List<PlayerRecordCondition>();

        [SerializeField]
        private CurrencyType currencyType;

        /// <summary>
        /// Read through BaseAmountBeforeMultipliers unchanged; no multiplier is applied in this
        /// class.
        /// </summary>
        [SerializeField]
        private int baseAmountBeforeMultipliers;

        [Header("Visuals")]
        [SerializeField]
        private AssetReference assetAddressLoot;
    }
}
