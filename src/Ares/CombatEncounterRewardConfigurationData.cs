/*
 * Maps each combat encounter challenge type to a count of core rewards, a count of bonus rewards
 * and an XP amount, and TryGetRewardsForChallengeType finds the entry for a given type.
 */
using UnityEngine;
using FixedPointy;

namespace LansaLix.Ares {

    public sealed class CombatEncounterRewardConfigurationData : BaseData {

        [UnityEngine.SerializeField]
        private System.Collections.Generic.List<CombatEncounterRewardsForChallengeType> rewardsForChallengeTypes = new ();

        /// <summary>
        /// Scans the list in order and returns the first entry whose type matches, so a later entry
        /// with the same type is never returned; with no match, or an empty list, result stays null
        /// and false is returned.
        /// </summary>
        public bool TryGetRewardsForChallengeType(CombatEncounterChallengeType challengeType, out CombatEncounterRewardsForChallengeType result)
        {
            result = null;
            foreach (var rewardsForChallengeType in rewardsForChallengeTypes)
            {
                if (challengeType == rewardsForChallengeType.ChallengeType)
                {
                    result = rewardsForChallengeType;
                    return true;
                }
            }

            return false;
        }
    }

    [System.Serializable]
    public class CombatEncounterRewardsForChallengeType
    {
        [UnityEngine.SerializeField]
        private CombatEncounterChallengeType challengeType;

        [UnityEngine.SerializeField]
        private int numCoreRewards;

        [UnityEngine.SerializeField]
        private int numBonusRewards;

        [UnityEngine.SerializeField]
        private int xpReward;
        
        public CombatEncounterChallengeType ChallengeType => challengeType;
        public int NumCoreRewards => numCoreRewards;
        public int NumBonusRewards => numBonusRewards;
        public int XPReward => xpReward;
    }
}
