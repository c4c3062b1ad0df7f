// Stand-in for the client's UnityWebRequest layer (no engine or backend here): a request's result, as the replay records it.
using System;
using System.IO;
using LansaLix.ReplaySystem;

namespace LansaLix
{
    public sealed class UnityHttpRequest
    {
        public sealed class UnityWebRequestResult : IReplayEntry
        {
            public long responseCode;
            public string error = "";
            public byte[] data = Array.Empty<byte>();

            public void WriteToReplay(BinaryWriter writer)
            {
                writer.Write(responseCode);
                writer.Write(error);
                writer.Write(data.Length);
                writer.Write(data);
            }

            public void ReadFromReplay(BinaryReader reader)
            {
                responseCode = reader.ReadInt64();
                error = reader.ReadString();
                data = reader.ReadBytes(reader.ReadInt32());
            }
        }
    }
}
