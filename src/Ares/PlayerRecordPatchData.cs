/*
 * Lists patch entries for player records, each with a version, conditions that allow or block it,
 * variables to update or reset, and quest-progress actions. GetAllPatchesNecessary picks the
 * entries newer than a given version; the entries only hold data and apply nothing themselves.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Serialization;

namespace LansaLix.Ares
{
    /// <summary>
    /// Holds the settings for one patch step; every field is serialized and exposed read-only.
    /// </summary>
    [System.Serializable]
    public class PlayerRecordPatchEntry
    {
        [SerializeField]
        private int patchVersion;
        [SerializeField]
        [Description]
        private string developerNotes = string.Empty;
        [SerializeField]
        private List<PlayerRecordCondition> conditionsForPatching = new List<PlayerRecordCondition>();

        [SerializeField]
        private List<PlayerRecordCondition> conditionsThatPreventPatching = new List<PlayerRecordCondition>();

        [SerializeField]
        private List<PlayerRecordVariableData> playerRecordsToUpdate = new List<PlayerRecordVariableData>();

        [SerializeField]
        private List<PlayerRecordVariableData> playerRecordsToReset = new List<PlayerRecordVariableData>();

        [SerializeField]
        private bool patchLegacyVestigeData;

        [SerializeField]
        private bool discardQuestProgress;

        [SerializeField]
        private QuestSetContainerData questSetContainerToDiscard;

        [SerializeField]
        private List<QuestCheatProgressData> questCheatProgressDataToApply = new List<QuestCheatProgressData>();

        public int PatchVersion => patchVersion;
        public string DeveloperNotes => developerNotes;
        public IReadOnlyList<PlayerRecordCondition> ConditionsForPatching => conditionsForPatching;
        public IReadOnlyList<PlayerRecordCondition> ConditionsThatPreventPatching => conditionsThatPreventPatching;
        public IReadOnlyList<PlayerRecordVariableData> PlayerRecordsToUpdate => playerRecordsToUpdate;
        public IReadOnlyList<PlayerRecordVariableData> PlayerRecordsToReset => playerRecordsToReset;
        public IReadOnlyList<QuestCheatProgressData> QuestCheatProgressDataToApply => questCheatProgressDataToApply;
        public bool PatchLegacyVestigeData => patchLegacyVestigeData;
        public bool DiscardQuestProgress => discardQuestProgress;
        public QuestSetContainerData QuestSetContainerToDiscard => questSetContainerToDiscard;
    }

    [CreateAssetMenu(fileName = "PlayerRecordPatchData", menuName = "Artemis/PlayerRecordPatchData")]
    public class PlayerRecordPatchData : BaseData
    {
        [SerializeField]
        private List<PlayerRecordPatchEntry> entries = new List<PlayerRecordPatchEntry>();

        /// <summary>
        /// Set by hand and not derived from the entries, so it can differ from the highest
        /// PatchVersion in the list.
        /// </summary>
        [SerializeField]
        private int currentPatchVersion;

        public int CurrentPatchVersion => currentPatchVersion;

        public IReadOnlyList<PlayerRecordPatchEntry> Entries => entries;

        /// <summary>
        /// Appends, in list order, every entry whose PatchVersion is strictly greater than
        /// previousPatchVersion; with entries at versions 2, 4 and 5 and a previous version of 4,
        /// only 5 is added. Items already in results stay, and entries are not sorted by version.
        /// </summary>
        public void GetAllPatchesNecessary(int previousPatchVersion, List<PlayerRecordPatchEntry> results)
        {
            foreach (var entry in entries)
            {
                if (previousPatchVersion < entry.PatchVersion)
                {
                    results.Add(entry);
                }
            }
        }
    }
}
