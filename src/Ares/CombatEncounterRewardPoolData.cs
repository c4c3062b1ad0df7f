/*
 * Holds reward pools per challenge type, split into core and bonus weighted lists, plus guaranteed
 * interactable rewards tied to an exact number of completed encounters in the current stage. The
 * core and bonus lookups share one private search that picks the list by a flag, and the
 * guaranteed rewards are produced lazily as Guid strings.
 */
using System.Collections.Generic;
using UnityEngine;
using FixedPointy;

namespace LansaLix.Ares {

    public sealed class CombatEncounterRewardPoolData : BaseData {

        [UnityEngine.SerializeField]
        private List<CombatEncounterRewardPoolList> coreRewards = new();

        [UnityEngine.SerializeField]
        private List<CombatEncounterRewardPoolList> bonusRewards = new();

        [UnityEngine.SerializeField]
        private List<GuaranteedCombatEncounterRewardPoolList> guaranteedRewards = new();

        /// <summary>
        /// New assets start at 10; the value is only exposed here, and no method in this class
        /// applies it to rewards.
        /// </summary>
        [UnityEngine.SerializeField]
        private int baselineWeight = 10;

        public int BaselineWeight => baselineWeight;

        public bool TryGetCoreRewardsForChallengeType(CombatEncounterChallengeType challengeType, out List<CombatEncounterRewardData> rewards)
        {
            return TryGetRewardsForChallengeType(true, challengeType, out rewards);
        }

        public bool TryGetBonusRewardsForChallengeType(CombatEncounterChallengeType challengeType, out List<CombatEncounterRewardData> rewards) {
            return TryGetRewardsForChallengeType(false, challengeType, out rewards);
        }
        
        /// <summary>
        /// The core flag selects coreRewards or bonusRewards, and the first matching entry wins;
        /// the caller gets the stored list itself, so adding to it or removing from it changes the
        /// pool held by this asset.
        /// </summary>
        private bool TryGetRewardsForChallengeType(bool core, CombatEncounterChallengeType challengeType, out List<CombatEncounterRewardData> rewards) {
            foreach (var rewardList in core ? coreRewards : bonusRewards) {
                if (rewardList.ChallengeType == challengeType) {
                    rewards = rewardList.WeightedRewards;
                    return true;
                }
            }

            rewards = null;
            return false;
        }

        /// <summary>
        /// This is an iterator, so nothing runs until the result is enumerated. The count must
        /// equal a list's requirement exactly: with 2 completed encounters only lists set to 2
        /// contribute, and if several lists are set to 2, their Guids follow one another in list
        /// order.
        /// </summary>
        public IEnumerable<string> GetGuaranteedRewardInteractableGuids(int numCompletedEncountersThisStage)
        {
            foreach (var guaranteedRewardList in guaranteedRewards)
            {
                if (numCompletedEncountersThisStage == guaranteedRewardList.NumRequiredCompletedStageEncounters)
                {
                    foreach (var reward in guaranteedRewardList.GuaranteedRewards)
                    {
                        yield return reward.Guid;
                    }
                }
            }
        }
    }

    [System.Serializable]
    public class CombatEncounterRewardPoolList {
        [UnityEngine.SerializeField]
        private CombatEncounterChallengeType challengeType;
        
        [UnityEngine.SerializeField]
        private List<CombatEncounterRewardData> weightedRewards = new();
        
        public CombatEncounterChallengeType ChallengeType => challengeType;
        
        public List<CombatEncounterRewardData> WeightedRewards => weightedRewards;
    }

    [System.Serializable]
    public class GuaranteedCombatEncounterRewardPoolList
    {
        [Tooltip("These rewards will only be given to the player if they have completed exactly this many encounters in the current book/Stage (e.g. 2 if you want it to be rewarded for the 3rd combat")]
        [UnityEngine.SerializeField] private int numRequiredCompletedStageEncounters;
        
        [UnityEngine.SerializeField] private List<InteractableData> rewards = new();
        
        public List<InteractableData> GuaranteedRewards => rewards;
        public int NumRequiredCompletedStageEncounters => numRequiredCompletedStageEncounters;
    }
}
