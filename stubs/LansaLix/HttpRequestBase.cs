// Stand-in for the game's HTTP request layer (the backend is not here): the request the server's HTTP listener receives, as the replay records it.
using System.IO;
using LansaLix.ReplaySystem;

namespace LansaLix
{
    public abstract class HttpRequestBase
    {
        public sealed class RequestNonCloudParams : IReplayEntry
        {
            public string url = "";
            public string method = "";
            public string body = "";

            public void WriteToReplay(BinaryWriter writer)
            {
                writer.Write(url);
                writer.Write(method);
                writer.Write(body);
            }

            public void ReadFromReplay(BinaryReader reader)
            {
                url = reader.ReadString();
                method = reader.ReadString();
                body = reader.ReadString();
            }
        }
    }
}
