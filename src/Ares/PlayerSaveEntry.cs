using LansaLix.ReplaySystem;

namespace LansaLix.Ares
{
    /// <summary>
    /// What is saved of one player's character: who it is, the hashes of what was last saved, and
    /// when it is next due to be saved. Its debug flags name the components a change expects to be
    /// saved by the next save.
    /// </summary>
    public sealed class PlayerSaveEntry
    {
        public const int SaveIntervalSecs = 60;

        public string PlayerId { get; }
        public string CharacterId { get; }
        public PlayerSaveHashes SaveHashes { get; }
        public EntityHandle UnitEntHandle => SaveHashes.UnitEntHandle;
        public SaveComponent DebugSaveFlags { get; private set; }
        public bool LoggedErrorForDebugSaveFlagCheck { get; set; }

        private readonly SimpleSecsExpirationTimer timeToSaveTimer = new SimpleSecsExpirationTimer(
            recPlayIsExpiredCommandType: ReplayEntryType.TimeToSaveTimerIsExpired,
            recPlayStopTimeCommandType: ReplayEntryType.TimeToSaveTimerStopTime);

        public PlayerSaveEntry(string playerId, string characterId, PlayerSaveHashes saveHashes)
        {
            PlayerId = playerId;
            CharacterId = characterId;
            SaveHashes = saveHashes;
            UpdateTimeToSave();
        }

        public bool IsTimeToSave() => timeToSaveTimer.IsExpired();

        public void UpdateTimeToSave() => timeToSaveTimer.Restart(SaveIntervalSecs);

        public void AddDebugSaveFlag(SaveComponent saveComponent) => DebugSaveFlags |= saveComponent;

        public void ClearDebugSaveFlag(SaveComponent saveComponent) => DebugSaveFlags &= ~saveComponent;

        public void ClearAllDebugSaveFlags() => DebugSaveFlags = SaveComponentHelper.saveComponentsNone;
    }
}
