/*
 * Season-slice asset holding two start timestamps, one regular and one marked dev, plus two
 * required player-record variables. It only exposes them; no date logic lives here.
 */
using LansaLix.SharedDataLoader.UnityEngine;

namespace LansaLix.Ares.SharedSOs
{
    public sealed class SeasonSliceData :  BaseData
    {
        [SerializeField] 
        private DateTimeUtcWrapper relativeStartDateTimeUtc;
        
        [SerializeField] 
        private DateTimeUtcWrapper relativeStartDateTimeDevUtc;

        public DateTimeUtcWrapper RelativeStartDateTimeUtc => relativeStartDateTimeUtc;
        public DateTimeUtcWrapper RelativeStartDateTimeDevUtc => relativeStartDateTimeDevUtc;
        
        /// <summary>
        /// Both record references are marked AssertNotNull, unlike the two timestamps.
        /// </summary>
        [AssertNotNull] 
        [SerializeField]
        private PlayerRecordVariableData sliceActivePlayerRecord;

        public PlayerRecordVariableData SliceActivePlayerRecord => sliceActivePlayerRecord;
        
        [AssertNotNull] 
        [SerializeField]
        private PlayerRecordVariableData sliceActivatedThisSeasonPlayerRecord;

        public PlayerRecordVariableData SliceActivatedThisSeasonPlayerRecord => sliceActivatedThisSeasonPlayerRecord;
    }
}
