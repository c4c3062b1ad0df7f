/*
 * Holds two serialized FilteredPlayerRecordUpdateList instances in one editor-created asset and
 * exposes each through a read-only property. One is general and one is named for villain kill max
 * rank. Both fields are initialized, so a fresh asset never exposes null.
 */
using UnityEngine;

namespace LansaLix.Ares.SharedSOs
{
    [CreateAssetMenu(fileName = "GlobalPlayerRecordUpdateListData", menuName = "Artemis/GlobalPlayerRecordUpdateListData")]
    public sealed class GlobalPlayerRecordUpdateListData : ScriptableObject
    {
        public FilteredPlayerRecordUpdateList FilteredPlayerRecordUpdateList => filteredPlayerRecordUpdateList;
        [SerializeField]
        private FilteredPlayerRecordUpdateList filteredPlayerRecordUpdateList = new FilteredPlayerRecordUpdateList();

        public FilteredPlayerRecordUpdateList VillainKillMaxRankPlayerRecordUpdateList => villainKillMaxRankPlayerRecordUpdateList;
        [SerializeField]
        private FilteredPlayerRecordUpdateList villainKillMaxRankPlayerRecordUpdateList = new FilteredPlayerRecordUpdateList();
    }
}
