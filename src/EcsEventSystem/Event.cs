using System.Collections.Generic;

namespace LansaLix.EcsEventSystem
{
    /// <summary>
    /// Something that happened, raised into the event DB for the systems to handle. Each system
    /// handles an event at most once; the event remembers which systems have.
    /// </summary>
    public abstract class Event
    {
        private List<SystemId> handledBy = new List<SystemId>();

        /// <summary>
        /// Set by the event system at the first end of frame the event lives through; it leaves
        /// the DB at the next one, so every system has had one update to see it.
        /// </summary>
        internal bool livedThroughFrameEnd;

        public void SetHandledBy(SystemId systemId)
        {
            if (!handledBy.Contains(systemId))
            {
                handledBy.Add(systemId);
            }
        }

        public bool IsHandledBy(SystemId systemId)
        {
            return handledBy.Contains(systemId);
        }

        /// <summary>
        /// A copy with the same payload that no system has handled yet, for keeping an event
        /// after it has left the event DB.
        /// </summary>
        public Event CreateCopy()
        {
            Event copy = (Event)MemberwiseClone();
            copy.handledBy = new List<SystemId>();
            copy.livedThroughFrameEnd = false;
            return copy;
        }
    }
}
