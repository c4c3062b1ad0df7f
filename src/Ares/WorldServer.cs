/*
 * Runs the authoritative simulation for one world. It builds the world or restores it from a save,
 * admits players from their client-props handshake, and turns their command frames into fixed
 * 0.05-second sim frames. The resulting world-state frames are streamed back to each client.
 * Update drives a state machine from Initializing through WaitingForFirstPlayer and then Running
 * or Cycling, on to ShuttingDown, Shutdown and Terminated; the sim advances only in
 * WaitingForFirstPlayer, Running and Cycling. Commands the server issues itself go through
 * ResolveWorldCommand, which also buffers them for the next outgoing frame. Backend callbacks
 * re-enter the class and look clients up again, because the shared clientInfos list changes
 * whenever RemoveUnit runs.
 */
using Newtonsoft.Json;
using LansaLix.AnalyticsTracking;
using LansaLix.Logging;
using LansaLix.Networking;
using LansaLix.ReplaySystem;
using LansaLix.ReplaySystem.SystemTime;
using LansaLix.SharedDataLoader;
using System;
using System.Diagnostics;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using LansaLix.Ares.Navigation;
using LansaLix.Ares.Networking;
using DateTime = System.DateTime;
using DateTimeOffset = LansaLix.ReplaySystem.SystemTime.DateTimeOffset;
using Stopwatch = LansaLix.ReplaySystem.SystemTime.Stopwatch;
using Debug = UnityEngine.Debug;
using Activity = LansaLix.Ares.Networking.Activity;
using LansaLix.Ares.WorldGen;
using LansaLix.Ares.SharedSOs;
using LansaLix.Ares;

namespace LansaLix.Ares
{
    /// <summary>
    /// Implements IMaliciousBytesHandler, so once the constructor registers this instance with Log,
    /// malicious-bytes errors raised while a client is set as the one to blame are counted against
    /// that client in HandleMaliciousBytesError.
    /// </summary>
    public sealed class WorldServer : IMaliciousBytesHandler
    {
        /// <summary>
        /// Process handle kept for the working-set figure in SendServerHealthAnalytics, which
        /// refreshes it before every read.
        /// </summary>
        private Process currentProcess;

        /// <summary>
        /// Lifecycle states read by Update and FigureEnetWaitTime; ChangeState moves between them
        /// and runs entry actions for Running, Cycling and ShuttingDown.
        /// </summary>
        public enum WorldServerState
        {
            None = 0,
            Initializing,
            WaitingForFirstPlayer,
            Running,
            Cycling,
            ShuttingDown,
            Shutdown,
            Terminated
        }

        /// <summary>
        /// Starts at None so that the constructor's ChangeState(Initializing) passes the assert
        /// against setting the state it already has.
        /// </summary>
        private WorldServerState currentWorldServerState = WorldServerState.None;

        // The world is the sim core of this WorldServer.  It is the current state snapshot.
        private readonly WorldEngine worldEngine;
        /// <summary>
        /// Live authoritative state, advanced by each sim frame's command processing and by every
        /// ResolveWorldCommand call.
        /// </summary>
        private readonly WorldState worldState;
        /// <summary>
        /// Copy of worldState, without physics, taken at the end of every sim frame.
        /// SetInitialWorldSync hands it to a joining client together with frame
        /// currentSimFrameCounter - 1, which is the frame this copy reflects.
        /// </summary>
        private WorldState prevSimFrameWorldState;

        /// <summary>
        /// Set by BindAssetLibrary. World generation, unit spawning and most per-player upkeep read
        /// game data through it, so it has to be bound before InitWorld runs.
        /// </summary>
        private AssetLibrary assetLibrary = null;

        /// <summary>
        /// Set only after the initial stage-change command resolves without throwing; Update holds
        /// the server in Initializing until it is true.
        /// </summary>
        private bool initialWorldGenerationSucceeded = false;
        /// <summary>
        /// Unity frame count, recorded just before the initial stage generation and again right
        /// after it succeeds.
        /// </summary>
        private int initialWorldGenerationFrameTimeStamp = 0;

        /// <summary>
        /// Second gate for leaving Initializing. Fresh worlds set it true at once; save-game
        /// servers set it only when SetSaveGameWorldState or SetSaveGameError runs.
        /// </summary>
        private bool initialSaveGameWorldGenerationSucceeded = false;

        /// <summary>
        /// Number of the next sim frame to run. UpdateSim increments it only after a frame is fully
        /// built and sent, and incoming client frame numbers and acks are checked against it.
        /// </summary>
        private int currentSimFrameCounter = 0;
        /// <summary>
        /// Unsimulated time carried between Update calls. Each sim frame consumes 0.05 seconds of
        /// it, and FigureEnetWaitTime reads it to time the next tick.
        /// </summary>
        private float timeSinceLastUpdate = 0f;

        // used to ensure we're only notified of possibly run-ending events once
        private bool stageEndedHandled = false;
        /// <summary>
        /// Latches once MarkDailyChallengeAsPlayed has been called, so the backend is told only
        /// once per server.
        /// </summary>
        private bool dailyChallengeMarkedPlayed = false;

        /// <summary>
        /// Shared change list. ResolveWorldCommand clears it before each command, so a caller that
        /// reads results, as AddUnit does, must read them before resolving anything else.
        /// </summary>
        private readonly WorldStateChanges worldStateChanges = new WorldStateChanges();

        // these are cleaned up after clients disconnect or eventually timeout
        private readonly List<ClientInfo> clientInfos = new List<ClientInfo>();

        /// <summary>
        /// Runs while a shutdown is scheduled. CheckForShutdownCondition requests the real shutdown
        /// when it expires, and AddUnit clears it when a player joins outside Cycling.
        /// </summary>
        private SimpleSecsExpirationTimer shutdownScheduledTimer = new SimpleSecsExpirationTimer(true,
            recPlayIsExpiredCommandType: ReplayEntryType.ShutdownScheduledTimerIsExpired,
            recPlayStopTimeCommandType: ReplayEntryType.ShutdownScheduledTimerStopTime);
        /// <summary>
        /// Shutdown delay in seconds when a run server has no client left in any state.
        /// </summary>
        private readonly int shutdownScheduledRunDefaultDelay = 5;
        /// <summary>
        /// Shutdown delay in seconds when a run server's only remaining clients are
        /// dirty-disconnected ones waiting to resume.
        /// </summary>
        private readonly int shutdownScheduledDisconnectedClientDelay = 300;
        /// <summary>
        /// These uptime limits feed uptimeBeforeCyclingTimer when the server leaves
        /// WaitingForFirstPlayer; hubs get the longer one.
        /// </summary>
        private readonly int maxUptimeBeforeCyclingHub = 259200; // 3 days
        private readonly int maxUptimeBeforeCyclingRun = 21600; // 6 hours
        /// <summary>
        /// Started on entering Running. On a cloud server its expiry switches to Cycling and
        /// schedules shutdown 900 seconds later.
        /// </summary>
        private SimpleSecsExpirationTimer uptimeBeforeCyclingTimer = new SimpleSecsExpirationTimer(recPlayIsExpiredCommandType: ReplayEntryType.UptimeBeforeCyclingTimerIsExpired,
            recPlayStopTimeCommandType: ReplayEntryType.UptimeBeforeCyclingTimerStopTime);
        /// <summary>
        /// Seconds a hub may stay empty after its last clean removal before it begins cycling.
        /// </summary>
        private readonly int emptyTimeBeforeCyclingDelay = 300;
        /// <summary>
        /// Restarted when a hub cleanly removes its last connecting or connected client, and
        /// cleared by AddUnit when someone joins.
        /// </summary>
        private SimpleSecsExpirationTimer lastPlayerRemovalTimer = new SimpleSecsExpirationTimer(recPlayIsExpiredCommandType: ReplayEntryType.LastPlayerRemovalTimerIsExpired,
            recPlayStopTimeCommandType: ReplayEntryType.LastPlayerRemovalTimerStopTime);
        /// <summary>
        /// Schedule used after uptime cycling, giving connected players 900 seconds before
        /// shutdown.
        /// </summary>
        private readonly int shutdownScheduledCyclingDelay = 900;
        /// <summary>
        /// Schedule used after an empty hub starts cycling.
        /// </summary>
        private readonly int shutdownEmptyCyclingDelay = 300;

        /// <summary>
        /// Grace timer started on entering ShuttingDown. Update moves on to Shutdown when it
        /// expires, and RequestShutdown treats a running timer as a shutdown already under way.
        /// </summary>
        private SimpleSecsExpirationTimer shutdownTimer = new SimpleSecsExpirationTimer(recPlayIsExpiredCommandType: ReplayEntryType.ShutdownTimerIsExpired,
            recPlayStopTimeCommandType: ReplayEntryType.ShutdownTimerStopTime);
        private readonly int shutdownDelay;

        /// <summary>
        /// When this expires, UpdateSim restarts it for 300 seconds and re-saves backend activity
        /// for every connected client.
        /// </summary>
        private SimpleSecsExpirationTimer playerActivityUpdateTimer = new SimpleSecsExpirationTimer(recPlayIsExpiredCommandType: ReplayEntryType.ShouldUpdatePlayerActivityIsExpired,
            recPlayStopTimeCommandType: ReplayEntryType.ShouldUpdatePlayerActivityStopTime);
        private readonly int playerActivityUpdateTimerDefault = 300;

        /// <summary>
        /// Caps catch-up at 10 sim frames per Update call, so a long stall is spread over later
        /// calls instead of run in one burst.
        /// </summary>
        private const int MaxSimUpdatesPerServerTick = 10;
        private const int MaxNumFramesInPackage = 100000;
        private const float StepDownSendingPackagesTimeSecs = 2f;
        /// <summary>
        /// Salt passed to VerifyHash to produce the salted save-game hash recorded with each
        /// PotentialSaveGameHash. That salted hash is what HandleSetLatestSaveGame sends to the
        /// backend.
        /// </summary>
        public const int SaltedSaveGameHash = 12345;

        // whenever the simulation updates, it creates a new WorldStateFrame, which
        // contains all of the CommandFrames for all of the Players (for that frame)
        // these are then sent separately to separate Players, which acknowledge it when
        // they're received and validated in sim (each player maintains their own validation of
        // this history, because the CommandFrames themselves are immutable, but the most recent
        // input state can change while they're waiting to be ack'd)
        // This is used when first sending MissingCommandFrames to players who are disconnected and can't
        // be ack'ing WorldStateFrames in the normal WorldStateFrame
        private readonly CircularBuffer.CircularBuffer<SimFrame> simFrames = new CircularBuffer.CircularBuffer<SimFrame>(4000);

        // each player has a CommandFramePackage which accumulates the most recent input from a player
        // and the world states they've ack'd recently
        // these are combined into a package when sent to the player to acknowledge unexpected
        // command frames from them
        private readonly CircularBuffer.CircularBuffer<WorldStateFrame> worldStateFrames = new CircularBuffer.CircularBuffer<WorldStateFrame>(400);

        // these are for WorldCommands the server resolves which should be pushed into the
        // players' next WorldStateFrame sent to them
        private readonly List<WorldCommand> bufferedServerWorldCommands = new List<WorldCommand>();

        // these are WorldCommands sent up by clients which aren't a part CommandFrames, and need to be
        // executed at Pass2
        private readonly List<WorldCommand> nonScheduledWorldCommands = new List<WorldCommand>(20);

        // these are messages which have been prepared to be sent to clients, which are sent simultaneously
        // with the next WorldStateFrame for that player
        private readonly Queue<SpecialMessageToClient> specialMessagesToClients = new Queue<SpecialMessageToClient>();

        // how long does it take sim updates? for the whole server?
        private readonly Stopwatch simUpdateTimeStopwatch = new Stopwatch();
        /// <summary>
        /// Monotonic server clock for AFK tracking, command-frame receive times and the uptime
        /// reported in health analytics.
        /// </summary>
        private readonly Stopwatch timeSinceStartupStopwatch = new Stopwatch();

        // this is the length of time we'll allow a client to report they ended up with a different
        // hash from the server
        private readonly CircularBuffer.CircularBuffer<PotentialSaveGameHash> potentialSaveGameHashes = new CircularBuffer.CircularBuffer<PotentialSaveGameHash>(100);

        // there may be tons of these on the server, so we store hashes more infrequently until one
        // player has saved their first save game (then we switch to NumLatencyTrackingTimes)
        private readonly CircularBuffer.CircularBuffer<PotentialSaveGameHash> potentialFirstSaveGameHashes = new CircularBuffer.CircularBuffer<PotentialSaveGameHash>(20);

        // Latency Tracking *********************************************************************************
        private const int NumLatencyTrackingTimes = 200;
        /// <summary>
        /// Millisecond clock for round-trip times: each latency id is stamped with its reading, and
        /// the echo is measured against the same clock.
        /// </summary>
        private readonly Stopwatch serverLatencyStopwatch = new Stopwatch();

        /// <summary>
        /// Holds the send times of the last 200 latency ids. An echo of an id no longer held finds
        /// no match and leaves the client's previous RTT in place.
        /// </summary>
        private readonly CircularBuffer.CircularBuffer<ServerLatencyTrackingTime> serverLatencyTrackingBuffer = new CircularBuffer.CircularBuffer<ServerLatencyTrackingTime>(NumLatencyTrackingTimes);
        /// <summary>
        /// Advances once for each sim frame sent while clients are connected. As a ushort it wraps
        /// from 65535 to 0, and lookups compare ids only for equality.
        /// </summary>
        private ushort serverLatencyTrackingId = 0;

        /// <summary>
        /// Pairs a latency id with the serverLatencyStopwatch milliseconds at which it was issued.
        /// </summary>
        private struct ServerLatencyTrackingTime
        {
            public ushort serverLatencyTrackingId;
            public long timeSent;
        }
        // *****

        public class ClientRemoval
        {
            public uint clientId;
            public DisconnectReason reason;
        }

        /// <summary>
        /// Queued by message handlers and backend callbacks; the caller drains the queue through
        /// HasNextSpecialMessage and ConsumeNextSpecialMessage.
        /// </summary>
        public class SpecialMessageToClient
        {
            public uint clientId;
            public ServerMessage message;
        }

        /// <summary>
        /// Empty until a party id arrives through InitWorld, RefreshPartyMembership or
        /// SetAssociatedParty; party backend calls are skipped while it is empty.
        /// </summary>
        private string associatedPartyId = "";

        // Analytics *********************************************************************************
        private SimpleSecsExpirationTimer analyticsFlushTimer = new SimpleSecsExpirationTimer(recPlayIsExpiredCommandType: ReplayEntryType.AnalyticsFlushTimerIsExpired,
            recPlayStopTimeCommandType: ReplayEntryType.AnalyticsFlushTimerStopTime);
        // ******

        private const int ClientAfkThresholdRunSeconds = 3600; // 1 hour...to be changed with game design, for now, just a long response time
        /// <summary>
        /// Seconds without input after which a hub client counts as AFK.
        /// </summary>
        private const int ClientAfkThresholdHubSeconds = 600;

        // backend related
        private readonly IHttpRequest httpRequest = null;

        // reused instead of getting client session data
        private readonly BackendPlayerService backendPlayerService = null;

        /// <summary>
        /// In offline solo runs this service sends through the general request object, otherwise
        /// through the second request object passed to the constructor.
        /// </summary>
        private readonly BackendPlayerActivityService backendPlayerActivityService = null;
        private readonly BackendGameServerService backendGameServerService = null;
        private readonly BackendPartyService backendPartyService = null;
        private readonly BackendStoreService backendStoreService = null;
        private readonly BackendChallengeService backendChallengeService = null;

        /// <summary>
        /// Hosting layer: accepts and removes player sessions, reports whether this is a hub,
        /// supplies session and network data, and ends the process in Shutdown.
        /// </summary>
        private readonly IDeployServer deployServer = null;

        /// <summary>
        /// Players with a reward grant in flight. Quest, season and vault grants all check it, so
        /// each player has at most one of these grants outstanding.
        /// </summary>
        private HashSet<EntityHandle> playersResolvingBackendRewards = new HashSet<EntityHandle>();

        // used for AK health tracking
        public ServerTimingTrace ServerTimingTrace { get; } = new ServerTimingTrace(1000);
        /// <summary>
        /// Counts the catch-ups reported by ReportNumFramesBehind; read by health analytics and by
        /// the shutdown log.
        /// </summary>
        private ServerHealth serverHealth = new ServerHealth();

        private SimpleSecsExpirationTimer collectedWarningsFlushTimer = new SimpleSecsExpirationTimer(recPlayIsExpiredCommandType: ReplayEntryType.CollectedWarningsFlushTimerIsExpired,
            recPlayStopTimeCommandType: ReplayEntryType.CollectedWarningsFlushTimerStopTime);

        // Server health analytics
        private SimpleSecsExpirationTimer serverHealthAnalyticsTimer = new SimpleSecsExpirationTimer(recPlayIsExpiredCommandType: ReplayEntryType.ServerHealthAnalyticsTimerIsExpired,
            recPlayStopTimeCommandType: ReplayEntryType.ServerHealthAnalyticsTimerStopTime);

        /// <summary>
        /// A client is removed once its count exceeds this, that is on its 21st error inside the
        /// clearing window.
        /// </summary>
        private readonly int maxNumMaliciousByteErrorsBeforeKicked = 20;
        /// <summary>
        /// The error count resets once this many seconds' worth of sim frames pass without a new
        /// error.
        /// </summary>
        private readonly int timeBeforeMaliciousByteErrorsClearedSecs = 30;
        
        /// <summary>
        /// Compared with each client's version in VersionsMatch. A value containing "unknown" also
        /// turns off server activity reporting.
        /// </summary>
        private readonly string serverVersion;
        private readonly string serverInstanceId;
        private readonly string serverInstanceRegion;

        // It will never have a value of 'Empty'
        private readonly string worldType;
        /// <summary>
        /// A local server shuts down as soon as it is empty; a cloud server uses the uptime and
        /// empty-hub cycling timers.
        /// </summary>
        private readonly ServerConfig.ServerType serverType;

        // Only used for OfflineSoloRun mode,
        // due to how offline uses two WorldServer instances
        private bool isServerActivityInitialized = false;

        /// <summary>
        /// Set by the first client-props message, even one that is then rejected;
        /// WaitingForFirstPlayer moves to Running once it is true.
        /// </summary>
        private bool hasAnyClientTriedToConnect = false;
        /// <summary>
        /// Recorded by RequestShutdown. It is logged in Shutdown and tells ClearAllActivity whether
        /// the party's run ended through inactivity.
        /// </summary>
        private IDeployServer.ShutdownType shutdownReason;

        /// <summary>
        /// Read from the IsRanked game parameter and copied into world generation before the stage
        /// is built.
        /// </summary>
        private bool isRankedRun = false;
        /// <summary>
        /// Guards ClearDailyChallengePendingScoreIfNecessary so that the delete request goes out at
        /// most once.
        /// </summary>
        private bool isPendingScoreCleared = false;

        /// <summary>
        /// Save bookkeeping keyed by player id. It is filled from save-enable world changes and by
        /// SetupPlayerInSaveGame, and read once per sim frame for timed saves.
        /// </summary>
        private PlayerSaveEntries playerSaveEntries = new PlayerSaveEntries();
        /// <summary>
        /// Zero means a fresh world. Any other value makes IsFromASaveGame true and holds back the
        /// save-game generation gate until the save is applied.
        /// </summary>
        private int saveGameId = 0;
        private string saveGamePlayerId = "";
        /// <summary>
        /// Completed by LoadPlayerDataAndCharacterSheets. Character-sheet, player-data, party and
        /// offline-progress requests all wait on it before calling the backend.
        /// </summary>
        private TaskCompletionSource<bool> playerDataIsLoadingTask = new TaskCompletionSource<bool>();

        /// <summary>
        /// Passed by reference to QuestHelper's daily refresh lookup on every call.
        /// </summary>
        private int dailyQuestCurrentOffsetDayPrev = -1;
        // for antihack
        private readonly IServerCalledByWorldServer server = null;

        /// <summary>
        /// Records which client id or entity handle the next malicious-bytes error is charged to.
        /// </summary>
        private MaliciousBytesHandlerClientToBlame maliciousBytesHandlerClientToBlame = new MaliciousBytesHandlerClientToBlame();
        /// <summary>
        /// One shared join snapshot. Each SetInitialWorldSync overwrites it, so it always describes
        /// the player most recently set.
        /// </summary>
        private InitialWorldSync currentInitialWorldState = new InitialWorldSync();

        /// <summary>
        /// Previous result, passed to the replay system with each daily-challenge-ended check.
        /// </summary>
        private bool dailyChallengeHasEndedPrev = false;
        /// <summary>
        /// End of the cached daily challenges. MinValue makes the first check count as ended and
        /// triggers a fetch.
        /// </summary>
        private DateTime dailyChallengeEndDateUtc = DateTime.MinValue;
        /// <summary>
        /// Set expired in the constructor; restarted for 30 seconds each time a fetch begins.
        /// </summary>
        private SimpleSecsExpirationTimer activeDailyChallengesTimer = new SimpleSecsExpirationTimer(recPlayIsExpiredCommandType: ReplayEntryType.ActiveDailyChallengesTimerIsExpired,
            recPlayStopTimeCommandType: ReplayEntryType.ActiveDailyChallengesTimerStopTime);

        private int numExtraBytesToSendCheat = 0;

        /// <summary>
        /// Previous result, passed to the replay system with each AFK check.
        /// </summary>
        private bool isClientAfkPrev = false;

        /// <summary>
        /// Builds the engine, the state and the backend services, starts the periodic timers, and
        /// enters Initializing. The world itself is built later, by InitWorld after
        /// BindAssetLibrary.
        /// </summary>
        public WorldServer(IHttpRequest requestGeneral, IHttpRequest requestGameLift, IHttpRequest requestPlayer,
            BackendPartyService.OnSetPartyId onSetPartyId, IDeployServer deployServer, string serverVersion,
            string serverInstanceId, string serverInstanceRegion, string worldType, ServerConfig.ServerType serverType,
            OfflineType offlineType, AnalyticsIdentity.IReadonly analyticsIdentity, IServerCalledByWorldServer server)
        {
            currentProcess = Process.GetCurrentProcess();

            worldEngine = new WorldEngine(offlineType,
                analyticsIdentity,
                isForReplayTicks: false);
            worldState = new WorldState();
            // Seeds the sim RNG from a fresh random seed before the first snapshot is taken.
            worldState.GetRNG().Reset(RNG.GetRandomSeed());
            prevSimFrameWorldState = new WorldState();
            // Fills prevSimFrameWorldState before any sim frame runs, so a join snapshot never
            // reads an unset state.
            worldState.CopyTo(prevSimFrameWorldState, WorldState.CopyOptions.DontCopyPhysics);

            httpRequest = requestGeneral;
            // Offline solo runs route activity through the general request object; other modes use
            // the second request object.
            backendPlayerActivityService = new BackendPlayerActivityService(offlineType == OfflineType.OfflineSoloRun ? requestGeneral : requestGameLift);
            backendGameServerService = new BackendGameServerService(requestGameLift);

            backendPlayerService = new BackendPlayerService(requestPlayer);
            backendStoreService = new BackendStoreService(requestPlayer);
            backendPartyService = new BackendPartyService(requestGeneral, onSetPartyId);
            backendChallengeService = new BackendChallengeService(requestGeneral);

            this.deployServer = deployServer;
            this.serverVersion = serverVersion;
            this.serverInstanceId = serverInstanceId;
            this.serverInstanceRegion = serverInstanceRegion;
            this.worldType = worldType;
            this.serverType = serverType;
            this.server = server;
            
            serverLatencyStopwatch.Start();
            timeSinceStartupStopwatch.Start();

            worldEngine.BindNavigation(WorldStateNavigation.CreateServerInstance());
            // Hubs start with stage end already handled, so the end-of-run block in UpdateSim
            // never fires for them.
            stageEndedHandled = deployServer.IsHub();

            SetPlayerActivityUpdateTime();
            StartAnalyticsFlushTimer();
            StartCollectedWarningsFlushTimer();
            StartServerHealthAnalyticsTimer();
            // Expired from the start, so a hub's first Running update fetches daily challenges at
            // once.
            activeDailyChallengesTimer.SetExpired();

            // Registers this instance as the handler Log uses for malicious-bytes errors.
            Log.SetMaliciousBytesHandler(this);

            // Moves from None to Initializing. Update stays there until activity is reported and
            // both generation flags are set.
            ChangeState(WorldServerState.Initializing);

            Log.Info(LogGroups.Networking, "Server instance ID: " + serverInstanceId);
        }

        /// <summary>
        /// Stores the library and hands it to the engine. This must happen before InitWorld,
        /// because generation and spawning read game data through it.
        /// </summary>
        public void BindAssetLibrary(AssetLibrary bindAssetLibrary)
        {
            assetLibrary = bindAssetLibrary;
            worldEngine.BindAssetLibrary(assetLibrary);
        }

        public WorldServerState GetWorldServerState()
        {
            return currentWorldServerState;
        }

        public int GetCurrentSimFrameCounter()
        {
            return currentSimFrameCounter;
        }

        public int GetSaveGameId()
        {
            return saveGameId;
        }

        /// <summary>
        /// A nonzero saveGameId from the game parameters marks this as a save-game server.
        /// </summary>
        public bool IsFromASaveGame()
        {
            return saveGameId != 0;
        }

        public string GetSaveGamePlayerId()
        {
            return saveGamePlayerId;
        }

        public bool HasInitialSaveGameWorldGenerationSucceeded()
        {
            return initialSaveGameWorldGenerationSucceeded;
        }

        /// <summary>
        /// True once save-game restoration has finished and the sim has run past frame 3, that is
        /// from currentSimFrameCounter 4 onward.
        /// </summary>
        public bool HasSaveGameSimulationStarted()
        {
            return initialSaveGameWorldGenerationSucceeded && currentSimFrameCounter > 3;
        }

        public int GetNumExtraBytesToSendCheat()
        {
            return numExtraBytesToSendCheat;
        }

        /// <summary>
        /// Reads the session parameters and JSON, then builds the world. The order matters: the
        /// party id is set before player data loads, and the save-game id and ranked flag are known
        /// before generation reads them.
        /// </summary>
        public void InitWorld(GameParameter[] gameParameters, string gameSessionData)
        {
            GameParameter partyIdParameter = gameParameters.GetParameter(GameParameterKey.PartyId);
            if (partyIdParameter != null)
            {
                SetAssociatedParty(partyIdParameter.value);
            }
            // An absent or empty session string gives a default wrapper, so the later JSON-field
            // checks simply find nothing.
            GameSessionDataWrapper gameSessionDataWrapper = string.IsNullOrEmpty(gameSessionData) ? new GameSessionDataWrapper() : JsonSerializerShared.Deserialize<GameSessionDataWrapper>(gameSessionData);
            DailyChallenge dailyChallenge = null;
            // The daily challenge is used only when the parameter exists and parses as true;
            // "false" or text that does not parse leaves it null.
            if (gameParameters.GetParameter(GameParameterKey.IsDailyChallenge) is {} isDailyChallengeParam && bool.TryParse(isDailyChallengeParam.value, out var isDailyChallenge) && isDailyChallenge)
            {
                Log.Info(LogGroups.Networking, "Server is being initialized with daily challenge game session data");
                Log.Assert(LogGroups.Networking, !string.IsNullOrEmpty(gameSessionDataWrapper.dailyChallengeJson), "Game server told to start a daily challenge but no data included");
                dailyChallenge = JsonSerializerShared.Deserialize<DailyChallenge>(gameSessionDataWrapper.dailyChallengeJson);
            }
            
            WorldGenPartyInformation partyInformation = null;
            if (!string.IsNullOrEmpty(gameSessionDataWrapper.partyInformationJson)) {
                Log.Info(LogGroups.Networking, "Server is being initialized with party information");
                partyInformation = JsonSerializerShared.Deserialize<WorldGenPartyInformation>(gameSessionDataWrapper.partyInformationJson);
            }

            SetSaveGameId(gameParameters);
            SetRunTypeStatus(gameParameters);
            // Starts the backend loads that release playerDataIsLoadingTask; world generation
            // below does not wait for them.
            LoadPlayerDataAndCharacterSheets();
            GenerateWorld(gameParameters, dailyChallenge, partyInformation);
        }

        /// <summary>
        /// Builds the initial stage by resolving an unbuffered stage-change command with overrides
        /// taken from the parameters, then reports the server online. An exception is logged and
        /// leaves initialWorldGenerationSucceeded false, so the server stays in Initializing.
        /// </summary>
        private void GenerateWorld(GameParameter[] gameParameters, DailyChallenge dailyChallenge, WorldGenPartyInformation partyInformation)
        {
            Log.Assert(LogGroups.Engine, ThreadUtil.IsCurrentlyInMainThread());
            WorldGenerationDB worldGenerationDB = worldState.GetWorldGenerationDB();
            worldGenerationDB.SetIsRanked(isRankedRun);
            GameParameter runIdParam = gameParameters.GetParameter(GameParameterKey.RunId);
            // A restored save keeps the run id stored in its own state, so the parameter is
            // applied only to fresh worlds.
            if (runIdParam != null && !IsFromASaveGame())
            {
                worldState.GetStageRecordDB().SetStageRunId(runIdParam.value);
            }

            worldEngine.GetNavigation().OnServerGeneratingWorld();

            // These defaults hold unless an override parameter is present. teamRank -1 means
            // unset, so only an editor run with an explicit difficulty override sets the run
            // difficulty below.
            var genParams = new StageGenerationParameters()
            {
                stageGuid = "r3xJS9yy", // Gateways_Start default (if debug override is not included)
                challengeRating = 1, // CR1 (if debug override is not included)
                teamRank = -1, // unset
            };
            ApplyGameParametersToStageGenerationParameters(ref genParams, gameParameters);
            // Records the UTC day of year on which the run began.
            worldGenerationDB.SetDayOfYearRunStarted(LansaLix.ReplaySystem.SystemTime.DateTime.UtcNow.DayOfYear);

            if (partyInformation != null) {
                worldGenerationDB.SetPartyInformation(partyInformation);
            }
            if (CoreUtilShared.IsEditor() && genParams.teamRank >= 0)
            {
                worldGenerationDB.SetRunDifficultyLevel(genParams.teamRank);
            }
            // A missing or unparsable count falls back to 1.
            int maxPlayerCount = DetermineMaxPlayerCount(gameParameters);

            if (!string.IsNullOrEmpty(genParams.stageGuid))
            {
                try
                {
                    initialWorldGenerationFrameTimeStamp = UnityEngine.Time.frameCount;
                    // Configure current run to be a daily challenge before world gen
                    if (dailyChallenge != null)
                    {
                        // Daily-challenge setup has to come before the stage change so that
                        // generation sees its configuration.
                        DailyChallengeHelper.SetupCurrentDailyChallengeForWorldGen(dailyChallenge,
                            worldEngine, worldState, assetLibrary, worldStateChanges);
                    }
                    var worldCommandChangeStage = new WorldCommandChangeStage(genParams.stageGuid, maxPlayerCount, genParams.challengeRating, genParams.seed, genParams.tier);
                    // Not buffered because no client is connected yet; joining clients get this
                    // state through the join snapshot.
                    ResolveWorldCommand(worldCommandChangeStage, false);
                    initialWorldGenerationSucceeded = true;
                    initialWorldGenerationFrameTimeStamp = UnityEngine.Time.frameCount;
                    // A save-game server leaves this false until the saved state is applied or its
                    // load fails.
                    initialSaveGameWorldGenerationSucceeded = IsFromASaveGame() ? false : true;

                    // Log when server is online
                    int rngSeed = worldGenerationDB.GetRNGSeed();
                    // Reports the server online with world type, seed and session id, before
                    // authentication; Update reports again once a token is available.
                    SaveServerActivity(gameParameters.GetParameter(GameParameterKey.World)?.value, rngSeed, deployServer.GetGameSessionId());
                }
                catch (Exception e)
                {
                    Log.Error(LogGroups.Gameplay, "Error generating world: " + e.Message + Environment.NewLine + e.StackTrace);
                }
            }
            else
            {
                // Without a stage guid no stage is generated. Only an empty objective is set, and
                // initialWorldGenerationSucceeded stays false.
                var worldCommandSetStageObjective = new WorldCommandSetStageObjective(string.Empty);
                ResolveWorldCommand(worldCommandSetStageObjective, false);
            }
        }

        /// <summary>
        /// Resolves each command in order, none of them buffered for clients.
        /// </summary>
        private void ResolveWorldCommandList(List<WorldCommand> worldCommands)
        {
            foreach (WorldCommand worldCommand in worldCommands)
            {
                ResolveWorldCommand(worldCommand, false);
            }
        }

        /// <summary>
        /// Example: "4" gives 4. A missing parameter or "four" logs an error and gives 1.
        /// </summary>
        private int DetermineMaxPlayerCount(GameParameter[] gameParameters)
        {
            GameParameter maxPlayerParam = gameParameters.GetParameter(GameParameterKey.MaxPlayerCount);
            if (maxPlayerParam == null)
            {
                Log.Error(LogGroups.Gameplay, "No maximum player count provided when setting up the run. Setting to 1.");
            }
            else if (int.TryParse(maxPlayerParam.value, out var maxPlayerCount))
            {
                Log.Info(LogGroups.Gameplay, $"Scaling difficulty for {maxPlayerCount} players.");
                return maxPlayerCount;
            }
            else
            {
                Log.Error(LogGroups.Gameplay, "Invalid maxPlayerCount provided of " + maxPlayerParam.value + ". Setting to 1.");
            }
            return 1;
        }

        /// <summary>
        /// Scans every parameter, so a repeated key ends with its last value. A value that fails to
        /// parse leaves the default or an earlier value in place.
        /// </summary>
        private void ApplyGameParametersToStageGenerationParameters(ref StageGenerationParameters genParams, GameParameter[] gameParameters)
        {
            foreach (var param in gameParameters)
            {
                if (param.name == GameParameterKey.WorldStageOverride.GetName())
                {
                    genParams.stageGuid = param.value;
                }
                else if (param.name == GameParameterKey.WorldSeedOverride.GetName())
                {
                    if (int.TryParse(param.value, out var seedOverride))
                    {
                        genParams.seed = seedOverride;
                    }
                }
                else if (param.name == GameParameterKey.ChallengeRating.GetName())
                {
                    if (int.TryParse(param.value, out var challengeRatingOverride))
                    {
                        genParams.challengeRating = challengeRatingOverride;
                    }
                }
                else if (param.name == GameParameterKey.IsRanked.GetName())
                {
                    if (bool.TryParse(param.value, out var isRankedOverride))
                    {
                        genParams.isRanked = isRankedOverride;
                    }
                }
                else if (param.name == GameParameterKey.TierOverride.GetName())
                {
                    if (int.TryParse(param.value, out var tierOverride))
                    {
                        genParams.tier = tierOverride;
                    }
                }
                else if (param.name == GameParameterKey.DifficultyOverride.GetName())
                {
                    if (int.TryParse(param.value, out var difficultyOverride))
                    {
                        genParams.teamRank = difficultyOverride;
                    }
                }
            }
        }

        /// <summary>
        /// Gives a connecting client a combat unit: it resumes the suspended unit its player id
        /// already owns, or spawns a new one at the stage spawn point. It then resets the client's
        /// frame bookkeeping to the current sim frame. newUnitWasAdded reports whether a spawn
        /// happened.
        /// </summary>
        public EntityHandle AddUnit(ClientInfo clientInfo, int partySize, int partyMemberIndex, GlobalGameData globalGameData, out bool newUnitWasAdded)
        {
            using var a = new ProfilingUtils.Sample(nameof(AddUnit));
            Log.Assert(LogGroups.Engine, ThreadUtil.IsCurrentlyInMainThread());
            Log.Assert(LogGroups.Engine, clientInfo.state == ClientInfo.State.Connecting);

            EntityHandle entHandle = EntityHandle.InvalidEntity;
            newUnitWasAdded = false;

            // A dirty-disconnected player's unit stays in the world suspended, so looking it up by
            // player id finds it again on reconnect.
            entHandle = worldState.GetUnitCombatDBRo().GetEntityHandleByPlayerId(clientInfo.playerId);
            Log.Assert(LogGroups.Engine, clientInfo.entHandle == entHandle);

            if (entHandle.IsValid)
            {
                // A unit already existed, so resume it with the current server clock
                Log.Info(LogGroups.Networking, $"Adding unit for playerId: {clientInfo.playerId} - found suspended unit and will be using existing entity handle: {entHandle}");
                var resumeCommand = new WorldCommandSuspendUnit(entHandle, suspended: false);
                ResolveWorldCommand(resumeCommand);
            }
            else
            {
                WorldGenerationDB.IReadonly worldGenerationDBRo = worldState.GetWorldGenerationDBRo();
                FixedPointy.FixVec2 spawnPosition = worldGenerationDBRo.GetSpawnPosition();
                FixedPointy.Fix spawnRotation = worldGenerationDBRo.GetSpawnRotation();

                PartySpawnPositionsData partySpawnPositionsData = globalGameData.PartySpawnPositionsData;
                // Offsets apply only to parties of more than one and only when the data holds an
                // offset for that size and index; otherwise the member spawns on the shared spawn
                // point.
                if (partySize > 1 && partySpawnPositionsData.TryGetPartyUnitSpawnPositionOffset(partySize, partyMemberIndex, out var partyMemberOffset))
                {
                    // Apply party member spawn position offset
                    spawnPosition += partyMemberOffset;
                }

                var groundUnitSpawnCommand = new WorldCommandSpawnUnit(spawnPosition, spawnPosition, spawnRotation, Team.Player, false, assetLibrary.GetOrLoadGlobalGameData().GetPlayerUnitData().Guid, false, false, null, null, -1, true, false, showSpawnHighlight:false);
                ResolveWorldCommand(groundUnitSpawnCommand);
                newUnitWasAdded = true;

                WorldStateChangeEntityAdded wsceAdded;
                // ResolveWorldCommand cleared the change list just before the spawn, so the newest
                // added-entity change is the new unit.
                if (worldStateChanges.TryGetMostRecentWorldStateChangeOfType(out wsceAdded))
                {
                    entHandle = wsceAdded.EntityHandle;
                }
                else
                {
                    Log.Error(LogGroups.Gameplay, "Expected WorldStateChangeEntityAdded");
                }
            }

            // always update network state info
            clientInfo.entHandle = entHandle;
            clientInfo.mostRecentReceivedCommandFrame = 0;
            clientInfo.mostRecentReceivedInputState = InputStateAtFrame.Invalid;
            // Example: with currentSimFrameCounter 120 all three markers become 119, the join
            // snapshot's frame. The next frame sent, 120, then satisfies the sent-frame assert in
            // SendNewWorldStateFrame.
            clientInfo.initialServerWorldStateFrameSentToClient = currentSimFrameCounter - 1;
            clientInfo.mostRecentServerWorldStateFrameSentToClient = currentSimFrameCounter - 1;
            clientInfo.mostRecentServerWorldStateFrameAckByClient = currentSimFrameCounter - 1;
            // No acked frame yet. It is looked up only once the client acks a frame newer than its
            // join frame.
            clientInfo.mostRecentWorldStateFrameAckByClient = null;

            // Counts joining as input, so the AFK window starts now.
            UpdateAkfTracking(clientInfo, timeSinceStartupStopwatch.ElapsedTotalSecondsFloat);
            SavePlayerActivity(clientInfo);

            // A joining player cancels the empty-hub countdown.
            lastPlayerRemovalTimer.Clear();
            // Outside Cycling, a join cancels any scheduled shutdown and reports the server active
            // again; during Cycling the schedule stands.
            if (currentWorldServerState != WorldServerState.Cycling && IsShutdownScheduled())
            {
                ClearShutdownSchedule();
                SetServerActivityState(BackendGameServerService.ServerActivityRequestData.ServerState.Active);
                // On a run server with no connected client, the joining player becomes party
                // leader; the joiner is still Connecting and so is not counted.
                if (!deployServer.IsHub() && GetNumConnectedClients() == 0)
                {
                    SetPlayerAsNewPartyLeader(clientInfo);
                }
            }

            return entHandle;
        }

        // this can be called when dirty disconnecting and
        // when cleanly removing
        public void RemoveUnit(ClientInfo clientInfo, bool evaluateCombatZoneTurnEnd, bool isCleanDisconnect, DisconnectReason disconnectReason)
        {
            // A clean removal deletes the unit, clears activity, releases the session and drops
            // the ClientInfo. A dirty removal suspends the unit and keeps the ClientInfo as
            // DirtyDisconnected so AddUnit can resume it. Once the stage has ended, or on a hub,
            // every removal is clean.
            using var a = new ProfilingUtils.Sample(nameof(RemoveUnit));
            Log.Assert(LogGroups.Engine, ThreadUtil.IsCurrentlyInMainThread());

            bool isHub = WorldGenerationHelper.IsCurrentWorldHub(worldState.GetWorldGenerationDBRo());

            if (IsStageEnded() || isHub)
            {
                // if the run has ended (if the player has won or lost)
                // don't allow players to be suspended - they should simply
                // leave the server now
                isCleanDisconnect = true;
            }

            Log.Info(LogGroups.Networking, $"Removing unit - clientId: {clientInfo.clientId}, playerId: {clientInfo.playerId}, isCleanDisconnect: {isCleanDisconnect}, reason {disconnectReason}, client state {clientInfo.state}, entHandle {clientInfo.entHandle}");

            // A second dirty removal of an already suspended client returns here, so a dropped
            // connection can safely be reported twice. A clean removal of such a client still goes
            // ahead and deletes its unit.
            if (clientInfo.state == ClientInfo.State.DirtyDisconnected && !isCleanDisconnect)
            {
                Log.Info(LogGroups.Networking, "Already have removed this unit, so not doing it again");
                return;
            }

            // Saves the analytics level duration while the unit still exists.
            SaveAnalyticsReference(clientInfo);

            // Only fully connected clients have a loaded sheet worth saving; connecting and
            // dirty-disconnected ones are skipped.
            if (clientInfo.state == ClientInfo.State.Connected)
            {
                SaveCharacterSheet(clientInfo.playerId);
            }

            // Leadership moves only for disconnect reasons the helper accepts, and only if this
            // unit currently leads its party.
            if (DisconnectReasonHelper.ShouldServerReassignPartyLeader(disconnectReason) && clientInfo.entHandle.IsValid && worldState.GetUnitCombatDBRo().IsPartyLeader(clientInfo.entHandle))
            {
                HandlePartyLeaderReassignment(clientInfo);
            }

            if (isCleanDisconnect)
            {
                // The handle may already be invalid, for example for a client that never got a
                // unit.
                if (clientInfo.entHandle.IsValid)
                {
                    // immediately remove them - there will be no lurking around to be reused
                    var removeCommand = new WorldCommandRemoveUnit(clientInfo.entHandle, evaluateCombatZoneTurnEnd);
                    ResolveWorldCommand(removeCommand);
                    clientInfo.entHandle = EntityHandle.InvalidEntity;
                }

                // Backend activity is cleared and the session slot freed before the transport
                // connection is closed.
                ClearPlayerActivity(clientInfo);
                deployServer.RemovePlayer(clientInfo.playerSessionId);
                // uint.MaxValue marks a record whose transport connection is already closed, so
                // RemoveClient runs at most once per connection.
                if (clientInfo.clientId != uint.MaxValue)
                {
                    // not always the case if shutting the server down
                    server.RemoveClient(clientInfo.clientId, disconnectReason);
                    clientInfo.clientId = uint.MaxValue;
                }

                // From here on, lookups by client id or player id for this client return null.
                clientInfos.Remove(clientInfo);

                // A hub left with no connecting or connected client starts its 300-second
                // countdown toward cycling.
                if (isHub && GetNumConnectedOrConnectingClients() == 0)
                {
                    lastPlayerRemovalTimer.Restart(emptyTimeBeforeCyclingDelay);
                }
            }
            else
            {
                // The unit stays in the world, suspended, so AddUnit can resume it under the same
                // handle.
                if (clientInfo.entHandle.IsValid)
                {
                    var suspendCommand = new WorldCommandSuspendUnit(clientInfo.entHandle, suspended: true);
                    ResolveWorldCommand(suspendCommand);
                }

                if (clientInfo.clientId != uint.MaxValue)
                {
                    server.RemoveClient(clientInfo.clientId, disconnectReason);
                    clientInfo.clientId = uint.MaxValue;
                }

                // Marks the record for resumption; the ClientInfo stays in clientInfos.
                clientInfo.state = ClientInfo.State.DirtyDisconnected;

                // When the last active player of a daily challenge drops, the current score goes
                // out as pending, computed from the first dirty-disconnected client.
                if (worldState.GetWorldGenerationDBRo().GetIsDailyChallenge() && GetNumConnectedOrConnectingClients() == 0)
                {
                    // When a dirty disconnect occurs in a daily challenge, we need to submit it as pending
                    SubmitDailyChallengeScore(true);
                }
            }
        }

        /// <summary>
        /// Cleanly kicks the first connected client whose player id matches, ignoring case, and
        /// returns false if none is connected. Returning right after the removal stops the lazy
        /// enumeration over clientInfos once the list has changed.
        /// </summary>
        public bool AdminRemovePlayer(string playerId)
        {
            foreach (var clientInfo in GetConnectedClients())
            {
                if (clientInfo.playerId.Equals(playerId, StringComparison.OrdinalIgnoreCase))
                {
                    Log.Info(LogGroups.Networking, "Client removal for player: " + playerId);
                    RemoveUnit(clientInfo, evaluateCombatZoneTurnEnd: true, isCleanDisconnect: true, DisconnectReason.Kick);
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Removes the player's unit only when the party id matches this server's party, ignoring
        /// case, then asks every other connected client to refresh its party view. Any ClientInfo
        /// for that player is left in place.
        /// </summary>
        public bool AdminPlayerAbandonParty(string partyId, string playerId)
        {
            if (associatedPartyId.Equals(partyId, StringComparison.OrdinalIgnoreCase))
            {
                EntityHandle entHandle = worldState.GetUnitCombatDBRo().GetEntityHandleByPlayerId(playerId);
                if (entHandle.IsValid)
                {
                    var removeCommand = new WorldCommandRemoveUnit(entHandle, true);
                    ResolveWorldCommand(removeCommand);

                    foreach (var clientInfo in GetConnectedClients())
                    {
                        if (!clientInfo.playerId.Equals(playerId, StringComparison.OrdinalIgnoreCase))
                        {
                            specialMessagesToClients.Enqueue(new SpecialMessageToClient()
                            {
                                clientId = clientInfo.clientId,
                                message = new ServerMessage(new ServerMessagePartyRefresh())
                            });
                        }
                    }
                    return true;
                }
            }
            return false;
        }

        public void AdminOfflineRemoveAllPlayers()
        {
            // Copies the connected clients into a pooled list first, because RemoveUnit deletes
            // entries from clientInfos, which the lazy GetConnectedClients enumeration walks by
            // index.
            using var listScopedObject = GenericPools.GetList<ClientInfo>(out var clientInfosToDisconnect, GetConnectedClients());
            foreach (var clientInfo in clientInfosToDisconnect)
            {
                Log.Info(LogGroups.Networking, "Admin offline removal for player: " + clientInfo.playerId);
                RemoveUnit(clientInfo, evaluateCombatZoneTurnEnd: false, isCleanDisconnect: true, DisconnectReason.GoingOffline);
            }
        }

        public void ShutdownRemoveAllPlayers()
        {
            // Same copy-then-remove pattern as the offline removal, with Shutdown as the reason.
            using var listScopedObject = GenericPools.GetList<ClientInfo>(out var clientInfosToDisconnect, GetConnectedClients());
            foreach (var clientInfo in clientInfosToDisconnect)
            {
                Log.Info(LogGroups.Networking, "Shutdown removal for player: " + clientInfo.playerId);
                RemoveUnit(clientInfo, evaluateCombatZoneTurnEnd: false, isCleanDisconnect: true, DisconnectReason.Shutdown);
            }
        }

        /// <summary>
        /// Captures the last completed sim frame and its snapshot for one joining player. The
        /// counter minus one is that frame, because UpdateSim copies the snapshot before advancing
        /// the counter.
        /// </summary>
        public void SetInitialWorldSync(string playerId, string clientIp)
        {
            int initialFrame = currentSimFrameCounter - 1;
            currentInitialWorldState.Set(initialFrame, prevSimFrameWorldState, playerId, serverVersion, serverInstanceId, serverInstanceRegion, clientIp);
        }

        /// <summary>
        /// Marks the shared snapshot as resuming or not; this affects only the player most recently
        /// set.
        /// </summary>
        public void SetInitialWorldSyncIsResuming(bool isResuming)
        {
            currentInitialWorldState.SetIsResuming(isResuming);
        }

        /// <summary>
        /// Returns the shared snapshot; the assert catches a request for a player other than the
        /// one most recently set.
        /// </summary>
        public InitialWorldSync GetInitialWorldSync(string playerId)
        {
            Log.Assert(LogGroups.Engine, playerId.Equals(currentInitialWorldState.GetPlayerId(), StringComparison.OrdinalIgnoreCase));
            return currentInitialWorldState;
        }

        /// <summary>
        /// Queues the rename for the first connected client of that player, ignoring case; nothing
        /// is sent if none is connected.
        /// </summary>
        public void RenameCharacterOnClient(string playerId, string newName)
        {
            // Find the client who we want to special message
            foreach (var clientInfo in GetConnectedClients())
            {
                if (clientInfo.playerId.Equals(playerId, StringComparison.OrdinalIgnoreCase))
                {
                    // Queue a special message for them
                    specialMessagesToClients.Enqueue(new SpecialMessageToClient()
                    {
                        clientId = clientInfo.clientId,
                        message = new ServerMessage(new ServerMessageRenameCharacter(newName))
                    });
                    return;
                }
            }
        }

        // note: this is called in WorldServer.Update - no guarantees for how long ago
        // this data was acquired during the previous receive call - it could have been
        // a long time ago
        public void DataReceived(byte[] bytes, uint fromClientId)
        {
            // Decodes one datagram and dispatches it by message type. Empty input, or a payload
            // with no decoded message, is dropped silently.
            Log.Assert(LogGroups.Engine, ThreadUtil.IsCurrentlyInMainThread());
            
            if (bytes == null || bytes.Length == 0)
            {
                return;
            }

            // For the rest of this call, any malicious-bytes error is charged to the sending
            // client id.
            using var scopeMaliciousBytesHandlerClientToBlameForClientId = new SetMaliciousBytesHandlerClientToBlameInThisScope(this, fromClientId);

            FlatBufferMessage message = UdpMessage.DeserializeFromBinary(bytes);

            if (message.message == null) {
                return;
            }

            using (new ProfilingUtils.Sample("DataReceived.Type"))
            {
                switch (message.message.Type)
                {
                    // Join handshake: reconciles the sender with existing records, creates or
                    // resets its ClientInfo, then rejects it on a version mismatch, an ended
                    // stage, or refusal by the deploy server.
                    case FbMessageType.FbClientProps:
                    {
                        using var scopeProcessClientPropsMessage = new ProfilingUtils.Sample("DataReceived.ClientProps");
                        ClientProps clientPropsMessage = message.message.AsFbClientProps();

                        string playerSessionId = clientPropsMessage.GetPlayerSessionId();
                        string playerId = clientPropsMessage.GetPlayerId();
                        string characterId = clientPropsMessage.GetCharacterId();
                        string clientVersion = clientPropsMessage.GetClientVersion();
                        string characterDisplayName = clientPropsMessage.GetCharacterDisplayName();
                        string playerDisplayName = clientPropsMessage.GetPlayerDisplayName();
                        byte[] clientSaveGameFileBytes = clientPropsMessage.GetSaveGameFileBytes();
                        bool forceSaveGame = clientPropsMessage.IsForceSaveGame();

                        byte[] clientPlayerSaveFileBytes = clientPropsMessage.GetPlayerSaveFileBytes();

                        // Offset between the server and client clocks. Example: server 1,000,000
                        // and client 999,990 gives 10.
                        long clientTimeUtcUnixOffsetSecs = DateTimeOffset.UtcNow.ToUnixTimeSeconds() - clientPropsMessage.GetClientTimeUtcSecs();

                        string saveGameStatus = clientSaveGameFileBytes.Length > 0 ? "(with save game)" : "";
                        Log.Info(LogGroups.Networking, $"Join Server (10/12): Server received ClientProps {saveGameStatus}");
                        
                        // Recorded even if this join is rejected below, which still lets
                        // WaitingForFirstPlayer move on to Running.
                        hasAnyClientTriedToConnect = true;
                        // Step one: a connection id reused by a different player means the old
                        // record is stale, so it is removed cleanly.
                        ClientInfo clientInfo = GetClientInfoFromClientId(fromClientId);
                        if (clientInfo != null && clientInfo.playerId != playerId)
                        {
                            Log.Warning(LogGroups.Networking, $"Receiving client props for with a clientId that's being used by someone else. [DDI] clientId {fromClientId}, new playerId {playerId}, existing playerId {clientInfo.playerId}");

                            // First clear the eNet clientId because all the eNet host will do is
                            // try to call WorldServer.OnDisconnect which will incorrectly try to
                            // remove the combat unit of the new player.
                            clientInfo.clientId = uint.MaxValue;
                            RemoveUnit(clientInfo, evaluateCombatZoneTurnEnd: false, isCleanDisconnect: true, DisconnectReason.Unknown);
                        }

                        // Step two: the same player arriving under a different session id is
                        // treated as a stale session, which is removed.
                        clientInfo = GetClientInfoFromPlayerId(playerId);
                        if (clientInfo != null && clientInfo.playerSessionId != playerSessionId)
                        {
                            Log.Error(LogGroups.Networking, $"Receiving client props for a playerId that already has an active player session. [DDI] clientId {fromClientId}, playerId {playerId}, new playerSessionId {playerSessionId}, existing playerSessionId {clientInfo.playerSessionId}");
                            RemoveUnit(clientInfo, evaluateCombatZoneTurnEnd: false, isCleanDisconnect: true, DisconnectReason.Unknown);
                        }

                        // Step three: any record still left for this player is a reconnect of the
                        // same session and is reset in place rather than replaced.
                        clientInfo = GetClientInfoFromPlayerId(playerId);
                        if (clientInfo != null)
                        {
                            // A record that is still live means the player opened a second
                            // connection, so the older transport connection is closed.
                            if (clientInfo.state != ClientInfo.State.DirtyDisconnected)
                            {
                                Log.Assert(LogGroups.Networking, clientInfo.clientId != uint.MaxValue);
                                Log.Assert(LogGroups.Networking, clientInfo.clientId != fromClientId);

                                Log.Warning(LogGroups.Engine, $"Two clients with the same playerId trying to connect to the server [DDI] {playerId}, existing clientId {clientInfo.clientId}, new clientId {fromClientId}");

                                // Tell eNet to terminate the old one - because this "new one" is the same player that's reconnecting
                                // clientInfo.clientId gets overwritten in ResetForReconnect.
                                server.RemoveClient(clientInfo.clientId, DisconnectReason.Unknown);
                            }
                            else
                            {
                                Log.Assert(LogGroups.Networking, clientInfo.clientId == uint.MaxValue);
                            }                            

                            Log.Assert(LogGroups.Networking, clientInfo.playerSessionId == playerSessionId);
                            clientInfo.ResetForReconnect(fromClientId, clientTimeUtcUnixOffsetSecs);
                        }
                        else
                        {
                            // First contact: a new record holding the save-game and player-save
                            // bytes that came with the message.
                            clientInfo = new ClientInfo(fromClientId, playerSessionId, playerId, characterId, characterDisplayName, playerDisplayName, clientSaveGameFileBytes, forceSaveGame, clientPlayerSaveFileBytes, clientTimeUtcUnixOffsetSecs);
                            clientInfos.Add(clientInfo);
                        }

                        // Example: client "105" against server "104" parses as numbers and gives
                        // VersionMismatchClientNew; "103", or text that does not parse, gives
                        // VersionMismatch.
                        if (!VersionsMatch(clientVersion, serverVersion))
                        {
                            Log.Warning(LogGroups.Networking, $"Version mismatch - client: {clientVersion}, server: {serverVersion}");
                            if (int.TryParse(clientVersion, out int clientVersionInt) && int.TryParse(serverVersion, out int serverVersionInt))
                            {
                                if (clientVersionInt > serverVersionInt)
                                {
                                    Log.Error(LogGroups.Networking, $"Connecting client version ({clientVersionInt}) is newer than server version ({serverVersionInt})");
                                    RemoveUnit(clientInfo, evaluateCombatZoneTurnEnd: false, isCleanDisconnect: true, DisconnectReason.VersionMismatchClientNew);
                                }
                                else
                                {
                                    RemoveUnit(clientInfo, evaluateCombatZoneTurnEnd: false, isCleanDisconnect: true, DisconnectReason.VersionMismatch);
                                }
                            }
                            else
                            {
                                RemoveUnit(clientInfo, evaluateCombatZoneTurnEnd: false, isCleanDisconnect: true, DisconnectReason.VersionMismatch);
                            }
                            // Leaves the switch so the stage and acceptance checks are not run for
                            // a client already removed.
                            break;
                        }
                        // A finished stage accepts nobody; otherwise the deploy server must accept
                        // the session id.
                        if (IsStageEnded())
                        {
                            Log.Warning(LogGroups.Networking, "Failed to add client because run is over - playerSessionId: " + playerSessionId);
                            RemoveUnit(clientInfo, evaluateCombatZoneTurnEnd: false, isCleanDisconnect: true, DisconnectReason.RunOver);
                        }
                        else if (!deployServer.AcceptPlayer(playerSessionId))
                        {
                            Log.Info(LogGroups.Networking, "Deploy server failed to accept playerSessionId: " + playerSessionId);
                            RemoveUnit(clientInfo, evaluateCombatZoneTurnEnd: false, isCleanDisconnect: true, DisconnectReason.NotAccepted);
                        }
                        break;
                    }
                    // Command input is accepted only from fully connected clients.
                    case FbMessageType.FbCommandFramePackageMinimized:
                    {
                        ClientInfo clientInfo = GetClientInfoFromClientId(fromClientId, ClientInfo.StateFlag.Connected);
                        if (clientInfo == null) {
                            break;
                        }

                        using var scopeProcessCommandFramePackageMinimizedMessage = new ProfilingUtils.Sample("DataReceived.CommandFramePackageMinimized");

                        // The minimized package is expanded against the last input state received
                        // from this client; if expansion fails, the package is dropped.
                        if (!CommandFramePackage.TryToConvertFromMinimized(message.message.Value as CommandFramePackageMinimized, clientInfo.mostRecentReceivedInputState, out CommandFramePackage commandFramePackage)) {
                            break;
                        }

                        commandFramePackage.VerifyMinimization();

                        // A client cannot have acknowledged a frame the server has not produced
                        // yet, so such a package is charged as malicious and dropped.
                        if (commandFramePackage.GetMostRecentServerWorldStateFrameAckByClient() > currentSimFrameCounter)
                        {
                            Log.MaliciousBytesError(LogType.Error, $"CommandFramePackage invalid most recently ack frame [DDI] {commandFramePackage.GetMostRecentServerWorldStateFrameAckByClient()}, expected <= {currentSimFrameCounter}");
                            break;
                        }

                        // Stamps the server's own entity handle, so the command frames act on this
                        // client's unit and no other.
                        commandFramePackage.SetPlayerEntHandle(clientInfo.entHandle);
                        FillInSimFrames(clientInfo, commandFramePackage);

                        float timeReceivedCommandFrame = timeSinceStartupStopwatch.ElapsedTotalSecondsFloat;

                        // Only packages carrying actual input reset the AFK clock; packages that
                        // only acknowledge frames do not.
                        if (commandFramePackage.HasClientInput())
                        {
                            UpdateAkfTracking(clientInfo, timeReceivedCommandFrame);
                        }

                        // Acks only move forward, so an older package arriving out of order cannot
                        // roll the marker back.
                        clientInfo.mostRecentServerWorldStateFrameAckByClient = Math.Max(clientInfo.mostRecentServerWorldStateFrameAckByClient, commandFramePackage.GetMostRecentServerWorldStateFrameAckByClient());
                        clientInfo.mostRecentWorldStateFrameAckByClient = null;
                        // The acked frame is looked up only when it is newer than the client's
                        // join frame; otherwise it stays null.
                        if (clientInfo.mostRecentServerWorldStateFrameAckByClient > clientInfo.initialServerWorldStateFrameSentToClient)
                        {
                            clientInfo.mostRecentWorldStateFrameAckByClient = FindWorldStateFrame(clientInfo.mostRecentServerWorldStateFrameAckByClient);
                        }

                        // used for analytics of the client
                        clientInfo.timeLastReceivedCommandFrameSecs = timeReceivedCommandFrame;
                        clientInfo.mostRecentClientLatencyTrackingId = commandFramePackage.GetClientLatencyTrackingId();
                        // The echoed server id is matched in the recent send buffer. Example: sent
                        // at 12,000 ms and matched at 12,080 ms gives an RTT of 80. An id no
                        // longer buffered keeps the previous RTT.
                        ushort serverLatencyTrackingId = commandFramePackage.GetMostRecentServerLatencyTrackingId();

                        
                        foreach (ServerLatencyTrackingTime serverLatencyTrakingTime in serverLatencyTrackingBuffer)
                        {
                            if (serverLatencyTrakingTime.serverLatencyTrackingId == serverLatencyTrackingId)
                            {
                                clientInfo.mostRecentRTT = serverLatencyStopwatch.ElapsedMilliseconds - serverLatencyTrakingTime.timeSent;
                                break;
                            }
                        }
                        
                    }
                    break;
                    case FbMessageType.FbClientMessageDesync:
                    {
                        HandleClientDesync(fromClientId, message.message.AsFbClientMessageDesync());
                    }
                    break;
                    case FbMessageType.FbClientMessageCheat:
                    {
                        HandleServerCheat(message.message.AsFbClientMessageCheat(), fromClientId);
                    }
                    break;
                    case FbMessageType.FbClientMessageRefreshCosmeticsOwned:
                    {
                        HandleRefreshCosmeticsOwned(fromClientId, message.message.AsFbClientMessageRefreshCosmeticsOwned());
                    }
                    break;
                    case FbMessageType.FbClientMessageRequestFullSave:
                    {
                        HandleClientRequestedFullSave(fromClientId, message.message.AsFbClientMessageRequestFullSave());
                    }
                    break;
                    case FbMessageType.FbClientMessageRefreshPartyMembership:
                    {
                        HandleRefreshPartyMembership(message.message.AsFbClientMessageRefreshPartyMembership());
                    }
                    break;
                    case FbMessageType.FbClientMessageKickPartyMember:
                    {
                        HandleKickPartyMember(fromClientId, message.message.AsFbClientMessageKickPartyMember());
                    }
                    break;
                    case FbMessageType.FbClientMessageSetLatestSaveGame:
                    {
                        HandleSetLatestSaveGame(fromClientId, message.message.AsFbClientMessageSetLatestSaveGame());
                    }
                    break;
                    // Ping traffic needs no handling on the server side.
                    case FbMessageType.FbClientRttPing:
                    {
                        break;
                    }
                    // Any other message type is charged to the sender as malicious.
                    default:
                    {
                        Log.MaliciousBytesError(LogType.Error, $"Received unexpected FbMessageType: {message.message.Type}");
                    }
                    break;
                }
            }
        }

        // used by the eNet bridge callbacks which must call UnityEventQueue.ProcessOnLockEnqueue()
        // to execute this on the main thread - this call is slow
        public ClientInfo GetCurrentConnectingClient()
        {
            // Choice among connecting clients: one whose connect coroutine is running comes first,
            // then one not started yet, then a paused one. For the last two the final match in the
            // list wins; the assert expects at most one running.
            ClientInfo currentClient = null;
            ClientInfo newClient = null;
            ClientInfo pausedClient = null;
            for (int i = 0; i < clientInfos.Count; ++i)
            {
                ClientInfo clientInfo = clientInfos[i];
                if (clientInfo.IsConnecting())
                {
                    if(clientInfo.connectingCoroutine == null)
                    {
                        newClient = clientInfo;
                    }
                    else if(clientInfo.connectingPaused)
                    {
                        pausedClient = clientInfo;
                    }
                    else
                    {
                        Log.Assert(LogGroups.Networking, currentClient == null);
                        currentClient = clientInfo;    
                    }
                }
            }
            if(currentClient != null)
            {
                return currentClient;
            }
            if(newClient != null)
            {
                return newClient;
            }          
            if(pausedClient != null)
            {
                return pausedClient;
            }
            return null;
        }

        public bool HasNextSpecialMessage()
        {
            return specialMessagesToClients.IsNullOrEmpty() == false;
        }

        /// <summary>
        /// Queue.Dequeue throws on an empty queue, so callers check HasNextSpecialMessage first.
        /// </summary>
        public SpecialMessageToClient ConsumeNextSpecialMessage()
        {
            return specialMessagesToClients.Dequeue();
        }

        // does not update WorldState
        // puts commands from the client into SimFrames when they're received from each player,
        // while not discarding commands they've already received
        private void FillInSimFrames(ClientInfo clientInfo, CommandFramePackage commandFramePackage)
        {
            // The package must already be stamped with this client's entity, which DataReceived
            // does just before calling this.
            Log.Assert(LogGroups.Networking, clientInfo.entHandle == commandFramePackage.GetPlayerEntHandle());

            foreach (CommandFrame commandFrame in commandFramePackage.GetCommandFrames()) {
                // Once any frame has been received, frames must arrive in strict order. Example:
                // after frame 10, frames 9 and 10 are rejected as repeats, 11 is accepted, and 13
                // is rejected as a jump. A marker of 0 means nothing received yet, so the first
                // frame starts the sequence.
                if (clientInfo.mostRecentReceivedCommandFrame != 0 && commandFrame.GetFrame() <= clientInfo.mostRecentReceivedCommandFrame) {
                    Log.MaliciousBytesError(LogType.Error, $"CommandFramePackage frame already received [DDI] {commandFrame.GetFrame()}, expected {clientInfo.mostRecentReceivedCommandFrame + 1}");
                    continue;
                }
                else if (clientInfo.mostRecentReceivedCommandFrame != 0 && commandFrame.GetFrame() != clientInfo.mostRecentReceivedCommandFrame + 1) {
                    Log.MaliciousBytesError(LogType.Error, $"CommandFramePackage frame jumped ahead [DDI] {commandFrame.GetFrame()}, expected {clientInfo.mostRecentReceivedCommandFrame + 1}");
                    continue;
                }

                commandFrame.SetCommandOwnerEntityHandle(commandFramePackage.GetPlayerEntHandle());
                // The sequence marker and the input baseline for the next minimized package
                // advance before placement, so a frame later rejected by its sim frame still
                // counts as received.
                clientInfo.mostRecentReceivedCommandFrame = commandFrame.GetFrame();
                clientInfo.mostRecentReceivedInputState = new InputStateAtFrame(commandFrame.GetFrame(), commandFrame.GetInputState());

                // Caps the frame's command count before any command is deferred or scheduled.
                commandFrame.RestrictNumberOfCommands();

                // A late frame, whose sim frame has already run, cannot be simulated in order. Its
                // commands that pass the pass-1 check are stamped with the player and deferred to
                // the next frame's non-scheduled pass.
                if (commandFrame.GetFrame() < currentSimFrameCounter) {

                    // Since the command frame is older than the current frame, its valid commands
                    // are executed as non-scheduled commands in the next sim frame
                    foreach (WorldCommand worldCommand in commandFrame.GetWorldCommands()) {

                        if (WorldEngine.IsValidCommandFromClientPass1(worldCommand, clientInfo.entHandle)) {
                            worldCommand.SetPlayerInitiatedEntHandle(clientInfo.entHandle);
                            nonScheduledWorldCommands.Add(worldCommand);
                        }
                    }

                }
                // put it in the simFrame
                else {

                    // An on-time frame goes into its sim frame, creating empty frames up to it if
                    // needed. A null result or a second frame from the same client is rejected.
                    SimFrame simFrame = FindOrAddSimFrame(commandFrame.GetFrame());
                    if ((simFrame == null) || (simFrame.ContainsCommandFrameForClient(commandFrame.GetCommandOwnerEntityHandle()))) {
                        Log.MaliciousBytesError(LogType.Error, $"{(simFrame != null ? $"Already have simFrame for client [DDI]: simFrame {simFrame.GetFrame()}, client {commandFrame.GetCommandOwnerEntityHandle()}" : $"simFrame not found [DDI] {commandFrame.GetFrame()}")}");
                        continue;
                    }

                    // An invalid input state is charged to the client, but the frame is still
                    // scheduled.
                    if (!commandFrame.IsInputStateValid()) {
                        Log.MaliciousBytesError(LogType.Error, $"InputState not valid [DDI] {commandFrame.GetCommandOwnerEntityHandle()}, frame {commandFrame.GetFrame()}");
                    }

                    commandFrame.RemoveNonScheduledWorldCommands(clientInfo.entHandle, nonScheduledWorldCommands);
                    simFrame.AddCommandFrame(commandFrame);
                }
            }
        }

        // Finds or adds a SimFrame for the specified frame number.
        //
        // When a SimFrame isn't found, empty SimFrames are added until the frame number desired
        // is reached.  null is returned if an old frame number is specified (so the SimFrame
        // wasn't found, but we're assuming this is an issue with the client using an old frame
        // number and not an issue with the SimFrames buffer also being full)
        private SimFrame FindOrAddSimFrame(int frame)
        {
            // Example: with frames 100 to 104 buffered, a request for 107 gives index 7. Three
            // empty frames, 105, 106 and 107, are pushed, and the index stays 7. A frame older
            // than the front gives a negative index and null.
            int index = FindSimFrameIndex(frame);
            Log.Assert(LogGroups.Engine, index >= 0);
            if (index < 0) {
                return null;
            }

            if (index >= simFrames.Size) {
                int numEmptySimFramesNeeded = index - simFrames.Size + 1;
                int numNewSimFramesThatFit = simFrames.Size + numEmptySimFramesNeeded;
                // Example at capacity: 4000 frames, 100 to 4099, and a request for 4101 gives
                // index 4001. Two frames are pushed, two fall off the front, and the index becomes
                // 3999, which holds 4101.
                int numPreviousSimFramesRemoved = Math.Max(0, numNewSimFramesThatFit - simFrames.Capacity);

                for (int i = numEmptySimFramesNeeded - 1; i >= 0; --i) {
                    simFrames.PushBack(new SimFrame(frame - i, new List<CommandFrame>()));
                }

                index -= numPreviousSimFramesRemoved;
            }

            Log.Assert(LogGroups.Engine, simFrames[index].GetFrame() == frame);
            return simFrames[index];
        }

        // find which command frame index a particaular frame number is at, or if it doesn't exist yet, where it should
        // be added (at what index it belongs at)
        private int FindSimFrameIndex(int frame)
        {
            // An empty buffer returns 0, which FindOrAddSimFrame treats as past the end and fills
            // with a single frame of the number requested.
            if (simFrames.IsEmpty)
            {
                return 0;
            }

            // Frames are contiguous from the front, so the offset is the index. It is negative for
            // frames already dropped and at least Size for frames not yet added.
            int index = frame - simFrames.Front().GetFrame();
            Log.Assert(LogGroups.Engine, index < 0 || index >= simFrames.Size || simFrames[index].GetFrame() == frame);
            return index;
        }

        /// <summary>
        /// Advances the server by one host tick according to its state. The collected-warnings
        /// flush runs in every state except the three shutdown states.
        /// </summary>
        public void Update(float dt)
        {
            Log.Assert(LogGroups.Engine, ThreadUtil.IsCurrentlyInMainThread());
            AssertNotLargeDt(dt);
            switch (currentWorldServerState)
            {
                case WorldServerState.Initializing:
                    {
                        // Activity is re-reported once, after the request object holds an
                        // authentication token.
                        if (!isServerActivityInitialized && httpRequest.HasAuthenticationToken())
                        {
                            // re-report that the server is online - at this point we're authenticated and can report activity (we actually did report that it originally came online, unauthenticated)
                            isServerActivityInitialized = true;
                            SaveServerActivity(worldType);
                        }

                        // Leaves Initializing only after that report and after both world
                        // generation and save-game generation have succeeded.
                        if (isServerActivityInitialized && initialWorldGenerationSucceeded == true && initialSaveGameWorldGenerationSucceeded)
                        {
                            ChangeState(WorldServerState.WaitingForFirstPlayer);
                        }
                    }
                    break;

                case WorldServerState.WaitingForFirstPlayer:
                    // Keeps simulating while waiting, so the world is ticking before anyone joins.
                    UpdateSim(dt);
                    if (hasAnyClientTriedToConnect)
                    {
                        // Stage-start analytics only for fresh run servers, not for hubs or
                        // restored saves.
                        if (!deployServer.IsHub() && !IsFromASaveGame())
                        {
                            Analytics.Track(new AnalyticsEvent.StageStartEvent()
                                {
                                    isRanked = worldState.GetWorldGenerationDBRo().GetIsRankedRun(),
                                    difficultyTier = DifficultyHelper.GetTierLevel(assetLibrary.GetOrLoadGlobalGameData(), worldState.GetWorldGenerationDBRo().GetRunDifficultyLevel()),
                                    runType = WorldGenerationHelper.GetRunType(worldState.GetWorldGenerationDBRo()).ToString(),
                                    value2 = worldState.GetWorldGenerationDBRo().GetIsDailyChallenge() ? 1 : 0,
                                    stageGuid = worldState.GetWorldGenerationDBRo().GetStageGuid(),
                                    challengeRating = worldState.GetWorldGenerationDBRo().GetRunDifficultyLevel(),
                                    maxPlayerCount = worldState.GetWorldGenerationDBRo().GetMaxPlayerCount()
                                },
                                worldEngine.AnalyticsIdentity,
                                AnalyticsEvent.ProducerType.Server);
                        }
                        // Uptime limit: three days for hubs, six hours for run servers.
                        uptimeBeforeCyclingTimer.Restart(deployServer.IsHub() ? maxUptimeBeforeCyclingHub : maxUptimeBeforeCyclingRun); 
                        ChangeState(WorldServerState.Running);
                    }
                    break;

                case WorldServerState.Running:
                case WorldServerState.Cycling:
                    UpdateSim(dt);
                    // Shutdown scheduling is checked after this tick's sim frames have run.
                    CheckForShutdownCondition();

                    // Restarts the 10-second analytics timer before flushing.
                    if (HasAnalyticsFlushTimerExpired())
                    {
                        StartAnalyticsFlushTimer();
                        Analytics.Flush();
                    }

                    // Per-player upkeep: daily quest shuffles, season slices and reward grants,
                    // then on hubs the daily challenge cache.
                    UpdateDailyQuests();
                    UpdateSeasons();
                    UpdatePendingQuestRewards();
                    UpdateCosmeticVault();

                    UpdateDailyChallenge();

                    // AFK clients are removed dirty, keeping their units suspended, with reason
                    // Afk.
                    CheckClientAfk();

                break;
                
                case WorldServerState.ShuttingDown:
                    // Waits out the grace timer started by ChangeState on entry to ShuttingDown.
                    if (IsShutdownTimerExpired())
                    {
                        Log.Info(LogGroups.Networking, "WorldServer shutdown timer has expired - fully shutting down now.");
                        ChangeState(WorldServerState.Shutdown);
                    }
                    break;

                case WorldServerState.Shutdown:
                    // Shutdown and the move to Terminated happen in the same tick, so Shutdown
                    // runs only once through this path.
                    Shutdown();
                    ChangeState(WorldServerState.Terminated);
                    break;
            }
            
            // The warnings timer is checked in every state; ShouldFlushWarnings keeps it quiet
            // during shutdown, where ChangeState has already flushed.
            if (HasCollectedWarningsFlushTimerExpired() && ShouldFlushWarnings(currentWorldServerState))
            {
                StartCollectedWarningsFlushTimer();
                Log.FlushCollectedWarnings();
            }
        }

        private void AssertNotLargeDt(float dt)
        {
        }

        private void UpdateSim(float dt)
        {
            // Fixed-step loop: dt accumulates and 0.05-second sim frames run, at most 10 per call.
            // Example: 0.01 left over plus dt 0.12 gives 0.13; two frames run and 0.03 carries
            // over.
            timeSinceLastUpdate += dt;
           
            using var scopeUpdateSimMessage = new ProfilingUtils.Sample("UpdateSim");

            // A backlog of five seconds or more is thrown away rather than replayed, and no frame
            // runs in this call.
            if(timeSinceLastUpdate >= 5f)
            {
                Log.Warning(LogGroups.Engine, $"WorldServer Death Spiral detected. Too much time to process[DDI] ({timeSinceLastUpdate} seconds, {dt} dt).");
                timeSinceLastUpdate = 0f;
                return;
            }

            // Reports the backlog just accumulated, before any of it is worked off.
            ReportNumFramesBehind();

            if (HasServerHealthAnalyticsTimerExpired())
            {
                StartServerHealthAnalyticsTimer();
                SendServerHealthAnalytics();
            }

            worldEngine.CommandFrameFixedUpdateRate = SimUpdateRate.UpdateRateFixed;

            int numUpdatesThisFrame = 0;
            float totalUpdateTimeThisFrame = 0f;
            // Either limit stops the loop. When the cap stops it, the rest of the backlog waits
            // for later calls, and the 5-second check above discards it if it keeps growing.
            while (timeSinceLastUpdate >= 0.05f
                   && numUpdatesThisFrame < MaxSimUpdatesPerServerTick)
            {
                using var scopeGenerateSimFrameMessage = new ProfilingUtils.Sample("UpdateSim.GenFrame");
                ServerTimingTrace.BeginSimFrame();
                simUpdateTimeStopwatch.Restart();

                // This sim frame may already hold command frames that clients sent ahead of time.
                SimFrame simFrame = FindOrAddSimFrame(currentSimFrameCounter);

                // remove anyone if necessary who isn't in clientInfo anymore
                for (int i = simFrame.GetCommandFrames().Count - 1; i >= 0; --i)
                {
                    var commandFrame = simFrame.GetCommandFrames()[i];
                    // Command frames from clients that have left or dirty-disconnected are
                    // dropped, so their units stop receiving input.
                    if (!TryGetClientInfoFromEntHandle(commandFrame.GetCommandOwnerEntityHandle(), ClientInfo.StateFlag.Connecting | ClientInfo.StateFlag.Connected, out var clientInfo, expectToFind: false))
                    {
                        simFrame.GetCommandFrames().RemoveAt(i);
                    }
                }

                // add command frames for players who didn't send a command
                foreach (var clientInfo in GetConnectedClients())
                {
                    if (worldState.GetUnitCombatDBRo().IsAnalyticsLevelRunningStartResetRequired(clientInfo.entHandle))
                    {
                        var analyticsResetCommand = new WorldCommandAnalyticsReferenceResetLevelDuration(clientInfo.entHandle, 0, DateTimeOffset.UtcNow.ToUnixTimeSeconds());
                        ResolveWorldCommand(analyticsResetCommand);
                    }
                    if (!simFrame.ContainsCommandFrameForClient(clientInfo.entHandle))
                    {
                        // A connected client whose frame has not arrived gets a placeholder
                        // missing frame, so each connected unit is processed in every sim frame.
                        CommandFrame emptyCommandFrame = CommandFrame.CreateMissingCommandFrame(simFrame.GetFrame(), true);
                        emptyCommandFrame.SetCommandOwnerEntityHandle(clientInfo.entHandle);
                        simFrame.AddCommandFrame(emptyCommandFrame);
                    }
                }

                // If the battle is now active, we want to start the world time
                if(worldState.GetCombatZoneDB().GetFirstActiveCombatZone() != EntityHandle.InvalidEntity && !worldState.GetUnitCombatDB().IsBattleStartTimeActive())
                {
                    // The battle start time is set once, on the first frame in which an active
                    // combat zone exists.
                    long battleStartedTimeSeconds = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
                    var battleStartTimeCommmand = new WorldCommandSetBattleStarted(battleStartedTimeSeconds);
                    ResolveWorldCommand(battleStartTimeCommmand);
                }

                // execute non-scheduled world commands (these are ones that are sent between frames)
                foreach (WorldCommand worldCommand in nonScheduledWorldCommands)
                {
                    // Each deferred command is charged to its player while checked; one that fails
                    // the pass-2 check is skipped.
                    using (new SetMaliciousBytesHandlerClientToBlameInThisScope(this, worldCommand.GetPlayerInitiatedEntHandle()))
                    {
                        if (!WorldEngine.IsValidCommandFromClientPass2(worldCommand, worldEngine, worldState, assetLibrary))
                        {
                            continue;
                        }

                        ResolveWorldCommand(worldCommand);
                    }
                }

                // Cleared every frame; FillInSimFrames gathers late commands again for the next
                // one.
                nonScheduledWorldCommands.Clear();

                // we simulate each command - just the ones the client sent to us and that we simulated missing ones for
                // this means if we're disconnected from a client, we'll stop simming their commands locally
                foreach (CommandFrame commandFrame in simFrame.GetCommandFrames())
                {
                    // Each command frame runs against the unit of its owning entity.
                    worldEngine.ProcessCommandFrame(commandFrame, worldState, commandFrame.GetCommandOwnerEntityHandle(), worldStateChanges, false, false, true, this);
                }

                // Join snapshot, taken before the frame counter advances so that it matches frame
                // currentSimFrameCounter.
                worldState.CopyTo(prevSimFrameWorldState, WorldState.CopyOptions.DontCopyPhysics);

                // The frame carries its command frames and the state's verify hash, so clients can
                // check their own simulation against the server's.
                var worldStateFrame = new WorldStateFrame(currentSimFrameCounter, simFrame.GetCommandFrames(), worldState.GetVerifyHash(new VerifyHash()), ServerDebug.FinishServer());

                if (!deployServer.IsHub())
                {
                    // Run servers record save hashes every 200th frame, and also every 20th frame
                    // while any client has not saved yet. Example: frame 400 goes into both
                    // buffers, frame 420 only into the first-save buffer.
                    bool saveFrameToCalcSaveGameHash = worldStateFrame.GetFrame() % NumLatencyTrackingTimes == 0;
                    bool saveFirstSaveGameHash = worldStateFrame.GetFrame() % 20 == 0 && IsWaitingForAnyClientToSaveFirstSaveGame();
                    if (saveFrameToCalcSaveGameHash || saveFirstSaveGameHash)
                    {
                        // Salted hash of the same state, kept in case a client later names this
                        // frame when saving.
                        int saltedSaveHash = worldState.GetVerifyHash(new VerifyHash(null, SaltedSaveGameHash));
                        var potentialSaveGameHash = new PotentialSaveGameHash(worldStateFrame.GetFrame(), worldStateFrame.GetExpectedVerifyHash(), saltedSaveHash);
                        if (saveFrameToCalcSaveGameHash)
                        {
                            potentialSaveGameHashes.PushBack(potentialSaveGameHash);
                        }

                        if(saveFirstSaveGameHash)
                        {
                            potentialFirstSaveGameHashes.PushBack(potentialSaveGameHash);
                        }
                    }
                }
                
                // add buffered commands to be played in the next frame
                if (bufferedServerWorldCommands.Count > 0)
                {
                    // Server-issued commands resolved since the last frame are packed into one
                    // command frame and put first in this world-state frame, ahead of the players'
                    // frames.
                    var bufferedServerWorldCommandFrame = new CommandFrame(currentSimFrameCounter, new InputState());
                    foreach (var bufferedServerWorldCommand in bufferedServerWorldCommands)
                    {
                        bufferedServerWorldCommandFrame.AddServerWorldCommand(bufferedServerWorldCommand);
                    }
                    bufferedServerWorldCommands.Clear();
                    worldStateFrame.GetCommandFrames().Insert(0, bufferedServerWorldCommandFrame);
                }

                // Pushed before sending, because SendNewWorldStateFrame asserts the new frame is
                // the last one in the buffer.
                worldStateFrames.PushBack(worldStateFrame);    
                SendNewWorldStateFrame(worldStateFrame);

                {
                    // test for end of run after everything has processed.
                    WorldGenerationDB.IReadonly worldGenerationDBRo = worldState.GetWorldGenerationDBRo();
                    // The end of a stage is handled once: the party's active run is cleared, the
                    // backend save games of all players with a record are cleared, and a counted
                    // daily challenge submits its final score.
                    if (!stageEndedHandled && IsStageEnded())
                    {
                        stageEndedHandled = true;
                        ClearPartyActiveRun(false);

                        ClearAllPlayerSaveGames();

                        if (WorldGenerationHelper.IsCurrentRunDailyChallengeThatCountsAsStarted(worldGenerationDBRo))
                        {
                            SubmitDailyChallengeScore(isPending: false);
                        }
                    }
                    // A daily challenge is marked played once, when its absolute layer counter
                    // first exceeds 1.
                    if (!dailyChallengeMarkedPlayed && worldGenerationDBRo.GetIsDailyChallenge() && worldGenerationDBRo.GetAbsoluteLayerCounter() > 1)
                    {
                        dailyChallengeMarkedPlayed = true;
                        MarkDailyChallengeAsPlayed();
                    }
                }

                if (ShouldUpdatePlayerActivity())
                {
                    SetPlayerActivityUpdateTime();
                    UpdateAllPlayerActivity();
                }

                UpdateSentTooManyMaliciousBytes();

                UpdateSaveCharacterSheets();
                backendPlayerService.ProcessCachedData(false);

                // The counter and the backlog advance only after the frame has been fully built
                // and sent.
                ++currentSimFrameCounter;
                timeSinceLastUpdate -= 0.05f;
                ++numUpdatesThisFrame;
                totalUpdateTimeThisFrame += (float)simUpdateTimeStopwatch.ElapsedTotalSecondsNoRecPlay;

                ServerTimingTrace.EndSimFrame();
            }
        }

        /// <summary>
        /// Reports the party of the first connected client as having played the current challenge;
        /// with no connected client nothing is sent.
        /// </summary>
        private void MarkDailyChallengeAsPlayed()
        {
            Log.Info(LogGroups.Gameplay, $"Marking daily challenge as played");

            if (!worldState.GetWorldGenerationDBRo().TryGetCurrentDailyChallenge(out ActiveDailyChallenge.IReadonly activeDailyChallenge))
            {
                Log.Assert(LogGroups.Gameplay, false, $"Daily challenge mark as played attempted without a current daily challenge");
                return;
            }

            EntityHandle firstValidPlayerHandle = EntityHandle.InvalidEntity;
            foreach (var clientInfo in GetConnectedClients())
            {
                firstValidPlayerHandle = clientInfo.entHandle;
                break;
            }
            if (firstValidPlayerHandle.IsInvalid)
            {
                Log.Warning(LogGroups.Gameplay, $"No connected client was found when marking daily challenge as played.");
                return;
            }

            // Party members come from that client's unit in the world state and are copied into an
            // array for the request.
            IReadOnlyList<string> partyPlayerIds = worldState.GetUnitCombatDBRo().GetPartyMembers(firstValidPlayerHandle);
            var partyMemberIds = new string[partyPlayerIds.Count];
            for (var i = 0; i < partyPlayerIds.Count; i++)
            {
                partyMemberIds[i] = partyPlayerIds[i];
            }

            var requestData = new BackendChallengeService.SetDailyChallengeAsPlayedRequestData()
                              {
                                  partySize =  activeDailyChallenge.GetPartySize(),
                                  partyMemberPlayerIds = partyMemberIds,
                                  challengeRunId = worldState.GetStageRecordDBRo().GetStageRunId(),
                                  startDateUtc = activeDailyChallenge.GetStartDateUtc()
                              };
            backendChallengeService.SetDailyChallengeAsPlayed(requestData, delegate(RequestResult result)
            {
                Log.Info(LogGroups.Networking, $"Daily challenge for {string.Join(',', partyMemberIds)} marked as played result: {result.Success}");
            });
        }

        /// <summary>
        /// Sends a score for the party. isPending true takes the first dirty-disconnected client
        /// and false the first connected one, and the score is computed from that client's unit.
        /// Display names come from ClientInfo records and stay null for members who have none.
        /// </summary>
        private void SubmitDailyChallengeScore(bool isPending)
        {
            Log.Info(LogGroups.Gameplay, $"Submitting daily challenge score (isPending: {isPending})");

            if (!worldState.GetWorldGenerationDBRo().TryGetCurrentDailyChallenge(out ActiveDailyChallenge.IReadonly activeDailyChallenge))
            {
                Log.Assert(LogGroups.Gameplay, false, $"Daily challenge score submission attempted without a current daily challenge");
                return;
            }

            EntityHandle firstValidPlayerHandle = EntityHandle.InvalidEntity;
            // Remains -1 only if no client is found, and in that case nothing is sent.
            int score = -1;
            foreach (var clientInfo in isPending ? GetClientInfos(ClientInfo.StateFlag.DirtyDisconnected) : GetConnectedClients())
            {
                firstValidPlayerHandle = clientInfo.entHandle;
                score = DailyChallengeHelper.CalculateDailyChallengeScore(clientInfo.entHandle, worldState, assetLibrary);
                break;
            }
            if (firstValidPlayerHandle.IsInvalid)
            {
                Log.Warning(LogGroups.Gameplay, $"No client was found when submitting daily challenge score.");
                return;
            }
            IReadOnlyList<string> partyPlayerIds = worldState.GetUnitCombatDBRo().GetPartyMembers(firstValidPlayerHandle);
            var partyMemberIds = new string[partyPlayerIds.Count];
            var partyMemberCharacterDisplayNames = new string[partyPlayerIds.Count];
            for (var i = 0; i < partyPlayerIds.Count; i++)
            {
                partyMemberIds[i] = partyPlayerIds[i];
                // get the characterDisplayName from ClientInfo when not active.
                var disconnectedClientInfo = GetClientInfoFromPlayerId(partyMemberIds[i]);
                if (disconnectedClientInfo != null)
                {
                    partyMemberCharacterDisplayNames[i] = disconnectedClientInfo.characterDisplayName;
                }
            }

            var requestData = new BackendChallengeService.SaveDailyChallengeLeaderboardScoreRequestData
                              {
                                  isPending = isPending,
                                  partyId = associatedPartyId,
                                  partySize =  activeDailyChallenge.GetPartySize(),
                                  partyMemberPlayerIds = partyMemberIds,
                                  partyMemberCharacterDisplayNames = partyMemberCharacterDisplayNames,
                                  runPayloadJson = "",
                                  challengeRunId = worldState.GetStageRecordDBRo().GetStageRunId(),
                                  score = score,
                                  durationSeconds = worldState.GetStageRecordDBRo().GetSecondsSinceStageStartTime(),
                                  startDateUtc = activeDailyChallenge.GetStartDateUtc()
                              };
            backendChallengeService.SaveDailyChallengeLeaderboardScore(requestData, delegate(RequestResult result)
            {
                Log.Info(LogGroups.Networking, $"Daily challenge for {string.Join(',', partyMemberIds)} score ({score}) submission result: {result.Success}");
            });
        }

        /// <summary>
        /// Deletes the pending score at most once per server, and only in daily challenge runs.
        /// </summary>
        public void ClearDailyChallengePendingScoreIfNecessary()
        {
            if (worldState.GetWorldGenerationDBRo().GetIsDailyChallenge() is false || isPendingScoreCleared)
            {
                return;
            }

            isPendingScoreCleared = true;

            if (!worldState.GetWorldGenerationDBRo().TryGetCurrentDailyChallenge(out ActiveDailyChallenge.IReadonly activeDailyChallenge))
            {
                Log.Assert(LogGroups.Gameplay, false, $"Daily challenge pending score clear attempted without a current daily challenge");
                return;
            }

            Log.Info(LogGroups.Gameplay, "Clearing daily challenge pending score");

            var requestData = new BackendChallengeService.DeleteDailyChallengeScoreRequestData
                          {
                              startDateUtc = activeDailyChallenge.GetStartDateUtc(),
                              partySize =  activeDailyChallenge.GetPartySize(),
                              challengeRunId = worldState.GetStageRecordDBRo().GetStageRunId(),
                              isPending = true,
                          };
            backendChallengeService.DeleteDailyChallengeScore(requestData, delegate(RequestResult result)
            {
                Log.Info(LogGroups.Networking, $"Daily challenge pending score cleared result: {result.Success}");
            });
        }

        /// <summary>
        /// Only the first desync report from a connected client is recorded; later ones are ignored
        /// while desyncCommandFrame is non-negative. The reply echoes the reported frame.
        /// </summary>
        private void HandleClientDesync(uint clientId, ClientMessageDesync desyncMessage)
        {
            ClientInfo clientInfo = GetClientInfoFromClientId(clientId, ClientInfo.StateFlag.Connected);
            if (clientInfo == null || clientInfo.desyncCommandFrame >= 0)
                return;

            Log.Warning(LogGroups.Engine, $"Client {clientId} desynced on frame {desyncMessage.GetFrameDesync()}");

            string dumpState = "Not available in this build";

            clientInfo.desyncCommandFrame = desyncMessage.GetFrameDesync();
            specialMessagesToClients.Enqueue(new SpecialMessageToClient()
            {
                clientId = clientId,
                message = new ServerMessage(new ServerMessageDesyncReply(desyncMessage.GetFrameDesync(), dumpState))
            });
        }

        // queues the new WorldStateFrame for every connected client in a WorldStateFramePackage,
        // removing clients that have fallen too far behind in acknowledging frames
        private void SendNewWorldStateFrame(WorldStateFrame newWorldStateFrame)
        {
            // A pooled copy, because a lagging client is removed inside the loop.
            using var listScopedObject = GenericPools.GetList<ClientInfo>(out var connectedClientInfos, GetConnectedClients());
            Log.Assert(LogGroups.Networking, worldStateFrames.Back() == newWorldStateFrame);
            for (int i = 0; i < connectedClientInfos.Count; ++i)
            {
                ClientInfo clientInfo = connectedClientInfos[i];

                // Recomputed per frame: how many upcoming sim frames already hold real input from
                // this client.
                clientInfo.currentCommandFrameBufferSize = CalcCommandFrameBufferSizeForClient(clientInfo.entHandle);
                WorldStateFramePackage worldStateFramePackage = new WorldStateFramePackage(clientInfo.entHandle, clientInfo.mostRecentReceivedCommandFrame, clientInfo.currentCommandFrameBufferSize);
                worldStateFramePackage.SetLatencyTrackingInfo(serverLatencyTrackingId, clientInfo.mostRecentClientLatencyTrackingId);

                // Example: newest frame 950 and last ack 500 gives 450 unacked frames. With at
                // most 400 frames buffered, the client cannot be caught up and is removed dirty,
                // keeping its unit suspended.
                int numUnaqCommandFrames = worldStateFrames.Back().GetFrame() - clientInfo.mostRecentServerWorldStateFrameAckByClient;
                if (numUnaqCommandFrames > worldStateFrames.Size)      // client fell too far behind
                {
                    Log.Assert(LogGroups.Engine, numUnaqCommandFrames > worldStateFrames.Capacity);
                    RemoveUnit(clientInfo, evaluateCombatZoneTurnEnd: false, isCleanDisconnect: false, DisconnectReason.ClientFellBehind);
                }
                else
                {
                    // Frames go out strictly in sequence, and each package carries only the new
                    // frame.
                    Log.Assert(LogGroups.Networking, clientInfo.mostRecentServerWorldStateFrameSentToClient == newWorldStateFrame.GetFrame() - 1);
                    worldStateFramePackage.AddWorldStateFrame(newWorldStateFrame);
                    clientInfo.worldStateFramePackagesToSend.Enqueue(worldStateFramePackage);
                    clientInfo.mostRecentServerWorldStateFrameSentToClient = newWorldStateFrame.GetFrame();
                }
            }

            // We create server latency tracking times for all clients at once, rather than just when we 
            // send them a worldStateFramePackage because we want to be able to verify hashes without a circular buffer that is too large
            if (GetNumConnectedClients() > 0)
            {
                // Every package built above carries the id stored here, and the id then advances
                // for the next frame.
                serverLatencyTrackingBuffer.PushBack(new ServerLatencyTrackingTime { serverLatencyTrackingId = serverLatencyTrackingId, timeSent = serverLatencyStopwatch.ElapsedMilliseconds});
                ++serverLatencyTrackingId;
            }
        }

        /// <summary>
        /// The index counts from the oldest buffered frame; frames already dropped, or not yet
        /// produced, return null.
        /// </summary>
        private WorldStateFrame FindWorldStateFrame(int frame)
        {
            int firstFrame = worldStateFrames.IsEmpty ? 0 : worldStateFrames.Front().GetFrame();
            int index = frame - firstFrame;
            if (index < 0 || index >= worldStateFrames.Size)
            {
                return null;
            }

            Log.Assert(LogGroups.Engine, worldStateFrames[index].GetFrame() == frame);
            return worldStateFrames[index];
        }

        /// <summary>
        /// Example: at current frame 200, a client that sent frames 200 to 203 counts 4.
        /// Placeholder missing frames are not counted.
        /// </summary>
        private int CalcCommandFrameBufferSizeForClient(EntityHandle ownerEntHandle)
        {
            int count = 0;
            for (int i = FindSimFrameIndex(currentSimFrameCounter); i < simFrames.Size; ++i)
            {
                CommandFrame commandFrame = simFrames[i].FindCommandFrameForClient(ownerEntHandle);
                if (commandFrame != null && !commandFrame.IsTrulyMissing())
                {
                    ++count;
                }
            }
            return count;
        }

        /// <summary>
        /// The state filter tests bit 1 &lt;&lt; state against the flags, so a single call can
        /// accept several states.
        /// </summary>
        public ClientInfo GetClientInfoFromClientId(uint clientId, ClientInfo.StateFlag stateFlags)
        {
            Log.Assert(LogGroups.Networking, stateFlags != 0);

            ClientInfo clientInfo = GetClientInfoFromClientId(clientId);
            return clientInfo != null && ((1 << (int)clientInfo.state) & (int)stateFlags) != 0 ? clientInfo : null;
        }

        /// <summary>
        /// uint.MaxValue never matches, since it marks records without a transport connection.
        /// </summary>
        public ClientInfo GetClientInfoFromClientId(uint clientId)
        {
            if (clientId != uint.MaxValue)
            {
                for (int i = 0; i < clientInfos.Count; ++i)
                {
                    ClientInfo clientInfo = clientInfos[i];
                    if (clientInfo.clientId == clientId)
                    {
                        return clientInfo;
                    }
                }
            }
            return null;
        }

        public ClientInfo GetClientInfoFromPlayerId(string playerId, ClientInfo.StateFlag stateFlags)
        {
            Log.Assert(LogGroups.Networking, stateFlags != 0);

            ClientInfo clientInfo = GetClientInfoFromPlayerId(playerId);
            return clientInfo != null && ((1 << (int)clientInfo.state) & (int)stateFlags) != 0 ? clientInfo : null;
        }

        /// <summary>
        /// Matches the player id ignoring case and returns the first record found.
        /// </summary>
        public ClientInfo GetClientInfoFromPlayerId(string playerId)
        {
            for (int i = 0; i < clientInfos.Count; ++i)
            {
                ClientInfo clientInfo = clientInfos[i];
                if (clientInfo.playerId.Equals(playerId, StringComparison.OrdinalIgnoreCase))
                {
                    return clientInfo;
                }
            }
            return null;
        }

        public bool TryGetClientInfoFromEntHandle(EntityHandle playerEntHandle, ClientInfo.StateFlag stateFlags, out ClientInfo clientInfoFound, bool expectToFind = true)
        {
            Log.Assert(LogGroups.Networking, stateFlags != 0);

            if (TryGetClientInfoFromEntHandle(playerEntHandle, out clientInfoFound, expectToFind) && ((1 << (int)clientInfoFound.state) & (int)stateFlags) != 0)
            {
                return true;
            }
            clientInfoFound = null;
            return false;
        }

        /// <summary>
        /// An invalid handle finds nothing. expectToFind false silences the assert for callers that
        /// expect a miss.
        /// </summary>
        public bool TryGetClientInfoFromEntHandle(EntityHandle playerEntHandle, out ClientInfo clientInfoFound, bool expectToFind = true)
        {
            Log.Assert(LogGroups.Networking, playerEntHandle.IsValid);
            if (playerEntHandle.IsValid)
            {
                for (int i = 0; i < clientInfos.Count; ++i)
                {
                    ClientInfo clientInfo = clientInfos[i];
                    if (clientInfo.entHandle == playerEntHandle)
                    {
                        clientInfoFound = clientInfo;
                        return true;
                    }
                }
            }
            Log.Assert(LogGroups.Networking, !expectToFind);
            clientInfoFound = null;
            return false;
        }

        /// <summary>
        /// Lazy iterator that indexes into clientInfos. Removing clients during enumeration shifts
        /// entries, which is why removal loops copy it first.
        /// </summary>
        public IEnumerable<ClientInfo> GetClientInfos(ClientInfo.StateFlag stateFlags)
        {
            Log.Assert(LogGroups.Networking, stateFlags != 0);
            for (int i = 0; i < clientInfos.Count; i++)
            {
                ClientInfo clientInfo = clientInfos[i];
                if (((1 << (int)clientInfo.state) & (int)stateFlags) != 0)
                {
                    yield return clientInfo;
                }
            }
        }

        public IEnumerable<ClientInfo> GetConnectedClients()
        {
            return GetClientInfos(ClientInfo.StateFlag.Connected);
        }

        private int GetNumConnectedClients()
        {
            int count = 0;
            for (int i = 0; i < clientInfos.Count; ++i)
            {
                if (clientInfos[i].state == ClientInfo.State.Connected)
                {
                    ++count;
                }
            }
            return count;
        }

        public int GetNumConnectedOrConnectingClients()
        {
            int count = 0;
            for (int i = 0; i < clientInfos.Count; ++i)
            {
                ClientInfo clientInfo = clientInfos[i];
                if (clientInfo.state == ClientInfo.State.Connecting || clientInfo.state == ClientInfo.State.Connected)
                {
                    ++count;
                }
            }
            return count;
        }

        private int GetNumDisconnectedClients()
        {
            int count = 0;
            for (int i = 0; i < clientInfos.Count; ++i)
            {
                if (clientInfos[i].state == ClientInfo.State.DirtyDisconnected)
                {
                    ++count;
                }
            }
            return count;
        }

        /// <summary>
        /// Passes the request object's analytics configuration, if any, the deploy environment, and
        /// flags derived from IsCloudServer and offline mode.
        /// </summary>
        public void ConfigureAnalytics()
        {
            AnalyticsHelper.Configure(httpRequest?.GetAnalyticsConfigurationData(), IsCloudServer(), deployServer.GetEnvironmentConfig(), !IsCloudServer(), false, worldEngine.OfflineType != OfflineType.None);
        }

        /// <summary>
        /// Clears the party's active run, each recorded player's activity and the server's own
        /// activity. Called on entry to ShuttingDown and on the exception path of RequestShutdown.
        /// </summary>
        private void ClearAllActivity()
        {
            Log.Info(LogGroups.Networking, "Clearing all server activity");
            ClearPartyActiveRun(dueToInactivity: (shutdownReason == IDeployServer.ShutdownType.Inactivity));
            foreach (ClientInfo clientInfo in clientInfos)
            {
                ClearPlayerActivity(clientInfo);
            }
            ClearServerActivity();
        }

        public void SetAssociatedParty(string partyId)
        {
            Log.Info(LogGroups.Party, "Setting server associated party ID: " + partyId);
            associatedPartyId = partyId;
        }

        /// <summary>
        /// Returns the party's player and character ids, or an empty list if there is no party or
        /// the request fails. The backend callback completes the task source, which is awaited
        /// through RecPlayAwait with 5000.
        /// </summary>
        public async Task<List<WebSocketMessage.PlayerCharacter>> GetPlayerCharactersFromParty()
        {
            var playerCharacters = new List<WebSocketMessage.PlayerCharacter>();
            if (string.IsNullOrEmpty(associatedPartyId))
            {
                Log.Info(LogGroups.Party, "No associated party - GetPlayerCharactersFromParty skipped");
                return playerCharacters;
            }
            
            var tcs = new TaskCompletionSource<List<WebSocketMessage.PlayerCharacter>>();
            
            backendPartyService.GetParty(new BackendPartyService.PartyRequestData() { partyId = associatedPartyId }, delegate (RequestResult result, PartyWrapper partyWrapper)
            {
                if (result.Success 
                    && partyWrapper != null ) 
                {
                    foreach (var partyMember in partyWrapper.members)
                    {
                        playerCharacters.Add(new WebSocketMessage.PlayerCharacter()
                        {
                            playerId = partyMember.playerId,
                            characterId = partyMember.characterId
                        });
                    }
                }
                else
                {
                    Log.Info(LogGroups.Party, $"Failed to retrieve associated party {associatedPartyId} - {result.Error}");
                }
                tcs.SetResult(playerCharacters);
            });

            await tcs.Task.RecPlayAwait(5000);
            return tcs.Task.Result;       
        }

        /// <summary>
        /// Fetches the party and applies its member list and leader to each connected member's
        /// unit. A run server with no party adopts this one and records it as the party's active
        /// run.
        /// </summary>
        public void RefreshPartyMembership(string partyId)
        {
            if (string.IsNullOrEmpty(partyId))
            {
                Log.Info(LogGroups.Party, "No associated party - RefreshPartyMembership skipped");
                return;
            }

            backendPartyService.GetParty(new BackendPartyService.PartyRequestData() { partyId = partyId }, delegate (RequestResult result, PartyWrapper partyWrapper)
            {
                var playerCharacters = new List<WebSocketMessage.PlayerCharacter>();
                if (result.Success && partyWrapper != null)
                {
                    string leaderPlayerId = string.Empty;
                    using var listScopedObject = GenericPools.GetList<string>(out var partyPlayerIds);
                    foreach (var partyMember in partyWrapper.members)
                    {
                        partyPlayerIds.Add(partyMember.playerId);
                        if (partyMember.isLeader)
                        {
                            leaderPlayerId = partyMember.playerId;
                        }
                    }
                    foreach (var partyMember in partyWrapper.members)
                    {
                        // Members not connected here get no command; their units keep their
                        // earlier party data.
                        ClientInfo clientInfo = GetClientInfoFromPlayerId(partyMember.playerId, ClientInfo.StateFlag.Connected);
                        if (clientInfo != null)
                        {
                            var setPlayerPartyCommand = new WorldCommandSetPlayerParty(clientInfo.entHandle, partyId, leaderPlayerId, partyPlayerIds);
                            ResolveWorldCommand(setPlayerPartyCommand);

                            if (!deployServer.IsHub() && string.IsNullOrEmpty(associatedPartyId))
                            {
                                SetAssociatedParty(partyId);
                                SetPartyActiveRun(worldState.GetWorldGenerationDBRo().GetMaxPlayerCount());
                            }
                        }
                    }
                }
                else
                {
                    Log.Warning(LogGroups.Gameplay, "Failed to refresh party membership for party " + partyId + ".");
                }
            });
        }

        /// <summary>
        /// The max player count is applied to the world even without a party; only the backend
        /// record needs a party id.
        /// </summary>
        public void SetPartyActiveRun(int maxPlayerCount)
        {
            var maxPlayerCountCommand = new WorldCommandMaxPlayerCount(maxPlayerCount);
            ResolveWorldCommand(maxPlayerCountCommand);

            if (string.IsNullOrEmpty(associatedPartyId)) {
                Log.Info(LogGroups.Party, "No associated party - SetPartyActiveRun skipped");
                return;
            }
            Log.Info(LogGroups.Party,
                $"Setting partyId {associatedPartyId} active run to {deployServer.GetGameSessionId()} with max players of {maxPlayerCount}");

            var setPartyActiveRunData = new BackendPartyService.PartyRequestData() {
                partyId = associatedPartyId,
                gameSessionId = deployServer.GetGameSessionId(),
                maxPlayerCount = maxPlayerCount,
            };
            backendPartyService.SetPartyActiveRun(setPartyActiveRunData, 3, delegate (RequestResult result) {
                if (!result.Success) {
                    // note user could disconnect immediately after connecting, then this would be expected, so only log
                    Log.Warning(LogGroups.Party, "Failed to set party active run for party " + associatedPartyId);
                }
            });
        }

        /// <summary>
        /// Sends the delete only when a party is associated; failures are logged except in offline
        /// solo runs.
        /// </summary>
        public void ClearPartyActiveRun(bool dueToInactivity)
        {
            Log.Info(LogGroups.Party,
                $"Clearing partyId {associatedPartyId} active run {deployServer.GetGameSessionId()} (due to inactivity: {dueToInactivity})");

            if (!string.IsNullOrEmpty(associatedPartyId))
            {
                var clearPartyActiveRunData = new BackendPartyService.PartyRequestData()
                {
                    partyId = associatedPartyId,
                    gameSessionId = deployServer.GetGameSessionId(),
                    dueToInactivity = dueToInactivity
                };
                backendPartyService.DeletePartyActiveRun(clearPartyActiveRunData, 3, delegate (RequestResult result)
                {
                    if (!result.Success && !worldEngine.IsOfflineSoloRun)
                    {
                        // note user could disconnect immediately after connecting, then this would be expected, so only log
                        Log.Warning(LogGroups.Party, "Failed to clear party active run for party " + associatedPartyId);
                    }
                });
            }
        }

        private void UpdateAllPlayerActivity()
        {
            if (GetNumConnectedClients() > 0)
            {
                Log.Info(LogGroups.Networking, $"Updating player activity for {GetNumConnectedClients()} connected clients.");
                foreach (ClientInfo clientInfo in GetConnectedClients())
                {
                    SavePlayerActivity(clientInfo);
                }
            }
        }

        private void UpdateSentTooManyMaliciousBytes()
        {
            using var listScopedObject = GenericPools.GetList<ClientInfo>(out var connectedClientInfos, GetConnectedClients());
            for (int i = 0; i < connectedClientInfos.Count; ++i)
            {
                ClientInfo clientInfo = connectedClientInfos[i];
                // Once per sim frame: a client above 20 errors is removed dirty; otherwise its
                // count resets after 30 seconds' worth of frames, 30 times UpdateRateFixed,
                // without a new error.
                int numFramesSinceCurrentFrame = currentSimFrameCounter - clientInfo.lastMaliciousByteErrorSimFrame;
                int numFramesBeforeClearing = timeBeforeMaliciousByteErrorsClearedSecs * SimUpdateRate.UpdateRateFixed;

                if (clientInfo.numMaliciousByteErrors > maxNumMaliciousByteErrorsBeforeKicked)
                {
                    Log.Warning(LogGroups.Networking, "Removing unit because of malicious bytes [DDI] " + clientInfo.playerId);
                    RemoveUnit(clientInfo, evaluateCombatZoneTurnEnd: true, isCleanDisconnect: false, DisconnectReason.SentBadData);
                }
                else if (numFramesSinceCurrentFrame >= numFramesBeforeClearing)
                {
                    clientInfo.numMaliciousByteErrors = 0;
                }
            }
        }

        /// <summary>
        /// Records which server, session and character the player is on; the result is only logged.
        /// </summary>
        private void SavePlayerActivity(ClientInfo clientInfo)
        {
            var activity = new Activity
            {
                playerId = clientInfo.playerId,
                serverInstanceId = serverInstanceId,
                playerSessionId = clientInfo.playerSessionId,
                characterId = clientInfo.characterId,
                characterDisplayName = clientInfo.characterDisplayName,
                playerDisplayName = clientInfo.playerDisplayName
            };
            Log.Info(LogGroups.Networking, "Saving player activity - playerId: " + clientInfo.playerId + ", playerSessionId: " + clientInfo.playerSessionId);
            backendPlayerActivityService.SavePlayerActivity(new BackendPlayerService.PlayerRequestData { playerId = clientInfo.playerId }, activity, 3, delegate (RequestResult result)
            {
                Log.Info(LogGroups.Networking, "Save player activity " + (result.Success ? "success" : "failure") + " - playerId: " + clientInfo.playerId + ", playerSessionId: " + clientInfo.playerSessionId);
            });
        }

        private void ClearPlayerActivity(ClientInfo clientInfo)
        {
            Log.Info(LogGroups.Networking, "Clearing player activity - playerId: " + clientInfo.playerId + ", playerSessionId: " + clientInfo.playerSessionId);
            backendPlayerActivityService.ClearPlayerActivity(new BackendPlayerService.PlayerRequestData { playerId = clientInfo.playerId }, serverInstanceId, 3, delegate (RequestResult result)
            {
                Log.Info(LogGroups.Networking, "Clear player activity " + (result.Success ? "success" : "failure") + " - playerId: " + clientInfo.playerId + ", playerSessionId: " + clientInfo.playerSessionId);
            });
        }

        /// <summary>
        /// The defaults, an empty world type, seed 0 and no session id, are what the authenticated
        /// re-report in Update sends. A server version containing "unknown" turns reporting off.
        /// </summary>
        private void SaveServerActivity(string worldType = "", int seed = 0, string gameSessionId = "")
        {
            if (serverVersion.Contains("unknown"))
            {
                // server version not set - possible development environment where deploy server uses a dummy version
                return;
            }

            BackendGameServerService.ServerActivityRequestData activity = new BackendGameServerService.ServerActivityRequestData
            {
                hostInstanceId = deployServer.GetHostInstanceId(),
                localHostName = deployServer.GetLocalHostName(),
                serverInstanceId = serverInstanceId,
                worldType = worldType ?? string.Empty,
                seed = seed,
                gameSessionId = gameSessionId
            };
            backendGameServerService.SaveServerActivity(activity, 3, delegate (RequestResult result)
            {
                Log.Info(LogGroups.Networking, "Save server activity " + (result.Success ? "success" : "failure"));
            });
        }

        private void SetServerActivityState(BackendGameServerService.ServerActivityRequestData.ServerState state)
        {
            backendGameServerService.SaveServerActivityState(serverInstanceId, state, 3, delegate (RequestResult result)
            {
                // Expected when we transition states
                if (!result.Success)
                {
                    Log.Info(LogGroups.Networking, $"Failed to set server {serverInstanceId} to activity state {state}");
                }
            });
        }

        private void ClearServerActivity()
        {
            if (serverVersion.Contains("unknown"))
            {
                // server version not set - possible development environment where deploy server uses a dummy version
                return;
            }

            backendGameServerService.ClearServerActivity(new BackendGameServerService.ServerActivityRequestData { serverInstanceId = serverInstanceId }, 3, delegate (RequestResult result)
            {
                Log.Info(LogGroups.Networking, "Clear server activity " + (result.Success ? "success" : "failure"));
            });
        }

        /// <summary>
        /// Clears the backend save game of every player that has a ClientInfo, connected or not.
        /// </summary>
        private void ClearAllPlayerSaveGames()
        {
            foreach (ClientInfo clientInfo in clientInfos)
            {
                ClearSaveGame(clientInfo.playerId);
            }
        }

        public void ClearSaveGame(string playerId)
        {
            backendPlayerService.ClearPlayerSaveGame(new BackendPlayerService.PlayerSaveGameRequestData { playerId = playerId }, delegate (RequestResult result) 
            {
                Log.Info(LogGroups.Networking, $"Clear save game for {playerId}: {((result.Success) ? "success" : "failure")}");
            });
        }

        // bufferCommand = false for commands we need to ignore modifying the network state for
        private void ResolveWorldCommand(WorldCommand worldCommand, bool bufferCommand = true)
        {
            // Applies one server command at once, then buffers it for the next world-state frame
            // or only logs it. Afterwards, save enable, disable and debug-flag changes update
            // playerSaveEntries.
            using var a = new ProfilingUtils.Sample(nameof(ResolveWorldCommand));

            Log.Assert(LogGroups.Engine, ThreadUtil.IsCurrentlyInMainThread());
            // Clearing first leaves worldStateChanges holding exactly this command's results for
            // the caller to read.
            worldStateChanges.Clear();
            worldEngine.ResolveWorldCommand(worldCommand, worldState, worldStateChanges);
            if (bufferCommand)
            {
                bufferedServerWorldCommands.Add(worldCommand);
            }
            else
            {
                Log.Info(LogGroups.Engine, $"Command wasn't buffered: {worldCommand.GetType().Name}");
            }
            HandlePlayerSaveDataWorldStateChanges(worldStateChanges);
        }

        /// <summary>
        /// Waits for the player-data load, then fetches the sheet. On failure the client is removed
        /// cleanly with the backend's reason, and the callback still runs, with null.
        /// </summary>
        public async Task RequestCharacterSheet(ClientInfo clientInfo, Action<CharacterSheetWrapper> resultCallback)
        {
            // if data is not available when requested server will failed to create player record and player will be removed
            await playerDataIsLoadingTask.Task.RecPlayAwait(5000);
            backendPlayerService.GetCharacterSheet(new BackendPlayerService.PlayerRequestData() { playerId = clientInfo.playerId, characterId = clientInfo.characterId }, delegate (RequestResult result, CharacterSheetWrapper characterSheet, DisconnectReason reason)
            {
                if (!result.Success || characterSheet == null)
                {
                    characterSheet = null;
                    HandlePlayerCharacterDataRequestFailure(clientInfo, reason);
                }

                resultCallback(characterSheet);
            });
        }

        /// <summary>
        /// Same flow for player data, flagged as a hub request on hubs. The callback runs in both
        /// cases with whatever wrapper came back.
        /// </summary>
        public async Task RequestPlayerData(ClientInfo clientInfo, Action<PlayerDataWrapper> resultCallback)
        {
            // if data is not available when requested server will failed to create player record and player will be removed
            await playerDataIsLoadingTask.Task.RecPlayAwait(5000);
            backendPlayerService.GetPlayerData(new BackendPlayerService.PlayerRequestData() { playerId = clientInfo.playerId, isServerHubRequest = deployServer.IsHub() }, 1, delegate (RequestResult result, PlayerDataWrapper playerDataWrapper, DisconnectReason reason)
            {
                if (!result.Success || playerDataWrapper == null)
                {
                    HandlePlayerCharacterDataRequestFailure(clientInfo, reason);
                }

                resultCallback(playerDataWrapper);
            });
        }

        /// <summary>
        /// The character's own party id takes precedence over the server's; with neither, the
        /// callback gets null. Otherwise the callback receives the returned wrapper whatever the
        /// result.
        /// </summary>
        public async Task RequestPartyData(string characterPartyId, Action<PartyWrapper> resultCallback)
        {
            // if data is not available when requested server will failed to create player record and player will be removed
            await playerDataIsLoadingTask.Task.RecPlayAwait(5000);

            string partyId = !string.IsNullOrEmpty(characterPartyId) ? characterPartyId : associatedPartyId;
            if (string.IsNullOrEmpty(partyId))
            {
                Log.Info(LogGroups.Party, "Invalid party - RequestPartyData skipped");
                resultCallback(null);
                return;
            }

            backendPartyService.GetParty(new BackendPartyService.PartyRequestData() { partyId = partyId }, delegate (RequestResult _, PartyWrapper partyWrapper)
            {
                resultCallback(partyWrapper);
            });
        }

        /// <summary>
        /// Sends the player data and sheet to the backend; a failed result removes the client
        /// cleanly before the callback runs.
        /// </summary>
        public async Task BackendRequestApplyOfflineProgress(ClientInfo clientInfo, PlayerDataWrapper playerData, CharacterSheetWrapper characterSheet, Action<RequestResult, ApplyOfflineProgressWrapper> resultCallback)
        {
            // if data is not available when requested server will failed to create player record and player will be removed
            await playerDataIsLoadingTask.Task.RecPlayAwait(5000);

            var data = new BackendPlayerService.PlayerCharacterSaveRequestData
            {
                playerId = clientInfo.playerId,
                characterId = clientInfo.characterId,
                playerData = playerData,
                characterData = characterSheet
            };
            backendPlayerService.ApplyOfflineProgress(data, 1, delegate (RequestResult result, ApplyOfflineProgressWrapper applyOfflineWrapper)
            {
                if (!result.Success)
                {
                    HandlePlayerCharacterDataRequestFailure(clientInfo, DisconnectReason.BackendFailure);
                }

                resultCallback(result, applyOfflineWrapper);
            });
        }

        /// <summary>
        /// On success the new session count is queued to the client; on failure the client is
        /// removed cleanly. The callback runs either way.
        /// </summary>
        public void BackendRequestIncrementSessionCount(ClientInfo clientInfo, Action<RequestResult> resultCallback)
        {
            backendPlayerService.IncrementSessionCount(clientInfo.playerId, delegate (RequestResult result, OnlineSessionCountWrapper sessionCountWrapper)
            {
                if (result.Success)
                {                    
                    Log.Assert(LogGroups.Networking, !string.IsNullOrEmpty(sessionCountWrapper.playerId), "sessionCountWrapper.playerId is empty");
                    Log.Assert(LogGroups.Networking, sessionCountWrapper.playerId.Equals(clientInfo.playerId, StringComparison.OrdinalIgnoreCase), "sessionCountWrapper.playerId unexpected");                 
                    Log.Assert(LogGroups.Networking, sessionCountWrapper.sessionCount > 0, "sessionCountWrapper.sessionCount <= 0");

                    specialMessagesToClients.Enqueue(new SpecialMessageToClient()
                    {
                        clientId = clientInfo.clientId,
                        message = new ServerMessage(new ServerMessageOnlineSessionCount(sessionCountWrapper.playerId, sessionCountWrapper.sessionCount))
                    });
                }
                else
                {
                    HandlePlayerCharacterDataRequestFailure(clientInfo, DisconnectReason.BackendFailure);
                }
                resultCallback(result);
            });
        }

        /// <summary>
        /// Routes data-request failures to a clean removal with the given reason.
        /// </summary>
        private void HandlePlayerCharacterDataRequestFailure(ClientInfo clientInfo, DisconnectReason reason)
        {
            RemoveUnit(clientInfo, evaluateCombatZoneTurnEnd: false, isCleanDisconnect: true, reason);
        }

        // if characterSheet is null it will load a configured default character
        public void LoadCharacter(uint clientId, CharacterSheetWrapper characterSheet, PlayerDataWrapper playerDataWrapper)
        {
            // Loads a connecting client's saved data into its unit. Both records are upgraded,
            // refunds and reset values applied, default appearance and boosted XP granted, and
            // season changes handled; then a load command and an analytics reset are resolved.
            // Each step may add flags to saveComponent, which the load command carries.
            using var a = new ProfilingUtils.Sample(nameof(LoadCharacter));

            ClientInfo clientInfo = GetClientInfoFromClientId(clientId, ClientInfo.StateFlag.Connecting);
            if (clientInfo == null)
            {
                Log.Error(LogGroups.Networking, $"Failed to find ClientInfo for clientId {clientId}");
                return;
            }

            if (!worldState.GetUnitCombatDBRo().GetHasEntity(clientInfo.entHandle))
            {
                // this situation happened when player was removed (AFK) before character is loaded
                return;
            }
            
            SaveComponent saveComponent = SaveComponentHelper.saveComponentsNone;

            // A failed upgrade of either record removes the client with LoadCharacterFailed before
            // anything is loaded.
            if (!PlayerSaveMigrationHelper.UpgradePlayerData(playerDataWrapper, ref saveComponent, assetLibrary, out PlayerSaveMigrationHelper.SaveDataRefund oneTimeRefund))
            {
                Log.Warning(LogGroups.Networking, "Failed to upgrade player data [DDI] " + clientInfo.playerId);
                RemoveUnit(clientInfo, evaluateCombatZoneTurnEnd: false, isCleanDisconnect: true, DisconnectReason.LoadCharacterFailed);
                return;
            }

            // A refund produced by migration is granted through the store; on success its currency
            // is credited later, from the callback.
            if (oneTimeRefund != null)
            {
                UpdateOneTimeGrantRefund(clientInfo.entHandle, clientInfo.playerId, oneTimeRefund);
            }

            if (!PlayerSaveMigrationHelper.UpgradeCharacterSheet(characterSheet, ref saveComponent, assetLibrary))
            {
                Log.Warning(LogGroups.Networking, "Failed to upgrade character sheet [DDI] " + clientInfo.playerId);
                RemoveUnit(clientInfo, evaluateCombatZoneTurnEnd: false, isCleanDisconnect: true, DisconnectReason.LoadCharacterFailed);
                return;
            }

            PlayerSaveMigrationHelper.RestorePlayerResetValues(playerDataWrapper, characterSheet, ref saveComponent, assetLibrary);
            PlayerSaveMigrationHelper.SetDefaultCharacterAppearance(characterSheet, ref saveComponent, assetLibrary);
            BoostedXpHelper.GrantBoostedXp(playerDataWrapper, ref saveComponent, worldEngine.IsOfflineMode, worldState, assetLibrary);
            
            // Pending records are deleted on the backend without waiting for the result.
            if (characterSheet.pendingPlayerRecords.Length > 0)
            {
                backendPlayerService.DeletePendingCharacterPlayerRecords(new BackendPlayerService.PlayerRequestData() { playerId = characterSheet.playerId, characterId = characterSheet.characterId }, null);
            }

            SeasonHelper.HandleSeasonChange(clientInfo.entHandle, ref playerDataWrapper, ref characterSheet, ref saveComponent, worldEngine.IsOfflineMode, worldState, assetLibrary);
            
            var command = WorldCommandLoadCharacter.Create(clientInfo.entHandle, playerDataWrapper, characterSheet, saveComponent);
            ResolveWorldCommand(command);

            // Restarts the level timer from the duration stored in the sheet.
            var analyticsResetCommand = new WorldCommandAnalyticsReferenceResetLevelDuration(clientInfo.entHandle, characterSheet.AnalyticsReference.currentLevelDurationSeconds, DateTimeOffset.UtcNow.ToUnixTimeSeconds());
            ResolveWorldCommand(analyticsResetCommand);
        }

        private void HandlePlayerSaveDataWorldStateChanges(WorldStateChanges.IReadonly worldStateChanges)
        {
            // An enable change registers the unit's save hashes under its player, a disable change
            // drops the entry, and a debug-flag change marks an existing entry.
            foreach (WorldStateChange worldStateChange in worldStateChanges.WorldStateChangesListRo)
            {
                if (worldStateChange is WorldStateChangePlayerSaveEnable wsceSaveGameReady)
                {
                    if (TryGetClientInfoFromEntHandle(wsceSaveGameReady.saveHashes.GetPlayerEntHandle(), out ClientInfo clientInfo))
                    {
                        playerSaveEntries.AddEntry(clientInfo.playerId, clientInfo.characterId, wsceSaveGameReady.saveHashes);
                    }
                }
                else if (worldStateChange is WorldStateChangePlayerSaveDisable wsceSaveGameDisable)
                {
                    if (TryGetClientInfoFromEntHandle(wsceSaveGameDisable.unitEntHandle, out ClientInfo clientInfo, expectToFind: false))
                    {
                        playerSaveEntries.RemoveEntry(clientInfo.playerId);
                    }
                }
                else if (worldStateChange is WorldStateChangeSetPlayerSaveDebugFlag wsceSaveGameDebugFlag)
                {
                    if (playerSaveEntries.GetEntries().TryGetValue(wsceSaveGameDebugFlag.PlayerId, out PlayerSaveEntry playerSaveEntry))
                    {
                        playerSaveEntry.AddDebugSaveFlag(wsceSaveGameDebugFlag.SaveComponent);
                    }
                }
            }
        }

        /// <summary>
        /// Checks each entry's save timer; UpdateSim calls this once per sim frame.
        /// </summary>
        public void UpdateSaveCharacterSheets()
        {
            using var a = new ProfilingUtils.Sample(nameof(UpdateSaveCharacterSheets));
            foreach (PlayerSaveEntry playerSaveGameData in playerSaveEntries.GetEntries().Values)
            {
                if (playerSaveGameData.IsTimeToSave())
                {
                    SaveCharacterSheet(playerSaveGameData.PlayerId);
                }
            }
        }

        /// <summary>
        /// Returns a completed true task when there is no entry, or when the unit's client is
        /// neither connecting nor connected; otherwise returns the helper's task for the backend
        /// save.
        /// </summary>
        public Task<bool> SaveCharacterSheet(string playerId)
        {
            if (!playerSaveEntries.GetEntries().TryGetValue(playerId, out PlayerSaveEntry playerSaveEntry))
            {
                Log.Info(LogGroups.Networking, $"{nameof(SaveCharacterSheet)}: Save data not saved for player {playerId} because no {nameof(PlayerSaveEntry)} was found.  This will happen when the server failed to load the character sheet for this player.");
                return Task.FromResult(true);
            }

            // The save time is pushed forward before the client check, so the entry's interval
            // restarts even when the save is skipped.
            playerSaveEntry.UpdateTimeToSave();

            if (!TryGetClientInfoFromEntHandle(playerSaveEntry.UnitEntHandle, ClientInfo.StateFlag.Connecting | ClientInfo.StateFlag.Connected, out ClientInfo clientInfo, expectToFind: false))
            {
                // This can happen when someone closes their game on accident, then does a save (by having the app open), then reopens
                // The new connection is made (and is now clientInfo.playerId), but we're still running this on the old connection
                // which never got reconnected, so we should just ignore this
                Log.Assert(LogGroups.Networking, GetClientInfoFromPlayerId(playerId, ClientInfo.StateFlag.DirtyDisconnected) != null, "Player " + playerId + " is expected to be suspended, but it's not in the disconnected list");
                return Task.FromResult(true);
            }

            Log.Assert(LogGroups.Networking, clientInfo.playerId == playerSaveEntry.PlayerId);
            Log.Assert(LogGroups.Networking, clientInfo.characterId == playerSaveEntry.CharacterId);
            Log.Assert(LogGroups.Networking, clientInfo.entHandle == playerSaveEntry.UnitEntHandle);

            return CreatePlayerSaveDataHelper.SaveCharacterSheet(playerSaveEntry, backendPlayerService, worldState, assetLibrary);
        }

        /// <summary>
        /// The duration sent is the saved duration plus the time since the level timer last
        /// started.
        /// </summary>
        private void SaveAnalyticsReference(ClientInfo clientInfo)
        {
            if (clientInfo.entHandle.IsInvalid)
            {
                return;
            }
            UnitCombatDB.IReadonly unitCombatDBRo = worldState.GetUnitCombatDBRo();
            var data = new BackendPlayerService.PlayerRequestData { playerId = clientInfo.playerId, characterId = clientInfo.characterId };
            long currentLevelDurationSeconds = unitCombatDBRo.GetAnalyticsLevelSavedDurationSeconds(clientInfo.entHandle) + unitCombatDBRo.GetAnalyticsSecondsSinceLevelRunningStartTime(clientInfo.entHandle);
            backendPlayerService.SaveAnalyticsReference(data, currentLevelDurationSeconds);
        }

        /// <summary>
        /// A stage counts as ended when its objectives are registered complete or the stage is
        /// lost.
        /// </summary>
        private bool IsStageEnded()
        {
            return worldState.GetStageRecordDBRo().GetStageObjectivesRegisteredCompleted() || worldState.GetStageRecordDBRo().GetStageLost();
        }

        private bool IsSinglePlayerRun()
        {
            return WorldGenerationHelper.IsSinglePlayerRun(worldState.GetWorldGenerationDBRo());
        }

        /// <summary>
        /// A client version containing "editor", or "unknown" on either side, always matches;
        /// otherwise the versions are compared ignoring case.
        /// </summary>
        private bool VersionsMatch(string clientVersion, string serverVersion)
        {
            if (clientVersion.Contains("editor"))
            {
                // client version is only set to editor for dev back-end environment.
                return true;
            }

            if (serverVersion.Contains("unknown") || clientVersion.Contains("unknown"))
            {
                // version not set (development environment)
                return true;
            }

            return clientVersion.Equals(serverVersion, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Schedules a shutdown when CheckIfServerShouldShutdown says so and reports the server as
        /// shutting down. Once the schedule expires, requests a normal shutdown.
        /// </summary>
        private void CheckForShutdownCondition()
        {
            if (!IsShutdownScheduled())
            {
                int shutdownScheduledDelay;
                if (CheckIfServerShouldShutdown(out shutdownScheduledDelay))
                {
                    SetShutdownSchedule(shutdownScheduledDelay);
                    SetServerActivityState(BackendGameServerService.ServerActivityRequestData.ServerState.ShuttingDown);
                }
            }
            else if (IsShutdownSchedulePassed())
            {
                Log.Info(LogGroups.Networking, "WorldServer shutdown schedule has passed.");
                RequestShutdown(IDeployServer.ShutdownType.Normal);
            }
        }

        /// <summary>
        /// MinValue serves both as the no-schedule value and as the signal for a false return.
        /// </summary>
        public bool TryGetShutdownDateTimeUtc(out DateTime shutdownDateTimeUtc)
        {
            shutdownDateTimeUtc = IsShutdownScheduled() ? System.DateTimeOffset.FromUnixTimeSeconds(shutdownScheduledTimer.GetStopTimeInSecs()).DateTime : DateTime.MinValue;
            return shutdownDateTimeUtc != DateTime.MinValue;
        }

        private void SetShutdownSchedule(int delay)
        {
            shutdownScheduledTimer.Restart(delay);
        }

        private bool IsShutdownScheduled()
        {
            return shutdownScheduledTimer.IsRunning();
        }

        private void ClearShutdownSchedule()
        {
            shutdownScheduledTimer.Clear();
        }

        private bool IsShutdownSchedulePassed()
        {
            return shutdownScheduledTimer.IsExpired();
        }

        private bool IsShutdownTimerExpired()
        {
            return shutdownTimer.IsExpired();
        }

        private bool IsEmptyTimeExpired()
        {
            return lastPlayerRemovalTimer.IsExpired();
        }

        private bool IsShuttingDown()
        {
            return shutdownTimer.IsRunning();
        }

        /// <summary>
        /// Logs the reason and the health report, tells navigation, and hands off to the deploy
        /// server.
        /// </summary>
        private void Shutdown()
        {
            Log.Info(LogGroups.Networking, $"WorldServer shut down - reason: {shutdownReason}.");
            Log.Info(LogGroups.Networking, serverHealth.GetReport());

            worldEngine.GetNavigation().OnServerShutdown();

            deployServer.Shutdown();
        }

        /// <summary>
        /// An exception shutdown skips the grace period: the state becomes Terminated, activity is
        /// cleared and Shutdown runs immediately. Other reasons enter ShuttingDown, whose entry
        /// action starts the grace timer.
        /// </summary>
        public void RequestShutdown(IDeployServer.ShutdownType shutdownType)
        {
            // Don't become unresponsive because we get multiple shutdown requests
            if (IsShuttingDown())
            {
                return;
            }
            shutdownReason = shutdownType;
            
            Log.Info(LogGroups.Networking, $"A shutdown ({shutdownReason}) was requested - transitioning to shutdown flow");

            if (shutdownReason == IDeployServer.ShutdownType.Exception)
            {
                ChangeState(WorldServerState.Terminated);
                ClearAllActivity();
                Shutdown();
            }
            else
            {
                ChangeState(WorldServerState.ShuttingDown);
            }
        }

        private void SetPlayerActivityUpdateTime()
        {
            playerActivityUpdateTimer.Restart(playerActivityUpdateTimerDefault);
        }

        private bool ShouldUpdatePlayerActivity()
        {
            return playerActivityUpdateTimer.IsExpired();
        }

        /// <summary>
        /// Order of decisions: an empty local server shuts down with no delay. A cloud server past
        /// its uptime limit cycles with 900 seconds, or an emptied hub with 300, and both switch
        /// the state to Cycling. Otherwise servers with active clients, and hubs, stay up. A run
        /// with only dirty-disconnected clients gets 300 seconds, and an empty run gets 5.
        /// </summary>
        private bool CheckIfServerShouldShutdown(out int shutdownScheduledDelay)
        {
            if (GetNumConnectedOrConnectingClients() == 0 && serverType == ServerConfig.ServerType.Local)
            {
                shutdownScheduledDelay = 0;
                return true;
            }
            else if (serverType == ServerConfig.ServerType.Cloud)
            {
                if (uptimeBeforeCyclingTimer.IsExpired())
                {
                    Log.Info(LogGroups.Networking, $"Uptime cycling timer expired - setting shut down delay: {shutdownScheduledCyclingDelay}");
                    ChangeState(WorldServerState.Cycling);
                    shutdownScheduledDelay = shutdownScheduledCyclingDelay;
                    return true;
                }
                else if (IsEmptyTimeExpired())
                {
                    Log.Info(LogGroups.Networking, $"Empty time expired - setting shut down delay: {shutdownEmptyCyclingDelay}");
                    ChangeState(WorldServerState.Cycling);
                    shutdownScheduledDelay = shutdownEmptyCyclingDelay;
                    return true;
                }
            }

            // We still have connected clients leave them be
            if (GetNumConnectedOrConnectingClients() > 0 || deployServer.IsHub())
            {              
                shutdownScheduledDelay = 0;
                return false;
            }
            else if (GetNumDisconnectedClients() > 0)
            {
                // We are about to clean up a bunch of clients holding the server open, lets hurry up and close it
                Log.Info(LogGroups.Networking, $"WorldServer has {GetNumConnectedOrConnectingClients()} connected clients and {GetNumDisconnectedClients()} disconnected clients - setting shut down delay: {shutdownScheduledDisconnectedClientDelay}");
                shutdownScheduledDelay = shutdownScheduledDisconnectedClientDelay;
                return true;
            }
            else
            {
                Log.Info(LogGroups.Networking, $"No clients connected - setting shut down delay: {shutdownScheduledRunDefaultDelay}");
                shutdownScheduledDelay = shutdownScheduledRunDefaultDelay;
                return true;
            }
        }

        private void HandleServerCheat(ClientMessageCheat cheat, uint fromClientId)
        {
        }

        /// <summary>
        /// Acts only for a client with a unit whose player id matches the message. Any named season
        /// reward is granted first, then owned cosmetics are reloaded.
        /// </summary>
        private void HandleRefreshCosmeticsOwned(uint fromClientId, ClientMessageRefreshCosmeticsOwned message)
        {
            ClientInfo clientInfo = GetClientInfoFromClientId(fromClientId, ClientInfo.StateFlag.Connecting | ClientInfo.StateFlag.Connected);
            if (clientInfo == null || clientInfo.entHandle.IsInvalid)
            {
                return;
            }
            if (!clientInfo.playerId.Equals(message.GetPlayerId(), StringComparison.OrdinalIgnoreCase))
            {
                return;
            }

            // Grant any pending rewards now
            string seasonRewardDataId = message.GetSeasonRewardDataId();
            if (!string.IsNullOrEmpty(seasonRewardDataId))
            {
                UpdateSeasonRewards(clientInfo.entHandle, clientInfo.playerId, seasonRewardDataId);
            }

            RefreshCosmeticsOwned(clientInfo.entHandle, clientInfo.playerId);
        }

        /// <summary>
        /// Fetches player data and, if the unit still belongs to a client, loads its cosmetics and
        /// premium pass lists; a null list is skipped.
        /// </summary>
        private void RefreshCosmeticsOwned(EntityHandle playerHandle, string playerId)
        {
            BackendPlayerService.PlayerRequestData requestData = new BackendPlayerService.PlayerRequestData()
            {
                playerId = playerId,
            };

            backendPlayerService.GetPlayerData(requestData, 3, delegate (RequestResult result, PlayerDataWrapper playerDataWrapper, DisconnectReason reason)
            {
                if (result.Success && playerDataWrapper != null)
                {
                    if (TryGetClientInfoFromEntHandle(playerHandle, out var ci, expectToFind: false))
                    {
                        // Only update the cosmetics if the player is still in the server
                        if (playerDataWrapper.cosmeticItemIds != null)
                        {
                            ResolveWorldCommand(new WorldCommandLoadCosmeticsOwned(playerHandle, playerDataWrapper.cosmeticItemIds));
                        }
                        if(playerDataWrapper.battlePassItemIds != null)
                        {
                            ResolveWorldCommand(new WorldCommandLoadPremiumPassOwned(playerHandle, playerDataWrapper.battlePassItemIds));
                        }
                    }

                }
                else
                {
                    Log.Warning(LogGroups.Networking, $"HandleRefreshCosmeticsOwned: Failed to get cosmeticItemIds {result} {reason}");
                }
            });
        }

        /// <summary>
        /// async void: runs inside DataReceived up to its first await and finishes later. After the
        /// save, the client is looked up again by player id, since the connection may have changed
        /// meanwhile.
        /// </summary>
        private async void HandleClientRequestedFullSave(uint fromClientId, ClientMessageRequestFullSave message)
        {
            Log.Info(LogGroups.Networking, $"Player {message.GetPlayerId()} is requesting a full save.");

            ClientInfo clientInfo = GetClientInfoFromClientId(fromClientId, ClientInfo.StateFlag.Connected);
            if (clientInfo == null)
            {
                // This can happen when a player app crashed and the player app is entering the world again,
                // so ignore it.
                return;
            }

            // This can happen when a player closes their app, then reopens the app, so ignore it because
            // the new connection will act on this message.
            if (clientInfo.playerId != message.GetPlayerId())
            {
                return;
            }

            Task<bool> saveTask = SaveCharacterSheet(message.GetPlayerId());
            // Waits for the backend save through RecPlayAwait with 5000 before reading the result.
            await saveTask.RecPlayAwait(5000);
            bool saveResult = saveTask.Result;
            Log.Info(LogGroups.Networking, $"Player {message.GetPlayerId()} full save finished with success {saveResult}");

            clientInfo = GetClientInfoFromPlayerId(message.GetPlayerId(), ClientInfo.StateFlag.Connected);
            if (clientInfo == null)
            {
                Log.Info(LogGroups.Networking, $"Failed to notify {message.GetPlayerId()} that the full save finished. Can't find their clientInfo.");
                return;
            }

            specialMessagesToClients.Enqueue(new SpecialMessageToClient()
            {
                clientId = clientInfo.clientId,
                    message = new ServerMessage(new ServerMessageAcknowledgeFullSave(message.GetPlayerId(), true))
            });
        }

        private void HandleRefreshPartyMembership(ClientMessageRefreshPartyMembership message)
        {
            RefreshPartyMembership(message.GetPartyId());
        }

        /// <summary>
        /// Only the party leader, as recorded in the world state, may kick. After a backend success
        /// a run server removes the kicked unit if its player is dirty-disconnected or has no
        /// record; a connected kicked player keeps its unit. Party members with a record are then
        /// told, and the party is refreshed.
        /// </summary>
        private void HandleKickPartyMember(uint fromClientId, ClientMessageKickPartyMember message)
        {
            ClientInfo clientInfoSender = GetClientInfoFromClientId(fromClientId, ClientInfo.StateFlag.Connecting | ClientInfo.StateFlag.Connected);
            if (clientInfoSender == null || clientInfoSender.entHandle.IsInvalid || !clientInfoSender.playerId.Equals(worldState.GetUnitCombatDBRo().GetPartyLeaderId(clientInfoSender.entHandle), StringComparison.OrdinalIgnoreCase))
            {
                return;
            }

            string senderPartyId = worldState.GetUnitCombatDBRo().GetPartyId(clientInfoSender.entHandle);
            if (string.IsNullOrEmpty(senderPartyId))
            {
                return;
            }

            var data = new BackendPartyService.KickPartyMemberRequestData()
            {
                partyId = senderPartyId,
                partyLeaderPlayerId = clientInfoSender.playerId,
                playerId = message.GetPlayerIdToKick(),
                characterId = message.GetCharacterIdToKick()
            };
            backendPartyService.KickPartyMember(data, delegate (RequestResult result, PartyWrapper partyWrapper)
            {
                if (result.Success)
                {
                    if (!deployServer.IsHub())
                    {
                        EntityHandle removeEntHandle = worldState.GetUnitCombatDBRo().GetEntityHandleByPlayerId(message.GetPlayerIdToKick());
                        if (removeEntHandle.IsValid)
                        {
                            ClientInfo removeClientInfo = GetClientInfoFromPlayerId(message.GetPlayerIdToKick());
                            if (removeClientInfo != null && removeClientInfo.state == ClientInfo.State.DirtyDisconnected)
                            {
                                RemoveUnit(removeClientInfo, evaluateCombatZoneTurnEnd: false, isCleanDisconnect: true, DisconnectReason.PartyKick);
                            }
                            else if (removeClientInfo == null)
                            {
                                var removeCommand = new WorldCommandRemoveUnit(removeEntHandle, true);
                                ResolveWorldCommand(removeCommand);
                            }
                        }
                    }

                    foreach (var playerId in worldState.GetUnitCombatDBRo().GetPartyMembers(clientInfoSender.entHandle))
                    {
                        ClientInfo clientInfo = GetClientInfoFromPlayerId(playerId);
                        if (clientInfo != null)
                        {
                            specialMessagesToClients.Enqueue(new SpecialMessageToClient()
                            {
                                clientId = clientInfo.clientId,
                                message = new ServerMessage(new ServerMessageKickPartyMember(message.GetPlayerIdToKick()))
                            });
                        }
                    }

                    RefreshPartyMembership(senderPartyId);
                }
            });
        }

        /// <summary>
        /// Example: a party of three with one member dirty-disconnected counts 3 in the run and 1
        /// excluded, so the backend picks a new leader from the other two. A party of one never
        /// reassigns.
        /// </summary>
        private void HandlePartyLeaderReassignment(ClientInfo oldPartyLeaderClientInfo)
        {
            string partyId = worldState.GetUnitCombatDBRo().GetPartyId(oldPartyLeaderClientInfo.entHandle);
            IReadOnlyList<string> partyPlayerIds = worldState.GetUnitCombatDBRo().GetPartyMembers(oldPartyLeaderClientInfo.entHandle);

            var numPlayersInRun = 0;
            using var listScopedObject = GenericPools.GetList<string>(out var excludedPlayerIds);
            foreach (var playerId in partyPlayerIds)
            {
                numPlayersInRun++;
                var clientInfo = GetClientInfoFromPlayerId(playerId);
                if (clientInfo == null || clientInfo.state == ClientInfo.State.DirtyDisconnected)
                {
                    excludedPlayerIds.Add(playerId);
                }
            }

            // Don't reassign partyleader inside of single player runs, or if no player involved in the run is still connected
            if (numPlayersInRun > 1 && numPlayersInRun > excludedPlayerIds.Count)
            {
                AssignNewPartyLeader(partyId, excludedPlayerIds);
            }
        }

        /// <summary>
        /// Makes this client the only choice by excluding every other player unit in the run from
        /// the backend's pick.
        /// </summary>
        private void SetPlayerAsNewPartyLeader(ClientInfo newPartyLeaderClientInfo)
        {
            // The player already is the party leader
            if (worldState.GetUnitCombatDBRo().IsPartyLeader(newPartyLeaderClientInfo.entHandle)) 
            {
                return;
            }

            string partyId = worldState.GetUnitCombatDBRo().GetPartyId(newPartyLeaderClientInfo.entHandle);
            using var listScopedObject = GenericPools.GetList<string>(out var excludedPlayerIds);
            using var scopedListEntities = GenericPools.GetList<EntityHandle>(out var entityHandleResults);
            PlayerRecordHelper.FindEntityHandlesForPlayersInRun(worldState.GetUnitCombatDBRo(), entityHandleResults);
            foreach (var entHandle in entityHandleResults)
            {
                if (entHandle != newPartyLeaderClientInfo.entHandle)
                {
                    excludedPlayerIds.Add(worldState.GetUnitCombatDBRo().GetPlayerId(entHandle));
                }
            }
            AssignNewPartyLeader(partyId, excludedPlayerIds);
        }

        /// <summary>
        /// On success refreshes membership and tells each connecting or connected client to refresh
        /// its party view.
        /// </summary>
        private void AssignNewPartyLeader(string partyId, List<string> excludePlayerIds)
        {
            var data = new BackendPartyService.AssignNewPartyLeaderRequestData()
            {
                partyId = partyId,
                excludePlayerIds = excludePlayerIds.ToArray(),
            };
            backendPartyService.AssignNewPartyLeader(data, delegate (RequestResult result)
            {
                if (result.Success)
                {
                    RefreshPartyMembership(partyId);
                    foreach (ClientInfo clientInfo in GetClientInfos(ClientInfo.StateFlag.Connecting | ClientInfo.StateFlag.Connected))
                    {
                        specialMessagesToClients.Enqueue(new SpecialMessageToClient()
                        {
                            clientId = clientInfo.clientId,
                            message = new ServerMessage(new ServerMessagePartyRefresh())
                        });
                    }
                }
            });
        }

        /// <summary>
        /// Entry actions: Running sets the stage start time if none is active yet, since a restored
        /// save may carry one; Cycling reports cycling; ShuttingDown starts the grace timer, clears
        /// activity, and flushes network, health, analytics and warnings data.
        /// </summary>
        private void ChangeState(WorldServerState targetState)
        {
            Log.Assert(LogGroups.Gameflow, currentWorldServerState != targetState,
                $"Attempting to set WorldServer state while already active: {currentWorldServerState}");
            if (currentWorldServerState == targetState) {
                return;
            }
            
            currentWorldServerState = targetState;
            Log.Info(LogGroups.Gameflow, $"Changed current WorldServer state to: {currentWorldServerState}");
            
            if (currentWorldServerState is WorldServerState.Running &&
                !worldState.GetStageRecordDB().IsStageStartTimeActive())
            {
                var setStageStartedCommand = new WorldCommandSetStageStarted(DateTimeOffset.UtcNow.ToUnixTimeSeconds());
                ResolveWorldCommand(setStageStartedCommand);
            }
            else if (currentWorldServerState is WorldServerState.Cycling) 
            {
                SetServerActivityState(BackendGameServerService.ServerActivityRequestData.ServerState.Cycling);
            }
            else if (currentWorldServerState is WorldServerState.ShuttingDown)
            {
                shutdownTimer.Restart(shutdownDelay);
            
                ClearAllActivity();

                AnalyticsBytesTransmitted();
                SendServerHealthAnalytics();
                Analytics.Flush();
                Log.FlushCollectedWarnings();
            }
        }

        private bool ShouldFlushWarnings(WorldServerState state)
        {
            return state != WorldServerState.ShuttingDown && state != WorldServerState.Shutdown &&
                state != WorldServerState.Terminated;
        }

        /// <summary>
        /// Restarts the analytics flush interval at 10 seconds.
        /// </summary>
        private void StartAnalyticsFlushTimer()
        {
            analyticsFlushTimer.Restart(seconds: MaxSimUpdatesPerServerTick);
        }

        private bool HasAnalyticsFlushTimerExpired()
        {
            return analyticsFlushTimer.IsExpired();
        }

        private void StartCollectedWarningsFlushTimer()
        {
            collectedWarningsFlushTimer.Restart(seconds: 60);
        }

        private bool HasCollectedWarningsFlushTimerExpired()
        {
            return collectedWarningsFlushTimer.IsExpired();
        }

        private void StartServerHealthAnalyticsTimer()
        {
            serverHealthAnalyticsTimer.Restart(seconds: 60);
        }

        private bool HasServerHealthAnalyticsTimerExpired()
        {
            return serverHealthAnalyticsTimer.IsExpired();
        }

        private void StartActiveDailyChallengesTimer()
        {
            activeDailyChallengesTimer.Restart(seconds: 30);
        }

        private bool HasActiveDailyChallengesTimerExpired()
        {
            return activeDailyChallengesTimer.IsExpired();
        }

        private void UpdateDailyQuests()
        {
            foreach (ClientInfo clientInfo in GetConnectedClients())
            {
                UpdateDailyQuests(clientInfo.entHandle);
            }
        }

        /// <summary>
        /// Once daily quests are unlocked, shuffles a player's daily quests whenever the current
        /// offset day differs from the day they were last refreshed.
        /// </summary>
        private void UpdateDailyQuests(EntityHandle playerHandle)
        {
            if (DailyQuestsUnlocked(playerHandle))
            {
                int currentOffsetDayOfYear = QuestHelper.CurrentOffsetDayOfYearForDailyQuestRefresh(assetLibrary.GetOrLoadGlobalGameData(), 
                                                                                                    ref dailyQuestCurrentOffsetDayPrev);
                int dayDailyQuestsRefreshed = worldState.GetQuestDBRo().GetDailyQuestDayLastRefreshed(playerHandle);
                if (currentOffsetDayOfYear != dayDailyQuestsRefreshed)
                {
                    var shuffleQuestsCommand = new WorldCommandShuffleDailyQuests(playerHandle, currentOffsetDayOfYear);
                    ResolveWorldCommand(shuffleQuestsCommand);
                }
            }
        }
        
        /// <summary>
        /// Requires the logbook condition, when one is set, plus the unlock conditions of every
        /// daily quest set.
        /// </summary>
        private bool DailyQuestsUnlocked(EntityHandle playerHandle)
        {
            // Check logbook unlock requirements first, we will only be attempting to unlock the first daily quests/season items
            var logbookUnlockCondition = assetLibrary.GetOrLoadGlobalGameData().GetLogbookUnlockCondition();
            bool dailyQuestsUnlocked = logbookUnlockCondition == null || PlayerRecordQuerySystem.MakeConditionQuery(playerHandle, logbookUnlockCondition, worldEngine, worldState, assetLibrary);

            if (!dailyQuestsUnlocked)
            {
                return dailyQuestsUnlocked;
            }

            // Check meta progression unlock requirements
            foreach (QuestSetData questSetData in assetLibrary.GetDataList<QuestSetData>())
            {
                if (questSetData.Category == QuestSetCategory.Daily)
                {
                    dailyQuestsUnlocked &= QuestHelper.AreAllQuestRecordConditionsMet(playerHandle, questSetData.UnlockConditions, worldEngine, worldState, assetLibrary);
                }
            }

            return dailyQuestsUnlocked;
        }

        /// <summary>
        /// Compares the cached end date with the current UTC time and passes the result and the
        /// previous value by reference to the replay system before returning it.
        /// </summary>
        private bool HasDailyChallengeEnded()
        {
            var hasEnded = dailyChallengeEndDateUtc < DateTime.UtcNow;
            ReplayHelper.Replay.RecPlayDailyChallengeHasEnded(ref hasEnded, ref dailyChallengeHasEndedPrev);
            return hasEnded;
        }

        /// <summary>
        /// Hub only. When the timer has expired and the cached challenges have ended, restarts a
        /// 30-second timer and fetches new ones. Each fetched challenge becomes an
        /// ActiveDailyChallenge, and the whole list is resolved into the world.
        /// </summary>
        private void UpdateDailyChallenge()
        {
            if (!WorldGenerationHelper.IsCurrentWorldHub(worldState.GetWorldGenerationDBRo()))
            {
                return;
            }
            if (HasActiveDailyChallengesTimerExpired())
            {
                if (HasDailyChallengeEnded())
                {
                    StartActiveDailyChallengesTimer();
                    Log.Info(LogGroups.Networking, $"Server is getting daily challenges");
                    backendChallengeService.GetDailyChallenge(0, 3, delegate (RequestResult result, DailyChallengesWrapper dailyChallengesWrapper)
                                                                    {
                                                                        // A failed or empty fetch keeps the old end date, so
                                                                        // the next expiry of the 30-second timer retries.
                                                                        if (result.Success && dailyChallengesWrapper != null && dailyChallengesWrapper.dailyChallenges.Length > 0)
                                                                        {
                                                                            // The first challenge's end date is used as the end
                                                                            // of the whole set.
                                                                            dailyChallengeEndDateUtc = dailyChallengesWrapper.dailyChallenges[0].endDateUtc;
                                                                            Log.Info(LogGroups.Networking, $"Daily challenges end date set for: {dailyChallengeEndDateUtc}");
                                                                            var setActiveDailyChallenges = new List<ActiveDailyChallenge>();
                                                                            using var guidList = GenericPools.GetList<string>(out var stageMutatorGuids);
                                                                            using var classList = GenericPools.GetList<string>(out var characterClassGuids);
                                                                            using var trinketList = GenericPools.GetList<string>(out var trinketGuids);
                                                                            using var bookList = GenericPools.GetList<string>(out var bookGuids);
                                                                            foreach (var dailyChallenge in dailyChallengesWrapper.dailyChallenges)
                                                                            {
                                                                                stageMutatorGuids.Clear();
                                                                                characterClassGuids.Clear();
                                                                                trinketGuids.Clear();
                                                                                bookGuids.Clear();

                                                                                System.DateTimeOffset dailyChallengeStartDate = new System.DateTimeOffset(dailyChallenge.startDateUtc);
                                                                                System.DateTimeOffset dailyChallengeEndDate = new System.DateTimeOffset(dailyChallenge.endDateUtc);

                                                                                for (int i = 0; i < dailyChallenge.stageMutators.Length; i++)
                                                                                {
                                                                                    stageMutatorGuids.Add(dailyChallenge.stageMutators[i].guid);
                                                                                }

                                                                                for (int i = 0; i < dailyChallenge.characterClasses.Length; i++)
                                                                                {
                                                                                    characterClassGuids.Add(dailyChallenge.characterClasses[i].guid);
                                                                                    // A class without a trinket gets an empty string,
                                                                                    // keeping trinketGuids aligned one-to-one with
                                                                                    // characterClassGuids.
                                                                                    trinketGuids.Add(dailyChallenge.characterClasses[i].trinketGuid ?? string.Empty);
                                                                                }

                                                                                // sort the books by order, ascending
                                                                                Array.Sort(dailyChallenge.stageBooks, delegate (StageBookDaily i, StageBookDaily j) { return i.order.CompareTo(j.order); });

                                                                                for (int i = 0; i < dailyChallenge.stageBooks.Length; i++)
                                                                                {
                                                                                    bookGuids.Add(dailyChallenge.stageBooks[i].guid);
                                                                                }

                                                                                setActiveDailyChallenges.Add(new ActiveDailyChallenge(0,
                                                                                                                                        dailyChallenge.partySize,
                                                                                                                                        dailyChallengeStartDate.ToUnixTimeSeconds(),
                                                                                                                                        dailyChallengeEndDate.ToUnixTimeSeconds(),
                                                                                                                                        stageMutatorGuids,
                                                                                                                                        dailyChallenge.villain.guid,
                                                                                                                                        characterClassGuids,
                                                                                                                                        trinketGuids,
                                                                                                                                        bookGuids));
                                                                                Log.Info(LogGroups.Networking, $"Daily challenge found for party size {dailyChallenge.partySize} - seed: {dailyChallenge.seed}, mutators: {string.Join(',', stageMutatorGuids)}, classes: {string.Join(',', characterClassGuids)}, trinkets: {string.Join(',', trinketGuids)}, books: {string.Join(',', bookGuids)}, villain: {dailyChallenge.villain.guid}");
                                                                            }

                                                                            Log.Info(LogGroups.Networking, $"Server is caching daily challenges");
                                                                            var setActiveDailyChallengesCommand = new WorldCommandSetActiveDailyChallenges(setActiveDailyChallenges);
                                                                            ResolveWorldCommand(setActiveDailyChallengesCommand);
                                                                        }
                                                                        else
                                                                        {
                                                                            Log.Warning(LogGroups.Networking, $"Server failed to retrieve the daily challenges: {result.Error}");
                                                                        }
                                                                    });
                }
            }
        }

        /// <summary>
        /// For each connected player, compares the season slice that the global data says is
        /// current with the one on the unit.
        /// </summary>
        private void UpdateSeasons()
        {
            GlobalGameData globalGameData = assetLibrary.GetOrLoadGlobalGameData();

            string currentSeason = SeasonHelper.CurrentSeasonGuid(globalGameData);

            WorldGenerationDB.IReadonly worldGenerationDBRo = worldState.GetWorldGenerationDBRo();
            SeasonDB.IReadonly seasonDbRo = worldState.GetSeasonDBRo();

            bool isCurrentWorldHub = WorldGenerationHelper.IsCurrentWorldHub(worldGenerationDBRo);
            foreach (ClientInfo clientInfo in GetConnectedClients())
            {
                string currentSeasonSlice = SeasonHelper.CurrentSeasonSliceGuid(clientInfo.entHandle, globalGameData, seasonDbRo);
                UpdateCurrentSeasonSlice(clientInfo.entHandle, currentSeason, currentSeasonSlice, isCurrentWorldHub);
            }
        }

        /// <summary>
        /// Players whose season guid equals the literal checked first are skipped. A slice change
        /// is applied only on a hub, and a season mismatch is only logged.
        /// </summary>
        private void UpdateCurrentSeasonSlice(EntityHandle playerHandle, string currentSeason, string currentSeasonSlice, bool isCurrentWorldHub)
        {
            SeasonDB.IReadonly seasonDbRo = worldState.GetSeasonDBRo();
            string playerCurrentSeason = seasonDbRo.GetCurrentSeasonGuid(playerHandle);
            string playerCurrentSeasonSlice = seasonDbRo.GetCurrentSeasonSliceGuid(playerHandle);
            if (playerCurrentSeason == "FakeSeasonGuid")
            {
                return;
            }
            if (currentSeason != playerCurrentSeason)
            {
                // already creating a new character, and handling season transfer.
                Log.Error(LogGroups.Gameplay, "The client and server disagree about what season they're on. At this point, this should be impossible.");
            }
            if (currentSeasonSlice != playerCurrentSeasonSlice && isCurrentWorldHub)
            {
                var updateSeasonCommand = new WorldCommandUpdateSeason(playerHandle, currentSeason, currentSeasonSlice);
                ResolveWorldCommand(updateSeasonCommand);
            }
        }

        /// <summary>
        /// Grants a valid season reward through the store, with one grant in flight per player.
        /// Success acknowledges the reward in the world and reloads cosmetics; failure records the
        /// failed grant. Both happen only if the unit still belongs to a client.
        /// </summary>
        private void UpdateSeasonRewards(EntityHandle playerHandle, string playerId, string seasonRewardDataId)
        {
            if (playersResolvingBackendRewards.Contains(playerHandle))
            {
                return;
            }

            if (!SeasonHelper.IsSeasonRewardValidForPlayer(playerHandle, seasonRewardDataId, worldState, assetLibrary))
            {
                // Reward already collected, nothing to do here.
                return;
            }

            if (!SeasonHelper.TryGetSeasonDataWithReward(seasonRewardDataId, assetLibrary, out SeasonData seasonData))
            {
                Log.Warning(LogGroups.Networking, $"Failed granting season rewards for playerId {playerId} - No matching SeasonData for Reward: {seasonRewardDataId}");
                return;
            }

            PendingSeasonReward pendingReward = new PendingSeasonReward(seasonData.Guid, seasonRewardDataId);
            if (SeasonHelper.TryConstructGrantSeasonItemRequestForPendingReward(playerId, pendingReward, assetLibrary, out var grantRequest))
            {
                playersResolvingBackendRewards.Add(playerHandle);
                backendStoreService.GrantRewards(grantRequest, delegate(RequestResult result)
                {
                    playersResolvingBackendRewards.Remove(playerHandle);
                    if (result.Success)
                    {
                        if (TryGetClientInfoFromEntHandle(playerHandle, out ClientInfo ci, expectToFind: false))
                        {
                            var completePendingRewardCommand = new WorldCommandAcknowledgeSeasonReward(playerHandle, pendingReward.GetTransactionGuid(), pendingReward.GetSeasonRewardDataGuid());
                            ResolveWorldCommand(completePendingRewardCommand);

                            RefreshCosmeticsOwned(playerHandle, playerId);
                        }
                    }
                    else
                    {
                        Log.Info(LogGroups.Networking, $"Failed granting season rewards for playerId {playerId} - {result.Error}");

                        if (TryGetClientInfoFromEntHandle(playerHandle, out ClientInfo ci, expectToFind: false))
                        {
                            var completePendingRewardCommand = new WorldCommandPendingSeasonRewardGrantFailed(playerHandle, pendingReward.GetTransactionGuid());
                            ResolveWorldCommand(completePendingRewardCommand);
                        }
                    }
                });
            }
        }

        /// <summary>
        /// Fills in the player id and grants the refund items; on success credits any positive
        /// BonusXpScrip amount to the unit.
        /// </summary>
        private void UpdateOneTimeGrantRefund(EntityHandle playerHandle, string playerId, PlayerSaveMigrationHelper.SaveDataRefund oneTimeRefund)
        {
            oneTimeRefund.grantItems.playerId = playerId;
            backendStoreService.GrantRewards(oneTimeRefund.grantItems, delegate (RequestResult result)
            {
                if (result.Success)
                {
                    if (oneTimeRefund.currencyAmount > 0)
                    {
                        var refundCurrencyCommand = new WorldCommandRefundInventoryCurrency(playerHandle, CurrencyType.BonusXpScrip, oneTimeRefund.currencyAmount);
                        ResolveWorldCommand(refundCurrencyCommand);
                    }
                }
                else
                {
                    Log.Error(LogGroups.Networking, $"Failed granting one-time refund reward for playerId {playerId} currency: {oneTimeRefund.currencyAmount} - {result.Error}");
                }
            });
        }

        private void UpdatePendingQuestRewards()
        {
            QuestDB.IReadonly questDbRo = worldState.GetQuestDBRo();
            foreach (ClientInfo clientInfo in GetConnectedClients())
            {
                if (clientInfo.entHandle.IsValid && questDbRo.GetHasEntity(clientInfo.entHandle))
                {
                    UpdatePendingQuestRewards(clientInfo.entHandle, clientInfo.playerId, questDbRo);
                }
            }
        }

        /// <summary>
        /// Only the first pending reward is granted per call; the next one is picked up on a later
        /// tick, after this grant has finished and cleared the in-flight guard.
        /// </summary>
        private void UpdatePendingQuestRewards(EntityHandle playerHandle, string playerId, QuestDB.IReadonly questDbRo)
        {
            if (playersResolvingBackendRewards.Contains(playerHandle))
            {
                return;
            }

            IReadOnlyList<PendingQuestReward.IReadonly> pendingRewards = questDbRo.GetPendingQuestRewards(playerHandle);
            if (pendingRewards.Count == 0)
            {
                return;
            }

            PendingQuestReward.IReadonly pendingReward = pendingRewards[0];
            var grantRequest = new BackendStoreService.GrantItemsRequest
            {
                cosmeticItemIds = new string[] { pendingReward.GetCosmeticDataGuid() },
                playerId = playerId,
                grantId = pendingReward.GetTransactionGuid()
            };

            playersResolvingBackendRewards.Add(playerHandle);
            backendStoreService.GrantRewards(grantRequest, delegate (RequestResult result)
            {
                playersResolvingBackendRewards.Remove(playerHandle);
                if (result.Success)
                {
                    if (TryGetClientInfoFromEntHandle(playerHandle, out ClientInfo ci, expectToFind: false))
                    {
                        var completePendingRewardCommand = new WorldCommandAcknowledgePendingQuestReward(playerHandle, pendingReward.GetTransactionGuid(), pendingReward.GetCosmeticDataGuid());
                        ResolveWorldCommand(completePendingRewardCommand);

                        RefreshCosmeticsOwned(playerHandle, playerId);
                    }
                }
                else
                {
                    Log.Info(LogGroups.Networking, $"Failed granting quest reward for playerId {playerId} - {result.Error}");

                    if (TryGetClientInfoFromEntHandle(playerHandle, out ClientInfo ci, expectToFind: false))
                    {
                        var completePendingRewardCommand = new WorldCommandPendingQuestRewardGrantFailed(playerHandle, pendingReward.GetTransactionGuid());
                        ResolveWorldCommand(completePendingRewardCommand);
                    }
                }
            });
        }

        private void UpdateCosmeticVault()
        {
            CosmeticVaultDB.IReadonly cosmeticVaultDbRo = worldState.GetCosmeticVaultDBRo();
            foreach (ClientInfo clientInfo in GetConnectedClients())
            {
                if (cosmeticVaultDbRo.GetHasEntity(clientInfo.entHandle))
                {
                    UpdatePendingCosmeticVaultRewards(clientInfo.entHandle, clientInfo.playerId, cosmeticVaultDbRo);
                }
            }
        }

        /// <summary>
        /// The reward guid doubles as the grant id. A failed grant is only logged and stays pending
        /// for a later tick.
        /// </summary>
        private void UpdatePendingCosmeticVaultRewards(EntityHandle playerHandle, string playerId, CosmeticVaultDB.IReadonly cosmeticVaultDbRo)
        {
            if (playersResolvingBackendRewards.Contains(playerHandle))
            {
                return;
            }

            if (cosmeticVaultDbRo.TryGetPendingRewardGuid(playerHandle, out var cosmeticRewardGuid))
            {
                var grantRequest = new BackendStoreService.GrantItemsRequest
                {
                    cosmeticItemIds = new string[] { cosmeticRewardGuid },
                    playerId = playerId,
                    grantId = cosmeticRewardGuid
                };

                playersResolvingBackendRewards.Add(playerHandle);
                backendStoreService.GrantRewards(grantRequest, delegate (RequestResult result)
                {
                    playersResolvingBackendRewards.Remove(playerHandle);
                    if (result.Success)
                    {
                        if (TryGetClientInfoFromEntHandle(playerHandle, out ClientInfo ci, expectToFind: false))
                        {
                            var completePendingRewardCommand = new WorldCommandAcknowledgeCosmeticVaultReward(playerHandle, cosmeticRewardGuid);
                            ResolveWorldCommand(completePendingRewardCommand);

                            RefreshCosmeticsOwned(playerHandle, playerId);
                        }
                    }
                    else
                    {
                        Log.Warning(LogGroups.Networking, $"Failed granting quest reward for playerId {playerId} - {result.Error}");
                    }
                });
            }
        }

        private bool IsCloudServer()
        {
            return false;
        }

        /// <summary>
        /// Reports UDP byte totals at shutdown; the totals are cast to int, which the asserts
        /// expect to fit.
        /// </summary>
        private void AnalyticsBytesTransmitted()
        {
            WorldGenerationDB.IReadonly worldGenerationDBRo = worldState.GetWorldGenerationDBRo();
            StageRecordDB stageRecordDBRo = worldState.GetStageRecordDB();
            
            NetworkStats stats = deployServer.GetNetworkStats();
            Log.Assert(LogGroups.Analytics, stats.valid);
            Log.Assert(LogGroups.Analytics, stats.numUdpBytesSent <= Int32.MaxValue);
            Log.Assert(LogGroups.Analytics, stats.numUdpBytesReceived <= Int32.MaxValue);

            Analytics.Track(new AnalyticsEvent.BytesTransmittedEvent()
                {
                    isRanked = worldGenerationDBRo.GetIsRankedRun(),
                    difficultyTier = DifficultyHelper.GetTierLevel(
                        assetLibrary.GetOrLoadGlobalGameData(),
                        worldGenerationDBRo.GetRunDifficultyLevel()
                    ),
                    runType = WorldGenerationHelper.GetRunType(worldGenerationDBRo).ToString(),
                    stageGuid = worldGenerationDBRo.GetStageGuid(),
                    selectedOption = deployServer.IsHub() ? "hub" : "run",
                    duration = stageRecordDBRo.GetSecondsSinceStageStartTime(),
                    amount = (int)stats.numUdpBytesSent,
                    challengeRating = (int)stats.numUdpBytesReceived, // sent with challengeRating to avoid needing a new field for two small ints
                },
                worldEngine.AnalyticsIdentity,
                AnalyticsEvent.ProducerType.Server);
        }

        /// <summary>
        /// Records the latest input time on the server clock for the AFK check.
        /// </summary>
        private void UpdateAkfTracking(ClientInfo clientInfo, float currentTime)
        {
            clientInfo.lastInputTime = currentTime;
        }

        /// <summary>
        /// A pooled copy, because AFK clients are removed inside the loop.
        /// </summary>
        private void CheckClientAfk()
        {
            using var listScopedObject = GenericPools.GetList<ClientInfo>(out var connectedClientInfos, GetConnectedClients());
            for (int i = 0; i < connectedClientInfos.Count; ++i)
            {
                ClientInfo clientInfo = connectedClientInfos[i];
                if (IsClientAfk(clientInfo))
                {
                    RemoveUnit(clientInfo, true, false, DisconnectReason.Afk);
                }
            }
        }

        /// <summary>
        /// Example for a hub: input last seen at 1,000 seconds with the clock at 1,650 tests 1,000
        /// &lt; 1,050, so the client is AFK; run servers use 3,600 seconds. The result passes
        /// through the replay system.
        /// </summary>
        private bool IsClientAfk(ClientInfo clientInfo)
        {
            if (!IsCloudServer())
            {
                // AFK removal only applies on cloud servers.
                return false;
            }
            // AFK condition is adjusted by serverType hub or gameplay environment
            int clientAfkThreshold = deployServer.IsHub() ? ClientAfkThresholdHubSeconds : ClientAfkThresholdRunSeconds;
            bool isClientAfk = clientInfo.lastInputTime < timeSinceStartupStopwatch.ElapsedTotalSecondsNoRecPlay - clientAfkThreshold;
            ReplayHelper.Replay.RecPlayIsClientAfk(ref isClientAfk, ref isClientAfkPrev);
            return isClientAfk;
        }

        /// <summary>
        /// Leaves isRankedRun false when the parameter is absent or not a boolean.
        /// </summary>
        private void SetRunTypeStatus(GameParameter[] gameParameters)
        {
            GameParameter isRankedParam = gameParameters.GetParameter(GameParameterKey.IsRanked);
            if (isRankedParam != null &&
                bool.TryParse(isRankedParam.value, out bool isRanked))
            {
                isRankedRun = isRanked;
            }
        }

        /// <summary>
        /// Resets both save values, then reads them. A non-numeric id stays 0, and an id without a
        /// player id is logged as an error but kept.
        /// </summary>
        private void SetSaveGameId(GameParameter[] gameParameters)
        {
            saveGameId = 0;
            GameParameter saveGameIdParam = gameParameters.GetParameter(GameParameterKey.SaveGameId);
            if (saveGameIdParam != null && int.TryParse(saveGameIdParam.GetValue(), out int setSaveGameId))
            {
                saveGameId = setSaveGameId;
            }
            saveGamePlayerId = "";
            saveGameIdParam = gameParameters.GetParameter(GameParameterKey.SaveGamePlayerId);
            if (saveGameIdParam != null)
            {
                saveGamePlayerId = saveGameIdParam.GetValue();
            }

            if (saveGameId != 0 && string.IsNullOrEmpty(saveGamePlayerId))
            {
                Log.Error(LogGroups.Networking, $"There is a SaveGameId but no SaveGamePlayerId [DDI] saveGameId {saveGameId}");
            }

            if (saveGameId != 0)
            {
                Log.Info(LogGroups.Networking, $"Starting from save game: {saveGameId} (from player {saveGamePlayerId})");
            }
        }

        /// <summary>
        /// Without a party the wait is released at once. Otherwise each member's player data is
        /// requested; when all return stats, team difficulty is computed and the wait released. A
        /// member failure releases the wait early without computing difficulty.
        /// </summary>
        private void LoadPlayerDataAndCharacterSheets()
        {
            if (string.IsNullOrEmpty(associatedPartyId))
            {
                Log.Info(LogGroups.Party, "No associated party - LoadPlayerDataAndCharacterSheets skipped");
                playerDataIsLoadingTask.SetResult(true);
                return;
            }

            backendPartyService.GetParty(new BackendPartyService.PartyRequestData() { partyId = associatedPartyId }, delegate (RequestResult result, PartyWrapper partyWrapper)
            {
                if (result.Success && partyWrapper != null)
                {
                    var requestCount = 0;
                    if (partyWrapper.members.Length == 0)
                    {
                        playerDataIsLoadingTask.SetResult(true);
                        return;
                    }

                    var playerDataWrappers = new Dictionary<string, CachedPlayerDataWrapper>();
                    foreach (var partyMember in partyWrapper.members)
                    {
                        backendPlayerService.GetPlayerData(new BackendPlayerService.PlayerRequestData() { playerId = partyMember.playerId }, 1, delegate (RequestResult _, PlayerDataWrapper playerDataWrapper, DisconnectReason playerDataRequestDisconnectReason)
                        {
                            if (playerDataWrapper != null && !string.IsNullOrEmpty(playerDataWrapper.statsJson))
                            {
                                var cachedPlayerDataWrapper = new CachedPlayerDataWrapper
                                {
                                    isPartyLeader = partyMember.isLeader,
                                    data = playerDataWrapper,
                                    disconnectReason = playerDataRequestDisconnectReason
                                };
                                playerDataWrappers.Add(partyMember.playerId, cachedPlayerDataWrapper);

                                // Counted only on success, so difficulty is computed only when
                                // every member returned stats.
                                if (++requestCount == partyWrapper.members.Length)
                                {
                                    CalculateTeamRunDifficultyLevel(playerDataWrappers, partyWrapper.rankedModeDifficultyLevelOverride);
                                    playerDataIsLoadingTask.SetResult(true);
                                }
                            }
                            else
                            {
                                Log.Info(LogGroups.Party, $"Failed to retrieve player {partyMember.playerId}");
                                playerDataIsLoadingTask.TrySetResult(true);
                            }
                        });
                    }
                }
                else
                {
                    Log.Info(LogGroups.Party, $"Failed to retrieve associated party {associatedPartyId} - {result.Error}");
                    playerDataIsLoadingTask.SetResult(true);
                }
            });
        }

        /// <summary>
        /// The team level is the highest ranked-difficulty stat among members, using the stat
        /// chosen for this party size. Example: member stats 12 and 30 give 30.
        /// </summary>
        private void CalculateTeamRunDifficultyLevel(Dictionary<string, CachedPlayerDataWrapper> playerDataWrappers, int rankedModeOverride)
        {
            GlobalGameData globalGameData = assetLibrary.GetOrLoadGlobalGameData();
            WorldGenerationDB worldGenerationDB = worldState.GetWorldGenerationDB();
            string rankedDifficultyStatGuid = StatDataGuids.GetRankedDifficultyStat(playerDataWrappers.Count);
            var teamRunDifficultyLevel = 0;
            foreach (var key in playerDataWrappers)
            {
                if (key.Value.data != null)
                {
                    var stats = JsonSerializerShared.Deserialize<StatsWrapper>(key.Value.data.statsJson).stats;
                    for (var i = 0; i < stats.Length; i++)
                    {
                        Stat stat = stats[i];
                        if (stat.statDataGuid == rankedDifficultyStatGuid)
                        {
                            teamRunDifficultyLevel = Math.Max(teamRunDifficultyLevel, stat.value);
                            break;
                        }
                    }
                }
            }
            // The override replaces the team level only when it is below that level and at least
            // the starting threshold of the tier found for the given guid.
            if (DifficultyHelper.TryGetTierLevelByGuid(assetLibrary.GetOrLoadGlobalGameData(), "VWfNmM1H", out var rankedLevelTier3)
                && rankedModeOverride < teamRunDifficultyLevel
                && rankedModeOverride >= assetLibrary.GetOrLoadGlobalGameData().RankedDifficultyData.DifficultyLevelData[rankedLevelTier3].StartingThreshold)
            {
                // Debug override
                teamRunDifficultyLevel = rankedModeOverride;
            }
            // Unranked runs use the minimum level regardless of stats.
            if (!worldState.GetWorldGenerationDBRo().GetIsRankedRun())
            {
                teamRunDifficultyLevel = DifficultyHelper.GetMinDifficultyLevel(globalGameData);
            }

            worldState.GetWorldGenerationDB().SetRunDifficultyLevel(teamRunDifficultyLevel);
            // Run servers also add the mutators of the chosen tier to world generation.
            if (!deployServer.IsHub())
            {
                var difficultyTierData = DifficultyHelper.GetDifficultyTierData(globalGameData, teamRunDifficultyLevel, out var difficultyTierMutatorCount);
                foreach (var stageMutatorData in difficultyTierData.DifficultyTierMutators)
                {
                    worldGenerationDB.AddStageMutatorsGuid(stageMutatorData.Guid);
                }
            }
        }

        public void ReleaseExpiredWorldStateChangesFromPool()
        {
            worldEngine.WorldStateChangeFactory.ReleaseExpiredFromPool();
        }

        /// <summary>
        /// Milliseconds the network loop may block: about 22 at most, less when the next sim tick
        /// is due sooner. Example: 0.03 s accumulated leaves 0.02 s; adding 0.001 gives 0.021 s, so
        /// 21 ms. With 0.05 s or more accumulated it returns 0.
        /// </summary>
        public int FigureEnetWaitTime()
        {
            // eNet waits a little while before really doing anything async UDP send/receive, but
            // we want to be ready to accept data as soon as it comes in (and not handle when it's sent
            // in some later loop)

            float waitUpToTime = 0.0225f;    // maximum wait interval for ENETs event-loop

            // now account for the current tick is going to happen in less than waitUpToTime
            switch (currentWorldServerState) {

                case WorldServerState.Running:
                case WorldServerState.WaitingForFirstPlayer: 
                case WorldServerState.Cycling:

                    float timeUntilNextServerTick = Math.Max(0.0f, 0.05f - timeSinceLastUpdate);

                    if(timeUntilNextServerTick > 0)
                    {
                        // The extra millisecond lets the wait end just after the tick is due
                        // rather than just before it.
                        timeUntilNextServerTick += 0.001f;
                    }
                    
                    waitUpToTime = Math.Min(waitUpToTime, timeUntilNextServerTick);   

                break;
                
            }
            
            return (int)Math.Round(waitUpToTime * 1000);
        }

        /// <summary>
        /// Example: 0.13 s accumulated gives 2 frames due, reported as 1 behind. Under 0.05 s
        /// nothing is reported.
        /// </summary>
        private void ReportNumFramesBehind()
        {
            // Note, assumes main thread is the only one who calls Update
            // When we miss a tick (laggy server), we'll see a series of missed frames that
            // we will attempt to catch up on.
            int actualFramesBehind = (int)Math.Floor(timeSinceLastUpdate / 0.05f);
            int expectedFramesBehind = actualFramesBehind - 1;
            if (actualFramesBehind == 0)
            {
                return;
            }

            serverHealth.OnEmittingSimFrames(expectedFramesBehind);
        }

        /// <summary>
        /// Process values are cached until Refresh, so refreshing first makes WorkingSet64 current.
        /// </summary>
        private void SendServerHealthAnalytics()
        {
            currentProcess.Refresh();
            
            Analytics.Track(new AnalyticsEvent.ServerHealthEvent()
                            {
                                isRanked = worldState.GetWorldGenerationDBRo().GetIsRankedRun(),
                                difficultyTier = DifficultyHelper.GetTierLevel(
                                                                                assetLibrary.GetOrLoadGlobalGameData(), 
                                                                                worldState.GetWorldGenerationDBRo().GetRunDifficultyLevel()
                                                                                ),
                                runType = WorldGenerationHelper.GetRunType(worldState.GetWorldGenerationDBRo()).ToString(),
                                selectedOption = deployServer.GetHostInstanceId(),
                                duration = (long)timeSinceStartupStopwatch.ElapsedTotalSecondsNoRecPlay,
                                amount = serverHealth.NumTimesEmittedSimFrames,
                                value1 = serverHealth.GetNumTimesBehindBy(ServerHealth.Grade.A),
                                value2 = serverHealth.GetNumTimesBehindBy(ServerHealth.Grade.B),
                                value3 = serverHealth.GetNumTimesBehindBy(ServerHealth.Grade.B_Minus),
                                value4 = serverHealth.GetNumTimesBehindBy(ServerHealth.Grade.C),
                                maxPlayerCount = serverHealth.GetNumTimesBehindBy(ServerHealth.Grade.D),
                                challengeRating = serverHealth.GetNumTimesBehindBy(ServerHealth.Grade.D_Minus),
                                result = deployServer.IsHub(),
                                value5 = GetNumConnectedOrConnectingClients(),
                                option1 = currentProcess.WorkingSet64.ToString()
                            },
                            worldEngine.AnalyticsIdentity,
                            AnalyticsEvent.ProducerType.Server);
        }

        public void SetMaliciousBytesHandlerClientToBlame(uint setClientId)
        {
            maliciousBytesHandlerClientToBlame.SetClientToBlame(setClientId);
        }

        public void SetMaliciousBytesHandlerClientToBlame(EntityHandle setClientEntHandle)
        {
            maliciousBytesHandlerClientToBlame.SetClientToBlame(setClientEntHandle);
        }

        public void ClearMaliciousBytesHandlerClientToBlame()
        {
            maliciousBytesHandlerClientToBlame.ClearClientToBlame();
        }

        /// <summary>
        /// Charges an error to the client set as the one to blame: by client id when that id is
        /// non-negative, otherwise by entity handle. Returns false without counting when no client
        /// is set or found, and in the editor on every path.
        /// </summary>
        public bool HandleMaliciousBytesError(string errorMsg)
        {
            if (!maliciousBytesHandlerClientToBlame.HasClientToBlame())
            {
                Log.Error(LogGroups.Engine, $"Log.MaliciousBytesError called without a client to blame");
                return false;
            }

            ClientInfo clientInfoToBlame = null;
            if (maliciousBytesHandlerClientToBlame.ClientIdToBlame >= 0)
            {
                clientInfoToBlame = GetClientInfoFromClientId((uint)maliciousBytesHandlerClientToBlame.ClientIdToBlame);
            }
            else if (maliciousBytesHandlerClientToBlame.ClientEntHandleToBlame.IsValid)
            {
                clientInfoToBlame = TryGetClientInfoFromEntHandle(maliciousBytesHandlerClientToBlame.ClientEntHandleToBlame, out var ci) ? ci : null;
            }
            if (clientInfoToBlame == null)
            {
                Log.Warning(LogGroups.Engine, $"HandleMaliciousBytesError: No ClientInfo found for clientId {maliciousBytesHandlerClientToBlame.ClientIdToBlame} for error {errorMsg}");
                return false;
            }

            if (CoreUtilShared.IsEditor())
            {
                // only handle malicious bytes outside the editor
                return false;
            }

            // Record the malicious behavior towards our game server
            clientInfoToBlame.numMaliciousByteErrors++;
            // This frame is what lets UpdateSentTooManyMaliciousBytes reset the count after a
            // quiet period.
            clientInfoToBlame.lastMaliciousByteErrorSimFrame = currentSimFrameCounter;

            return true;
        }

        /// <summary>
        /// Checks a client's save request against the recorded hashes and, when the client's hash
        /// matches, stores the salted hash for that save id on the backend. Every rejection is
        /// answered with a reply naming its reason.
        /// </summary>
        private void HandleSetLatestSaveGame(uint clientId, ClientMessageSetLatestSaveGame message)
        {
            int potentialTargetHash = message.GetSaveGameHash();
            int targetSaveGameId = message.GetSaveGameId();

            ClientInfo clientInfo = GetClientInfoFromClientId(clientId, ClientInfo.StateFlag.Connected);
            if (clientInfo == null)
            {
                // A client that is not fully connected still gets a reply, addressed by its raw
                // client id.
                specialMessagesToClients.Enqueue(new SpecialMessageToClient()
                {
                    clientId = clientId,
                    message = new ServerMessage(new ServerMessageSetLatestSaveGameReply(potentialTargetHash, "Client isn't fully connected"))
                });
                return;
            }

            string playerId = clientInfo.playerId;

            if (deployServer.IsHub())
            {
                specialMessagesToClients.Enqueue(new SpecialMessageToClient()
                {
                    clientId = clientId,
                    message = new ServerMessage(new ServerMessageSetLatestSaveGameReply(potentialTargetHash, "Is in hub"))
                });
                return;
            }

            if (stageEndedHandled)
            {
                specialMessagesToClients.Enqueue(new SpecialMessageToClient()
                {
                    clientId = clientId,
                    message = new ServerMessage(new ServerMessageSetLatestSaveGameReply(potentialTargetHash, "Run is over"))
                });
                return;
            }

            PotentialSaveGameHash foundSaveGameHash = new PotentialSaveGameHash();

            // An empty buffer uses 0 as the base, and the bounds check below then rejects the
            // index.
            int firstPotentialSaveGameHashFrame = potentialSaveGameHashes.IsEmpty ? 0 : potentialSaveGameHashes.Front().frame;
            // Entries are 200 frames apart, so the index is the frame offset divided by 200.
            // Example: oldest entry at frame 400 and a request for frame 1000 gives index 3,
            // accepted only if that entry's frame is 1000.
            int potentialSaveGameHashesIndex = (message.GetFrame() - firstPotentialSaveGameHashFrame) / NumLatencyTrackingTimes;
            if (potentialSaveGameHashesIndex >= 0 && potentialSaveGameHashesIndex < potentialSaveGameHashes.Size && potentialSaveGameHashes[potentialSaveGameHashesIndex].frame == message.GetFrame())
            {
                foundSaveGameHash = potentialSaveGameHashes[potentialSaveGameHashesIndex];
            }

            // Before a player has saved their first save game, hashes are also stored at a
            // separate interval; look there when the main table has no match.
            if (!foundSaveGameHash.HasFrame() && !clientInfo.hasSavedFirstSaveGame)
            {
                // Searches the first-save buffer from its newest entry backwards.
                for (int i = potentialFirstSaveGameHashes.Size - 1; i >= 0; --i)
                {
                    if (potentialFirstSaveGameHashes[i].frame == message.GetFrame())
                    {
                        foundSaveGameHash = potentialFirstSaveGameHashes[i];
                        break;
                    }
                }
            }

            // A frame of 0 counts as not found.
            if (!foundSaveGameHash.HasFrame())
            {
                specialMessagesToClients.Enqueue(new SpecialMessageToClient()
                {
                    clientId = clientInfo.clientId,
                    message = new ServerMessage(new ServerMessageSetLatestSaveGameReply(potentialTargetHash, "Failed to find frame"))
                });
                return;
            }

            // The client's unsalted hash must equal the server's hash for that frame.
            if (foundSaveGameHash.hash != potentialTargetHash)
            {
                specialMessagesToClients.Enqueue(new SpecialMessageToClient()
                {
                    clientId = clientInfo.clientId,
                    message = new ServerMessage(new ServerMessageSetLatestSaveGameReply(potentialTargetHash, "Hash doesn't match"))
                });
                return;
            }

            int targetSaveGameSaltedHash = foundSaveGameHash.saltedHash;

            var saveGameData = new BackendPlayerService.PlayerSaveGameRequestData
            {
                playerId = playerId,
                saveGameId = targetSaveGameId,
                saveGameSaltedHash = targetSaveGameSaltedHash
            };
            backendPlayerService.SetPlayerSaveGame(saveGameData, delegate (RequestResult result)
            {
                // Looks the client up again by player id, since it may have reconnected or left
                // before the backend answered.
                clientInfo = GetClientInfoFromPlayerId(playerId, ClientInfo.StateFlag.Connected);
                if (clientInfo != null)
                {
                    string failureMessage = result.Success ? "" : "Failed to save game to backend";
                    specialMessagesToClients.Enqueue(new SpecialMessageToClient()
                    {
                        clientId = clientInfo.clientId,
                        message = new ServerMessage(new ServerMessageSetLatestSaveGameReply(targetSaveGameId, failureMessage))
                    });
                }
            });
            // Set as soon as the request goes out, not when it succeeds; from then on this client
            // no longer searches the first-save buffer.
            clientInfo.hasSavedFirstSaveGame = true;
        }

        public void SetSaveGameError(ClientInfo clientInfo, string errorMsg, DisconnectReason reason)
        {
            // Note, expected and sometimes expected, but will result in slower save game activity
            // because new characters will still need to be created on backend for the client to load
            if (reason == DisconnectReason.SaveGameHashMismatch)
            {
                Log.Warning(LogGroups.Networking, errorMsg);
            }
            else if (reason == DisconnectReason.SaveGameError || reason == DisconnectReason.LoadPlayerSaveFailed)
            {
                // This is a true error.
                Log.Error(LogGroups.Networking, errorMsg);
            }

            // Note, this sets a flag even in error cases (where we normally don't care about the error), because
            // we want the WaitingForFirstPlayer state to transition to Running so we can playtest some error
            // conditions (i.e. player copy/paste has an error and we want to be able to continue to debug that
            // broken save).
            RemoveUnit(clientInfo, false, true, reason);
            initialSaveGameWorldGenerationSucceeded = true;
        }

        /// <summary>
        /// Replaces the initial world with a saved state while still Initializing. Navigation is
        /// rebuilt for the saved chunks, saved start times are moved onto the current clock, and
        /// every player unit is suspended. Units of players outside the party are removed, and the
        /// loading client is attached to its saved unit.
        /// </summary>
        public void SetSaveGameWorldState(ClientInfo clientInfo, WorldState.IReadonly worldStateInitial, DateTime saveGameDateUtc, string saveGamePlayerId, PartyWrapper partyWrapper)
        {
            Log.Info(LogGroups.Networking, $"{nameof(SetSaveGameWorldState)} {saveGameId}");

            // Loading another player's save requires both the client's force flag and enabled
            // cheats.
            bool baseCaseForceSaveGame = clientInfo.forceSaveGame && CoreUtilShared.AreCheatsEnabled();
            Log.Assert(LogGroups.Networking, !initialSaveGameWorldGenerationSucceeded);
            Log.Assert(LogGroups.Networking, currentWorldServerState == WorldServerState.Initializing);
            Log.Assert(LogGroups.Networking, baseCaseForceSaveGame || clientInfo.playerId.Equals(saveGamePlayerId, StringComparison.OrdinalIgnoreCase));

            // setup the WorldState so parties can re-enter
            worldStateInitial.CopyTo(worldState, WorldState.CopyOptions.None);

            // Navigation is not stored in the save files.  Need to reload all of this data when a saved game is loaded.
            WorldBoardDB.IReadonly worldBoardDBRo = worldState.GetWorldBoardDBRo();
            WorldGenerationDB.IReadonly worldGenerationDBRo = worldState.GetWorldGenerationDBRo();
            ScriptableObjectDB.IReadonly scriptableObjectDBRo = worldState.GetScriptableObjectDBRo();
            WorldStateNavigation navigation = worldEngine.GetNavigation();
            UnitCombatDB unitCombatDB = worldState.GetUnitCombatDB();
            StageRecordDB stageRecordDB = worldState.GetStageRecordDB();
            navigation.OnServerGeneratingWorld();
            foreach (EntityHandle entityHandle in worldGenerationDBRo.GetActiveStageChunks())
            {
                if (scriptableObjectDBRo.TryGetGuid(entityHandle, out string chunkGuid) &&
                    assetLibrary.TryGetData(chunkGuid, out LansaLix.Ares.WorldGen.Chunk chunkData, false))
                {
                    // Only basic and bridge chunks get navigation meshes, and a mesh is enabled
                    // only if its chunk is unlocked.
                    if (chunkData.chunkType == ChunkType.Basic || chunkData.chunkType == ChunkType.Bridge)
                    {
                        FixedPointy.FixVec2 position = worldBoardDBRo.GetEntityPosition(entityHandle);
                        navigation.LoadNavMeshAsset(chunkData.Guid, entityHandle, position.ToFixVec3(), false);
                        if (worldGenerationDBRo.GetChunkIsUnlocked(entityHandle))
                        {
                            navigation.EnableNavMeshInstance(entityHandle, true);
                        }
                    }
                }
            }

            // update the game time to the server's time
            System.DateTimeOffset saveGameDateTime = new System.DateTimeOffset(saveGameDateUtc);
            // Both saved start times are re-based from the save date onto the current time.
            long currentTimeUtcSecs = DateTimeOffset.UtcNow.ToUnixTimeSeconds();

            if (unitCombatDB.IsBattleStartTimeActive())
            {
                unitCombatDB.SetBattleStartTimeFromSaveGame(saveGameDateTime.ToUnixTimeSeconds(), currentTimeUtcSecs);
            }

            if (stageRecordDB.IsStageStartTimeActive())
            {
                stageRecordDB.SetStageStartTimeFromSaveGame(saveGameDateTime.ToUnixTimeSeconds(), currentTimeUtcSecs);
            }

            // someone could be loading a save game from another player (copy / paste save games) on the cloud server
            // where we use /forcesavegame and socket stuff to do that for debugging prod issues
            if (baseCaseForceSaveGame)
            {
                EntityHandle saveGamePlayerEntityHandle = unitCombatDB.GetEntityHandleByPlayerId(saveGamePlayerId);
                unitCombatDB.SetPlayerIdCharacterId(saveGamePlayerEntityHandle, clientInfo.playerId, clientInfo.characterId);
            }

            using var listScopedObject = GenericPools.GetList<EntityHandle>(out var entityHandles);
            PlayerRecordHelper.FindEntityHandlesForPlayersInRun(unitCombatDB, entityHandles);
            foreach (EntityHandle unitEntityHandle in entityHandles)
            {
                // notify us to turn on the player save when the time comes, then run the SetupPlayerInSaveGame call when
                // it happens
                unitCombatDB.SetIsUnitSuspended(unitEntityHandle, true);
            }

            // With a single player unit there is nothing to prune.
            if (!baseCaseForceSaveGame && entityHandles.Count > 1)
            {
                // Except in the normal save game case (or the copy paste save game error case when forcing save game), remove players in the save game
                // which don't belong to this client.
                foreach (var entityHandle in entityHandles)
                {
                    var playerId = unitCombatDB.GetPlayerId(entityHandle);
                    if (!PartyMemberHelper.Contains(partyWrapper, playerId))
                    {
                        var clientInfoMissing = GetClientInfoFromPlayerId(playerId) != null;
                        Log.Assert(LogGroups.Networking, !clientInfoMissing, $"{nameof(SetSaveGameWorldState)}: Player isn't in party but is a clientInfo [DDI] {playerId}");
                        // A unit is removed only when its player has no ClientInfo and is not the
                        // client loading the save.
                        if (!clientInfoMissing)
                        {
                            // if the clientInfo doesn't exist it may be that we're loading a save game of ourselves, so we don't want to remove this check
                            var clientInfoFromSaveGame = (clientInfo.playerId.Equals(playerId, StringComparison.OrdinalIgnoreCase));
                            Log.Assert(LogGroups.Networking, !clientInfoFromSaveGame, $"{nameof(SetSaveGameWorldState)}: Player isn't in party but is creating the save game [DDI] {playerId}");
                            if (!clientInfoFromSaveGame)
                            {
                                // note, this creates a pending call for deletion at the end of ResolveWorldCommand
                                var setupCommand = new WorldCommandRemoveUnit(entityHandle, false);
                                ResolveWorldCommand(setupCommand, bufferCommand: false);
                            }
                        }
                    }
                }
            }

            // Attaches the loading client last, once the state it attaches to is final.
            SetupPlayerInSaveGame(clientInfo);

            initialSaveGameWorldGenerationSucceeded = true;
        }

        // note: ignoring clientInfo to define new unit state, since we get the entity handle
        // from the save file state, rather than reading the entityhandle from some memory
        // and using the PlayerID on that client
        public void SetupPlayerInSaveGame(ClientInfo clientInfo)
        {
            // Points the client at its unit in the restored state and registers fresh save hashes
            // for it; a forced save clears all those hashes.
            Log.Info(LogGroups.Networking, $"{nameof(SetupPlayerInSaveGame)} {clientInfo.playerId}");
            UnitCombatDB unitCombatDB = worldState.GetUnitCombatDB();
            Log.Assert(LogGroups.Networking, clientInfo.entHandle.IsInvalid);
            clientInfo.entHandle = unitCombatDB.GetEntityHandleByPlayerId(clientInfo.playerId);
            Log.Assert(LogGroups.Networking, clientInfo.entHandle.IsValid);
            PlayerSaveHashes playerSaveGameHashes = PlayerSaveHashes.CreateAndInitialize(clientInfo.entHandle, worldState, assetLibrary);
            playerSaveEntries.AddEntry(clientInfo.playerId, clientInfo.characterId, playerSaveGameHashes);
            if (clientInfo.forceSaveGame && CoreUtilShared.AreCheatsEnabled())
            {
                playerSaveGameHashes.ClearSaveHashes(SaveComponentHelper.saveComponentsAll);
            }
        }

        /// <summary>
        /// Delegates to the helper, adding the request object's anti-cheat parameters.
        /// </summary>
        public bool ApplyOfflineProgress(PlayerSaveFile playerSaveFileOfflineProgress, PlayerDataWrapper playerData, CharacterSheetWrapper characterSheet, long timeAdjustmentSecs)
        {
            return PlayerSaveApplyOfflineProgressHelper.ApplyOfflineProgress(playerSaveFileOfflineProgress, playerData, characterSheet, timeAdjustmentSecs, httpRequest.GetAntiCheatParams(), backendPlayerService, assetLibrary);
        }

        /// <summary>
        /// True while any ClientInfo, in any state, has not saved yet; an empty list gives false.
        /// </summary>
        private bool IsWaitingForAnyClientToSaveFirstSaveGame()
        {
            for (int i = 0; i < clientInfos.Count; ++i)
            {
                if (!clientInfos[i].hasSavedFirstSaveGame)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// A default value has frame 0 and zero hashes, which HasFrame and IsEmpty treat as absent.
        /// </summary>
        public struct PotentialSaveGameHash
        {
            public int frame;
            public int hash;
            public int saltedHash;

            public PotentialSaveGameHash(int setFrame, int setHash, int setSaltedHash)
            {
                frame = setFrame;
                hash = setHash;
                saltedHash = setSaltedHash;
            }

            public bool HasFrame()
            {
                return frame != 0;
            }

            public bool HasHash()
            {
                return hash != 0 && saltedHash != 0;
            }

            public bool IsEmpty()
            {
                return !HasFrame() && !HasHash();
            }
        }

        /// <summary>
        /// Per-member result cached by LoadPlayerDataAndCharacterSheets.
        /// </summary>
        public class CachedPlayerDataWrapper
        {
            public bool isPartyLeader;
            public PlayerDataWrapper data;
            public DisconnectReason? disconnectReason;
        }

        public class CachedCharacterSheetWrapper
        {
            public CharacterSheetWrapper data;
            public DisconnectReason? disconnectReason;
        }
    }
}
