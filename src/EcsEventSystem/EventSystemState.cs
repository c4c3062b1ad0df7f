using System;
using System.Collections.Generic;

namespace LansaLix.EcsEventSystem
{
    /// <summary>
    /// The client's shared events. An event raised in one frame is seen by every system in its
    /// next update: it leaves the DB at the second end of frame it lives through. A system that
    /// subscribed to the event's type with queueAllowed and not dropAllowed holds it in the DB until
    /// that system has handled it.
    /// </summary>
    public sealed class EventSystemState
    {
        private readonly EventDB eventDB = new EventDB();
        private readonly Dictionary<Type, List<SystemId>> holders = new Dictionary<Type, List<SystemId>>();

        public EventDB GetEventDB()
        {
            return eventDB;
        }

        public void AddEvent(Event ev)
        {
            eventDB.AddEvent(ev);
        }

        internal void AddHolder(Type eventType, SystemId systemId)
        {
            if (!holders.TryGetValue(eventType, out List<SystemId> systemIds))
            {
                holders[eventType] = systemIds = new List<SystemId>();
            }
            if (!systemIds.Contains(systemId))
            {
                systemIds.Add(systemId);
            }
        }

        internal void RemoveHolder(SystemId systemId)
        {
            foreach (List<SystemId> systemIds in holders.Values)
            {
                systemIds.Remove(systemId);
            }
        }

        /// <summary>
        /// Called by the client's start once a frame, after every system has updated.
        /// </summary>
        public void EndFrame()
        {
            for (int i = eventDB.GetNumEvents() - 1; i >= 0; i--)
            {
                Event ev = eventDB[i];
                if (IsHeld(ev))
                {
                    continue;
                }
                if (ev.livedThroughFrameEnd)
                {
                    eventDB.RemoveEventAt(i);
                }
                else
                {
                    ev.livedThroughFrameEnd = true;
                }
            }
        }

        private bool IsHeld(Event ev)
        {
            if (holders.TryGetValue(ev.GetType(), out List<SystemId> systemIds))
            {
                foreach (SystemId systemId in systemIds)
                {
                    if (!ev.IsHandledBy(systemId))
                    {
                        return true;
                    }
                }
            }
            return false;
        }
    }
}
