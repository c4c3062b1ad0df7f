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
