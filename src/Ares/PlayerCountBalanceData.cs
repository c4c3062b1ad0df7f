/*
 * Maps a player count to difficulty multipliers, stored as a list of entries that
 * BalanceAdjustmentDataForPlayerCount searches by exact count.
 */
using System.Collections.Generic;
using UnityEngine;

namespace LansaLix.Ares
{
    public sealed class PlayerCountBalanceData : BaseData
    {
        [System.Serializable]
        public sealed class PlayerCountBalanceDataEntry
        {
            [SerializeField] private int playerCount;

            public int GetPlayerCount()
            {
                return playerCount;
            }

            public DifficultyBalanceMultipliers DifficultyBalanceMultipliers => difficultyBalanceMultipliers;

            [SerializeField]
            private DifficultyBalanceMultipliers difficultyBalanceMultipliers = new DifficultyBalanceMultipliers();
        }

        [SerializeField]
        private List<PlayerCountBalanceDataEntry> balanceAdjustmentData = new List<PlayerCountBalanceDataEntry>();

        /// <summary>
        /// Scans entries in list order and returns the first whose count equals playerCount, so a
        /// later duplicate is never reached; returns null when nothing matches, e.g. a count of 5
        /// with entries only for 1 to 4.
        /// </summary>
        public PlayerCountBalanceDataEntry BalanceAdjustmentDataForPlayerCount(int playerCount)
        {
            foreach (var entry in balanceAdjustmentData)
            {
                if (entry.GetPlayerCount() == playerCount)
                {
                    return entry;
                }
            }

            return null;
        }
    }
}
