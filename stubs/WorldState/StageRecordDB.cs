// Stand-in for the simulation's StageRecordDB (not rebuilt here): the run's id, when the stage
// started and whether its objectives were completed or it was lost, kept as the project's code
// writes them.
namespace LansaLix.Ares
{
    public sealed partial class StageRecordDB : StageRecordDB.IReadonly
    {
        private string stageRunId = string.Empty;
        private long stageStartTimeSecs;
        private bool isStageStartTimeActive;
        private bool stageObjectivesRegisteredCompleted;
        private bool stageLost;

        public void SetStageRunId(string runId) => stageRunId = runId;
        public string GetStageRunId() => stageRunId;

        public void SetStageStartTime(long unixTimeSecs)
        {
            stageStartTimeSecs = unixTimeSecs;
            isStageStartTimeActive = true;
        }

        public bool IsStageStartTimeActive() => isStageStartTimeActive;

        /// <summary>
        /// The stage goes on from a save game as long as it had run when saved.
        /// </summary>
        public void SetStageStartTimeFromSaveGame(long saveGameTimeSecs, long currentTimeSecs) => stageStartTimeSecs += currentTimeSecs - saveGameTimeSecs;

        public long GetSecondsSinceStageStartTime() => isStageStartTimeActive ? ReplaySystem.SystemTime.DateTimeOffset.UtcNow.ToUnixTimeSeconds() - stageStartTimeSecs : 0;

        public void SetStageObjectivesRegisteredCompleted(bool completed) => stageObjectivesRegisteredCompleted = completed;
        public bool GetStageObjectivesRegisteredCompleted() => stageObjectivesRegisteredCompleted;
        public void SetStageLost(bool lost) => stageLost = lost;
        public bool GetStageLost() => stageLost;

        public partial interface IReadonly
        {
            string GetStageRunId();
            bool IsStageStartTimeActive();
            long GetSecondsSinceStageStartTime();
            bool GetStageObjectivesRegisteredCompleted();
            bool GetStageLost();
        }
    }
}
