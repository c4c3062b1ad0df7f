/*
 * An asset that bundles progress changes to apply together: quest sets to unlock or fully resolve,
 * single quests to resolve, player records to set or clear, whether quest rewards are skipped and
 * whether the hub reloads. Other assets of the same type can be listed to apply first. This type
 * only stores these lists and exposes them read-only; the applying is done by its callers. The one
 * derived value, ReloadHub, merges this asset's flag with those of the assets it lists.
 */
using System.Collections.Generic;
using UnityEngine;
using LansaLix;

namespace LansaLix.Ares
{
    /// <summary>
    /// CreateAssetMenu makes the asset creatable from Unity's Create menu under the given path and
    /// default file name.
    /// </summary>
    [CreateAssetMenu(fileName = "QuestCheatProgressData", menuName = "Artemis/QuestCheatProgressData")]
    public class QuestCheatProgressData : BaseData, INameable
    {
        [SerializeField]
        [Tooltip("These quest cheat setups will apply first.")]
        private List<QuestCheatProgressData> otherQuestCheatProgressDatasToApply = new List<QuestCheatProgressData>();

        [Tooltip("These quest sets will be unlocked and made visible, but no progress on their quests will be made.")]
        [SerializeField]
        private List<QuestSetData> questSetsToUnlock = new List<QuestSetData>();

        [SerializeField]
        [Tooltip("These quest sets will be fully resolved - every quest within them will be accepted & completed.")]
        private List<QuestSetData> questSetsToResolve = new List<QuestSetData>();

        [SerializeField]
        [Tooltip("These quests will be accepted & completed.")]
        private List<QuestData> questsToResolve = new List<QuestData>();

        [Tooltip("These player records will be set to true.")]
        [SerializeField]
        private List<PlayerRecordVariableData> playerRecordsToUpdate = new List<PlayerRecordVariableData>();

        [Tooltip("These player records will be set to false.")]
        [SerializeField]
        private List<PlayerRecordVariableData> playerRecordsToUnset = new List<PlayerRecordVariableData>();

        [SerializeField]
        [Tooltip("If set to false, we'll use a different quest turn-in process that doesn't provide the quest XP rewards.")]
        private bool disableQuestRewards;

        [Tooltip("If true, the hub will be reloaded if the player is in it.")]
        [SerializeField]
        private bool reloadHub;

        /// <summary>
        /// Uses the object's name as the name key, so no separate display key is serialized.
        /// </summary>
        public string NameKey => this.name;

        public IReadOnlyList<QuestCheatProgressData> OtherQuestCheatProgressDatasToApply => this.otherQuestCheatProgressDatasToApply;
        public IReadOnlyList<QuestSetData> QuestSetsToUnlock => this.questSetsToUnlock;
        public IReadOnlyList<QuestSetData> QuestSetsToResolve => this.questSetsToResolve;
        public IReadOnlyList<QuestData> QuestsToResolve => this.questsToResolve;
        public IReadOnlyList<PlayerRecordVariableData> PlayerRecordsToUpdate => this.playerRecordsToUpdate;
        public IReadOnlyList<PlayerRecordVariableData> PlayerRecordsToUnset => this.playerRecordsToUnset;
        public bool DisableQuestRewards => this.disableQuestRewards;

        /// <summary>
        /// True when this asset or any asset listed directly in otherQuestCheatProgressDatasToApply
        /// sets reloadHub. The check goes only one level deep. Example: A lists B, and B lists C,
        /// which sets reloadHub; A.ReloadHub stays false unless A or B sets the flag itself, even
        /// though C's flag would count for B.
        /// </summary>
        public bool ReloadHub
        {
            get
            {
                if (this.reloadHub)
                {
                    return true;
                }

                foreach (var child in this.otherQuestCheatProgressDatasToApply)
                {
                    if (child.reloadHub)
                    {
                        return true;
                    }
                }

                return false;
            }
        }
    }
}
