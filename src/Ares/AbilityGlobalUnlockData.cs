/*
 * Looks up how many copies of an ability may be unlocked, keyed by rarity, from a serialized list
 * of per-rarity limits.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace LansaLix.Ares
{
    [Serializable]
    public sealed class AbilityGlobalUnlockData
    {
        [SerializeField]
        private List<AbilityUnlockMaxData> unlockMaxList = new();

        /// <summary>
        /// The first entry whose rarity matches wins, so later duplicates are ignored; with no
        /// match it logs a warning and falls back to 1.
        /// </summary>
        public int GetAbilityMaxUnlockCopies(RarityType rarityType)
        {
            foreach (AbilityUnlockMaxData unlockMaxData in unlockMaxList)
            {
                if (unlockMaxData.GetRarityType() == rarityType)
                {
                    return unlockMaxData.GetMaxNumCopies();
                }
            }
            
            Log.Warning(LogGroups.Gameplay, "AbilityGlobalUnlockData: Doesn't have an entry for rarity " + rarityType);
            return 1;
        }
    }
}
