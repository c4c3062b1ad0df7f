/*
 * Decides once at startup whether the client runs offline, and while online keeps a local copy of
 * the player's save on disk. Initialize combines a backend probe, a player preference, platform
 * connectivity and client config into one fixed offline flag, and subscribes to the events that
 * change the save. Each Update queues copies of those events and steps a manually driven
 * coroutine. That coroutine waits for a newly acknowledged server frame, feeds the queued changes
 * into an in-process mock controller, then serializes its save file on a worker thread and writes
 * it a buffer per frame into a staging file that is swapped into place. On leaving the init state
 * it also spots a save left by an offline run, backs it up along with a freshly downloaded online
 * copy, and in offline mode backs up the completed file; State holds every flag, stream and
 * counter these steps share.
 */
using LansaLix.Ares;
using LansaLix.Ares.Networking;
using LansaLix.EcsEventSystem;
using LansaLix.ReplaySystem;
using SystemTime = LansaLix.ReplaySystem.SystemTime;
using PlayerPrefs = LansaLix.ReplaySystem.UnityPlayerPrefs.PlayerPrefs;
using LansaLix.SharedDataLoader;
using System;
using System.Collections;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using UnityEngine;

namespace LansaLix {
    public sealed class OfflineModeSystem : EcsSystem<OfflineModeSystem.Components> {
        /// <summary>
        /// Shorthand for the shared replay instance. File operations below are skipped while it is
        /// playing, and their outcomes are recorded or played back through it instead, so a replay
        /// takes the same branches.
        /// </summary>
        private static Replay Replay => ReplayHelper.Replay;

    #region EXTERNAL_METHODS
        /// <summary>
        /// Absolute folder for the latest save, under Unity's persistentDataPath; GetFullPath only
        /// normalizes the path and nothing here creates the folder.
        /// </summary>
        public static string GetFullSaveDir() {
            return Path.GetFullPath(Path.Combine(Application.persistentDataPath, State.latestPlayerSaveDir));
        }
    #endregion EXTERNAL_METHODS

    #region TYPES
        /// <summary>
        /// References taken from the application state in Init; every handler and step in this
        /// system reads its collaborators through this bundle.
        /// </summary>
        public sealed class Components : EcsComponents {
            public EventSystemState events;
            public State offline;
            public WorldClient worldClient;
            public NetworkSystem.State network;
            public AssetLibrary assetLibrary;
            public ClientConfig clientConfig;
            public IPlayerAccountSystemStateReadonly playerAccount;
            public IPlatformSystemStateReadonly platform;
            public ISaveDataFileSystem fileSystem;
            public GameFsmSystem.State gameFsm;
            public EnvironmentConfig.IReadonly environmentConfig;

            public override void Init(ClientApplicationState appState, GameState gameState) {
                events = appState.EventSystemState;
                offline = appState.OfflineMode;
                worldClient = appState.WorldClient;
                network = appState.Network;
                assetLibrary = appState.AssetLibrary;
                clientConfig = appState.ClientConfig;
                playerAccount = appState.GetPlayerAccountRo();
                platform = appState.Platform;
                fileSystem = appState.SaveDataFileSystemUtility;
                gameFsm = appState.GameFsm;
                environmentConfig = appState.GetEnvironmentConfigRo();
            }
        }

        /// <summary>
        /// All mutable data shared by the system's frame update, coroutines and async tasks; other
        /// systems see it only through IReadonly.
        /// </summary>
        public sealed class State : State.IReadonly {

            public bool AllowOldPlayerSave { get; set; }
            public bool DisplayedAnnounceOffline { get; set;  }
            /// <summary>
            /// Set from server session-count messages or from a save left by an offline run; zero
            /// is treated as "not known", so ApplyPlayerSaveModEvents writes it into the save only
            /// when non-zero.
            /// </summary>
            public int LatestOnlineSessionCount { get; set; } = 0;

            /// <summary>
            /// Stays false until SetIsOffline runs in Initialize; IsOfflineMode asserts on it, so
            /// reading the mode earlier is a logic error.
            /// </summary>
            public bool HasDetectedOfflineMode { get; private set; } = false;
            private bool isOfflineMode;
            public bool IsForcedOfflineByClientConfig { get; set; } = false;
            public bool IsPlayerPrefOffline { get; set; } = false;
            public OnlineStatus InternetConnectionAtStartup { get; set; } = OnlineStatus.Unknown;
            public bool IsBackendOnline { get; set; }
            /// <summary>
            /// Recomputed every Update by ShouldEnableSavingPlayerSave; while false, Update stops
            /// saving and drops queued events.
            /// </summary>
            public bool isSavingPlayerSaveEnabled = false;
            public bool wasMockBackend = false;

            public const string playerPrefStartOffline = "StartOffline";

            public PlayerSaveEntry playerSaveEntry;

            public BackendPlayerService backendPlayerService;
            public MockDataControllerSavePlayerForOffline offlinePlayerSaveController;
            /// <summary>
            /// Stepped by hand: Update advances it once per frame, while the blocking
            /// SavePlayerState overload loops on it until it finishes.
            /// </summary>
            public ManualCoroutine savingCoroutine = new ManualCoroutine();
            /// <summary>
            /// Server frame whose world state the last save pass used; -1 means none yet, so any
            /// positive acknowledged frame starts a pass. StopSaving resets it to -1.
            /// </summary>
            public int lastFrameSaved = -1;

            public EventHandlers<Components> eventHandlers = new EventHandlers<Components>(SystemId.OfflineModeSystem, true, LogGroups.Engine, "OfflineModeSystem");
            /// <summary>
            /// Copies of events that changed the save since the last pass; emptied after they are
            /// applied, or when saving is disabled.
            /// </summary>
            public EventDB queuedPlayerSaveModifyEvents = new EventDB();

            /// <summary>
            /// Set false when serialization starts and true by the worker's continuation; Part2
            /// polls it. serializationError is empty on success.
            /// </summary>
            public bool isSerializationDone = false;
            public string serializationError = "";
            public MemoryStream memoryStream;
            public BinaryWriter binaryWriter;
            /// <summary>
            /// Empty until SetPlayerId sees a non-empty player id, then fixed. It drives the save
            /// file names and the backup folder names.
            /// </summary>
            public string playerIdForFileName = "";
            public string onlineSaveCountPlayerPrefKey = "";

            public const string latestPlayerSaveDir = "latest-player-save";
            public const string backupPlayerSaveDir = "backup-player-save";
            public const string backupOfflineDir = "backup-offline";
            public const string backupOnlineDir = "backup-online";
            /// <summary>
            /// Each backup folder is trimmed to maxNumBackupFiles - 1 files before one more is
            /// written, so it holds at most 20.
            /// </summary>
            public const int maxNumBackupFiles = 20;

            public const string latestPlayerSaveCompletedFileName = "PlayerSave_{0}.plr";
            public const string latestPlayerSaveInProgressFileName = "PlayerSave_{0}_creating.plr";
            public const string latestPlayerSaveOldFileName = "PlayerSave_old.plr";
            public const string playerSaveDeletedFileName = "PlayerSave_deleted.plr";

            public const int numBytesWritePerFrame = 1024;
            /// <summary>
            /// Part2 copies the serialized bytes into the file through this buffer, one buffer-full
            /// per frame: a 5000-byte save takes five frames (4 × 1024 + 904).
            /// </summary>
            public byte[] writeFileBuffer = new byte[1024];
            /// <summary>
            /// Both are compared with the controller's DirtyCount; -1 means nothing attempted.
            /// "Tried" decides whether the online save counter is bumped and errors are logged;
            /// "successfully wrote" decides whether a pass can skip writing altogether.
            /// </summary>
            public int triedToWriteDirtyCount = -1;
            public int successfullyWroteDirtyCount = -1;
            public FileStream writeFileStream = null;

            /// <summary>
            /// Results of the was-offline detection: the offline-run save found on disk, its raw
            /// bytes, whether the online download worked, and the downloaded online copy, which may
            /// stay null even when the download worked.
            /// </summary>
            public bool successDownloadingOnlinePlayerSave = false;
            public PlayerSaveFile playerSaveWasOffline = null;
            public byte[] playerSaveWasOfflineBytes = Array.Empty<byte>();
            public PlayerSaveFile playerSaveLastOnline = null;

            public const string playerSaveBackupOfflineFileName = "PlayerSave_BackupOffline_{0}.plr";
            public const string playerSaveBackupOnlineFileName = "PlayerSave_BackupOnline_{0}.plr";

            /// <summary>
            /// Passed to the player-save download as its wait for authentication.
            /// </summary>
            public const float maxTimeWaitForAuthenticationSecs = 4.0f;

            /// <summary>
            /// Keeps the "cannot save" dialog to one showing for the life of this State.
            /// </summary>
            public bool displayedOfflineSaveFailure = false;

            /// <summary>
            /// Initial streams only; each serialization run replaces both with fresh ones.
            /// </summary>
            public State() {
                memoryStream = new MemoryStream();
                binaryWriter = new BinaryWriter(memoryStream);
            }

            /// <summary>
            /// Called every Update but only takes effect once, on the first call with a non-empty
            /// id. Example: mock backend and id "AbC" (assuming MakeFileNameValid leaves it as is)
            /// gives "Mock_abc", so the file is "PlayerSave_Mock_abc.plr" and the pref key
            /// "OnlineSaveCount_Mock_Mock_abc", with the environment appearing twice.
            /// </summary>
            public void SetPlayerId(string playerId, EnvironmentConfig.EnvironmentType environment, bool mockBackend) {
                if (string.IsNullOrEmpty(playerIdForFileName) && !string.IsNullOrEmpty(playerId)) {
                    string envStr = mockBackend ? "Mock" : environment.ToString();
                    playerIdForFileName = envStr + "_" + CoreUtilShared.MakeFileNameValid(playerId.ToLower());
                    onlineSaveCountPlayerPrefKey = "OnlineSaveCount_" + envStr + "_" + playerIdForFileName;
                }
            }

            /// <returns>Directory is not guaranteed to exist</returns>
            public string GetPlayerSaveCompletedFilePath() {
                return Path.Combine(GetFullSaveDir(), this.GetPlayerSaveCompletedFileName());
            }
            /// <returns>Directory is not guaranteed to exist</returns>
            public string GetPlayerSaveBackupFilePath() {
                return Path.Combine(GetFullSaveBackupDir(), this.GetPlayerSaveCompletedFileName());
            }

            public string GetPlayerSaveCompletedFileName() {
                return string.Format(latestPlayerSaveCompletedFileName, playerIdForFileName);
            }
            public string GetPlayerSaveInProgressFileName() {
                return string.Format(latestPlayerSaveInProgressFileName, playerIdForFileName);
            }
            // wasOffline: was an offline run started before the latest online run
            public PlayerSaveFile.IReadonly PlayerSaveWasOfflineRo => playerSaveWasOffline;

            public byte[] PlayerSaveWasOfflineBytes => playerSaveWasOfflineBytes;

            /// <summary>
            /// Before SetIsOffline this asserts and returns the field's default, false.
            /// </summary>
            public bool IsOfflineMode() {
                Log.Assert(LogGroups.Engine, HasDetectedOfflineMode, "");
                return isOfflineMode;
            }
            /// <summary>
            /// Only Online counts as online; Offline, Unknown and any other status all make the
            /// client offline. Meant to be called once, as the first assert checks.
            /// </summary>
            public void SetIsOffline(OnlineStatus onlineStatus) {
                Log.Assert(LogGroups.Engine, !HasDetectedOfflineMode);
                Log.AssertWarning(LogGroups.Engine, onlineStatus != OnlineStatus.Unknown);
                isOfflineMode = !(onlineStatus == OnlineStatus.Online);
                HasDetectedOfflineMode = true;
                Log.Info(LogGroups.Engine, "Online status: " + onlineStatus);
            }

            /// <summary>
            /// True only from DetectWasOfflineImpl storing the offline-run save until
            /// ClearWasOffline or the first World-state Update clears it.
            /// </summary>
            public bool WasOffline() {
                return playerSaveWasOffline != null;
            }
            public bool WasOfflineSoloRun() {
                return playerSaveWasOffline != null && playerSaveWasOffline.Header.OfflineType == OfflineType.OfflineSoloRun;
            }

            /// <summary>
            /// Stops any pass in progress and closes its file, but keeps the controller and dirty
            /// counters, so the next pass can still tell whether data is already on disk.
            /// </summary>
            public void StopSaving() {
                this.savingCoroutine.Stop();
                this.CloseWritingSaveFile();
                this.isSavingPlayerSaveEnabled = false;
                this.playerSaveEntry = null;
                this.lastFrameSaved = -1;
            }

            /// <summary>
            /// FileMode.Create truncates or creates the staging file. A failure is logged only when
            /// there is new data, so retrying the same data does not repeat the error.
            /// </summary>
            public bool OpenWritingSaveFile(string playerSaveFilePath, bool hasNewDataToWrite) {
                try {
                    Log.Assert(LogGroups.Engine, writeFileStream == null);
                    CloseWritingSaveFile();
                    // During replay playback no file is opened and writeFileStream stays null;
                    // success then comes from the recording.
                    if (!Replay.IsPlaying()) writeFileStream = File.Open(playerSaveFilePath, FileMode.Create, FileAccess.Write);
                } catch {
                    if (hasNewDataToWrite) {
                        Log.Error(LogGroups.Engine, "Failed to open player save file " + Path.GetFileName(playerSaveFilePath));
                    }
                    CloseWritingSaveFile();
                }
                bool success = writeFileStream != null;
                // Records the result, or during playback replaces it with the recorded one, so
                // replays take the same path as the original run.
                Replay.RecPlayOfflineModeOpenFileSuccess(ref success);
                return success;
            }
            public void CloseWritingSaveFile() {
                writeFileStream?.Dispose();
                writeFileStream = null;
            }

            /// <summary>
            /// Move the latest file to be the old file (before move the old file will be deleted), and move staging file to become latest file.
            /// </summary>
            public bool MoveSaveFile(string saveOldFileName, string saveNewFileName, bool expectSrcExists = true) {
                // Paths are all in the latest-save folder; the old-file path is where File.Replace
                // keeps the previous contents of the destination.
                string latestSaveDir = OfflineModeSystem.GetFullSaveDir();
                string saveOldFullFilePath = Path.Combine(latestSaveDir, saveOldFileName);
                string saveNewFullFilePath = Path.Combine(latestSaveDir, saveNewFileName);
                string saveOldFullOldFilePath = Path.Combine(latestSaveDir, latestPlayerSaveOldFileName);
                // Used with expectSrcExists false by ClearPlayerSave, where a missing source
                // simply means there is nothing to rename, so it returns false with no warning.
                if (!expectSrcExists && !ReplaySystem.IO.File.Exists(saveOldFullFilePath)) {
                    return false;
                }
                try {
                    if (!Replay.IsPlaying()) {
                        if (File.Exists(saveNewFullFilePath)) {
                            // The source takes the destination's place and is removed; the
                            // destination's previous contents move to PlayerSave_old.plr,
                            // replacing any earlier old file.
                            File.Replace(saveOldFullFilePath, saveNewFullFilePath, saveOldFullOldFilePath);
                        } else {
                            File.Move(saveOldFullFilePath, saveNewFullFilePath);
                        }
                    }
                    // Pairs with RecordException below: during playback a recorded failure is
                    // raised here, so the catch path runs as it did when recorded.
                    Replay.PlayException();
                    return true;
                } catch (Exception e) {
                    Replay.RecordException(e);
                    Log.Warning(LogGroups.Engine, "Failed to replace player save file [DDI] " + e.Message);
                    return false;
                }
            }

            /// <summary>
            /// Returns false with 0 both when the key is not yet set (logged as an error, since
            /// SetPlayerId has not run) and when the preference does not exist yet.
            /// </summary>
            public bool TryGetOnlineSaveCount(out int onlineSaveCount) {
                if (string.IsNullOrEmpty(onlineSaveCountPlayerPrefKey)) {
                    Log.Error(LogGroups.Engine, "onlineSaveCountPlayerPrefKey not set yet");
                    onlineSaveCount = 0;
                    return false;
                }
                if (!PlayerPrefs.HasKey(onlineSaveCountPlayerPrefKey)) {
                    onlineSaveCount = 0;
                    return false;
                }
                onlineSaveCount = PlayerPrefs.GetInt(onlineSaveCountPlayerPrefKey);
                return true;
            }
            /// <summary>
            /// Does not check the key; before SetPlayerId it writes under an empty key.
            /// </summary>
            public void SetOnlineSaveCount(int onlineSaveCount) {
                PlayerPrefs.SetInt(onlineSaveCountPlayerPrefKey, onlineSaveCount);
            }

            /// <summary>
            /// Does nothing in offline mode. Otherwise it resets the counters to -1 so the next
            /// pass writes, and renames the completed file to PlayerSave_deleted.plr; a deleted
            /// file already there moves to PlayerSave_old.plr.
            /// </summary>
            public void ClearPlayerSave() {
                if (this.IsOfflineMode()) return;
                StopSaving();
                backendPlayerService = null;
                offlinePlayerSaveController = null;
                triedToWriteDirtyCount = -1;
                successfullyWroteDirtyCount = -1;
                LatestOnlineSessionCount = 0;
                MoveSaveFile(this.GetPlayerSaveCompletedFileName(), playerSaveDeletedFileName, false);
                ClearWasOffline();
            }

            public void ClearWasOffline() {
                successDownloadingOnlinePlayerSave = false;
                playerSaveWasOffline = null;
                playerSaveLastOnline = null;
            }

        #region READONLY
            /// <summary>
            /// Read-only view handed to other systems; it exposes queries only, none of the saving
            /// machinery.
            /// </summary>
            public interface IReadonly {
                bool IsOfflineMode();
                string GetPlayerSaveCompletedFilePath();
                bool WasOffline();
                bool WasOfflineSoloRun();
                PlayerSaveFile.IReadonly PlayerSaveWasOfflineRo { get; }
                byte[] PlayerSaveWasOfflineBytes { get; }
                bool TryGetOnlineSaveCount(out int onlineSaveCount);
                bool AllowOldPlayerSave { get; }
                OnlineStatus InternetConnectionAtStartup { get; }
                bool IsBackendOnline { get; }
                int LatestOnlineSessionCount { get; }
            }
        #endregion READONLY
        }


    #endregion TYPES

    /// <summary>
    /// Order matters: the offline flag must be fixed by SetIsOffline before anything calls
    /// IsOfflineMode, including the asserts.
    /// </summary>
    public override void Initialize(Components comps) {
        comps.offline.wasMockBackend = comps.clientConfig.IsMockBackend();

        // First, determine if backend is offline
        bool isBackendOnline = ThreadUtil.CallExternalLibFunc(() => {
            return OfflineModeSystemHelper.IsBackendOnline(comps.environmentConfig.GetEnvironmentType());
        }, false);
        Replay.RecPlayIsBackendOnline(ref isBackendOnline);
        comps.offline.IsBackendOnline = isBackendOnline;

        comps.offline.IsPlayerPrefOffline = OfflineModeSystemHelper.IsPlayerPreferenceToStartInOfflineMode();
        comps.offline.InternetConnectionAtStartup = comps.platform.GetOnlineStatus();
        comps.offline.IsForcedOfflineByClientConfig = comps.clientConfig.IsForceOffline();

        OnlineStatus onlineStatus = comps.offline.InternetConnectionAtStartup;
        // Any one of these forces offline; otherwise the platform's connectivity decides, and
        // Unknown still ends up offline in SetIsOffline.
        if (!comps.offline.IsBackendOnline || comps.offline.IsPlayerPrefOffline || comps.offline.IsForcedOfflineByClientConfig) {
            // We're unable to switch to online mode under certain conditions - dev is trying to presentation offline mode, (artemis proper) backend+auth is down, etc..
            onlineStatus = OnlineStatus.Offline;
        }
        comps.offline.SetIsOffline(onlineStatus);
        Log.Info(LogGroups.Engine, $"IsBackendOnline: {comps.offline.IsBackendOnline}, IsPlayerPrefOffline: {comps.offline.IsPlayerPrefOffline}, InternetConnectionAtStartup: {comps.offline.InternetConnectionAtStartup}, IsForcedOfflineByClientConfig: {comps.offline.IsForcedOfflineByClientConfig}");
        if (comps.offline.IsOfflineMode()) {
            // Switch to using mock paths for downloaded assets - www/catalogs etc 
            comps.clientConfig.ChangeToOfflineMode();
        }

        // These six events go to HandlePlayerSaveModEvent, which only queues copies; they are
        // applied at the next save pass.
        comps.offline.eventHandlers.Subscribe<EventOnPremiumCurrencyRefreshed>(comps.events, (ev, _, d) => HandlePlayerSaveModEvent(ev, d), true);
        comps.offline.eventHandlers.Subscribe<EventOnCosmeticsOwnedUpdated>(comps.events, (ev, _, e) => HandlePlayerSaveModEvent(ev, e), true);
        comps.offline.eventHandlers.Subscribe<EventOnPremiumPassesOwnedUpdated>(comps.events, (ev, _, f) => HandlePlayerSaveModEvent(ev, f), true);
        comps.offline.eventHandlers.Subscribe<EventOnSaveGameAcknowledged>(comps.events, (ev, _, g) => HandlePlayerSaveModEvent(ev, g), true);
        comps.offline.eventHandlers.Subscribe<EventOnRunEnd>(comps.events, (ev, _, h) => HandlePlayerSaveModEvent(ev, h), true);
        comps.offline.eventHandlers.Subscribe<EventCharacterRename>(comps.events, (ev, _, i) => HandlePlayerSaveModEvent(ev, i), true);
        comps.offline.eventHandlers.Subscribe<EventFileIoFailed>(comps.events, HandleFailedToSaveOfflineProgress, true);
        comps.offline.eventHandlers.Subscribe<EventOnRunConnected>(comps.events, HandleEventOnRunConnected, true);
    }

    public override void Deinitialize(Components comps) {
        comps.offline.eventHandlers.UnsubscribeAll(comps.events);
    }

    public override void OnEnterState_InitTransitionOut(Components comps, bool transitionInFailed) {
        // Both run without being awaited here; each adds a wait to the game state transition, so
        // the transition does not finish until they are done.
        _ = DetectWasOffline(comps);
        _ = BackupOfflinePlayerSave(comps);
    }

    public override void OnEnterState_WorldTransitionOut(OfflineModeSystem.Components comps, bool transitionInFailed) {
        State offline = comps.offline;
        // Holds the world exit for up to 2 seconds while a save is writing; the wait ends once the
        // coroutine has stopped or no file is open. The callback given to the wait calls
        // StopSaving.
        comps.gameFsm.prolongingGameStateTransition.AddWait(
            new WaitForPredicate("WritingPlayerSave", a => !offline.savingCoroutine.IsRunning() || offline.writeFileStream == null, 2f, (b, isTimeout, timeOutSecs) => {
                offline.StopSaving();
            }));
    }
    public override void Update(Components comps, GameState gameState) {
        // The player id is set first because file names and the online save counter key depend on
        // it.
        comps.offline.SetPlayerId(comps.playerAccount.PlayerId, comps.environmentConfig.GetEnvironmentType(), comps.offline.wasMockBackend);
        // Events are handled before the saving step, so changes arriving this frame are queued in
        // time for the pass that starts or resumes below.
        comps.offline.eventHandlers.HandleEvents(comps.events, comps, false);
        HandleServerMessages(comps);

        // Re-evaluated every frame; if saving is enabled and no pass is running, a new pass
        // starts, so passes repeat for as long as saving stays enabled.
        comps.offline.isSavingPlayerSaveEnabled = ShouldEnableSavingPlayerSave(comps, gameState);
        if (comps.offline.isSavingPlayerSaveEnabled) {
            if (!comps.offline.savingCoroutine.IsRunning()) {
                comps.offline.savingCoroutine.Start(SavePlayerState(comps.offline, comps.worldClient, comps.network, comps.playerAccount, comps.assetLibrary));
            }
            comps.offline.savingCoroutine.Update();
        } else {
            comps.offline.StopSaving();
            comps.offline.queuedPlayerSaveModifyEvents.RemoveAllEvents();
        }

        // WasOffline and PlayerSaveWasOfflineRo therefore report the offline-run save only until
        // the first World frame.
        if (gameState == GameState.World) {
            if (comps.offline.playerSaveWasOffline != null) {
                comps.offline.playerSaveWasOffline = null; // UI has seen the flag, which means we've seen it too
                comps.events.AddEvent(EventRefreshPremiumCurrency.Create(true));
            }
        }
    }

    /// <summary>
    /// Saving runs only online, outside client-simulation replays, and in World with a valid local
    /// entity, or in WorldTransitionOut. The transition state skips the entity check, so a pass in
    /// progress can finish while leaving the world.
    /// </summary>
    private static bool ShouldEnableSavingPlayerSave(Components comps, GameState gameState) {
        if (Replay.IsPlayingClientSimulation()) {
            return false;
        }
        if (comps.offline.IsOfflineMode()) {
            return false;
        }

        if (gameState != GameState.World && gameState != GameState.WorldTransitionOut) {
            return false;
        }
        if (gameState == GameState.World) {
            if (comps.network.LocalEntityHandleInWorld.IsInvalid) {
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// One save pass. It waits for an acknowledged frame newer than the last saved one: with
    /// lastFrameSaved at 120, frame 120 keeps waiting and frame 121 proceeds. The pass then ends,
    /// and Update starts the next one.
    /// </summary>
    private static IEnumerator SavePlayerState(State offline, WorldClient worldClient, NetworkSystem.State.IReadonly networkRo, IPlayerAccountSystemStateReadonly playerAccount, AssetLibrary assetLibrary) {
        // wait for something to save
        while (true) {
            int worldStateFrame = worldClient.GetMostRecentServerWorldStateFrameAckByClient();
            if (worldStateFrame > 0 && worldStateFrame > offline.lastFrameSaved) {
                break;
            }
            yield return null;
        }
        WorldState.IReadonly worldStateRo = worldClient.GetWorldStateRo();
        offline.lastFrameSaved = worldClient.GetMostRecentServerWorldStateFrameAckByClient();

        // First pass only: the controller is seeded from the current world and network state, with
        // a header of OfflineType.None and zero counters.
        if (offline.offlinePlayerSaveController == null) {
            (PlayerDataWrapper playerData, CharacterSheetWrapper characterSheet) = CreateInitialPlayerSave(worldStateRo, networkRo, playerAccount, offline);
            offline.offlinePlayerSaveController = new MockDataControllerSavePlayerForOffline(new PlayerSaveFile(new PlayerSaveFileHeader(playerAccount.PlayerId, playerAccount.CurrentCharacterId, OfflineType.None, 0, default, 0), playerData, characterSheet, new OfflineProgressReport()), assetLibrary);
            // Also makes Part2 skip writing until the controller changes.
            offline.successfullyWroteDirtyCount = offline.offlinePlayerSaveController.DirtyCount; // Don't do extra writes for data we already have - no one else will modify players offline data
        }
        // A local HTTP listener on mock ports serves the controller in-process, so the character
        // sheet requests sent by BackendPlayerService land in the controller.
        if (offline.backendPlayerService == null) {
            MockNetworkPorts mockNetworkPorts = new MockNetworkPorts();
            HttpListenerLocal mockHttpListener = new HttpListenerLocal(mockNetworkPorts);
            mockHttpListener.Start();
            mockHttpListener.AddController(offline.offlinePlayerSaveController);
            offline.backendPlayerService = new BackendPlayerService(new LocalHttpRequest(mockNetworkPorts));
        }

        // Recreated after every StopSaving, which nulls it; all save-component hashes start
        // cleared and the entry is keyed to the local entity in the world.
        if (offline.playerSaveEntry == null) {
            PlayerSaveHashes saveHashes = PlayerSaveHashes.CreateEmpty(networkRo.LocalEntityHandleInWorld);
            saveHashes.ClearSaveHashes(SaveComponentHelper.saveComponentsAll);
            offline.playerSaveEntry = new PlayerSaveEntry(playerAccount.PlayerId, playerAccount.CurrentCharacterId, saveHashes);
        }
        Log.Assert(LogGroups.Engine, offline.playerSaveEntry.UnitEntHandle == networkRo.LocalEntityHandleInWorld);
        ApplyPlayerSaveModEvents(worldStateRo, offline, networkRo);

        // Waits through the replay-aware task wait, so playback follows the same timing as the
        // recording.
        Task<bool> saveCharacterSheetTask = CreatePlayerSaveDataHelper.SaveCharacterSheet(offline.playerSaveEntry, offline.backendPlayerService, worldStateRo, assetLibrary);
        yield return new ReplaySystem.UnityTime.WaitForTaskDone(saveCharacterSheetTask);

        // Non-blocking: serialization completes over later frames while this coroutine yields.
        yield return SavePlayerState_Part2(false, offline);
    }

    /// <summary>
    /// Blocking save of given data, overwriting whatever the system held; it does nothing offline.
    /// ClearPlayerSave first renames the current file away and resets the counters, then the loop
    /// steps Part2 to completion in this call, because every yield in it is resumed at once.
    /// </summary>
    public static void SavePlayerState(PlayerDataWrapper playerData, CharacterSheetWrapper characterSheet, NetworkSystem.State.IReadonly networkRo, State offline, AssetLibrary assetLibrary) {
        if (offline.IsOfflineMode()) return;

        offline.ClearPlayerSave();

        OfflineType offlineType = networkRo.CurrentNetworkMode == NetworkMode.OfflineSoloRun ? OfflineType.OfflineSoloRun : OfflineType.None;
        offline.offlinePlayerSaveController = new MockDataControllerSavePlayerForOffline(new PlayerSaveFile(new PlayerSaveFileHeader(characterSheet.playerId, characterSheet.characterId, offlineType, 0, default, 0), playerData, characterSheet, new OfflineProgressReport()), assetLibrary);
        offline.savingCoroutine.Start(SavePlayerState_Part2(true, offline));
        while (offline.savingCoroutine.IsRunning()) {
            offline.savingCoroutine.Update();
        }
    }

    /// <summary>
    /// Writes the controller's save file if it changed: serialize, create the folder, write to the
    /// staging file in chunks, then swap it into the completed name. Any failure leaves
    /// successfullyWroteDirtyCount alone, so a later pass retries.
    /// </summary>
    private static IEnumerator SavePlayerState_Part2(bool blocking, State offline) {
        Log.Assert(LogGroups.Engine, offline.offlinePlayerSaveController != null);
        if (offline.offlinePlayerSaveController == null) {
            yield break;
        }
        // Nothing has changed since the last successful write.
        if (offline.offlinePlayerSaveController.DirtyCount == offline.successfullyWroteDirtyCount) {
            yield break; // DirtyCount tracks writes
        }
        // Example: DirtyCount 7 and tried 6 means new data, so a stored counter of 4 becomes 5 in
        // prefs and in the header. If the write fails, the next pass finds tried already at 7 and
        // retries silently without bumping the counter.
        bool hasNewDataToWrite = offline.triedToWriteDirtyCount != offline.offlinePlayerSaveController.DirtyCount;
        offline.triedToWriteDirtyCount = offline.offlinePlayerSaveController.DirtyCount;

        if (hasNewDataToWrite) {
            if (!offline.TryGetOnlineSaveCount(out int onlineSaveCount)) {
                onlineSaveCount = 0;
            }
            onlineSaveCount++;
            offline.SetOnlineSaveCount(onlineSaveCount);
            DateTime timestamp = SystemTime.DateTime.UtcNow;
            offline.offlinePlayerSaveController.PlayerSaveFile.Header.SetOnlineSaveCount(onlineSaveCount, timestamp);
        }

        // In blocking mode this finishes before returning, so the loop below never yields;
        // otherwise the loop yields once per frame until the worker's result arrives.
        SerializePlayerSaveInThread(blocking, offline);

        // wait for thread
        while (!offline.isSerializationDone) {
            yield return null;
        }

        if (!string.IsNullOrEmpty(offline.serializationError)) {
            if (hasNewDataToWrite) {
                Log.Error(LogGroups.Save, "Failed to serialize PlayerSaveFile: " + offline.serializationError);
            }
            yield break;
        }
        // Created through the replay IO wrappers, so playback sees the same result.
        string fullSaveDir = GetFullSaveDir();
        try {
            if (!ReplaySystem.IO.Directory.Exists(fullSaveDir)) {
                ReplaySystem.IO.Directory.CreateDirectory(fullSaveDir);
            }
        } catch (Exception e) {
            if (hasNewDataToWrite) {
                Log.Error(LogGroups.Save, $"Failed to create directory: {e}");
            }
            yield break;
        }

        // Writing to the "_creating" name and only then moving it means an interrupted write never
        // leaves a half-written completed file.
        string playerSaveFileName = offline.GetPlayerSaveInProgressFileName();
        string playerSaveFilePath = Path.Combine(fullSaveDir, playerSaveFileName);
        if (!offline.OpenWritingSaveFile(playerSaveFilePath, hasNewDataToWrite)) {
            yield break;
        }
        // Rewind, since serialization left the position at the end of the stream.
        offline.memoryStream.Position = 0;
        while (true) {
            int byteCount = offline.memoryStream.Read(offline.writeFileBuffer, 0, offline.writeFileBuffer.Length);
            if (byteCount == 0) {
                break;
            }
            // Null-conditional because during playback no file stream is opened.
            offline.writeFileStream?.Write(offline.writeFileBuffer, 0, byteCount);
            yield return null;
        }
        offline.CloseWritingSaveFile();

        // Only a successful swap marks this DirtyCount as written.
        if (!offline.MoveSaveFile(playerSaveFileName, offline.GetPlayerSaveCompletedFileName())) {
            yield break;
        }
        offline.successfullyWroteDirtyCount = offline.offlinePlayerSaveController.DirtyCount;
    }

    /// <summary>
    /// Builds the first save from live state. The character sheet gets its own copies of the item
    /// id arrays through ToArray.
    /// </summary>
    private static (PlayerDataWrapper playerData, CharacterSheetWrapper characterSheet) CreateInitialPlayerSave(WorldState.IReadonly worldStateRo, NetworkSystem.State.IReadonly networkRo, IPlayerAccountSystemStateReadonly playerAccountRo, State.IReadonly offlineRo) {
        PlayerDataWrapper playerData = new PlayerDataWrapper() {
            premiumCurrency = networkRo.PremiumCurrency,
            onlineSessionCount = offlineRo.LatestOnlineSessionCount,
            cosmeticItemIds = GetCosmeticItemIdsFromWorld(networkRo.LocalEntityHandle, worldStateRo),
            battlePassItemIds = GetBattlePassItemIdsFromWorld(networkRo.LocalEntityHandle, worldStateRo),
        };

        string characterTitle = worldStateRo.GetUnitCombatDBRo().GetDisplayName(networkRo.LocalEntityHandle);
        string json = JsonSerializerShared.Serialize(new CharacterIdentityWrapper(3, characterTitle), false);
        CharacterSheetWrapper characterSheet = new CharacterSheetWrapper {
            playerId = playerAccountRo.PlayerId,
            characterId = playerAccountRo.CurrentCharacterId,
            characterIdentityJson = json,
            cosmeticItemIds = playerData.cosmeticItemIds.ToArray(),
            battlePassItemIds = playerData.battlePassItemIds.ToArray(),
        };

        return (playerData, characterSheet);
    }

    /// <summary>
    /// Nothing is queued before the first pass creates the controller; that pass reads the current
    /// world state directly instead.
    /// </summary>
    private static void HandlePlayerSaveModEvent(Event ev, Components comps) {
        if (comps.offline.offlinePlayerSaveController != null) {
            comps.offline.queuedPlayerSaveModifyEvents.AddEvent(ev.CreateCopy());
        }
    }

    /// <summary>
    /// Most events only mark a value as changed, and the value is re-read from the network or world
    /// state, so several events of one type just set the same value again; the save game id and the
    /// new name come from the events themselves. The queue is emptied even when there is no
    /// controller.
    /// </summary>
    private static void ApplyPlayerSaveModEvents(WorldState.IReadonly worldStateRo, State offline, NetworkSystem.State.IReadonly networkRo) {
        if (offline.offlinePlayerSaveController != null) {
            for (int i = 0; i < offline.queuedPlayerSaveModifyEvents.GetNumEvents(); i++) {
                Event ev = offline.queuedPlayerSaveModifyEvents[i];
                if (ev is EventOnPremiumCurrencyRefreshed) {
                    offline.offlinePlayerSaveController.SetPremiumCurrency(networkRo.PremiumCurrency);
                } else if (ev is EventOnCosmeticsOwnedUpdated) {
                    offline.offlinePlayerSaveController.SetCosmeticItemIds(GetCosmeticItemIdsFromWorld(networkRo.LocalEntityHandle, worldStateRo));
                } else if (ev is EventOnPremiumPassesOwnedUpdated) {
                    offline.offlinePlayerSaveController.SetBattlePassItemIds(GetBattlePassItemIdsFromWorld(networkRo.LocalEntityHandle, worldStateRo));
                } else if (ev is EventOnSaveGameAcknowledged eventOnSaveGameAcknowledged) {
                    offline.offlinePlayerSaveController.SetSaveGameId(eventOnSaveGameAcknowledged.SaveGameId);
                } else if (ev is EventOnRunEnd) {
                    offline.offlinePlayerSaveController.SetSaveGameId(0);
                } else if (ev is EventCharacterRename eventCharacterRename) {
                    offline.offlinePlayerSaveController.SetCharacterName(eventCharacterRename.WorldStateChange.newName);
                } else {
                    Log.Error(LogGroups.Engine, "Unexpected event type: " + ev.GetType().Name);
                }
            }

            if (offline.LatestOnlineSessionCount != 0) {
                offline.offlinePlayerSaveController.SetOnlineSessionCount(offline.LatestOnlineSessionCount);
            }


            // The offline type follows the current network mode on every pass, so a solo offline
            // run is flagged in the save.
            OfflineType offlineType = networkRo.CurrentNetworkMode == NetworkMode.OfflineSoloRun ? OfflineType.OfflineSoloRun : OfflineType.None;
            offline.offlinePlayerSaveController.SetOfflineType(offlineType);
        }
        offline.queuedPlayerSaveModifyEvents.RemoveAllEvents(); // the mod events were saved to the player save file and will be serialized, so move on to a fresh list for the next time
    }
    
    /// <summary>
    /// Both helpers return fresh arrays of what the local entity currently owns.
    /// </summary>
    private static string[] GetCosmeticItemIdsFromWorld(EntityHandle localPlayerEntHandle, WorldState.IReadonly worldStateRo) {
        return worldStateRo.GetInventoryDBRo().GetCosmeticsOwned(localPlayerEntHandle).ToArray();
    }
    private static string[] GetBattlePassItemIdsFromWorld(EntityHandle localPlayerEntHandle, WorldState.IReadonly worldStateRo) {
        return worldStateRo.GetSeasonDBRo().GetPremiumPassesOwnedGuids(localPlayerEntHandle).ToArray();
    }

    /// <summary>
    /// async void, so callers cannot await it and poll isSerializationDone instead. In blocking
    /// mode there is no await, and the method completes synchronously.
    /// </summary>
    private static async void SerializePlayerSaveInThread(bool blocking, State offline) {
        offline.isSerializationDone = false;
        // Each run gets its own MemoryStream, so a run still finishing on the worker thread never
        // writes into it, and it starts empty with no trailing bytes from an earlier save.
        MemoryStream memoryStream = new MemoryStream();
        BinaryWriter binaryWriter = new BinaryWriter(memoryStream);
        offline.memoryStream = memoryStream;
        offline.binaryWriter = binaryWriter;
        PlayerSaveFile playerSaveFile = offline.offlinePlayerSaveController.PlayerSaveFile; // local variable for scope since we set a new one after old sent to thread
        // Exceptions on the worker are turned into their message, so a failure shows up as
        // serializationError rather than escaping.
        Task<string> serializeThreadTask = Task.Run(() => {
            try {
                // actual serialization:
                playerSaveFile.Serialize(binaryWriter);
                return "";
            } catch (Exception e) {
                return e.Message;
            }
        });
        string serializationError;
        // Blocking mode waits synchronously for the worker; non-blocking mode awaits through the
        // replay wrapper.
        if (blocking) {
            serializationError = TaskUtil.WaitForResult(serializeThreadTask);
        } else {
            serializationError = await serializeThreadTask.RecPlayAwait();
        }
        if (offline.memoryStream != memoryStream) {
            return; // a newer run has started, so this result is stale
        }
        offline.serializationError = serializationError;
        offline.isSerializationDone = true;
    }

    /// <summary>
    /// Holds the game state transition with a predicate until the detection below completes.
    /// </summary>
    private static async Task DetectWasOffline(Components comps) {
        bool detectDone = false;
        comps.gameFsm.prolongingGameStateTransition.AddWait(
            new WaitForPredicate(nameof(DetectWasOffline), a => detectDone));
        await DetectWasOfflineImpl(comps).RecPlayAwait();
        detectDone = true;
    }
    /// <summary>
    /// Looks for a completed save left by an offline run. If one is found while online, it is kept
    /// with its bytes, its session count is adopted, a timestamped backup is written, and an online
    /// copy is downloaded for comparison.
    /// </summary>
    private static async Task DetectWasOfflineImpl(Components comps) {
        State offline = comps.offline;
        NetworkSystem.State network = comps.network;

        offline.ClearWasOffline(); // Move(offlineToOnline) so we don't see the old value again, since we might fail later and hit such old data

        if (!OfflineModeSystemHelper.TryGetCompletedPlayerSaveFile(offline, out PlayerSaveFile playerSaveFile, out byte[] playerSaveFileBytes)) {
            return;
        }
        if (offline.IsOfflineMode()) {
            return; // Necessary for gameplay integration test that loads client all offline then loads server
        }
        // A save written online carries OfflineType.None, so there is nothing to reconcile.
        if (playerSaveFile.Header.OfflineType == OfflineType.None) {
            return;
        }

        offline.playerSaveWasOffline = playerSaveFile;
        Log.Assert(LogGroups.Engine, offline.playerSaveWasOffline != null);
        offline.playerSaveWasOffline?.DeserializeDetails();
        offline.playerSaveWasOfflineBytes = playerSaveFileBytes;

        if (offline.playerSaveWasOffline != null) {
            offline.LatestOnlineSessionCount = offline.playerSaveWasOffline.PlayerDataRo.GetOnlineSessionCount();
        }

        if (offline.playerSaveWasOffline != null) {
            // Offline-run backups sit inside the latest-save folder, in
            // backup-offline/<playerIdForFileName>.
            string fullSaveBackupDir = Path.Combine(GetFullSaveDir(), State.backupOfflineDir, offline.playerIdForFileName);
            if (!ReplaySystem.IO.Directory.Exists(fullSaveBackupDir)) {
                ReplaySystem.IO.Directory.CreateDirectory(fullSaveBackupDir);
            }

            if (!Replay.IsPlaying()) {
                // With maxNumBackupFiles at 20, the folder is cut to 19 files, and the write below
                // brings it back to 20.
                CoreUtilShared.DeleteExcessFilesInDir(fullSaveBackupDir, "*.plr", State.maxNumBackupFiles - 1); // -1 so we stay under the requirement limit
            }

            // Named after local time to the second, so two backups made within the same second
            // share one name.
            string fullSaveFileBackupPath = Path.Combine(fullSaveBackupDir, string.Format(State.playerSaveBackupOfflineFileName, SystemTime.DateTime.Now.ToString("yyyy-MM-dd-HH-mm-ss")));
            OfflineModeSystemHelper.WritePlayerSaveToFile(fullSaveFileBackupPath, offline.playerSaveWasOffline);
        }

        await TryToDownloadAndBackupPlayerSave(offline, network).RecPlayAwait();
    }
    /// <summary>
    /// Valid only after an offline-run save was found and before any download result is stored;
    /// otherwise it logs and returns. canDownload is stored even when no file came back.
    /// </summary>
    public static async Task TryToDownloadAndBackupPlayerSave(State offline, NetworkSystem.State network) {
        if (!offline.WasOffline() || offline.successDownloadingOnlinePlayerSave || offline.playerSaveLastOnline != null) {
            Log.Error(LogGroups.Engine, $"TryToDownloadAndBackupPlayerSave: Invalid state for calling this fn: [DDI] wasOffline {offline.WasOffline()}, successDownloading {offline.successDownloadingOnlinePlayerSave}, has playerSave {offline.playerSaveLastOnline != null}");
            return;
        }

        (bool canDownload, PlayerSaveFile onlinePlayerSaveFile) = await DetectWasOfflineImpl_DownloadPlayerSave(offline.playerSaveWasOffline.Header.PlayerId, network).RecPlayAwait();
        offline.successDownloadingOnlinePlayerSave = canDownload;
        offline.playerSaveLastOnline = onlinePlayerSaveFile; // may be null still
        if (offline.playerSaveLastOnline != null) {
            string fullSaveBackupDir = Path.Combine(GetFullSaveDir(), State.backupOnlineDir, offline.playerIdForFileName);
            if (!ReplaySystem.IO.Directory.Exists(fullSaveBackupDir)) {
                ReplaySystem.IO.Directory.CreateDirectory(fullSaveBackupDir);
            }
            if (!Replay.IsPlaying()) {
                CoreUtilShared.DeleteExcessFilesInDir(fullSaveBackupDir, "*.plr", State.maxNumBackupFiles - 1); // -1 so we stay under the requirement limit
            }
            string fullSaveFileBackupPath = Path.Combine(fullSaveBackupDir, string.Format(State.playerSaveBackupOnlineFileName, SystemTime.DateTime.Now.ToString("yyyy-MM-dd-HH-mm-ss")));
            OfflineModeSystemHelper.WritePlayerSaveToFile(fullSaveFileBackupPath, offline.playerSaveLastOnline);
        }
    }

    /// <summary>
    /// A successful download without a character sheet returns (true, null), so callers can see the
    /// download worked while having no file to back up.
    /// </summary>
    private static async Task<(bool canDownload, PlayerSaveFile playerSaveFile)> DetectWasOfflineImpl_DownloadPlayerSave(string playerId, NetworkSystem.State network) {
        (bool downloadSuccess, string downloadFailReason, PlayerDataWrapper onlinePlayerDataWrapper, CharacterSheetWrapper onlineCharacterSheet) = await NetworkSystemHelper.DownloadPlayerSave(playerId, null, network, State.maxTimeWaitForAuthenticationSecs).RecPlayAwait();
        if (!downloadSuccess || onlineCharacterSheet == null) {
            return (downloadSuccess, null);
        }

        PlayerSaveFile playerSaveFile = new PlayerSaveFile(new PlayerSaveFileHeader(playerId, onlineCharacterSheet.characterId, OfflineType.None, 0, default, 0), onlinePlayerDataWrapper, onlineCharacterSheet, new OfflineProgressReport());
        return (true, playerSaveFile);
    }

    /// <summary>
    /// Same transition-holding pattern as DetectWasOffline, around the offline backup.
    /// </summary>
    private static async Task BackupOfflinePlayerSave(Components comps) {
        bool detectDone = false;
        comps.gameFsm.prolongingGameStateTransition.AddWait(
            new WaitForPredicate(nameof(BackupOfflinePlayerSave), a => detectDone));

        await BackupOfflinePlayerSaveImpl(comps).RecPlayAwait();

        detectDone = true;
    }

    /// <summary>
    /// Offline mode only: copies the completed save into the backup-player-save folder under the
    /// same file name. That folder sits beside the latest-save folder, not inside it.
    /// </summary>
    private static async Task BackupOfflinePlayerSaveImpl(Components comps) {
        State offline = comps.offline;
        ISaveDataFileSystem fileSystem = comps.fileSystem;
        if (!offline.IsOfflineMode()) {
            return;
        }
        (bool success, PlayerSaveFile playerSaveFile, byte[] playerSaveFileBytes) = await OfflineModeSystemHelper.TryGetCompletedPlayerSaveFileAsync(offline, fileSystem).RecPlayAwait();
        if (!success) {
            return;
        }
        try {
            string backupSaveDir = GetFullSaveBackupDir();
            if (!await fileSystem.DirectoryExists(backupSaveDir).RecPlayAwait()) {
                await fileSystem.DirectoryCreate(backupSaveDir).RecPlayAwait();
            }
        } catch (Exception e) {
            Log.Error(LogGroups.Save, $"Failed to create directory: {e}");
            return;
        }
        if (await OfflineModeSystemHelper.WritePlayerSaveToFileAsync(offline.GetPlayerSaveBackupFilePath(), playerSaveFile, fileSystem).RecPlayAwait()) {
            Log.Info(LogGroups.Engine, $"Saved backup of plr file to {offline.GetPlayerSaveBackupFilePath()}");
        } else {
            Log.Warning(LogGroups.Engine, $"Failed to save backup of plr file to {offline.GetPlayerSaveBackupFilePath()}");
        }
    }

    /// <summary>
    /// Only the first file IO failure opens the dialog.
    /// </summary>
    private static void HandleFailedToSaveOfflineProgress(EventFileIoFailed ev, bool wasQueued, Components comps) {
        if (!comps.offline.displayedOfflineSaveFailure) {
            comps.offline.displayedOfflineSaveFailure = true;
            comps.events.AddEvent(EventScreenOpen.Create(ScreenName.ErrorDialog, new SimpleDialogScreenVisual.OpenParams(DialogType.Network_OfflineCannotSave)));
        }
    }
    /// <summary>
    /// Only when an offline mock client controller exists is the connected run added to its
    /// progress report.
    /// </summary>
    private static void HandleEventOnRunConnected(EventOnRunConnected ev, bool wasQueued, Components comps) {
        if (comps.network.MockDataControllerClientOffline != null) {
            comps.network.MockDataControllerClientOffline.AddProgressReportEntry(ev);
        }
    }
    /// <summary>
    /// Drains every pending session-count message each frame; messages with an empty or different
    /// player id are skipped, and when several match, the last one wins. A null NetworkManager
    /// yields no message and ends the loop.
    /// </summary>
    private static void HandleServerMessages(Components comps) {
        while (true) {
            var message = comps.network.NetworkManager?.CheckForServerMessage<ServerMessageOnlineSessionCount>(FbServerMessageType.FbServerMessageOnlineSessionCount);
            if (message == null) {
                break;
            }
            if (string.IsNullOrEmpty(message.GetPlayerId())) {
                Log.Warning(LogGroups.Networking, "OfflineModeSystem: ServerMessageOnlineSessionCount playerId empty");
                continue;
            }
            if (string.IsNullOrEmpty(comps.playerAccount.PlayerId)) {
                Log.Warning(LogGroups.Networking, "OfflineModeSystem: comps.playerAccount.PlayerId empty");
                continue;
            }
            if (!message.GetPlayerId().Equals(comps.playerAccount.PlayerId, System.StringComparison.OrdinalIgnoreCase)) {
                Log.Warning(LogGroups.Networking, "OfflineModeSystem: ServerMessageOnlineSessionCount playerId doesn't match comps.playerAccount.PlayerId");
                continue;

            }

            comps.offline.LatestOnlineSessionCount = message.GetSessionCount();
        }
    }

    /// <summary>
    /// Absolute backup folder under persistentDataPath, beside the latest-save folder;
    /// BackupOfflinePlayerSaveImpl creates it when missing.
    /// </summary>
    public static string GetFullSaveBackupDir() {
        return Path.GetFullPath(Path.Combine(Application.persistentDataPath, State.backupPlayerSaveDir));
    }
}

}
