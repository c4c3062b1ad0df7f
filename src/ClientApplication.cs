using System;
using System.IO;
using LansaLix.Ares;
using LansaLix.AudioSystem.State;
using LansaLix.EcsEventSystem;
using LansaLix.Loading;
using LansaLix.SharedDataLoader;
using UnityEngine;

namespace LansaLix
{
    /// <summary>
    /// The client's start: the component the engine calls. It creates the application state, binds
    /// it for scene objects, and creates the systems and starts them; destroyed, it stops them. Each frame it updates every system with the current state,
    /// then moves the game-state machine, calling the systems' state hooks when it enters a state,
    /// and ends the frame's events. The client heads for the world once started. The authored data is read
    /// from dataFolder. The settings the systems read as they start are given first: offline (the platform
    /// reports no internet connection), forceOffline (the client config forces offline) and serverType.
    /// </summary>
    public sealed class ClientApplication : MonoBehaviour
    {
        public string playerId = string.Empty;
        public string playerDisplayName = string.Empty;
        public string characterId = string.Empty;
        public string characterDisplayName = string.Empty;
        public string dataFolder = Path.Combine(AppContext.BaseDirectory, "data");
        public bool offline;
        public bool forceOffline;
        public ServerConfig.ServerType serverType = ServerConfig.ServerType.Local;

        public ClientApplicationState AppState { get; private set; }

        private EcsSystem[] systems;
        private readonly LoadingWaitList.Components waitComps = new LoadingWaitList.Components();

        private void Start()
        {
            AppState = new ClientApplicationState(new AssetLibrary(dataFolder));
            AppState.Platform.onlineStatus = offline ? OnlineStatus.Offline : OnlineStatus.Online;
            AppState.ClientConfig.forceOffline = forceOffline;
            AppState.ClientConfig.serverType = serverType;
            AppState.ResourceRegistry.RegisterResourceInstance<VisualEffectsSystemData>("VisualEffectsSystemData", transform);
            gameObject.AddComponent<ApplicationBinding>().Bind(new AudioRequestStandIn());
            gameObject.AddComponent<UnityMainThreadRunner>();
            waitComps.appState = AppState;
            systems = new EcsSystem[] { new NetworkSystem(), new RunSimSystem(), new PartySystem(), new OfflineModeSystem(), new ScreenSystem(), new SceneSystem(), new CreateUnityEntitiesSystem(), new VisualEffectsSystem() };
            AppState.PlayerAccount.LogIn(playerId, playerDisplayName, characterId, characterDisplayName);
            GameState gameState = AppState.GameFsm.GetGameStateCur().gameState;
            foreach (EcsSystem system in systems)
            {
                system.Initialize(AppState, gameState);
            }
            AppState.GameFsm.RequestGameState(GameState.World);
        }

        private void Update()
        {
            GameFsmSystem.State gameFsm = AppState.GameFsm;
            GameState gameState = gameFsm.GetGameStateCur().gameState;
            foreach (EcsSystem system in systems)
            {
                system.Update(gameState);
            }
            if (gameFsm.Update(waitComps, out bool transitionInFailed))
            {
                foreach (EcsSystem system in systems)
                {
                    system.OnEnterState(gameFsm.GetGameStateCur().gameState, transitionInFailed);
                }
            }
            AppState.EventSystemState.EndFrame();
        }

        private void OnDestroy()
        {
            foreach (EcsSystem system in systems)
            {
                system.Deinitialize();
            }
        }
    }
}
