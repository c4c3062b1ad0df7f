/*
 * Reads the player's preference to start offline, and reads and writes the local player save
 * files. Each save read or write comes in two forms: a synchronous one that uses files directly,
 * and an async one that goes through an ISaveDataFileSystem with every await wrapped in
 * RecPlayAwait. Reads take the completed save's path from the offline state, parse only its
 * header, and hand back the whole file's bytes as well. Writes catch any exception and log a
 * warning naming only the file.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using LansaLix.Ares.Networking;
using LansaLix.ReplaySystem;
using PlayerPrefs = LansaLix.ReplaySystem.UnityPlayerPrefs.PlayerPrefs;

namespace LansaLix
{
    /// <summary>
    /// Reading and writing the local player save files of the offline mode.
    /// </summary>
    public static partial class OfflineModeSystemHelper
    {
        /// <summary>
        /// The player asked, in an earlier session, to start offline.
        /// </summary>
        public static bool IsPlayerPreferenceToStartInOfflineMode()
        {
            // HasKey is checked first so a missing key reads as false; any stored nonzero int
            // counts as true, not only 1.
            return PlayerPrefs.HasKey(OfflineModeSystem.State.playerPrefStartOffline) && PlayerPrefs.GetInt(OfflineModeSystem.State.playerPrefStartOffline) != 0;
        }

        /// <summary>
        /// Reads the header of the completed save; false when there is no completed save or it
        /// holds no header.
        /// </summary>
        public static bool TryGetCompletedPlayerSaveFile(OfflineModeSystem.State offline, out PlayerSaveFile playerSaveFile, out byte[] playerSaveFileBytes)
        {
            // Both outs are set before any return, so a false for a missing file still leaves null
            // and an empty array.
            playerSaveFile = null;
            playerSaveFileBytes = Array.Empty<byte>();
            string path = offline.GetPlayerSaveCompletedFilePath();
            if (!ReplaySystem.IO.File.Exists(path))
            {
                return false;
            }
            playerSaveFileBytes = ReplaySystem.IO.File.ReadAllBytes(path);
            return PlayerSaveFile.TryDeserializeHeader(playerSaveFileBytes, out playerSaveFile);
        }

        /// <summary>
        /// Async methods cannot take out parameters, so the three results come back as a tuple; the
        /// bytes are returned even when the header fails to parse.
        /// </summary>
        public static async Task<(bool success, PlayerSaveFile playerSaveFile, byte[] playerSaveFileBytes)> TryGetCompletedPlayerSaveFileAsync(OfflineModeSystem.State offline, ISaveDataFileSystem fileSystem)
        {
            string path = offline.GetPlayerSaveCompletedFilePath();
            if (!await fileSystem.FileExists(path).RecPlayAwait())
            {
                return (false, null, Array.Empty<byte>());
            }
            byte[] bytes = await fileSystem.FileReadAllBytes(path).RecPlayAwait();
            bool success = PlayerSaveFile.TryDeserializeHeader(bytes, out PlayerSaveFile playerSaveFile);
            return (success, playerSaveFile, bytes);
        }

        public static void WritePlayerSaveToFile(string path, PlayerSaveFile playerSaveFile)
        {
            // While a replay is playing, nothing is written.
            if (ReplayHelper.Replay.IsPlaying())
            {
                return;
            }
            try
            {
                using var writer = new BinaryWriter(File.Create(path));
                playerSaveFile.Serialize(writer);
            }
            catch (Exception e)
            {
                Log.Warning(LogGroups.Save, $"Failed to write player save {Path.GetFileName(path)}: {e.Message}");
            }
        }

        public static async Task<bool> WritePlayerSaveToFileAsync(string path, PlayerSaveFile playerSaveFile, ISaveDataFileSystem fileSystem)
        {
            try
            {
                // The save is serialized into memory and handed over as one byte array; false
                // tells the caller the write failed.
                var stream = new MemoryStream();
                playerSaveFile.Serialize(new BinaryWriter(stream));
                await fileSystem.FileWriteAllBytes(path, stream.ToArray()).RecPlayAwait();
                return true;
            }
            catch (Exception e)
            {
                Log.Warning(LogGroups.Save, $"Failed to write player save {Path.GetFileName(path)}: {e.Message}");
                return false;
            }
        }
    }
}
