/*
 * Maps achievement levels to season rewards through a serialized list of level and reward pairs,
 * with lookup by exact level.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace LansaLix.Ares
{
    public sealed class SeasonAchievementRewardListData : BaseData
    {
        [SerializeField] private List<SeasonRewardsForAchievementLevel> seasonRewardsForAchievementLevel = new List<SeasonRewardsForAchievementLevel>();
        public IReadOnlyList<SeasonRewardsForAchievementLevel> SeasonRewardsForAchievementLevel => seasonRewardsForAchievementLevel;
        
        /// <summary>
        /// A linear search that returns the first entry whose Level equals the argument. For
        /// entries at levels 5, 10 and 10, a query for 10 returns the first of the two, and a query
        /// for 7 returns false with a null result.
        /// </summary>
        public bool TryGetSeasonRewardsForAchievementLevel(int level, out SeasonRewardsForAchievementLevel result)
        {
            foreach (SeasonRewardsForAchievementLevel seasonRewardForLevel in seasonRewardsForAchievementLevel)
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
    public sealed class SeasonRewardsForAchievementLevel
    {
        [SerializeField] private int level;
        [SerializeField] private SeasonRewardData reward;
        public int Level => level;

        public SeasonRewardData GetReward() => reward;
    }
}
