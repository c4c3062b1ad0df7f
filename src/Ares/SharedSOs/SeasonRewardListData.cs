using System.Collections.Generic;
using LansaLix.SharedDataLoader.UnityEngine;

namespace LansaLix.Ares.SharedSOs
{
    public sealed class SeasonRewardListData : BaseData
    {
        [SerializeField] 
        private List<SeasonRewardsForLevel> seasonRewardsForLevel = new List<SeasonRewardsForLevel>();

        public IReadOnlyList<SeasonRewardsForLevel> SeasonRewardsForLevel => seasonRewardsForLevel;

        /// <summary>
        /// This relies on the authored list already being sorted by ascending level, and nothing
        /// sorts it. An empty list reports max level 1, not 0. For example, levels [1, 2, 5] give
        /// 5.
        /// </summary>
        public int GetMaxLevel()
        {
            int seasonRewardCount = seasonRewardsForLevel.Count;
            if (seasonRewardCount > 0)
            {
                // The list is always sorted by level.
                return seasonRewardsForLevel[seasonRewardCount-1].Level;
            }

            // By default, return 1.
            return 1;
        }
        
        /// <summary>
        /// Fill the in-param with season rewards associated with the index param, if one exists.
        /// </summary>
        public bool TryGetSeasonRewardAtIndex(int index, out SeasonRewardsForLevel result)
        {
            result = null;

            // Index is in bounds.
            if (index >= 0 && index < seasonRewardsForLevel.Count)
            {
                result = seasonRewardsForLevel[index];
            }

            return result != null;
        }
        
        /// <summary>
        /// Fill the in-param with season rewards associated with the level param, if one exists.
        /// </summary>
        public bool TryGetSeasonRewardsForLevel(int level, out SeasonRewardsForLevel result)
        {
            // The loop variable shadows the field's name but refers to each element. The first
            // match wins when levels are duplicated.
            foreach (SeasonRewardsForLevel seasonRewardsForLevel in seasonRewardsForLevel)
            {
                if (seasonRewardsForLevel.Level == level)
                {
                    result = seasonRewardsForLevel;
                    return true;
                }
            }

            result = null;
            return false;
        }
    }
    
    [System.Serializable]
    public sealed class SeasonRewardsForLevel
    {
        [SerializeField] 
        private int level;
        [SerializeField] 
        private SeasonRewardData freeReward;
        [SerializeField] 
        private SeasonRewardData premiumReward;

        public int Level => level;

        /// <summary>
        /// The free and premium rewards are not asserted, so either one may be null for a given
        /// level.
        /// </summary>
        public SeasonRewardData GetFreeReward()
        {
            return freeReward;
        }

        public SeasonRewardData GetPremiumReward()
        {
            return premiumReward;
        }
    }
}
