/*
 * Balance table keyed by player count: each entry pairs a player count with difficulty
 * multipliers, and BalanceAdjustmentDataForPlayerCount picks the entry for a given count.
 */
using System.Collections.Generic;
using LansaLix.SharedDataLoader;

namespace LansaLix.Ares.SharedSOs
{
    public sealed class PlayerCountBalanceData : BaseData
    {
        [System.Serializable]
        public sealed class PlayerCountBalanceDataEntry
        {
           public int GetPlayerCount()
           {
               return playerCount;
           }
           
            public DifficultyBalanceMultipliers DifficultyBalanceMultipliers => difficultyBalanceMultipliers;
            [SerializeField] private int playerCount;
            [SerializeField] private DifficultyBalanceMultipliers difficultyBalanceMultipliers = new DifficultyBalanceMultipliers();
        }
        
        /// <summary>
        /// Linear search in list order: with duplicate counts the first entry wins, and a count
        /// with no entry returns null, so callers must handle null.
        /// </summary>
        public PlayerCountBalanceDataEntry BalanceAdjustmentDataForPlayerCount(int playerCount)
        {
            foreach (PlayerCountBalanceDataEntry balanceAdjustEntry in balanceAdjustmentData)
            {
                if (balanceAdjustEntry.GetPlayerCount() == playerCount)
                {
                    return balanceAdjustEntry;
                }
            }

            return null;
        }

        [SerializeField] private List<PlayerCountBalanceDataEntry> balanceAdjustmentData = new List<PlayerCountBalanceDataEntry>();
    }
}
