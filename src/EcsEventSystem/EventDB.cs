using System.Collections.Generic;

namespace LansaLix.EcsEventSystem
{
    /// <summary>
    /// An ordered list of events.
    /// </summary>
    public sealed class EventDB
    {
        private readonly List<Event> events = new List<Event>();

        public Event this[int index] => events[index];

        public void AddEvent(Event ev)
        {
            events.Add(ev);
        }

        /// <summary>
        /// The events in the DB the system has not handled yet, as they are now.
        /// </summary>
        public List<Event> GetUnhandledEventsForSystem(SystemId systemId, EventSystemState events)
        {
            return this.events.FindAll(ev => !ev.IsHandledBy(systemId));
        }

        public int GetNumEvents()
        {
            return events.Count;
        }

        public void RemoveAllEvents()
        {
            events.Clear();
        }

        internal void RemoveEventAt(int index)
        {
            events.RemoveAt(index);
        }
    }
}
