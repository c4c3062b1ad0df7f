using LansaLix.SharedDataLoader;
using UnityEngine;

namespace LansaLix.Ares.SharedSOs {
    /// <summary>
    /// Configuration data for the odds of a cosmetic bundle drop from the cosmetic vault.
    /// </summary>
    [CreateAssetMenu(fileName = "CosmeticVaultData", menuName = "Artemis/CosmeticVaultData")]
    public class CosmeticVaultData : BaseData {
        /// <summary>
        /// All values are whole percentage points. Nothing here clamps them or checks that maxima
        /// are at least the base values; that is left to the code that computes the odds.
        /// </summary>
        public int BaseDropPercent => this.baseDropPercent;
        public int PercentIncreasePerChunk => this.percentIncreasePerChunk;
        public int PercentIncreasePerGuardianFightUntilNextVault => this.percentIncreasePerGuardianFightUntilNextVault;
        public int PercentIncreasePerDayWithoutDrop => this.percentIncreasePerDayWithoutDrop;
        /// <summary>
        /// Together with the maximum below: with 3 days before the increase applies, a cap of 5
        /// days and 2 percent per day, a player 10 days without a drop gets at most 5 × 2 = 10
        /// extra points, if the cap counts days past the waiting period.
        /// </summary>
        public int DaysBeforePercentIncreaseApplies => this.daysBeforePercentIncreaseApplies;
        public int MaxDaysToApplyPercentIncrease => this.maxDaysToApplyPercentIncrease;
        public int PercentDecreasePerVaultsSeen => this.percentDecreasePerVaultsSeen;
        public int NumDaysToConsiderForSeenVaultDecrease => this.numDaysToConsiderForSeenVaultDecrease;
        /// <summary>
        /// Caps the decrease: with 4 percent per vault and a cap of 3 vaults, seeing 6 vaults in
        /// the window still only removes 12 points.
        /// </summary>
        public int MaxVaultsToApplyPercentDecrease => this.maxVaultsToApplyPercentDecrease;
        public int PercentIncreaseForMissingCosmetics => this.percentIncreaseForMissingCosmetics;
        /// <summary>
        /// Compared against the share of eligible cosmetics the player owns before
        /// percentIncreaseForMissingCosmetics is added.
        /// </summary>
        public int MissingCosmeticPercentNecessaryToApplyIncrease => this.missingCosmeticPercentNecessaryToApplyIncrease;

        /// <summary>
        /// The percent chance of the cosmetic bundle rewarding in one slot chunk if nothing is stacking to reduce/increase that chance
        /// </summary>
        [SerializeField]
        private int baseDropPercent;

        /// <summary>
        /// The percent that is gained everytime you aren't dropped a cosmetic bundle in a slot chunk (up to maxDaysToApplyPercentIncrease)
        /// </summary>
        [SerializeField]
        private int percentIncreasePerChunk;

        /// <summary>
        /// The percent that is gained everytime you defeat a Guardian Fight after you've earned all of the Guardian cosmetics (adds up with chunk-time odds, up to maxDaysToApplyPercentIncrease)
        /// </summary>
        [SerializeField]
        private int percentIncreasePerGuardianFightUntilNextVault;

        /// <summary>
        /// The percent that is gained everytime you log in after not being given a cosmetic bundle within daysBeforeApplyingPercentIncrease (up to maxDaysToApplyPercentIncrease)
        /// </summary>
        [SerializeField]
        private int percentIncreasePerDayWithoutDrop;

        /// <summary>
        /// How long do you have to not earn a cosmetic bundle from the cosmetic vault before the percentIncreasePerDayWithoutDrop takes effect
        /// </summary>
        [SerializeField]
        private int daysBeforePercentIncreaseApplies;

        /// <summary>
        /// The maximum amount of days that the percentIncreasePerDayWithoutDrop can be applied
        /// </summary>
        [SerializeField]
        private int maxDaysToApplyPercentIncrease;

        /// <summary>
        /// The amount of percent a player gets reduced by for having recently seen a Cosmetic Vault drop (per instance within numDaysToConsiderForSeenVaultDecrease)
        /// </summary>
        [SerializeField]
        private int percentDecreasePerVaultsSeen;

        /// <summary>
        /// The amount of days to consider when looking at how many Cosmetic Vaults a player has seen (reduces their drop odds)
        /// </summary>
        [SerializeField]
        private int numDaysToConsiderForSeenVaultDecrease;

        /// <summary>
        /// The maximum amount of Cosmetic Vaults a player can see when considering the vaultSeen percent reduction
        /// </summary>
        [SerializeField]
        private int maxVaultsToApplyPercentDecrease;

        /// <summary>
        /// This is the amount of percent that is added if a player does not have ALL of the cosmetics who are eligible to receive from vaults
        /// </summary>
        [SerializeField]
        private int percentIncreaseForMissingCosmetics;

        /// <summary>
        /// This is the percentage threshold needed to apply the missing cosmetic percent increase. If a player does not have a certain amount of cosmetics from bundles already, they will receive the missing cosmetic percent
        /// </summary>
        [SerializeField]
        private int missingCosmeticPercentNecessaryToApplyIncrease;
    }
}
