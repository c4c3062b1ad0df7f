// Stand-in for the simulation engine (continued; not rebuilt here): what the world server asks of
// it. It runs a command frame by resolving the frame's commands in order; the simulation's checks
// of the commands clients send are not here, so every command is taken and scheduled with its
// frame.
using LansaLix.AnalyticsTracking;
using LansaLix.Ares.Networking;
using LansaLix.Logging;
using LansaLix.SharedDataLoader;

namespace LansaLix.Ares
{
    public abstract partial class WorldCommand
    {
        private EntityHandle playerInitiatedEntHandle;

        public EntityHandle GetPlayerInitiatedEntHandle() => playerInitiatedEntHandle;
        public void SetPlayerInitiatedEntHandle(EntityHandle setPlayerInitiatedEntHandle) => playerInitiatedEntHandle = setPlayerInitiatedEntHandle;
    }

    /// <summary>
    /// Stand-in for the simulation's pool of world-state changes: the changes are plain records,
    /// so none is pooled.
    /// </summary>
    public sealed class WorldStateChangeFactory
    {
        public void ReleaseExpiredFromPool()
        {
        }
    }

    public sealed partial class WorldEngine
    {
        public WorldEngine()
        {
        }

        public WorldEngine(OfflineType offlineType, AnalyticsIdentity.IReadonly analyticsIdentity, bool isForReplayTicks)
        {
            OfflineType = offlineType;
            IsOfflineMode = offlineType != OfflineType.None;
            AnalyticsIdentity = analyticsIdentity;
        }

        public OfflineType OfflineType { get; }
        public bool IsOfflineSoloRun => OfflineType == OfflineType.OfflineSoloRun;
        public AssetLibrary AssetLibrary { get; private set; }
        public WorldStateChangeFactory WorldStateChangeFactory { get; } = new WorldStateChangeFactory();
        public int CommandFrameFixedUpdateRate { get; set; }

        public void BindAssetLibrary(AssetLibrary assetLibrary) => AssetLibrary = assetLibrary;
        public void BindNavigation(WorldStateNavigation setNavigation) => navigation = setNavigation;
        public WorldStateNavigation GetNavigation() => navigation;

        /// <summary>
        /// The stand-in runs no quest updates of its own, so there are none to block.
        /// </summary>
        public void SetQuestUpdatesBlocked(EntityHandle unit, bool blocked)
        {
        }

        public void ProcessCommandFrame(CommandFrame commandFrame, WorldState worldState, EntityHandle commandOwnerEntHandle, WorldStateChanges worldStateChanges,
            bool isResimulating, bool isPredicting, bool isServer, IMaliciousBytesHandler maliciousBytesHandler)
        {
            foreach (WorldCommand worldCommand in commandFrame.GetWorldCommands())
                ResolveWorldCommand(worldCommand, worldState, worldStateChanges);
        }

        public static bool IsValidCommandFromClientPass1(WorldCommand worldCommand, EntityHandle clientEntHandle) => true;

        public static bool IsValidCommandFromClientPass2(WorldCommand worldCommand, WorldEngine worldEngine, WorldState worldState, AssetLibrary assetLibrary) => true;

        public static bool IsNonScheduledCommand(WorldCommand worldCommand) => false;
    }
}
