using System;
using System.IO;
using LansaLix.ReplaySystem;

namespace LansaLix.Ares.Networking
{
    /// <summary>
    /// The header at the start of a local player save file: whose save it is, whether it was
    /// written offline, and how many online saves the client had written when it was.
    /// </summary>
    public sealed class PlayerSaveFileHeader : IReplayEntry
    {
        public string PlayerId { get; private set; } = string.Empty;
        public string CharacterId { get; private set; } = string.Empty;
        public OfflineType OfflineType { get; set; }
        public int OnlineSaveCount { get; private set; }
        public DateTime OnlineSaveTimestamp { get; private set; }
        public int OfflineSaveCount { get; private set; }

        public PlayerSaveFileHeader()
        {
        }

        public PlayerSaveFileHeader(string playerId, string characterId, OfflineType offlineType, int onlineSaveCount, DateTime onlineSaveTimestamp, int offlineSaveCount)
        {
            PlayerId = playerId;
            CharacterId = characterId;
            OfflineType = offlineType;
            OnlineSaveCount = onlineSaveCount;
            OnlineSaveTimestamp = onlineSaveTimestamp;
            OfflineSaveCount = offlineSaveCount;
        }

        public void SetOnlineSaveCount(int onlineSaveCount, DateTime timestamp)
        {
            OnlineSaveCount = onlineSaveCount;
            OnlineSaveTimestamp = timestamp;
        }

        /// <summary>
        /// The same layout serves the save file and the replay.
        /// </summary>
        public void WriteToReplay(BinaryWriter writer)
        {
            writer.Write(PlayerId);
            writer.Write(CharacterId);
            writer.Write((byte)OfflineType);
            writer.Write(OnlineSaveCount);
            writer.Write(OnlineSaveTimestamp.ToBinary());
            writer.Write(OfflineSaveCount);
        }

        public void ReadFromReplay(BinaryReader reader)
        {
            PlayerId = reader.ReadString();
            CharacterId = reader.ReadString();
            OfflineType = (OfflineType)reader.ReadByte();
            OnlineSaveCount = reader.ReadInt32();
            OnlineSaveTimestamp = DateTime.FromBinary(reader.ReadInt64());
            OfflineSaveCount = reader.ReadInt32();
        }
    }
}
