/*
 * Premium-pass asset holding a localized notification name, two icon addresses and an integer
 * premium-currency cost.
 */
using LansaLix.SharedDataLoader.UnityEngine;

namespace LansaLix.Ares.SharedSOs
{
    [LocTable("UIStaticStringTable")]
    public sealed class SeasonPremiumPassData :  BaseData, INameable
    {
        /// <summary>
        /// The INameable name key maps to the notification display name field.
        /// </summary>
        public string NameKey => notificationDisplayName;
        
        [Localize(true)] 
        [SerializeField] 
        private string notificationDisplayName = string.Empty;
        
        [SerializeField]
        private AssetReferenceSprite assetAddressIcon128;

        /// <summary>
        /// Both icon properties return an empty string when the reference is missing or its key is
        /// not a string.
        /// </summary>
        public string AssetAddressIcon128 => assetAddressIcon128?.RuntimeKey as string ?? string.Empty;
        
        [SerializeField]
        private AssetReferenceSprite assetAddressIcon256;

        public string AssetAddressIcon256 => assetAddressIcon256?.RuntimeKey as string ?? string.Empty;

        [SerializeField]
        private int premiumCurrencyCost = 0;
        public int PremiumCurrencyCost => premiumCurrencyCost;
    }
}
