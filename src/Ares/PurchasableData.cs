/*
 * Describes one purchasable entry: what it grants, the conditions that hide or lock it, what it
 * costs, and an optional player-record counter tied to it. Its description and icon come from the
 * granted loot whenever that loot resolves, and fall back to this entry's own serialized values
 * only otherwise. Costs are written into a caller's StringBuilder rather than returned. Both Try
 * getters hand back the serialized reference even when they report failure, so callers must check
 * the bool before using the value.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.AddressableAssets;
using LansaLix;

namespace LansaLix.Ares
{
    public sealed class PurchasableData : BaseData, INameable
    {
        [SerializeField]
        private string purchasableDisplayName = string.Empty;

        [SerializeField]
        [Description]
        private string description = string.Empty;

        [SerializeField]
        private AssetReferenceSprite assetAddressIcon;

        [SerializeField]
        private LootData purchasableItem;
        
        [SerializeField]
        private List<PlayerRecordCondition> unhideConditions = new List<PlayerRecordCondition>();

        [SerializeField]
        private List<PlayerRecordCondition> unlockConditions = new List<PlayerRecordCondition>();

        [SerializeField]
        private List<PurchasableDataCurrencyCost> purchasableCost = new List<PurchasableDataCurrencyCost>();

        [SerializeField]
        private PurchasablePlayerRecord purchasablePlayerRecord;
        
        [SerializeField]
        [Description]
        private string lockedKey = string.Empty;
        
        /// <summary>
        /// Returns the serialized key as is; unlike QuestData.NameKey it does not turn null into an
        /// empty string.
        /// </summary>
        public string NameKey => this.purchasableDisplayName;
        public string DebugName => "PurchasableData-" + this.name + " (" + this.NameKey + " " + this.Guid + ")";

        /// <summary>
        /// The granted item's key wins: when the purchasable item resolves to loot, its IItemable
        /// supplies the key, so the local description field only shows for entries without a
        /// resolvable item.
        /// </summary>
        public string DescriptionKey
        {
            get
            {
                LootData lootData; IItemable itemData; Type itemDataType;
                if (this.TryGetPurchasableItem(out lootData) && lootData.TryGetLoot(out itemData, out itemDataType))
                {
                    return itemData.DescriptionKey;
                }

                return description;
            }
        } 

        public string AssetAddressIcon
        {
            get
            {
                LootData lootData; IItemable itemData; Type itemDataType;
                if (this.TryGetPurchasableItem(out lootData) && lootData.TryGetLoot(out itemData, out itemDataType))
                {
                    return itemData.AssetAddressIcon;
                }

                // Falls back to the sprite reference's runtime key; a missing reference, or a key
                // that is not a string, yields an empty string.
                return this.assetAddressIcon?.RuntimeKey as string ?? string.Empty;
            }
        }
        
        public IReadOnlyList<PlayerRecordCondition> UnhideConditions => this.unhideConditions;
        public IReadOnlyList<PlayerRecordCondition> UnlockConditions => this.unlockConditions;
        public IReadOnlyList<PurchasableDataCurrencyCost> PurchasableCost => this.purchasableCost;

        /// <summary>
        /// Joins costs with " and ", e.g. costs A and B are written as "A and B"; an empty cost
        /// list writes the literal "&lt;free&gt;" instead.
        /// </summary>
        public void AppendCostDescription(StringBuilder sb)
        {
            if (this.purchasableCost.Count == 0)
            {
                sb.Append("<free>");
                return;
            }
            
            this.purchasableCost[0].AppendDescription(sb);

            for (int i = 1; i < this.purchasableCost.Count; i++)
            {
                sb.Append(" and ");
                this.purchasableCost[i].AppendDescription(sb);
            }
        }
        /// <summary>
        /// Succeeds only when an item is assigned and it resolves to loot; the resolved item is
        /// discarded here, and value is set to the field whatever the result.
        /// </summary>
        public bool TryGetPurchasableItem(out LootData value)
        {
            IItemable itemData; Type itemDataType;
            bool success = this.purchasableItem != null && this.purchasableItem.TryGetLoot(out itemData, out itemDataType);

            value = this.purchasableItem;
            return success;
        }

        public bool TryGetPurchasablePlayerRecord(out PurchasablePlayerRecord value)
        {
            // Fails when either the wrapper or its inner player record is unassigned; value is
            // still the wrapper, which can be non-null on failure.
            bool success = this.purchasablePlayerRecord != null && this.purchasablePlayerRecord.PlayerRecord != null;

            value = this.purchasablePlayerRecord;
            return success;
        }
        
        public string LockedTextKey => this.lockedKey;
    }
}
