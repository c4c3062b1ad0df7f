/*
 * Lists per-level season rewards, each level having a free and a premium reward, and offers lookup
 * by list index or by exact level value.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace LansaLix.Ares
{
    public sealed class SeasonRewardListData : BaseData
    {
        [SerializeField] private List<SeasonRewardsForLevel> seasonRewardsForLevel = new List<SeasonRewardsForLevel>();
        public IReadOnlyList<SeasonRewardsForLevel> SeasonRewardsForLevel => seasonRewardsForLevel;

        /// <summary>
        /// Returns the Level of the last entry, so it is the highest level only if entries are in
        /// ascending order. For levels 1, 2 and 3 it gives 3, and an empty list gives 1.
        /// </summary>
        public int GetMaxLevel()
        {
            int numLevels = seasonRewardsForLevel.Count;
            if (numLevels > 0)
            {
                return seasonRewardsForLevel[numLevels - 1].Level;
            }

            return 1;
        }
        
        /// <summary>
        /// A bounds-checked index lookup that returns false for an index outside 0 to Count-1, and
        /// also for a null entry inside that range.
        /// </summary>
        public bool TryGetSeasonRewardAtIndex(int index, out SeasonRewardsForLevel result)
        {
            result = null;
            
            if (index >= 0 && index < seasonRewardsForLevel.Count)
            {
                result = seasonRewardsForLevel[index];
            }

            return result != null;
        }
        
        /// <summary>
        /// The first entry whose Level matches wins; no match yields false and a null result.
        /// </summary>
        public bool TryGetSeasonRewardsForLevel(int level, out SeasonRewardsForLevel result)
        {
            foreach (SeasonRewardsForLevel seasonRewardForLevel in seasonRewardsForLevel)
            {
                if (seasonRewardForLevel.Level == level)
                {
                    result = seasonRewardForLevel;
                    return true;
                }
            }

            result = null;
            return false;
        }
    }

    [Serializable]
    public sealed class SeasonRewardsForLevel
    {
        [SerializeField] private int level;
        [SerializeField] private SeasonRewardData freeReward;
        [SerializeField] private SeasonRewardData premiumReward;

        public int Level => level;

        public SeasonRewardData GetFreeReward() => freeReward;

        public SeasonRewardData GetPremiumReward() => premiumReward;
    }
}
