using System.Collections.Generic;
using LansaLix.Ares;
using LansaLix.SharedDataLoader;
using UnityEngine;

namespace LansaLix.Ares.SharedSOs
{
    [CreateAssetMenu(fileName = "PlayerRecordPatchData", menuName = "Artemis/PlayerRecordPatchData")]
    public class PlayerRecordPatchData : BaseData
    {
        public int CurrentPatchVersion => currentPatchVersion;
        public IReadOnlyList<PlayerRecordPatchEntry> Entries => entries;
        
        [SerializeField] 
        private int currentPatchVersion;
        [SerializeField] 
        private List<PlayerRecordPatchEntry> entries = new List<PlayerRecordPatchEntry>();

        /// <summary>
        /// Appends to results without clearing it. Only entries with a version strictly greater
        /// than previousPatchVersion are added, so starting from 3 with versions 2, 4 and 5 gives 4
        /// and 5, while a version equal to 3 is skipped.
        /// </summary>
        public void GetAllPatchesNecessary(int previousPatchVersion, List<PlayerRecordPatchEntry> results)
        {
            // the order of the entries within this asset dictates the order in which they are patched, so iterating in order works out great
            foreach (PlayerRecordPatchEntry entry in entries)
            {
                if (previousPatchVersion < entry.PatchVersion)
                {
                    results.Add(entry);
                }
            }
        }
    }
}
