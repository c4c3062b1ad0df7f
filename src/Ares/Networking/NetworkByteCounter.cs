/*
 * Measures byte traffic: a running grand total plus per-interval sums that feed a running average
 * with min and max. Each AddBytes call adds to both counts and closes the interval once the
 * stopwatch passes intervalMs. Clear resets everything, and timing restarts on the next AddBytes
 * call.
 */
using System.Diagnostics;

namespace LansaLix.Ares.Networking
{
    public sealed class NetworkByteCounter : NetworkByteCounter.IReadonly
    {
        int                 numBytesTotal       = 0;
        /// <summary>
        /// Bytes added since the last interval closed; this becomes one sample when the interval
        /// closes.
        /// </summary>
        int					numBytesSoFarInInterval = 0;
        int                 intervalMs;
        RunningAverage      runningAverage;

        /// <summary>
        /// Null until the first AddBytes call, and null again after Clear, so an idle counter does
        /// not time an interval.
        /// </summary>
        Stopwatch     stopwatch;

        public NetworkByteCounter(int setIntervalMs, int numSamplesInAverage)
        {
            intervalMs = setIntervalMs;
            runningAverage = new RunningAverage(numSamplesInAverage, 0.0f, 1024.0f * 1024.0f * 1024.0f *10.0f); // min: 0, max 10 GB
        }

        public int						NumBytesTotal		=> numBytesTotal;
        public int						IntervalMs			=> intervalMs;
        /// <summary>
        /// False until the first interval closes, because a sample is only added inside AddBytes.
        /// </summary>
        public bool						HasAverage			=> !runningAverage.IsEmpty;
        public int						NumSamplesInAverage	=> runningAverage.NumValues;
        public int						Average				=> (int)runningAverage.Average;
        public int						Min					=> (int)runningAverage.Min;
        public int						Max					=> (int)runningAverage.Max;

        public void Clear()
        {
            numBytesTotal              = 0;
            numBytesSoFarInInterval    = 0;
            runningAverage.			Clear();
            stopwatch                  = null;
        }

        /// <summary>
        /// Intervals are only checked when bytes arrive, so a sample can cover more than
        /// intervalMs. With intervalMs 1000, adding 200 at 0 ms, 300 at 600 ms and 100 at 1100 ms
        /// records one sample of 600 at 1100 ms and starts the next interval at 0.
        /// </summary>
        public void AddBytes(int numBytes)
        {
            // Starts timing on the first call, so the first interval begins at the first byte
            // rather than at construction.
            stopwatch = stopwatch ?? Stopwatch.StartNew();
                
            numBytesTotal += numBytes;
            numBytesSoFarInInterval += numBytes;

            if (stopwatch.ElapsedMilliseconds >= intervalMs)
            {
                runningAverage.AddValue(numBytesSoFarInInterval);
                numBytesSoFarInInterval = 0;
                stopwatch.Restart();
            }
        }

        public interface IReadonly
        {
            int         NumBytesTotal       { get; }
            int         IntervalMs          { get; }
			bool		HasAverage			{ get; }
			int			NumSamplesInAverage	{ get; }
			int         Average				{ get; }
            int         Min					{ get; }
            int         Max					{ get; }
        }
    }
}
