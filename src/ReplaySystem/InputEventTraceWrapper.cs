using System;
using System.IO;

namespace LansaLix.ReplaySystem
{
    /// <summary>
    /// The input events of one frame, as the input system's event trace writes them.
    /// </summary>
    public sealed class InputEventTraceWrapper : IReplayEntry
    {
        public byte[] eventBytes = Array.Empty<byte>();

        public void WriteToReplay(BinaryWriter writer)
        {
            writer.Write(eventBytes.Length);
            writer.Write(eventBytes);
        }

        public void ReadFromReplay(BinaryReader reader)
        {
            eventBytes = reader.ReadBytes(reader.ReadInt32());
        }
    }
}
