using LansaLix.SharedDataLoader;
using UnityEngine;

namespace LansaLix.Ares.SharedSOs {
    /// <summary>
    /// Associated with CosmeticBundleData/CosmeticData to inform prices
    /// </summary>
    public sealed class CosmeticCostData : BaseData, IGuid {
        /// <summary>
        /// Price in premium currency; no range is enforced here, so zero or negative values pass
        /// through unchanged.
        /// </summary>
        public int PremiumCurrencyCost => this.premiumCurrencyCost;
        [SerializeField]
        private int premiumCurrencyCost;
    }
}
