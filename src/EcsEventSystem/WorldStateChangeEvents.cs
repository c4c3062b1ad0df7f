/*
 * Wraps a change reported by the simulation in an event object. The generic base gives every event
 * type built on it a static Create that returns that type with the change set. The three events
 * that carry no data each get a parameterless Create of their own.
 */
using LansaLix.Ares;

namespace LansaLix.EcsEventSystem
{
    /// <summary>
    /// An event made from a change the simulation reported; TEvent is the event type itself.
    /// </summary>
    public abstract class EventWorldStateChange<TChange, TEvent> : Event where TEvent : EventWorldStateChange<TChange, TEvent>, new()
    {
        public TChange WorldStateChange { get; private set; }

        /// <summary>
        /// Because of the constraint on TEvent, Create returns the concrete event type rather than
        /// the base. A subclass needs no body of its own, as EventCharacterRename shows.
        /// </summary>
        public static TEvent Create(TChange worldStateChange)
        {
            return new TEvent { WorldStateChange = worldStateChange };
        }
    }

    public sealed class EventCharacterRename : EventWorldStateChange<WorldStateChangeCharacterRename, EventCharacterRename>
    {
    }

    public sealed class EventOnSinglePlayerRankModified : EventWorldStateChange<WorldStateChangeSinglePlayerRankModified, EventOnSinglePlayerRankModified>
    {
    }

    public sealed class EventOnStageChunkUnlocked : Event
    {
        public static EventOnStageChunkUnlocked Create() => new EventOnStageChunkUnlocked();
    }

    public sealed class EventOnStageObjectivesComplete : Event
    {
        public static EventOnStageObjectivesComplete Create() => new EventOnStageObjectivesComplete();
    }

    public sealed class EventOnRunEnd : Event
    {
        public static EventOnRunEnd Create() => new EventOnRunEnd();
    }
}
