/*
 * Holds an ordered list of villain kill ranks as an editor-created asset, exposed through
 * IReadOnlyList. Each rank pairs a kill count with a season reward.
 */
using System;
using System.Collections.Generic;
using FixedPointy;
using UnityEngine;
using UnityEngine.Serialization;

namespace LansaLix.Ares
{
    [CreateAssetMenu(fileName = "VillainKillRankListData", menuName = "Artemis/VillainKillRankListData")]
    public class VillainKillRankListData : BaseData
    {
        [SerializeField] private List<VillainKillRankData> villainKillRankData = new List<VillainKillRankData>();

        public IReadOnlyList<VillainKillRankData> VillainKillRankData => villainKillRankData;
    }

    /// <summary>
    /// Serializable entry edited inline in the list above; it stores one kill count and one
    /// SeasonRewardData reference as given.
    /// </summary>
    [Serializable]
    public sealed class VillainKillRankData
    {
        [SerializeField] private int killsRequiredFromPreviousRank;
        [SerializeField] private SeasonRewardData seasonReward;

        public int KillsRequiredFromPreviousRank => killsRequiredFromPreviousRank;
        public SeasonRewardData SeasonReward => seasonReward;
    }
}
