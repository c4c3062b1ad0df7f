using System;
using System.Collections.Generic;

namespace LansaLix.EcsEventSystem
{
    public enum HandlerResult
    {
        Success,
        /// <summary>
        /// Not handled yet: the event is kept and handed to the handler again at a later
        /// HandleEvents, with wasQueued set.
        /// </summary>
        QueueEvent,
    }

    /// <summary>
    /// One system's event subscriptions. HandleEvents, called from the system's update, hands each
    /// event in the DB that this system has not handled yet to the handler of its type.
    /// </summary>
    public sealed class EventHandlers<TComps>
    {
        private readonly SystemId systemId;
        private readonly bool logHandledEvents;
        private readonly LogGroups logSubsys;
        private readonly string logName;
        private readonly Dictionary<Type, Func<Event, bool, TComps, HandlerResult>> handlers = new Dictionary<Type, Func<Event, bool, TComps, HandlerResult>>();
        private readonly List<Event> queuedEvents = new List<Event>();

        public EventHandlers(SystemId systemId, bool logHandledEvents = false, LogGroups logSubsys = LogGroups.Engine, string logName = null)
        {
            this.systemId = systemId;
            this.logHandledEvents = logHandledEvents;
            this.logSubsys = logSubsys;
            this.logName = logName ?? systemId.ToString();
        }

        /// <summary>
        /// With queueAllowed and not dropAllowed, events of this type are held in the DB until this
        /// system has handled them, however many frames that takes.
        /// </summary>
        public void Subscribe<T>(EventSystemState events, Action<T, bool, TComps> handler, bool queueAllowed = false, bool dropAllowed = true) where T : Event
        {
            Subscribe<T>(events, (ev, wasQueued, comps) =>
            {
                handler(ev, wasQueued, comps);
                return HandlerResult.Success;
            }, queueAllowed, dropAllowed);
        }

        public void Subscribe<T>(EventSystemState events, Func<T, bool, TComps, HandlerResult> handler, bool queueAllowed = false, bool dropAllowed = true) where T : Event
        {
            handlers[typeof(T)] = (ev, wasQueued, comps) => handler((T)ev, wasQueued, comps);
            if (queueAllowed && !dropAllowed)
            {
                events.AddHolder(typeof(T), systemId);
            }
        }

        public void UnsubscribeAll(EventSystemState events)
        {
            handlers.Clear();
            queuedEvents.Clear();
            events.RemoveHolder(systemId);
        }

        /// <summary>
        /// With handleQueuedEvents the events queued by earlier calls are handed over first;
        /// without it they stay queued. Events raised by the handlers join the DB and are handled
        /// in this same call.
        /// </summary>
        public void HandleEvents(EventSystemState events, TComps comps, bool handleQueuedEvents = true)
        {
            if (handleQueuedEvents)
            {
                Event[] queued = queuedEvents.ToArray();
                queuedEvents.Clear();
                foreach (Event ev in queued)
                {
                    HandleEvent(ev, true, comps);
                }
            }

            EventDB eventDB = events.GetEventDB();
            for (int i = 0; i < eventDB.GetNumEvents(); i++)
            {
                Event ev = eventDB[i];
                if (ev.IsHandledBy(systemId))
                {
                    continue;
                }
                ev.SetHandledBy(systemId);
                HandleEvent(ev, false, comps);
            }
        }

        /// <summary>
        /// Keeps an event to be handed over, with wasQueued set, at the next HandleEvents.
        /// </summary>
        public void QueueSingleEvent(Event ev)
        {
            queuedEvents.Add(ev);
        }

        /// <summary>
        /// Marks every event this system has not handled as handled, without handling it.
        /// </summary>
        public void DiscardEvents(EventSystemState events)
        {
            EventDB eventDB = events.GetEventDB();
            for (int i = 0; i < eventDB.GetNumEvents(); i++)
            {
                eventDB[i].SetHandledBy(systemId);
            }
        }

        private void HandleEvent(Event ev, bool wasQueued, TComps comps)
        {
            if (!handlers.TryGetValue(ev.GetType(), out Func<Event, bool, TComps, HandlerResult> handler))
            {
                return;
            }
            if (logHandledEvents)
            {
                Log.Info(logSubsys, $"{logName}: handling {ev.GetType().Name}{(wasQueued ? " (queued)" : "")}");
            }
            if (handler(ev, wasQueued, comps) == HandlerResult.QueueEvent)
            {
                queuedEvents.Add(ev);
            }
        }
    }
}
