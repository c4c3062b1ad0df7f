/*
 * Carries a command-frame UDP payload as an IUdpMessage without parsing it; GetUdpMessageBytes
 * returns the very array passed to the constructor.
 */
using Newtonsoft.Json;

namespace LansaLix.Ares.Networking
{
    public sealed class CommandFramePackageMinimized : IUdpMessage
    {
        public byte[]     bytes;

        public CommandFramePackageMinimized(byte[] setBytes)
        {
            bytes = setBytes;
        } 

        public byte[] GetUdpMessageBytes()
        {
            return bytes;
        }
    }
}
