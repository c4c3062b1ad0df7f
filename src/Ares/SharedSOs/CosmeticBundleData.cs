/*
 * Defines a store bundle as serialized data: a list of cosmetics, one shared cost entry,
 * localization keys and sprite references, exposed through read-only properties for the item,
 * rarity and icon interfaces it implements. The icon getters form a fallback chain from store icon
 * to large icon, and the generic icon is the large icon, so one assigned sprite can serve all
 * three. The item-related members return fixed values, so a bundle is never droppable, stacks to
 * at most one, reports no entity type and has no required player record conditions.
 */
using System.Collections.Generic;
using LansaLix.SharedDataLoader;
using UnityEngine;
using UnityEngine.AddressableAssets;

namespace LansaLix.Ares.SharedSOs {
    /// <summary>
    /// Cosmetics bundled into 1 unit for purchase in the store
    /// </summary>
    public sealed class CosmeticBundleData : BaseData, IGuid, INameable, IDescribeable, IFlavorText, IAssetAddressIconLarge, IAssetAddressIconStore, IItemable, IRarity, IAssetAddressIcon {
        public string NameKey => this.bundleName;
        public string DebugName => $"{nameof(CosmeticBundleData)}-{this.name} ({this.NameKey} {this.Guid})";

        public string DescriptionKey => this.description;
        public string FlavorTextKey => this.flavorText;
        public CosmeticCostData CostData => this.costData;
        public IReadOnlyList<CosmeticData> Cosmetics => this.cosmetics;
        /// <summary>
        /// Returns the large icon address, so the generic icon and the large icon always resolve to
        /// the same asset.
        /// </summary>
        public string AssetAddressIcon => this.AssetAddressIconLarge;

        /// <summary>
        /// Used in shop
        /// </summary>
        public string AssetAddressIconLarge => this.assetAddressIconLarge?.RuntimeKey as string ?? string.Empty;

        /// <summary>
        /// Used in shop
        /// </summary>
        public string AssetAddressIconStore {
            get {
                // A null reference, or a runtime key that is not a string, gives an empty string
                // rather than null, so the check below treats both as unset.
                string assetAddress = this.assetAddressIconStore?.RuntimeKey as string ?? string.Empty;
                if (string.IsNullOrEmpty(assetAddress)) {
                    // Falls back to the large icon; if that is also unassigned the result stays
                    // empty.
                    assetAddress = this.AssetAddressIconLarge;
                }
                return assetAddress;
            }
        }

        public IReadOnlyList<CharacterClassType> CharacterClassFilter => this.characterClassFilter;
        /// <summary>
        /// Bundles carry no action tags, conditions or helper data; these members return empty
        /// arrays rather than null.
        /// </summary>
        public IReadOnlyList<ActionTagData> ActionTags => System.Array.Empty<ActionTagData>();
        public bool CanDrop => false;
        public bool IsStackable => false;
        public int MaxStackSize => 1;
        public bool ShouldUseInventoryOverflow => false;
        public IReadOnlyList<PlayerRecordCondition> RequiredPlayerRecordConditions => System.Array.Empty<PlayerRecordCondition>();
        public EntityType EntityType => EntityType.None; // Cosmetics are not inventory Entities, they have their own section and don't use components
        public IReadOnlyList<HelperData> AdditionalHelperDatas => System.Array.Empty<HelperData>();

        [LocalizeAttribute(false)]
        [SerializeField]
        private string bundleName = string.Empty;

        [SerializeField]
        [LocalizeAttribute(false)]
        [Description]
        private string description = string.Empty;

        [SerializeField]
        [LocalizeAttribute(false)]
        [Description]
        private string flavorText = string.Empty;

        [SerializeField]
        private List<CosmeticData> cosmetics = new List<CosmeticData>();

        [SerializeField]
        private CosmeticCostData costData;

        [SerializeField]
        private AssetReferenceSprite assetAddressIconLarge;
        
        [SerializeField]
        private AssetReferenceSprite assetAddressIconStore;

        [SerializeField]
        private List<CharacterClassType> characterClassFilter = new List<CharacterClassType>();

        public RarityType Rarity => RarityType.Legendary; // Uniques are always legendary
    }
}
