/*
 * Describes one season slice: two relative UTC start values, a normal one and a Dev one, and two
 * player records, one for the slice being active and one for it having been activated this season.
 * Members are plain getters.
 */
using UnityEngine;

namespace LansaLix.Ares
{
    public sealed class SeasonSliceData : BaseData
    {
        [SerializeField]
        private DateTimeUtcWrapper relativeStartDateTimeUtc;
        public DateTimeUtcWrapper RelativeStartDateTimeUtc => relativeStartDateTimeUtc;
        
        [SerializeField]
        private DateTimeUtcWrapper relativeStartDateTimeDevUtc;
        public DateTimeUtcWrapper RelativeStartDateTimeDevUtc => relativeStartDateTimeDevUtc;

        [SerializeField, AssertNotNull]
        private PlayerRecordVariableData sliceActivePlayerRecord;
        public PlayerRecordVariableData SliceActivePlayerRecord => sliceActivePlayerRecord;

        [SerializeField, AssertNotNull]
        private PlayerRecordVariableData sliceActivatedThisSeasonPlayerRecord;
        public PlayerRecordVariableData SliceActivatedThisSeasonPlayerRecord => sliceActivatedThisSeasonPlayerRecord;
    }
}
