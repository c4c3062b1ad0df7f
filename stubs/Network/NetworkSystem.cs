// Stand-in for the client's network layer (no world server here): the connection state the systems read, the backend services it holds, and the main-loop callbacks of its requests and the backend's answers. On entering a world it joins the stand-in world as the logged-in player, and while in it receives one server world-state frame a frame. Online, the client brings the save of an offline solo run it played, which the server applies to the backend as it is. Offline, the session is an offline solo run: the offline backend serves the player's local save, the player service goes to it through a local listener, and the session's local server saves the player's changed parts to it each frame.
using System.IO;
using LansaLix.Ares;
using LansaLix.Ares.Networking;
using LansaLix.EcsEventSystem;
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

            public override void Init(ClientApplicationState appState, GameState gameState)
            {
                network = appState.Network;
                events = appState.EventSystemState;
                worldClient = appState.WorldClient;
                playerAccount = appState.GetPlayerAccountRo();
                offline = appState.OfflineMode;
                assetLibrary = appState.AssetLibrary;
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
            /// What the local server of an offline session saves of the player: the parts changed
            /// since the player joined.
            /// </summary>
            public PlayerSaveEntry OfflinePlayerSaveEntry { get; set; }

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

        public override void OnEnterState_WorldTransitionIn(Components comps)
        {
            if (comps.offline.IsOfflineMode() && comps.network.MockDataControllerClientOffline == null)
            {
                StartOfflineBackend(comps);
            }
            EntityHandle handle = comps.worldClient.JoinWorld(comps.playerAccount.PlayerId, comps.playerAccount.CurrentCharacterId, comps.playerAccount.CurrentCharacterDisplayName);
            comps.network.LocalEntityHandle = handle;
            comps.network.LocalEntityHandleInWorld = handle;
            comps.network.CurrentGameSessionId = "hub";
            comps.network.FullySynced = true;
            if (comps.offline.IsOfflineMode())
            {
                comps.network.OfflinePlayerSaveEntry = new PlayerSaveEntry(comps.playerAccount.PlayerId, comps.playerAccount.CurrentCharacterId,
                    PlayerSaveHashes.CreateAndInitialize(handle, comps.worldClient.GetWorldStateRo(), comps.assetLibrary));
                comps.events.AddEvent(EventOnRunConnected.Create());
            }
            else if (comps.offline.WasOfflineSoloRun())
            {
                ApplyOfflineProgress(comps);
            }
        }

        public override void Update(Components comps, GameState gameState)
        {
            if (gameState == GameState.World && comps.network.LocalEntityHandleInWorld.IsValid)
            {
                comps.worldClient.ReceiveServerWorldStateFrame();
                if (comps.network.OfflinePlayerSaveEntry != null)
                {
                    _ = CreatePlayerSaveDataHelper.SaveCharacterSheet(comps.network.OfflinePlayerSaveEntry, comps.network.PlayerService, comps.worldClient.GetWorldStateRo(), comps.assetLibrary);
                }
            }
            comps.network.DeferredCallbacks.InvokeAll(comps);
            BackendStore.DeliverAnswers();
        }

        /// <summary>
        /// The offline backend serves the completed local save, or a new one when there is none.
        /// </summary>
        private static void StartOfflineBackend(Components comps)
        {
            string playerId = comps.playerAccount.PlayerId;
            string characterId = comps.playerAccount.CurrentCharacterId;
            if (OfflineModeSystemHelper.TryGetCompletedPlayerSaveFile(comps.offline, out PlayerSaveFile save, out _))
            {
                save.DeserializeDetails();
            }
            else
            {
                save = new PlayerSaveFile(new PlayerSaveFileHeader(playerId, characterId, OfflineType.OfflineSoloRun, 0, default, 0), new PlayerDataWrapper(),
                    new CharacterSheetWrapper { playerId = playerId, characterId = characterId }, new OfflineProgressReport());
                Directory.CreateDirectory(OfflineModeSystem.GetFullSaveDir());
            }
            var ports = new MockNetworkPorts();
            var listener = new HttpListenerLocal(ports);
            listener.Start();
            comps.network.MockDataControllerClientOffline = new MockDataControllerClientOffline(comps.offline.GetPlayerSaveCompletedFilePath(), save);
            listener.AddController(comps.network.MockDataControllerClientOffline);
            comps.network.PlayerService = new BackendPlayerService(new LocalHttpRequest(ports));
            comps.network.CurrentNetworkMode = NetworkMode.OfflineSoloRun;
        }

        private static void ApplyOfflineProgress(Components comps)
        {
            if (!PlayerSaveFile.TryDeserializeHeader(comps.offline.PlayerSaveWasOfflineBytes, out PlayerSaveFile save))
            {
                return;
            }
            save.DeserializeDetails();
            var data = new BackendPlayerService.PlayerCharacterSaveRequestData
            {
                playerId = comps.playerAccount.PlayerId,
                characterId = comps.playerAccount.CurrentCharacterId,
                playerData = save.PlayerData,
                characterData = save.CharacterSheet,
            };
            comps.network.PlayerService.ApplyOfflineProgress(data, 1, (result, _) =>
                Log.Info(LogGroups.Networking, $"Offline progress of {data.playerId} applied: {result.Success}, progress report {string.Join(", ", save.ProgressReport.entries)}"));
        }
    }
}
