// Stand-in for the client's simulation runner (no simulation here): the world-state changes of the last simulated frame. Changes handed to it during a frame become the latest at its next update, replacing the earlier ones, as a simulated frame's would.
using LansaLix.Ares;
using LansaLix.EcsEventSystem;

namespace LansaLix
{
    public sealed class RunSimSystem : EcsSystem<RunSimSystem.Components>
    {
        public sealed class Components : EcsComponents
        {
            public State runSim;

            public override void Init(ClientApplicationState appState, GameState gameState)
            {
                runSim = appState.RunSim;
            }
        }

        public sealed class State : State.IReadonly
        {
            private WorldStateChangeCollection pending = new WorldStateChangeCollection();
            private WorldStateChangeCollection latest = new WorldStateChangeCollection();

            public void AddWorldStateChange(WorldStateChange change) => pending.Add(change);

            public WorldStateChangeCollection.IReadonly GetLatestWorldStateChanges() => latest;

            internal void SimulateFrame()
            {
                latest = pending;
                pending = new WorldStateChangeCollection();
            }

            public interface IReadonly
            {
                WorldStateChangeCollection.IReadonly GetLatestWorldStateChanges();
            }
        }

        public override void Update(Components comps, GameState gameState)
        {
            comps.runSim.SimulateFrame();
        }
    }
}
