/*
 * Describes a priced bundle of cosmetics: text keys, a cost asset, large and store icons, the
 * cosmetics it contains and a character class filter. It answers the item, rarity and icon
 * interfaces with fixed values, since a bundle cannot drop, does not stack and is always
 * legendary, and it resolves the store icon by falling back to the large icon.
 */
using UnityEngine;
using FixedPointy;

using UnityEngine.AddressableAssets;
using LansaLix.Ares.SharedSOs;

namespace LansaLix.Ares {

    public sealed class CosmeticBundleData : BaseData, IGuid, INameable, IDescribeable, IFlavorText, IAssetAddressIconLarge, IAssetAddressIconStore, IItemable, IRarity, IAssetAddressIcon {

        [UnityEngine.SerializeField, Localize(false)]
        private string bundleName = string.Empty;

        [UnityEngine.SerializeField, Description, Localize(false)]
        private string description = string.Empty;

        [UnityEngine.SerializeField, Description, Localize(false)]
        private string flavorText = string.Empty;

        [UnityEngine.SerializeField]
        private CosmeticCostData costData;

        [UnityEngine.SerializeField]
        private UnityEngine.AddressableAssets.AssetReferenceSprite assetAddressIconLarge;

        [UnityEngine.SerializeField]
        private UnityEngine.AddressableAssets.AssetReferenceSprite assetAddressIconStore;

        [UnityEngine.SerializeField]
        private System.Collections.Generic.List<CosmeticData> cosmetics = new ();

        [UnityEngine.SerializeField]
        private System.Collections.Generic.List<CharacterClassType> characterClassFilter = new ();

        public string NameKey => bundleName;

        public string DebugName => $"CosmeticBundleData-{base.name} ({NameKey} {Guid})";

        public string DescriptionKey => description;

        public string FlavorTextKey => flavorText;

        public CosmeticCostData CostData => costData;

        public System.Collections.Generic.IReadOnlyList<CosmeticData> Cosmetics => cosmetics;

        /// <summary>
        /// The plain icon is the large icon, so both getters return the same key.
        /// </summary>
        public string AssetAddressIcon => AssetAddressIconLarge;

        public string AssetAddressIconLarge => assetAddressIconLarge?.RuntimeKey as string ?? string.Empty;

        /// <summary>
        /// Uses the store sprite key when one is set; an unassigned, non-string or empty key falls
        /// back to the large icon, so with only a large icon assigned, the large, store and plain
        /// icons all return the same key, and with neither assigned all three return an empty
        /// string.
        /// </summary>
        public string AssetAddressIconStore
        {
            get {
                string assetAddressIconStoreKey = assetAddressIconStore?.RuntimeKey as string ?? string.Empty;
                if (string.IsNullOrEmpty(assetAddressIconStoreKey))
                {
                    assetAddressIconStoreKey = this.AssetAddressIconLarge;
                }
                return assetAddressIconStoreKey;
            }
        }

        public System.Collections.Generic.IReadOnlyList<CharacterClassType> CharacterClassFilter => characterClassFilter;

        /// <summary>
        /// Fixed answers whatever the bundle contains: no action tags, cannot drop, not stackable
        /// with a stack size of one, no inventory overflow and no required conditions.
        /// </summary>
        public System.Collections.Generic.IReadOnlyList<ActionTagData> ActionTags => System.Array.Empty<ActionTagData>();

        public bool CanDrop => false;

        public bool IsStackable => false;

        public int MaxStackSize => 1;

        public bool ShouldUseInventoryOverflow => false;


        public System.Collections.Generic.IReadOnlyList<PlayerRecordCondition> RequiredPlayerRecordConditions => System.Array.Empty<PlayerRecordCondition>();

        public EntityType EntityType => EntityType.None;

        public System.Collections.Generic.IReadOnlyList<HelperData> AdditionalHelperDatas => System.Array.Empty<HelperData>();

        public RarityType Rarity => RarityType.Legendary;
    }

}
