// Stand-in for the offline backend that serves an offline session (not here): the player's local save, which takes the parts the session saves and the progress-report entries it adds, and is written back to its file marked as an offline solo run; a save served with no file is kept in memory.
using System;
using LansaLix.Ares.Networking;
using LansaLix.EcsEventSystem;

namespace LansaLix
{
    public sealed class MockDataControllerClientOffline : IMockDataControllerPlayerSave
    {
        private readonly string savePath;

        public PlayerSaveFile PlayerSaveFile { get; }

        public MockDataControllerClientOffline(string savePath, PlayerSaveFile playerSaveFile)
        {
            this.savePath = savePath;
            PlayerSaveFile = playerSaveFile;
        }

        public void SavePlayer(Action<PlayerDataWrapper, CharacterSheetWrapper> write)
        {
            write(PlayerSaveFile.PlayerData, PlayerSaveFile.CharacterSheet);
            Write();
        }

        public void AddProgressReportEntry(Event entry)
        {
            PlayerSaveFile.ProgressReport.entries.Add(entry.GetType().Name);
            Write();
        }

        private void Write()
        {
            PlayerSaveFile.Header.OfflineType = OfflineType.OfflineSoloRun;
            if (savePath != null)
            {
                OfflineModeSystemHelper.WritePlayerSaveToFile(savePath, PlayerSaveFile);
            }
        }
    }
}
