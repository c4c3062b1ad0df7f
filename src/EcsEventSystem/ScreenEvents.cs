using System;

namespace LansaLix.EcsEventSystem
{
    /// <summary>
    /// Asks for a screen to open with the parameters its visual takes.
    /// </summary>
    public sealed class EventScreenOpen : Event
    {
        public ScreenName ScreenName { get; private set; }
        public object OpenParams { get; private set; }

        public static EventScreenOpen Create(ScreenName screenName, object openParams)
        {
            return new EventScreenOpen { ScreenName = screenName, OpenParams = openParams };
        }
    }

    /// <summary>
    /// Asks for a screen to close; onClosed runs once it has.
    /// </summary>
    public sealed class EventScreenClose : Event
    {
        public ScreenName ScreenName { get; private set; }
        public Action OnClosed { get; private set; }

        public static EventScreenClose Create(ScreenName screenName, Action onClosed = null)
        {
            return new EventScreenClose { ScreenName = screenName, OnClosed = onClosed };
        }
    }

    public sealed class EventScreensClose : Event
    {
        public ScreenName[] ScreenNames { get; private set; }
        public Action OnClosed { get; private set; }

        public static EventScreensClose Create(ScreenName[] screenNames, Action onClosed)
        {
            return new EventScreensClose { ScreenNames = screenNames, OnClosed = onClosed };
        }
    }
}
