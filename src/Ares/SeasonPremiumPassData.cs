/*
 * Describes a premium season pass: a localized display name key, two icon addresses and a premium
 * currency price.
 */
using UnityEngine;
using UnityEngine.AddressableAssets;

namespace LansaLix.Ares
{
    [LocTable("UIStaticStringTable")]
    public sealed class SeasonPremiumPassData : BaseData, INameable
    {
        [SerializeField, Localize(true)] 
        private string notificationDisplayName = string.Empty;
        
        [SerializeField] private AssetReferenceSprite assetAddressIcon128;
        [SerializeField] private AssetReferenceSprite assetAddressIcon256;

        public string NameKey => notificationDisplayName;
        
        /// <summary>
        /// Both icon properties give an empty string when the reference is unset or its runtime key
        /// is not a string.
        /// </summary>
        public string AssetAddressIcon128 => assetAddressIcon128?.RuntimeKey as string ?? string.Empty;
        public string AssetAddressIcon256 => assetAddressIcon256?.RuntimeKey as string ?? string.Empty;
        
        [SerializeField]
        private int premiumCurrencyCost;
        public int PremiumCurrencyCost => premiumCurrencyCost;
    }
}
