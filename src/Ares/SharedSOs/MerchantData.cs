/*
 * Describes a merchant: a display name key, a sell-only flag, the purchasable inventory and the
 * interactable it is reached through. NameKey returns the raw display-name string, and DebugName
 * joins the asset name, that key and the Guid into one identifying string.
 */
using LansaLix.SharedDataLoader;
using System.Collections.Generic;
using UnityEngine;

namespace LansaLix.Ares.SharedSOs
{
    public sealed class MerchantData : BaseData, INameable
    {
        [SerializeField]
        private string merchantDisplayName = string.Empty;
        [SerializeField]
        private bool sellOnly = false;
        [SerializeField]
        private List<PurchasableData> merchantInventory = new();
        [SerializeField]
        [AssertNotNull]
        private InteractableData interactableEndpoint;

        public string NameKey => merchantDisplayName;
        public string DebugName => $"MerchantData-{name} ({NameKey} {Guid})";
        public bool SellOnly => sellOnly;
        public IReadOnlyList<PurchasableData> MerchantInventory => merchantInventory;
        public InteractableData InteractableEndpoint => interactableEndpoint;
    }
}
