using System.IO;
using Steamworks;

namespace LansaLix.ReplaySystem.SteamAPI
{
    /// <summary>
    /// A Steam friend as the replay stores it: its Steam id.
    /// </summary>
    public sealed class SteamFriendWrapper : IReplayEntry
    {
        public Friend friend;

        public SteamFriendWrapper(Friend friend)
        {
            this.friend = friend;
        }

        public void WriteToReplay(BinaryWriter writer)
        {
            writer.Write(friend.Id.Value);
        }

        public void ReadFromReplay(BinaryReader reader)
        {
            friend = new Friend(new SteamId() { Value = reader.ReadUInt64() });
        }
    }
}
