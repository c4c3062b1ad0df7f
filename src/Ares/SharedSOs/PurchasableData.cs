/*
 * Defines one purchasable entry: its display and description keys, icon, visibility and unlock
 * conditions, a list of currency costs, and what is bought, either a loot item or a player record.
 * When a valid loot item is set, that item's description key and icon replace this asset's own
 * serialized values.
 */
using System.Collections.Generic;
using System.Text;
using LansaLix.SharedDataLoader;
using UnityEngine;
using UnityEngine.AddressableAssets;

namespace LansaLix.Ares.SharedSOs
{
    public sealed class PurchasableData : BaseData, INameable
    {
        public string NameKey => purchasableDisplayName;

        public string DebugName => "PurchasableData-" + this.name + " (" + NameKey + " " + Guid + ")";

        /// <summary>
        /// With a loot item whose TryGetLoot succeeds, the item's DescriptionKey is returned. With
        /// no item, or one whose TryGetLoot fails, the local description is used. On the success
        /// path TryGetLoot runs twice, once inside TryGetPurchasableItem and once here.
        /// </summary>
        public string DescriptionKey => TryGetPurchasableItem(out var lootData) && lootData.TryGetLoot(out var iItemable, out _) ? iItemable.DescriptionKey : description;

        /// <summary>
        /// The fallback returns the icon reference's RuntimeKey when that key is a string. It
        /// returns an empty string when the reference is null or its key is not a string.
        /// </summary>
        public string AssetAddressIcon => TryGetPurchasableItem(out var lootData) && lootData.TryGetLoot(out var iItemable, out _) ? iItemable.AssetAddressIcon : assetAddressIcon?.RuntimeKey as string ?? string.Empty;

        public IReadOnlyList<PlayerRecordCondition> UnhideConditions => unhideConditions;

        public IReadOnlyList<PlayerRecordCondition> UnlockConditions => unlockConditions;

        public IReadOnlyList<PurchasableDataCurrencyCost> PurchasableCost => purchasableCost;

        public void AppendCostDescription(StringBuilder sb)
        {
            // An empty cost list writes <free>. Two costs write the first description, then " and
            // ", then the second.
            if (purchasableCost.Count == 0)
            {
                sb.Append("<free>");
                return;
            }

            purchasableCost[0].AppendDescription(sb);
            for (int i = 1; i < purchasableCost.Count; i++)
            {
                sb.Append(" and ");
                purchasableCost[i].AppendDescription(sb);
            }
        }

        public bool TryGetPurchasableItem(out LootData value)
        {
            bool valueIsValid = purchasableItem != null && purchasableItem.TryGetLoot(out _, out _);
            // value is assigned even when the check fails, so a false result can still come with a
            // non-null but unusable LootData.
            value = purchasableItem;
            return valueIsValid;
        }

        public bool TryGetPurchasablePlayerRecord(out PurchasablePlayerRecord value)
        {
            bool valueIsValid = purchasablePlayerRecord != null && purchasablePlayerRecord.PlayerRecord != null;
            value = purchasablePlayerRecord;
            return valueIsValid;
        }

        public string LockedTextKey => lockedKey;

        [SerializeField]
        private string purchasableDisplayName = string.Empty;

        [SerializeField]
        [Description]
        private string description = string.Empty;

        [SerializeField]
        private AssetReferenceSprite assetAddressIcon;

        [SerializeField]
        private List<PlayerRecordCondition> unhideConditions = new List<PlayerRecordCondition>();

        [SerializeField]
        private List<PlayerRecordCondition> unlockConditions = new List<PlayerRecordCondition>();

        [SerializeField]
        private List<PurchasableDataCurrencyCost> purchasableCost = new List<PurchasableDataCurrencyCost>();

        [SerializeField]
        private LootData purchasableItem;

        [SerializeField]
        private PurchasablePlayerRecord purchasablePlayerRecord;

        [Description]
        [SerializeField]
        private string lockedKey = string.Empty;
    }
}
