/*
 * Reward payload asset combining currency, cosmetics, trinket currency and equipment. Two
 * predicates classify it, and a single asset can satisfy both.
 */
using LansaLix.SharedDataLoader.UnityEngine;

namespace LansaLix.Ares.SharedSOs
{
    public sealed class SeasonRewardData: BaseData
    {
        [Header("Level Pass Rewards")]
        
        [SerializeField] private int premiumCurrencyCode = 0;
        public int PremiumCurrencyCode => premiumCurrencyCode;

        [SerializeField] 
        private int currencyAmount = 0;
        public int CurrencyAmount => currencyAmount;
        
        [Space]
        [SerializeField] private CosmeticData cosmeticData = null;
        public CosmeticData CosmeticData => cosmeticData;

        [SerializeField]
        private CosmeticBundleData cosmeticBundleData = null;
        public CosmeticBundleData CosmeticBundleData => cosmeticBundleData;

        [Space]
        [Header("Item Unlock Rewards")]
        
        [SerializeField] 
        private int trinketCurrencyAmount = 0;
        public int TrinketCurrencyAmount => trinketCurrencyAmount;
        
        [Space]
        [SerializeField] 
        private EquipmentData equipmentData = null;
        public EquipmentData EquipmentData => equipmentData;
        
        /// <summary>
        /// True if any one of the first three fields is set. For example, a reward with only
        /// CosmeticBundleData assigned qualifies even when both currency values are 0.
        /// </summary>
        public bool IsBattlePassReward() => this.PremiumCurrencyCode != 0 
                                               || (this.CosmeticData != null)
                                               || (this.CosmeticBundleData != null);
        
        /// <summary>
        /// Only a strictly positive trinket amount counts, so a negative amount with no equipment
        /// returns false.
        /// </summary>
        public bool IsItemUnlockReward() => this.trinketCurrencyAmount > 0 
                                            || this.EquipmentData != null;
    }
}
