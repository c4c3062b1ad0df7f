/*
 * Holds per-level enemy tuning as a data asset: each entry ties an integer level to fixed-point
 * health, attack, XP and loot multipliers plus two rates, and the asset adds a spawn distance
 * limit. Values are authored in the inspector as FixWrapper fields and handed out as Fix through
 * getters that convert on each call. Callers find an entry with BalanceDataForLevel, then read
 * whichever getters they need from that entry.
 */
using System.Collections.Generic;
using FixedPointy;
using UnityEngine;

namespace LansaLix.Ares
{
    [CreateAssetMenu(fileName = "EnemyBalanceData", menuName = "Artemis/EnemyBalanceData")]
    public sealed class EnemyBalanceData : BaseData
    {
        /// <summary>
        /// One level's worth of values; entries are matched only by Level, so list order matters
        /// only when two entries share a level.
        /// </summary>
        [System.Serializable]
        public class EnemyBalanceDataEntry
        {
            [SerializeField]
            private int level;

            [SerializeField]
            private FixWrapper enemyMaxHealthScale;
            [SerializeField]
            private FixWrapper enemyMaxHealthMultiplierScale;
            [SerializeField]
            private FixWrapper enemyAttackMultiplier;
            [SerializeField]
            private FixWrapper enemyXPMultiplier;

            /// <summary>
            /// The loot multipliers start at one and the two rates below start at zero, so a newly
            /// added entry carries those values until edited; the health, attack and XP fields
            /// above have no initializer here.
            /// </summary>
            [SerializeField]
            private FixWrapper goldLootMinMultiplier = FixWrapper.One;
            [SerializeField]
            private FixWrapper goldLootMaxMultiplier = FixWrapper.One;
            [SerializeField]
            private FixWrapper runCurrencyLootMinMultiplier = FixWrapper.One;
            [SerializeField]
            private FixWrapper runCurrencyLootMaxMultiplier = FixWrapper.One;
            [SerializeField]
            private FixWrapper trinketCurrencyLootMinMultiplier = FixWrapper.One;
            [SerializeField]
            private FixWrapper trinketCurrencyLootMaxMultiplier = FixWrapper.One;

            [SerializeField]
            private FixWrapper groupSuffixRate = FixWrapper.Zero;
            [SerializeField]
            private FixWrapper bossBonusRate = FixWrapper.Zero;

            public int Level => level;

            public Fix GetEnemyMaxHealthScale()
            {
                return enemyMaxHealthScale.ToFix();
            }

            public Fix GetEnemyMaxHealthMultiplierScale()
            {
                return enemyMaxHealthMultiplierScale.ToFix();
            }

            public Fix GetEnemyAttackMultiplier()
            {
                return enemyAttackMultiplier.ToFix();
            }

            public Fix GetEnemyXPMultiplier()
            {
                return enemyXPMultiplier.ToFix();
            }

            public Fix GetGoldLootMinMultiplier()
            {
                return goldLootMinMultiplier.ToFix();
            }
            public Fix GetGoldLootMaxMultiplier()
            {
                return goldLootMaxMultiplier.ToFix();
            }

            public Fix GetRunCurrencyLootMinMultiplier()
            {
                return runCurrencyLootMinMultiplier.ToFix();
            }

            public Fix GetRunCurrencyLootMaxMultiplier()
            {
                return runCurrencyLootMaxMultiplier.ToFix();
            }

            public Fix GetTrinketCurrencyLootMinMultiplier()
            {
                return trinketCurrencyLootMinMultiplier.ToFix();
            }

            public Fix GetTrinketCurrencyLootMaxMultiplier()
            {
                return trinketCurrencyLootMaxMultiplier.ToFix();
            }

            public Fix GetGroupSuffixRate()
            {
                return groupSuffixRate.ToFix();
            }

            public Fix GetBossBonusRate()
            {
                return bossBonusRate.ToFix();
            }
        }

        [SerializeField]
        private Fix spawnDistanceMaxAllowedFromCenter = (Fix)6;
        public Fix SpawnDistanceMaxAllowedFromCenter => spawnDistanceMaxAllowedFromCenter;

        [SerializeField]
        private List<EnemyBalanceDataEntry> balanceData = new List<EnemyBalanceDataEntry>();

        /// <summary>
        /// Linear scan that returns the first entry whose Level equals the argument, or null when
        /// none does, so callers must handle a missing level; with entries at levels 1, 2 and 2, a
        /// request for 2 returns the earlier of the two.
        /// </summary>
        public EnemyBalanceDataEntry BalanceDataForLevel(int level)
        {
            foreach (EnemyBalanceDataEntry dataEntry in balanceData)
            {
                if (dataEntry.Level == level)
                    return dataEntry;
            }
            return null;
        }
    }
}
