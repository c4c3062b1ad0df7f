// Stand-in for the simulation engine (continued; not rebuilt here): what the world server asks of
// it. It runs a command frame by resolving the frame's commands in order, then the enemies' turn of
// each combat zone whose turn has passed to them; the simulation's checks of the commands clients
// send are not here, so every command is taken and scheduled with its frame.
using System.Linq;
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
            ExecuteEnemyTurns(worldState, worldStateChanges);
        }

        /// <summary>
        /// The turn of each combat zone whose turn has passed to the enemies: the project's turn
        /// phases run the enemies' turn start and then their turn, in the order of the turn phases,
        /// and the turn passes back to the players for the next turn.
        /// </summary>
        private void ExecuteEnemyTurns(WorldState worldState, WorldStateChanges worldStateChanges)
        {
            CombatZoneDB combatZoneDB = worldState.GetCombatZoneDB();
            foreach (EntityHandle combatZone in combatZoneDB.GetCombatZones().ToList())
            {
                if (!combatZoneDB.TryGetCombatStateRo(combatZone, out CombatState.IReadonly combatState)
                    || combatState.GetTurnPhaseStateMachineRo().GetCurrentTurnPhase() != TurnPhase.EnemyTurnStart)
                    continue;
                int turnIndex = combatState.GetTurnPhaseStateMachineRo().GetCurrentTurn();
                CombatEngineHelper.ExecuteTurnPhase(TurnPhase.EnemyTurnStart, turnIndex, this, worldState, AssetLibrary, worldStateChanges, combatZone);
                combatZoneDB.SetCombatState(combatZone, new CombatState(TurnPhase.EnemyTurn, turnIndex));
                CombatEngineHelper.ExecuteTurnPhase(TurnPhase.EnemyTurn, turnIndex, this, worldState, AssetLibrary, worldStateChanges, combatZone);
                combatZoneDB.SetCombatState(combatZone, new CombatState(TurnPhase.PlayerTurnStart, turnIndex + 1));
            }
        }

        public static bool IsValidCommandFromClientPass1(WorldCommand worldCommand, EntityHandle clientEntHandle) => true;

        public static bool IsValidCommandFromClientPass2(WorldCommand worldCommand, WorldEngine worldEngine, WorldState worldState, AssetLibrary assetLibrary) => true;

        public static bool IsNonScheduledCommand(WorldCommand worldCommand) => false;
    }
}
