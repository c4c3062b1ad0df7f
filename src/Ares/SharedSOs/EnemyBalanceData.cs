/*
 * Stores per-level enemy scaling as a list of entries. Each entry is keyed by an integer level and
 * holds fixed-point multipliers for health, attack, XP, loot ranges, and the group suffix and boss
 * bonus rates. Entries store FixWrapper values, and each getter converts with ToFix, so callers
 * receive Fix values. BalanceDataForLevel finds the entry for a level by linear search. A maximum
 * spawn distance from the center is kept beside the list.
 */
using System;
using System.Collections.Generic;
using FixedPointy;
using LansaLix.SharedDataLoader.UnityEngine;

namespace LansaLix.Ares.SharedSOs
{
    /// <summary>
    /// Balancing data for the enemies in the game.
    /// </summary>
    [CreateAssetMenu(fileName = "EnemyBalanceData", menuName = "Artemis/EnemyBalanceData")]
    public sealed class EnemyBalanceData : BaseData
    {
        /// <summary>
        /// Serializable lets Unity store these entries inline in the balanceData list rather than
        /// as separate assets.
        /// </summary>
        [Serializable]
        public class EnemyBalanceDataEntry
        {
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

            [SerializeField] private int level;

            /// <summary>
            /// These four fields have no initializer, so a new entry starts them at FixWrapper's
            /// default value. The loot multipliers below start at One, and the two rates start at
            /// Zero.
            /// </summary>
            [SerializeField] private FixWrapper enemyMaxHealthScale;
            [SerializeField] private FixWrapper enemyMaxHealthMultiplierScale;
            [SerializeField] private FixWrapper enemyAttackMultiplier;
            [SerializeField] private FixWrapper enemyXPMultiplier;
            [SerializeField] private FixWrapper goldLootMinMultiplier = FixWrapper.One;
            [SerializeField] private FixWrapper goldLootMaxMultiplier = FixWrapper.One;
            [SerializeField] private FixWrapper runCurrencyLootMinMultiplier = FixWrapper.One;
            [SerializeField] private FixWrapper runCurrencyLootMaxMultiplier = FixWrapper.One;
            [SerializeField] private FixWrapper trinketCurrencyLootMinMultiplier = FixWrapper.One;
            [SerializeField] private FixWrapper trinketCurrencyLootMaxMultiplier = FixWrapper.One;
            [SerializeField] private FixWrapper groupSuffixRate = FixWrapper.Zero;
            [SerializeField] private FixWrapper bossBonusRate = FixWrapper.Zero;
        }

        public FixedPointy.Fix SpawnDistanceMaxAllowedFromCenter => spawnDistanceMaxAllowedFromCenter;

        public EnemyBalanceDataEntry BalanceDataForLevel(int level)
        {
            // Returns the first entry whose Level matches, or null when none does, so callers must
            // handle null. With levels [1, 2, 2], asking for 2 returns the entry at index 1, and
            // the entry at index 2 is never reached.
            foreach (var b in balanceData)
            {
                if (b.Level == level)
                {
                    return b;
                }
            }

            return null;
        }

        /// <summary>
        /// The integer 6 converts to Fix as the default limit.
        /// </summary>
        [SerializeField] private FixedPointy.Fix spawnDistanceMaxAllowedFromCenter = 6;
        [SerializeField]
        private List<EnemyBalanceDataEntry> balanceData = new List<EnemyBalanceDataEntry>();
    }
}
