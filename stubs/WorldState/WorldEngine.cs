// Stand-in for the simulation engine (not rebuilt here): it resolves the world commands the
// project's code hands it by applying them to the world state, with no game rules of its own.
namespace LansaLix.Ares
{
    /// <summary>
    /// Stand-in for the simulation's world commands: a change asked of the world.
    /// </summary>
    public abstract partial class WorldCommand
    {
        public abstract void Resolve(WorldEngine worldEngine, WorldState worldState, WorldStateChanges worldStateChanges);
    }

    /// <summary>
    /// Sets a stat (isAbsolute) or adds to it.
    /// </summary>
    public sealed class WorldCommandModifyStat : WorldCommand
    {
        private readonly EntityHandle unit;
        private readonly string statDataGuid;
        private readonly int value;
        private readonly bool isAbsolute;
        private readonly GameplayChangeContext context;

        public WorldCommandModifyStat(EntityHandle setUnit, string setStatDataGuid, int setValue, bool setIsAbsolute, GameplayChangeContext setContext)
        {
            unit = setUnit;
            statDataGuid = setStatDataGuid;
            value = setValue;
            isAbsolute = setIsAbsolute;
            context = setContext;
        }

        public override void Resolve(WorldEngine worldEngine, WorldState worldState, WorldStateChanges worldStateChanges)
        {
            if (isAbsolute)
                StatHelper.ModifyStatAbsolute(unit, statDataGuid, value, context, worldEngine, worldState, null, worldStateChanges);
            else
                StatHelper.ModifyStatDelta(unit, statDataGuid, value, context, worldEngine, worldState, null, worldStateChanges);
        }
    }

    /// <summary>
    /// Stand-in for the simulation's moments at which queued actions resolve.
    /// </summary>
    public enum ActionStackResolutionTrigger
    {
        TurnPhaseEnemyTurn,
    }

    public sealed partial class WorldEngine
    {
        private WorldStateNavigation navigation = new WorldStateNavigation();

        public bool IsOfflineMode { get; set; }

        public AnalyticsTracking.AnalyticsIdentity.IReadonly AnalyticsIdentity { get; set; } = new AnalyticsTracking.AnalyticsIdentity();

        public WorldStateNavigation.IReadonly GetNavigationRo() => navigation;

        /// <summary>
        /// Commands resolve as they are handed over, so none wait in a queue.
        /// </summary>
        public bool IsWorldCommandQueueEmpty() => true;

        public void ResolveWorldCommand(WorldCommand worldCommand, WorldState worldState, WorldStateChanges worldStateChanges)
        {
            worldCommand.Resolve(this, worldState, worldStateChanges);
        }

        /// <summary>
        /// The actions of abilities are the simulation's; none are queued here.
        /// </summary>
        public void ResolveActionStack(ActionStackResolutionTrigger trigger, WorldState worldState, WorldStateChanges worldStateChanges)
        {
        }
    }
}
