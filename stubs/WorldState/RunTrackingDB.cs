// Stand-in for the simulation's RunTrackingDB (not rebuilt here): how the run ended.
namespace LansaLix.Ares
{
    /// <summary>
    /// Stand-in for the simulation's ways a run ends; the tree names victory.
    /// </summary>
    public enum RunEndType
    {
        None,
        Victory,
    }

    public sealed partial class RunTrackingDB : RunTrackingDB.IReadonly
    {
        private RunEndType runEndType;

        public void SetRunEndType(RunEndType setRunEndType) => runEndType = setRunEndType;
        public RunEndType GetRunEndType() => runEndType;

        public partial interface IReadonly
        {
            RunEndType GetRunEndType();
        }
    }
}
