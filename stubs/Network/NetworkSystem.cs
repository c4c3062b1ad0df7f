// Stand-in for the client's network layer (no world server here): the connection state the systems read, the backend services it holds, and the main-loop callbacks of its requests and the backend's answers. On entering a world it joins the stand-in world as the logged-in player, whose character the server loads as the backend holds it and whose changed parts it saves back each frame, as the world server does, and while in it receives the server's world-state frames at the server's 20 Hz, with the end of the world's stage, raised once as the run's end. A game placement asked for leaves the world and enters the placed one: the hub, a new session of a run's first stage, or a session by its id, in the world its game parameters say (stage, ranked, daily); a party's placement places every member's client in the session. Online, the client brings the save of an offline solo run it played, which the server applies to what the backend holds, as the world server does, and sends to the backend before it loads the character; a refresh of the premium currency asks the backend; as the client joins, the backend counts its online session and the count reaches the client as the server's message. Offline, the session is an offline solo run: the offline backend serves the player's local save (with none it can read, a blank one it does not write), the player service goes to it through a local listener, and the session's local server saves the player's changed parts to it each frame.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using LansaLix.Ares;
using LansaLix.Ares.Networking;
using LansaLix.EcsEventSystem;
using LansaLix.ReplaySystem;
using LansaLix.SharedDataLoader;

namespace LansaLix
{
    public sealed class NetworkSystem : EcsSystem<NetworkSystem.Components>
    {
        public sealed class Components : EcsComponents
        {
            public State network;
            public EventSystemState events;
            public WorldClient worldClient;
            public IPlayerAccountSystemStateReadonly playerAccount;
            public OfflineModeSystem.State offline;
            public AssetLibrary assetLibrary;
            public GameFsmSystem.State gameFsm;

            public override void Init(ClientApplicationState appState, GameState gameState)
            {
                network = appState.Network;
                events = appState.EventSystemState;
                worldClient = appState.WorldClient;
                playerAccount = appState.GetPlayerAccountRo();
                offline = appState.OfflineMode;
                assetLibrary = appState.AssetLibrary;
                gameFsm = appState.GameFsm;
            }
        }

        public sealed class State : State.IReadonly
        {
            public EntityHandle LocalEntityHandle { get; set; }
            public EntityHandle LocalEntityHandleInWorld { get; set; }
            public bool FullySynced { get; set; }
            public string CurrentGameSessionId { get; set; } = string.Empty;
            public int PremiumCurrency { get; set; }
            public NetworkMode CurrentNetworkMode { get; set; }
            public ClientHttpRequests HttpRequest { get; }
            public BackendPartyService PartyService { get; }
            public BackendPlayerService PlayerService { get; set; }
            public NetworkManager NetworkManager { get; } = new NetworkManager();
            public DeferredCallbacks<Components> DeferredCallbacks { get; } = new DeferredCallbacks<Components>();
            /// <summary>
            /// The offline backend of an offline session; none while online.
            /// </summary>
            public MockDataControllerClientOffline MockDataControllerClientOffline { get; set; }
            /// <summary>
            /// What the session's server saves of the player to the backend (offline, the offline
            /// backend): the parts changed since the player joined.
            /// </summary>
            public PlayerSaveEntry PlayerSaveEntry { get; set; }
            /// <summary>
            /// The game session the client was placed in, entered as it next enters a world.
            /// </summary>
            public string PlacedGameSessionId { get; set; } = "hub";
            /// <summary>
            /// Whether the end of the world's stage was handled, as the world server marks it.
            /// </summary>
            public bool StageEndedHandled { get; set; }
            public EventHandlers<Components> EventHandlers { get; } = new EventHandlers<Components>(SystemId.NetworkSystem);

            public State()
            {
                HttpRequest = new ClientHttpRequests(new BackendHttpRequest());
                PartyService = new BackendPartyService(HttpRequest.Default);
                PlayerService = new BackendPlayerService(HttpRequest.Default);
            }

            public interface IReadonly
            {
                int PremiumCurrency { get; }
                NetworkMode CurrentNetworkMode { get; }
                EntityHandle LocalEntityHandle { get; }
                EntityHandle LocalEntityHandleInWorld { get; }
                bool FullySynced { get; }
            }
        }

        // the game sessions placed, with the game parameters their world starts with, as the fleet keeps them; any other is the hub
        private static readonly Dictionary<string, GameParameter[]> gameSessions = new Dictionary<string, GameParameter[]>();
        // the players the fleet placed in a game session, until their client takes the placement
        private static readonly Dictionary<string, string> playerPlacements = new Dictionary<string, string>();

        public override void Initialize(Components comps)
        {
            comps.network.EventHandlers.Subscribe<EventRequestGamePlacement>(comps.events, HandleEventRequestGamePlacement);
            comps.network.EventHandlers.Subscribe<EventRequestGamePlacementGameSessionId>(comps.events, HandleEventRequestGamePlacementGameSessionId);
            comps.network.EventHandlers.Subscribe<EventRefreshPremiumCurrency>(comps.events, HandleEventRefreshPremiumCurrency);
        }

        public override void Deinitialize(Components comps)
        {
            comps.network.EventHandlers.UnsubscribeAll(comps.events);
        }

        /// <summary>
        /// A party's placement places every member of the party, as the backend keeps it, in the
        /// game session; any other places the player asking.
        /// </summary>
        private static void HandleEventRequestGamePlacement(EventRequestGamePlacement ev, bool wasQueued, Components comps)
        {
            GameParameter[] parameters = ev.GameParameters.parameters;
            string world = parameters.GetParameter(GameParameterKey.World)?.GetValue() ?? "hub";
            string gameSessionId = world == "hub" ? "hub" : Guid.NewGuid().ToString("N");
            gameSessions[gameSessionId] = parameters;
            BackendStore.Parties.TryGetValue(parameters.GetParameter(GameParameterKey.PartyId)?.GetValue() ?? string.Empty, out PartyWrapper party);
            foreach (string playerId in party?.members.Select(member => member.playerId) ?? new[] { comps.playerAccount.PlayerId })
            {
                playerPlacements[playerId] = gameSessionId;
            }
        }

        private static void HandleEventRequestGamePlacementGameSessionId(EventRequestGamePlacementGameSessionId ev, bool wasQueued, Components comps)
        {
            Place(comps, ev.GameSessionId);
        }

        private static void Place(Components comps, string gameSessionId)
        {
            Log.Info(LogGroups.Networking, $"Placed in game session {gameSessionId}");
            comps.network.PlacedGameSessionId = gameSessionId;
            comps.gameFsm.RequestWorldChange();
        }

        public override void OnEnterState_WorldTransitionOut(Components comps, bool transitionInFailed)
        {
            comps.worldClient.LeaveWorld(comps.network.LocalEntityHandleInWorld);
            comps.network.LocalEntityHandleInWorld = EntityHandle.InvalidEntity;
            comps.network.FullySynced = false;
            comps.network.PlayerSaveEntry = null;
        }

        public override void OnEnterState_WorldTransitionIn(Components comps)
        {
            if (comps.offline.IsOfflineMode() && comps.network.MockDataControllerClientOffline == null)
            {
                StartOfflineBackend(comps);
            }
            comps.network.CurrentGameSessionId = comps.network.PlacedGameSessionId;
            // the world is generated from its game session's parameters, as the world server's start reads them
            GameParameter[] parameters = gameSessions.GetValueOrDefault(comps.network.PlacedGameSessionId, Array.Empty<GameParameter>());
            WorldGenerationDB worldGenerationDB = comps.worldClient.GetWorldState().GetWorldGenerationDB();
            worldGenerationDB.SetStageGuid(parameters.GetParameter(GameParameterKey.WorldStageOverride)?.GetValue() ?? WorldGenerationHelper.HubStageGuid);
            worldGenerationDB.SetIsRanked(bool.TryParse(parameters.GetParameter(GameParameterKey.IsRanked)?.GetValue(), out bool isRanked) && isRanked);
            worldGenerationDB.SetIsDailyChallenge(bool.TryParse(parameters.GetParameter(GameParameterKey.IsDailyChallenge)?.GetValue(), out bool isDailyChallenge) && isDailyChallenge);
            // its stage is a new one, not yet ended
            comps.worldClient.GetWorldState().GetStageRecordDB().SetStageObjectivesRegisteredCompleted(false);
            comps.worldClient.GetWorldState().GetStageRecordDB().SetStageLost(false);
            comps.network.StageEndedHandled = false;
            // a join that fails is logged with its cause as it fails, as the server's start logs a failed connect
            JoinWorld(comps).ContinueWith(join => Log.Error(LogGroups.Networking, $"Joining the world as player {comps.playerAccount.PlayerId} failed: {join.Exception.InnerException}"), TaskContinuationOptions.OnlyOnFaulted | TaskContinuationOptions.ExecuteSynchronously);
        }

        /// <summary>
        /// The server loads the player's character as the backend holds it (offline, the local save
        /// the offline backend serves; a player the backend does not know starts blank), after an
        /// offline solo run's progress is applied to it, with the premium currency of the player
        /// data; the world is entered once it has.
        /// </summary>
        private static async Task JoinWorld(Components comps)
        {
            bool joined = false;
            comps.gameFsm.prolongingGameStateTransition.AddWait(new WaitForPredicate(nameof(JoinWorld), a => joined));
            string playerId = comps.playerAccount.PlayerId;
            string characterId = comps.playerAccount.CurrentCharacterId;
            bool applyOfflineProgress = !comps.offline.IsOfflineMode() && comps.offline.WasOfflineSoloRun();
            PlayerSaveFile offlineSave = comps.network.MockDataControllerClientOffline?.PlayerSaveFile;
            (_, _, PlayerDataWrapper playerData, CharacterSheetWrapper characterSheet) = offlineSave != null ? (true, string.Empty, offlineSave.PlayerData, offlineSave.CharacterSheet)
                : await NetworkSystemHelper.DownloadPlayerSave(playerId, characterId, comps.network, OfflineModeSystem.State.maxTimeWaitForAuthenticationSecs).RecPlayAwait();
            playerData ??= new PlayerDataWrapper();
            characterSheet ??= new CharacterSheetWrapper { playerId = playerId, characterId = characterId };
            if (applyOfflineProgress)
            {
                ApplyOfflineProgress(comps, playerData, characterSheet);
            }
            EntityHandle handle = comps.worldClient.JoinWorld(playerId, characterId, comps.playerAccount.CurrentCharacterDisplayName, playerData, characterSheet, comps.assetLibrary);
            comps.network.LocalEntityHandle = handle;
            comps.network.LocalEntityHandleInWorld = handle;
            comps.network.PremiumCurrency = playerData.premiumCurrency;
            comps.network.FullySynced = true;
            comps.network.PlayerSaveEntry = new PlayerSaveEntry(playerId, characterId, PlayerSaveHashes.CreateAndInitialize(handle, comps.worldClient.GetWorldStateRo(), comps.assetLibrary));
            if (comps.offline.IsOfflineMode())
            {
                comps.events.AddEvent(EventOnRunConnected.Create());
            }
            else
            {
                // as the world server does for each client it connects: the backend counts the session, and the client is sent the count
                comps.network.PlayerService.IncrementSessionCount(playerId, (result, sessionCount) =>
                {
                    if (result.Success)
                    {
                        comps.network.NetworkManager.ReceiveServerMessage(new ServerMessage(new ServerMessageOnlineSessionCount(sessionCount.playerId, sessionCount.sessionCount)));
                    }
                });
            }
            joined = true;
        }

        /// <summary>
        /// The premium currency is asked of the backend again.
        /// </summary>
        private static void HandleEventRefreshPremiumCurrency(EventRefreshPremiumCurrency ev, bool wasQueued, Components comps)
        {
            comps.network.PlayerService.GetPlayerData(new BackendPlayerService.PlayerRequestData { playerId = comps.playerAccount.PlayerId }, 1, (result, playerData, _) =>
            {
                if (result.Success)
                {
                    comps.network.PremiumCurrency = playerData.premiumCurrency;
                    comps.events.AddEvent(EventOnPremiumCurrencyRefreshed.Create());
                }
            });
        }

        public override void Update(Components comps, GameState gameState)
        {
            if (gameState == GameState.World && comps.network.LocalEntityHandleInWorld.IsValid)
            {
                comps.worldClient.ReceiveServerWorldStateFrames(ReplaySystem.UnityTime.Time.deltaTime);
                // the end of the stage, read as the world server reads it, comes with its frames once
                StageRecordDB.IReadonly stageRecordDBRo = comps.worldClient.GetWorldStateRo().GetStageRecordDBRo();
                if (!comps.network.StageEndedHandled && (stageRecordDBRo.GetStageObjectivesRegisteredCompleted() || stageRecordDBRo.GetStageLost()))
                {
                    comps.network.StageEndedHandled = true;
                    comps.events.AddEvent(EventOnRunEnd.Create());
                }
                if (comps.network.PlayerSaveEntry != null)
                {
                    _ = CreatePlayerSaveDataHelper.SaveCharacterSheet(comps.network.PlayerSaveEntry, comps.network.PlayerService, comps.worldClient.GetWorldStateRo(), comps.assetLibrary);
                }
            }
            comps.network.EventHandlers.HandleEvents(comps.events, comps, false);
            if (playerPlacements.Remove(comps.playerAccount.PlayerId, out string placedGameSessionId))
            {
                Place(comps, placedGameSessionId);
            }
            comps.network.DeferredCallbacks.InvokeAll(comps);
            BackendStore.DeliverAnswers();
        }

        /// <summary>
        /// The offline backend serves the completed local save, written back to its file. With no
        /// readable one it serves a new one, kept in memory only: made up here, it is no progress of
        /// the player's character.
        /// </summary>
        private static void StartOfflineBackend(Components comps)
        {
            string playerId = comps.playerAccount.PlayerId;
            string characterId = comps.playerAccount.CurrentCharacterId;
            string savePath = null;
            if (OfflineModeSystemHelper.TryGetCompletedPlayerSaveFile(comps.offline, out PlayerSaveFile save, out _))
            {
                save.DeserializeDetails();
                savePath = comps.offline.GetPlayerSaveCompletedFilePath();
            }
            else
            {
                save = new PlayerSaveFile(new PlayerSaveFileHeader(playerId, characterId, OfflineType.OfflineSoloRun, 0, default, 0), new PlayerDataWrapper(),
                    new CharacterSheetWrapper { playerId = playerId, characterId = characterId }, new OfflineProgressReport());
            }
            var ports = new MockNetworkPorts();
            var listener = new HttpListenerLocal(ports);
            listener.Start();
            comps.network.MockDataControllerClientOffline = new MockDataControllerClientOffline(savePath, save);
            listener.AddController(comps.network.MockDataControllerClientOffline);
            comps.network.PlayerService = new BackendPlayerService(new LocalHttpRequest(ports));
            comps.network.CurrentNetworkMode = NetworkMode.OfflineSoloRun;
        }

        /// <summary>
        /// As the world server does: the offline solo run's progress is applied to what was loaded,
        /// which is sent to the backend.
        /// </summary>
        private static void ApplyOfflineProgress(Components comps, PlayerDataWrapper playerData, CharacterSheetWrapper characterSheet)
        {
            if (!PlayerSaveFile.TryDeserializeHeader(comps.offline.PlayerSaveWasOfflineBytes, out PlayerSaveFile save))
            {
                return;
            }
            save.DeserializeDetails();
            PlayerSaveApplyOfflineProgressHelper.ApplyOfflineProgress(save, playerData, characterSheet, 0, null, comps.network.PlayerService, comps.assetLibrary);
            var data = new BackendPlayerService.PlayerCharacterSaveRequestData
            {
                playerId = comps.playerAccount.PlayerId,
                characterId = comps.playerAccount.CurrentCharacterId,
                playerData = playerData,
                characterData = characterSheet,
            };
            comps.network.PlayerService.ApplyOfflineProgress(data, 1, (result, _) =>
                Log.Info(LogGroups.Networking, $"Offline progress of {data.playerId} applied: {result.Success}, progress report {string.Join(", ", save.ProgressReport.entries)}"));
        }
    }
}
