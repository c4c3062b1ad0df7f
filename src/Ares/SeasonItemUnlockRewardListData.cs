/*
 * Lists rewards paired with a level-up count, exposed as a read-only view in serialized order with
 * no lookup or sorting.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace LansaLix.Ares
{
    public sealed class SeasonItemUnlockRewardListData : BaseData
    {
        [SerializeField] private List<SeasonItemUnlockRewardsForLevel> seasonItemUnlockRewardsForLevel = new List<SeasonItemUnlockRewardsForLevel>();
        
        /// <summary>
        /// Code holding the asset cannot change the list through this property; callers get only
        /// the read-only interface.
        /// </summary>
        public IReadOnlyList<SeasonItemUnlockRewardsForLevel> ItemUnlockRewards => seasonItemUnlockRewardsForLevel;
    }

    [Serializable]
    public sealed class SeasonItemUnlockRewardsForLevel
    {
        [SerializeField, Tooltip("Number of times player must level up to unlock this reward")]
        private int levelUpCount;

        [SerializeField, Tooltip("Reward granted once unlocked")]
        private SeasonRewardData reward;

        public int LevelUpCount => levelUpCount;

        public SeasonRewardData GetReward() => reward;
    }
}
