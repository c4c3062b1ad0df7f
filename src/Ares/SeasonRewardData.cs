/*
 * A season reward asset that can carry level-pass parts (premium currency code and amount, a
 * cosmetic, a cosmetic bundle) and item-unlock parts (trinket currency, an equipment item). Two
 * predicates report which kind it holds.
 */
using UnityEngine;
using LansaLix.Ares.SharedSOs;

namespace LansaLix.Ares
{
    public sealed class SeasonRewardData : BaseData
    {
        // Level Pass Rewards
        [Header("Level Pass Rewards")]
        [SerializeField]
        private int premiumCurrencyCode;
        public int PremiumCurrencyCode => premiumCurrencyCode;

        [SerializeField]
        private int currencyAmount;
        public int CurrencyAmount => currencyAmount;
        
        [Space]
        [SerializeField]
        private CosmeticData cosmeticData;
        public CosmeticData CosmeticData => cosmeticData;

        [SerializeField]
        private CosmeticBundleData cosmeticBundleData;
        public CosmeticBundleData CosmeticBundleData => cosmeticBundleData;
        
        // Item Unlock Rewards
        [Header("Item Unlock Rewards")]
        [Space]
        [SerializeField]
        private int trinketCurrencyAmount;
        public int TrinketCurrencyAmount => trinketCurrencyAmount;

        [Space]
        [SerializeField]
        private EquipmentData equipmentData;
        public EquipmentData EquipmentData => equipmentData;

        /// <summary>
        /// True when any level-pass part is set; any nonzero code counts, and currencyAmount on its
        /// own does not.
        /// </summary>
        public bool IsBattlePassReward()
        {
            return PremiumCurrencyCode != 0 || CosmeticData != null || CosmeticBundleData != null;
        }

        /// <summary>
        /// Only a positive trinket amount counts, so zero or a negative amount with no equipment
        /// gives false; one asset can satisfy both predicates.
        /// </summary>
        public bool IsItemUnlockReward()
        {
            return trinketCurrencyAmount > 0 || equipmentData != null;
        }
    }
}
