/*
 * Serialized list that maps achievement levels to season rewards. Lookup is a linear scan by level
 * number, and each matching entry yields one SeasonRewardData through GetReward.
 */
using System.Collections.Generic;
using LansaLix.SharedDataLoader.UnityEngine;

namespace LansaLix.Ares.SharedSOs
{
    public sealed class SeasonAchievementRewardListData : BaseData
    {
        [SerializeField] 
        private List<SeasonRewardsForAchievementLevel> seasonRewardsForAchievementLevel = new List<SeasonRewardsForAchievementLevel>();

        public IReadOnlyList<SeasonRewardsForAchievementLevel> SeasonRewardsForAchievementLevel => seasonRewardsForAchievementLevel;
        
        /// <summary>
        /// Fill the in-param with season rewards associated with the level param, if one exists.
        /// </summary>
        public bool TryGetSeasonRewardsForAchievementLevel(int level, out SeasonRewardsForAchievementLevel result)
        {
            // The entries are scanned in list order and the first match wins. If two entries share
            // a level, the later one is never returned.
            foreach (SeasonRewardsForAchievementLevel seasonRewardsForLevel in seasonRewardsForAchievementLevel)
            {
                if (seasonRewardsForLevel.Level == level)
                {
                    result = seasonRewardsForLevel;
                    return true;
                }
            }

            // When nothing matches, the result is null and the method returns false. For entries
            // at levels 1, 3 and 5, asking for level 4 reaches this point.
            result = null;
            return false;
        }
    }
    
    [System.Serializable]
    public sealed class SeasonRewardsForAchievementLevel
    {
        [SerializeField] 
        private int level;
        [SerializeField] 
        private SeasonRewardData reward;

        public int Level => level;

        public SeasonRewardData GetReward()
        {
            return reward;
        }
    }
}
