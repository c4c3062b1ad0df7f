/*
 * Holds the designer-authored description of one player-record patch: a version number, notes, two
 * lists of record conditions, records to update or reset, quest cheat setups to apply, and flags
 * for legacy vestige data and discarding quest progress. The class only stores and exposes this
 * data. Nothing here checks the conditions or applies the patch, so the code that reads these
 * entries decides what the fields mean and in what order they are used.
 */
using System.Collections.Generic;
using LansaLix.SharedDataLoader;
using UnityEngine;

namespace LansaLix.Ares.SharedSOs
{
    [System.Serializable]
    public class PlayerRecordPatchEntry
    {
        /// <summary>
        /// Each getter returns its serialized field as is. The list getters hand out the backing
        /// List itself, typed as IReadOnlyList, not a copy.
        /// </summary>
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

        [SerializeField]
        private int patchVersion = 0;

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
        private List<QuestCheatProgressData> questCheatProgressDataToApply = new List<QuestCheatProgressData>();

        [SerializeField]
        private bool patchLegacyVestigeData = false;

        [SerializeField]
        private bool discardQuestProgress = false;

        /// <summary>
        /// Defaults to null, so readers of QuestSetContainerToDiscard must cope with an unassigned
        /// reference.
        /// </summary>
        [SerializeField]
        private QuestSetContainerData questSetContainerToDiscard = null;
    }
}
