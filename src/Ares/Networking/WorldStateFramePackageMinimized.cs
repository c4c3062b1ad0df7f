/*
 * Carries a world-state frame UDP payload as an IUdpMessage without parsing it; GetUdpMessageBytes
 * returns the very array passed to the constructor.
 */
using Newtonsoft.Json;

namespace LansaLix.Ares.Networking
{
    public sealed class WorldStateFramePackageMinimized : IUdpMessage
    {
        public byte[]     bytes;

        public WorldStateFramePackageMinimized(byte[] setBytes)
        {
            bytes = setBytes;
        } 

        public byte[] GetUdpMessageBytes()
        {
            return bytes;
        }
    }
}
