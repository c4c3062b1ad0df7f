/*
 * Holds two serialized FilteredPlayerRecordUpdateList instances in a Unity asset created from the
 * Artemis menu, and exposes each through a read-only property.
 */
using UnityEngine;

namespace LansaLix.Ares
{
    [CreateAssetMenu(fileName = "GlobalPlayerRecordUpdateListData", menuName = "Artemis/GlobalPlayerRecordUpdateListData")]
    public sealed class GlobalPlayerRecordUpdateListData : ScriptableObject
    {
        public FilteredPlayerRecordUpdateList FilteredPlayerRecordUpdateList   => filteredPlayerRecordUpdateList;
        public FilteredPlayerRecordUpdateList VillainKillMaxRankPlayerRecordUpdateList    => villainKillMaxRankPlayerRecordUpdateList;

        [SerializeField]
        private FilteredPlayerRecordUpdateList filteredPlayerRecordUpdateList = new();

        /// <summary>
        /// Starts as new(), like the field above, so a freshly created asset holds an empty list
        /// object rather than null.
        /// </summary>
        [SerializeField]
        private FilteredPlayerRecordUpdateList villainKillMaxRankPlayerRecordUpdateList = new();
    }
}
