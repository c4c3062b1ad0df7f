namespace LansaLix.Ares
{
    /// <summary>
    /// The time the server took for each of its last sim frames, in milliseconds.
    /// </summary>
    public sealed class ServerTimingTrace
    {
        private readonly CircularBuffer.CircularBuffer<double> simFrameMs;
        private readonly System.Diagnostics.Stopwatch stopwatch = new System.Diagnostics.Stopwatch();

        public ServerTimingTrace(int numSimFrames)
        {
            simFrameMs = new CircularBuffer.CircularBuffer<double>(numSimFrames);
        }

        public void BeginSimFrame()
        {
            stopwatch.Restart();
        }

        public void EndSimFrame()
        {
            simFrameMs.PushBack(stopwatch.Elapsed.TotalMilliseconds);
        }
    }
}
