// Stand-in for the client's simulation runner (no simulation here): the world-state changes of the last simulated frame. Changes handed to it during a frame become the latest at its next update, replacing the earlier ones, as a simulated frame's would, and each change that has an event made from it (EventWorldStateChange) is raised as that event.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using LansaLix.Ares;
using LansaLix.EcsEventSystem;

namespace LansaLix
{
    public sealed class RunSimSystem : EcsSystem<RunSimSystem.Components>
    {
        private static readonly Dictionary<Type, MethodInfo> eventCreators = typeof(RunSimSystem).Assembly.GetTypes()
            .Where(type => !type.IsAbstract && type.BaseType is { IsGenericType: true } baseType && baseType.GetGenericTypeDefinition() == typeof(EventWorldStateChange<,>))
            .ToDictionary(type => type.BaseType.GetGenericArguments()[0], type => type.BaseType.GetMethod("Create"));

        public sealed class Components : EcsComponents
        {
            public State runSim;
            public EventSystemState events;

            public override void Init(ClientApplicationState appState, GameState gameState)
            {
                runSim = appState.RunSim;
                events = appState.EventSystemState;
            }
        }

        public sealed class State : State.IReadonly
        {
            private WorldStateChangeCollection pending = new WorldStateChangeCollection();
            private WorldStateChangeCollection latest = new WorldStateChangeCollection();

            public void AddWorldStateChange(WorldStateChange change) => pending.Add(change);

            public WorldStateChangeCollection.IReadonly GetLatestWorldStateChanges() => latest;

            internal void SimulateFrame(EventSystemState events)
            {
                latest = pending;
                pending = new WorldStateChangeCollection();
                foreach (WorldStateChange change in latest.WorldStateChangesListRo)
                {
                    if (eventCreators.TryGetValue(change.GetType(), out MethodInfo create))
                    {
                        events.AddEvent((Event)create.Invoke(null, new object[] { change }));
                    }
                }
            }

            public interface IReadonly
            {
                WorldStateChangeCollection.IReadonly GetLatestWorldStateChanges();
            }
        }

        public override void Update(Components comps, GameState gameState)
        {
            comps.runSim.SimulateFrame(comps.events);
        }
    }
}
