namespace LansaLix.ReplaySystem.SystemTime
{
    /// <summary>
    /// A stopwatch whose readings go through the replay, apart from the NoRecPlay one.
    /// </summary>
    public sealed class Stopwatch
    {
        private readonly System.Diagnostics.Stopwatch stopwatch = new System.Diagnostics.Stopwatch();

        public void Start()
        {
            stopwatch.Start();
        }

        public void Restart()
        {
            stopwatch.Restart();
        }

        public long ElapsedMilliseconds
        {
            get
            {
                long time = stopwatch.ElapsedMilliseconds;
                ReplayHelper.Replay.RecPlayStopwatchTime(ref time);
                return time;
            }
        }

        public float ElapsedTotalSecondsFloat
        {
            get
            {
                float time = (float)stopwatch.Elapsed.TotalSeconds;
                ReplayHelper.Replay.RecPlayStopwatchTimeFloat(ref time);
                return time;
            }
        }

        /// <summary>
        /// The live reading, not recorded: for measurements that must not change the replay.
        /// </summary>
        public double ElapsedTotalSecondsNoRecPlay => stopwatch.Elapsed.TotalSeconds;
    }
}
