/*
 * Bundles a quest cheat setup: other setups to apply first, quest sets to unlock or resolve,
 * single quests to resolve, player records to set or unset, and flags for quest rewards and
 * reloading the hub. The class only stores these lists and exposes them read-only. ReloadHub is
 * its one derived value, combining this setup's own flag with the flags of the setups it lists
 * directly.
 */
using System.Collections.Generic;
using LansaLix.SharedDataLoader;
using UnityEngine;

namespace LansaLix.Ares.SharedSOs
{
    [CreateAssetMenu(fileName = "QuestCheatProgressData", menuName = "Artemis/QuestCheatProgressData")]
    public class QuestCheatProgressData : BaseData, INameable
    {
        public string NameKey => name;

        public IReadOnlyList<QuestCheatProgressData> OtherQuestCheatProgressDatasToApply => otherQuestCheatProgressDatasToApply;

        public IReadOnlyList<QuestSetData> QuestSetsToUnlock => questSetsToUnlock;

        public IReadOnlyList<QuestSetData> QuestSetsToResolve => questSetsToResolve;

        public IReadOnlyList<QuestData> QuestsToResolve => questsToResolve;

        public IReadOnlyList<PlayerRecordVariableData> PlayerRecordsToUpdate => playerRecordsToUpdate;

        public IReadOnlyList<PlayerRecordVariableData> PlayerRecordsToUnset => playerRecordsToUnset;

        public bool DisableQuestRewards => disableQuestRewards;

        public bool ReloadHub
        {
            // Checks this asset's flag, then the reloadHub field of each directly listed setup, so
            // setups nested more than one level deep are not checked. If A lists B, and B lists C
            // with reloadHub true, A.ReloadHub is still false while B.ReloadHub is true. Every
            // entry in the list must be non-null for the lambda to read its field.
            get => this.reloadHub || otherQuestCheatProgressDatasToApply.FindIndex(x => x.reloadHub) >= 0;
        }

        [SerializeField]
        [Tooltip("These quest cheat setups will apply first.")]
        private List<QuestCheatProgressData> otherQuestCheatProgressDatasToApply = new List<QuestCheatProgressData>();

        [Tooltip("If set to false, we'll use a different quest turn-in process that doesn't provide the quest XP rewards.")]
        [SerializeField]
        private bool disableQuestRewards;

        [SerializeField]
        [Tooltip("These quest sets will be unlocked and made visible, but no progress on their quests will be made.")]
        private List<QuestSetData> questSetsToUnlock = new List<QuestSetData>();

        [Tooltip("These quest sets will be fully resolved - every quest within them will be accepted & completed.")]
        [SerializeField]
        private List<QuestSetData> questSetsToResolve = new List<QuestSetData>();

        [SerializeField]
        [Tooltip("These quests will be accepted & completed.")]
        private List<QuestData> questsToResolve = new List<QuestData>();

        [SerializeField]
        [Tooltip("These player records will be set to true.")]
        private List<PlayerRecordVariableData> playerRecordsToUpdate = new List<PlayerRecordVariableData>();

        [SerializeField]
        [Tooltip("These player records will be set to false.")]
        private List<PlayerRecordVariableData> playerRecordsToUnset = new List<PlayerRecordVariableData>();

        [SerializeField]
        [Tooltip("If true, the hub will be reloaded if the player is in it.")]
        private bool reloadHub = false;
    }
}
