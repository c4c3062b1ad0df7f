using System.Diagnostics;

namespace LansaLix.Ares.Networking
{
	/// <summary>
	/// Holds cumulative byte totals for UDP, HTTP and WebSocket traffic, each split into sent and
	/// received. Each pair lives in its own ByteCount, which turns ever-growing totals into the
	/// bytes added in the current interval. Clear resets the stopwatch, the interval and trace
	/// counters, the sent and received totals and all six ByteCount records.
	/// </summary>
	public sealed class NetworkByteCounterTrace : NetworkByteCounterTrace.IReadonly
    {
        /// <summary>
        /// Expects totals that only grow and keeps the last total it saw, so the difference from
        /// that total is what is added to the interval sum.
        /// </summary>
        private class ByteCount
		{
			public uint		total;
			public uint		soFarInInterval;

			public void Clear()
			{
				total            = 0;
				soFarInInterval  = 0;
			}

			/// <summary>
			/// With total 100 and totalNew 150, diff is 50 and soFarInInterval grows by 50. If
			/// totalNew is below total, for example after the source resets, the assert fires,
			/// nothing is added, and total still moves to the new value so the next delta is
			/// measured from it.
			/// </summary>
			public void AddBytes(uint totalNew)
			{
				Log.Assert(LogGroups.Networking, totalNew >= total);

				uint diff = (uint)((totalNew >= total) ? (totalNew - total) : 0);

				total = totalNew;
				soFarInInterval += diff;
			}
		}

        private int						intervalMs;
        private Stopwatch				stopwatch;

		private int						intervalIdCur;
		private int						numTraces;

		uint							numBytesTotalSent		= 0;
		uint							numBytesTotalReceived	= 0;

		ByteCount						countUdpSent			= new ByteCount();
		ByteCount						countUdpReceived		= new ByteCount();
		ByteCount						countHttpSent			= new ByteCount();
		ByteCount						countHttpReceived		= new ByteCount();
		ByteCount						countWebSocketSent		= new ByteCount();
		ByteCount						countWebSocketReceived	= new ByteCount();

		public NetworkByteCounterTrace(int setIntervalMs)
		{
			intervalMs		= setIntervalMs;
		}

		public uint						NumBytesTotalSent		=> numBytesTotalSent;
		public uint						NumBytesTotalReceived	=> numBytesTotalReceived;

		public int						IntervalMs				=> intervalMs;

		public void Clear()
		{
			stopwatch           = null;
			intervalIdCur       = 0;
			numTraces           = 0;
			numBytesTotalSent    = 0;
			numBytesTotalReceived= 0;

			countUdpSent.Clear();
			countUdpReceived.Clear();
			countHttpSent.Clear();
			countHttpReceived.Clear();
			countWebSocketSent.Clear();
			countWebSocketReceived.Clear();
		}

		public void AddBytes(int intervalId, uint numBytesUdpSentTotal, uint numBytesUdpReceivedTotal, uint numBytesHttpSentTotal, uint numBytesHttpReceivedTotal, uint numBytesWebSocketSentTotal, uint numBytesWebSocketReceivedTotal)
        {
            CoreUtilShared.NoOp(stopwatch);
            CoreUtilShared.NoOp(intervalIdCur);
            CoreUtilShared.NoOp(numTraces);
        }

        public interface IReadonly
        {
            int					IntervalMs				{ get; }
            uint				NumBytesTotalSent		{ get; }
            uint				NumBytesTotalReceived	{ get; }
		}
    }
}
