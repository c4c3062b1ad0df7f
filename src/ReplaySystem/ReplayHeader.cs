/*
 * The app type is written as one byte after the Int32 version, and ReplayAppTypeUtil sorts each
 * type into server or client.
 */
using System.IO;

namespace LansaLix.ReplaySystem
{
    public enum ReplayAppType : byte
    {
        /// <summary>
        /// None counts as neither a server nor a client.
        /// </summary>
        None,
        Server,
        SteamClient,
        HeadlessClient,
    }

    public static class ReplayAppTypeUtil
    {
        public static bool IsServer(ReplayAppType appType)
        {
            return appType == ReplayAppType.Server;
        }

        public static bool IsClient(ReplayAppType appType)
        {
            return appType == ReplayAppType.SteamClient || appType == ReplayAppType.HeadlessClient;
        }
    }

    /// <summary>
    /// The first entry of every replay: the format version and the app that recorded it.
    /// </summary>
    public sealed class ReplayHeader : IReplayEntry
    {
        /// <summary>
        /// A new header carries the current format version; ReadFromReplay overwrites it with the
        /// stored one.
        /// </summary>
        public int Version { get; set; } = Replay.CurrentVersion;
        public ReplayAppType AppType { get; set; }

        public void WriteToReplay(BinaryWriter writer)
        {
            writer.Write(Version);
            writer.Write((byte)AppType);
        }

        public void ReadFromReplay(BinaryReader reader)
        {
            Version = reader.ReadInt32();
            AppType = (ReplayAppType)reader.ReadByte();
        }
    }
}
