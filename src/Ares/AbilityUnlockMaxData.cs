/*
 * One rarity-to-maximum-copies row, searched by AbilityGlobalUnlockData.
 */
using System;
using UnityEngine;

namespace LansaLix.Ares
{
    [Serializable]
    public sealed class AbilityUnlockMaxData
    {
        [SerializeField] private RarityType rarityType;
        /// <summary>
        /// Defaults to 1, matching the fallback used when no row exists for a rarity.
        /// </summary>
        [SerializeField] private int maxNumCopies = 1;

        public RarityType GetRarityType()
        {
            return rarityType;
        }

        public int GetMaxNumCopies()
        {
            return maxNumCopies;
        }
    }
}
