/*
 * Stores a single premium currency price as an integer and exposes it read-only.
 */
using UnityEngine;
using FixedPointy;

namespace LansaLix.Ares {

    public sealed class CosmeticCostData : BaseData, IGuid {

        [UnityEngine.SerializeField]
        private int premiumCurrencyCost;

        public int PremiumCurrencyCost => premiumCurrencyCost;

    }

}
