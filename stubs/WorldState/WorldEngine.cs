// Stand-in for the simulation engine (not rebuilt here): it resolves the world commands the
// project's code hands it by applying them to the world state, and the queued actions by running
// their graphs through the project's nodes, with no game rules of its own.
using System.Collections.Generic;
using System.Linq;
using LansaLix.Ares.SetupNodes;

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
        private readonly List<(ActionState actionState, ActionData actionData)> actionStack = new List<(ActionState, ActionData)>();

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
        /// Queues an action to resolve with the action stack.
        /// </summary>
        public void QueueAction(ActionState actionState, ActionData actionData) => actionStack.Add((actionState, actionData));

        /// <summary>
        /// Resolves the queued actions in the order they were queued, and any they queue: each runs
        /// its graph from the entry node, node by node as each node's Resolve gives the next.
        /// </summary>
        public void ResolveActionStack(ActionStackResolutionTrigger trigger, WorldState worldState, WorldStateChanges worldStateChanges)
        {
            for (int i = 0; i < actionStack.Count; i++)
            {
                var (actionState, actionData) = actionStack[i];
                var methodParams = new ActionNodeMethodParameters(actionState, actionData, this, worldState, worldState, AssetLibrary);
                ActionNodeBase node = actionData.GetActionGraph().nodes.OfType<ActionNodeEntry>().FirstOrDefault();
                while (node != null)
                    node = node.Resolve(methodParams, worldStateChanges);
            }
            actionStack.Clear();
        }
    }
}
