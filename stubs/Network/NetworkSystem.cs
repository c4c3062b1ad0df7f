// Stand-in for the client's network layer (no world server here): the connection state the systems read, the backend services it holds, and the main-loop callbacks of its requests and the backend's answers. On entering a world it joins the stand-in world as the logged-in player, and while in it receives the server's world-state frames at the server's 20 Hz.
using LansaLix.Ares;
using LansaLix.Ares.Networking;
using LansaLix.EcsEventSystem;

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

            public override void Init(ClientApplicationState appState, GameState gameState)
            {
                network = appState.Network;
                events = appState.EventSystemState;
                worldClient = appState.WorldClient;
                playerAccount = appState.GetPlayerAccountRo();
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
            public BackendPlayerService PlayerService { get; }
            public NetworkManager NetworkManager { get; } = new NetworkManager();
            public DeferredCallbacks<Components> DeferredCallbacks { get; } = new DeferredCallbacks<Components>();
            /// <summary>
            /// The offline backend of an offline session; none while online.
            /// </summary>
            public MockDataControllerClientOffline MockDataControllerClientOffline { get; set; }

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
            EntityHandle handle = comps.worldClient.JoinWorld(comps.playerAccount.PlayerId, comps.playerAccount.CurrentCharacterId, comps.playerAccount.CurrentCharacterDisplayName);
            comps.network.LocalEntityHandle = handle;
            comps.network.LocalEntityHandleInWorld = handle;
            comps.network.CurrentGameSessionId = "hub";
            comps.network.FullySynced = true;
        }

        public override void Update(Components comps, GameState gameState)
        {
            if (gameState == GameState.World && comps.network.LocalEntityHandleInWorld.IsValid)
            {
                comps.worldClient.ReceiveServerWorldStateFrames(ReplaySystem.UnityTime.Time.deltaTime);
            }
            comps.network.DeferredCallbacks.InvokeAll(comps);
            BackendStore.DeliverAnswers();
        }
    }
}
