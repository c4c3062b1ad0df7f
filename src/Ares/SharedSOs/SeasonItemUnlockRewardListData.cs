using System.Collections.Generic;
using LansaLix.SharedDataLoader.UnityEngine;

namespace LansaLix.Ares.SharedSOs
{
    /// <summary>
    /// Item unlock rewards trigger when player level up at the seasonal or even trial mode level,
    /// not the same as the tiered level up rewards.
    /// </summary>
    public sealed class SeasonItemUnlockRewardListData : BaseData
    {
        [SerializeField] 
        private List<SeasonItemUnlockRewardsForLevel> seasonItemUnlockRewardsForLevel = new List<SeasonItemUnlockRewardsForLevel>();

        /// <summary>
        /// The list is not sorted or searched here. Its order is whatever was authored.
        /// </summary>
        public IReadOnlyList<SeasonItemUnlockRewardsForLevel> ItemUnlockRewards => seasonItemUnlockRewardsForLevel;
    }
    
    [System.Serializable]
    public sealed class SeasonItemUnlockRewardsForLevel
    {
        /// <summary>
        /// This is a count of level-ups, not an absolute level. For example, a value of 3 unlocks
        /// after the third level-up, whatever level the player started from.
        /// </summary>
        [Tooltip("Number of times player must level up to unlock this reward")]
        [SerializeField] 
        private int levelUpCount;
        [Tooltip("Reward granted once unlocked")]
        [SerializeField] 
        private SeasonRewardData reward;

        public int LevelUpCount => levelUpCount;

        public SeasonRewardData GetReward()
        {
            return reward;
        }
    }
}
