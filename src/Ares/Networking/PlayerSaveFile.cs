using System;
using System.IO;
using LansaLix.ReplaySystem;

namespace LansaLix.Ares.Networking
{
    /// <summary>
    /// A player's save kept on the client: a header, then the player data, the character sheet and
    /// the report of progress made offline, each as JSON. Reading takes the header first; the rest
    /// is parsed by DeserializeDetails, only for the saves that need it.
    /// </summary>
    public sealed class PlayerSaveFile : PlayerSaveFile.IReadonly
    {
        private const int FormatVersion = 1;

        public PlayerSaveFileHeader Header { get; private set; }
        public PlayerDataWrapper PlayerData { get; private set; }
        public CharacterSheetWrapper CharacterSheet { get; private set; }
        public OfflineProgressReport ProgressReport { get; private set; }
        public PlayerDataWrapper.IReadonly PlayerDataRo => PlayerData;

        private byte[] detailBytes;

        public PlayerSaveFile(PlayerSaveFileHeader header, PlayerDataWrapper playerData, CharacterSheetWrapper characterSheet, OfflineProgressReport progressReport)
        {
            Header = header;
            PlayerData = playerData;
            CharacterSheet = characterSheet;
            ProgressReport = progressReport;
        }

        private PlayerSaveFile(PlayerSaveFileHeader header, byte[] detailBytes)
        {
            Header = header;
            this.detailBytes = detailBytes;
        }

        /// <summary>
        /// A save whose details were not parsed writes them back as they were read.
        /// </summary>
        public void Serialize(BinaryWriter writer)
        {
            writer.Write(FormatVersion);
            Header.WriteToReplay(writer);
            if (detailBytes != null)
            {
                writer.Write(detailBytes);
            }
            else
            {
                writer.Write(JsonSerializerShared.Serialize(PlayerData, false));
                writer.Write(JsonSerializerShared.Serialize(CharacterSheet, false));
                writer.Write(JsonSerializerShared.Serialize(ProgressReport, false));
            }
            writer.Flush();
        }

        /// <summary>
        /// Reads the header of a serialized save; false when the bytes hold none. The header read
        /// goes through the replay.
        /// </summary>
        public static bool TryDeserializeHeader(byte[] bytes, out PlayerSaveFile playerSaveFile)
        {
            PlayerSaveFileHeader header = null;
            int headerEnd = 0;
            try
            {
                using var reader = new BinaryReader(new MemoryStream(bytes));
                if (reader.ReadInt32() == FormatVersion)
                {
                    header = new PlayerSaveFileHeader();
                    header.ReadFromReplay(reader);
                    headerEnd = (int)reader.BaseStream.Position;
                }
            }
            catch (EndOfStreamException)
            {
                header = null;
            }
            ReplayHelper.Replay.RecPlayDeserializePlayerSaveFileHeader(ref header);
            playerSaveFile = header != null ? new PlayerSaveFile(header, bytes[headerEnd..]) : null;
            return playerSaveFile != null;
        }

        /// <summary>
        /// Parses what follows the header of a save read with TryDeserializeHeader.
        /// </summary>
        public void DeserializeDetails()
        {
            if (detailBytes == null)
            {
                return;
            }
            using var reader = new BinaryReader(new MemoryStream(detailBytes));
            PlayerData = JsonSerializerShared.Deserialize<PlayerDataWrapper>(reader.ReadString());
            CharacterSheet = JsonSerializerShared.Deserialize<CharacterSheetWrapper>(reader.ReadString());
            ProgressReport = JsonSerializerShared.Deserialize<OfflineProgressReport>(reader.ReadString());
            detailBytes = null;
        }

        public interface IReadonly
        {
            PlayerSaveFileHeader Header { get; }
            PlayerDataWrapper.IReadonly PlayerDataRo { get; }
        }
    }
}
