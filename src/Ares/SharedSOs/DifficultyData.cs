using System.Collections.Generic;
using LansaLix.SharedDataLoader.UnityEngine;
using FixedPointy;

namespace LansaLix.Ares.SharedSOs
{
    /// <summary>
    /// This is the blueprint for our difficulty levels.
    /// </summary>
    public sealed class DifficultyData : BaseData
    {
        /// <summary>
        /// Tiers are exposed read-only; list order is kept as authored.
        /// </summary>
        public IReadOnlyList<DifficultyTierData> DifficultyLevelData => difficultyLevelData;

        [SerializeField] private List<DifficultyTierData> difficultyLevelData = new List<DifficultyTierData>();
    }
}
