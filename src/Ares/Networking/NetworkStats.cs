/*
 * Immutable snapshot of UDP bytes sent and received; the default Invalid instance has valid false,
 * so only the constructor produces a valid one.
 */
namespace LansaLix.Ares.Networking
{
    public struct NetworkStats
    {
		public static readonly NetworkStats Invalid = new NetworkStats();

		public readonly bool		        valid;
        public readonly uint                numUdpBytesSent;
        public readonly uint                numUdpBytesReceived;

        public NetworkStats(uint setNumUdpBytesSent, uint setNumUdpBytesReceived)
		{
			valid				= true;
			numUdpBytesSent		= setNumUdpBytesSent;
			numUdpBytesReceived	= setNumUdpBytesReceived;
		}
    }
}
