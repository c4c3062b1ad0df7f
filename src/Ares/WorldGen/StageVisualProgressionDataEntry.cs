/*
 * Maps visual tiers to lists of visual tags for a stage. TryGetEntryForVisualTier scans the
 * entries in order and returns the first one whose tier matches.
 */
using System.Collections.Generic;
using UnityEngine;

namespace LansaLix.Ares.WorldGen
{
    [CreateAssetMenu(menuName = "Artemis/WorldEd/Stage Visual Progression Data")]
    public class StageVisualProgressionData : BaseData
    {
        [SerializeField]
        private List<StageVisualProgressionDataEntry> entries = new List<StageVisualProgressionDataEntry>();

        public bool TryGetEntryForVisualTier(int visualTier, out StageVisualProgressionDataEntry result)
        {
            // Preset to null so the out value is defined on a miss, and the return value then
            // reports false.
            result = null;
            
            foreach (StageVisualProgressionDataEntry entry in entries)
            {
                // The break keeps the first match, so a later entry with the same tier is never
                // returned.
                if (entry.VisualTier == visualTier)
                {
                    result = entry;
                    break;
                }
            }

            return result != null;
        }
    }

    [System.Serializable]
    public class StageVisualProgressionDataEntry
    {
        [SerializeField]
        private int visualTier;

        public int VisualTier => visualTier;

        [SerializeField]
        [ConnectionDescriptorList(ConnectionDescriptorType.VisualTag)]
        private List<string> visualTags = new List<string>();

        public IReadOnlyList<string> VisualTags => visualTags;
    }
}
