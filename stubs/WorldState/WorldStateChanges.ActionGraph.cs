// Stand-in for the simulation engine's list of world-state changes (not rebuilt here): it keeps the
// changes the project's code adds, in order.
using System.Collections.Generic;

namespace LansaLix.Ares
{
    public sealed partial class WorldStateChanges
    {
        private readonly List<WorldStateChange> changes = new List<WorldStateChange>();

        public IReadOnlyList<WorldStateChange> WorldStateChangesListRo => changes;

        public void Add(WorldStateChange change) => changes.Add(change);
    }

    public abstract partial class WorldStateChange
    {
    }

    /// <summary>
    /// A chat line for the players, or for one entity when the target is valid.
    /// </summary>
    public sealed partial class WorldStateChangeChat : WorldStateChange
    {
        public WorldStateChangeChat(string text, EntityHandle targetEntityHandle)
        {
            Text = text;
            TargetEntityHandle = targetEntityHandle;
        }

        public string Text { get; }
        public EntityHandle TargetEntityHandle { get; }
    }

    /// <summary>
    /// A chat line for debugging, not localized.
    /// </summary>
    public sealed partial class WorldStateChangeDebugChat : WorldStateChange
    {
        public WorldStateChangeDebugChat(string text, EntityHandle targetEntityHandle)
        {
            Text = text;
            TargetEntityHandle = targetEntityHandle;
        }

        public string Text { get; }
        public EntityHandle TargetEntityHandle { get; }
    }
}
