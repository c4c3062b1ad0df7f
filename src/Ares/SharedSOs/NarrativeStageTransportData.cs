/*
 * Holds a list of condition sets for entering a narrative stage; each set pairs player record
 * conditions that allow entry with ones that prevent it. Both sides are exposed only as read-only
 * lists, and nothing here evaluates them.
 */
using LansaLix.Ares.SharedSOs;
using LansaLix.SharedDataLoader;
using System.Collections.Generic;
using UnityEngine;

namespace LansaLix.Ares.SharedSOs
{
    /// <summary>
    /// CreateAssetMenu lets new assets of this type be made from the Unity editor's Create menu.
    /// </summary>
    [CreateAssetMenu(fileName = "NarrativeStageTransportData", menuName = "Artemis/NarrativeStageTransportData")]
    public class NarrativeStageTransportData : BaseData
    {
        [SerializeField]
        private List<NarrativeStageTransportDataConditions> transportConditions = new();
        public IReadOnlyList<NarrativeStageTransportDataConditions> TransportConditions => transportConditions;
    }

    [System.Serializable]
    public class NarrativeStageTransportDataConditions
    {
        [SerializeField]
        private List<PlayerRecordCondition> conditionsToEnterStage = new();
        [SerializeField]
        private List<PlayerRecordCondition> conditionsPreventingStageEntry = new();

        public IReadOnlyList<PlayerRecordCondition> ConditionsToEnterStage => conditionsToEnterStage;
        public IReadOnlyList<PlayerRecordCondition> ConditionsPreventingStageEntry => conditionsPreventingStageEntry;
    }
}
