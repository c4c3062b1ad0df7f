namespace LansaLix.EcsEventSystem
{
    /// <summary>
    /// Asks the screen system to take a screen down: its visual and state are destroyed.
    /// </summary>
    public sealed class EventScreenDestroy : Event
    {
        public ScreenName ScreenName { get; private set; }

        public static EventScreenDestroy Create(ScreenName screenName) => new EventScreenDestroy { ScreenName = screenName };
    }

    /// <summary>
    /// Asks for a scene loaded for a screen's visual to be unloaded.
    /// </summary>
    public sealed class EventUnloadScene : Event
    {
        public string SceneName { get; private set; }

        public static EventUnloadScene Create(string sceneName) => new EventUnloadScene { SceneName = sceneName };
    }

    /// <summary>
    /// A screen takes gamepad input: its layer goes on top of the gamepad UI layers.
    /// </summary>
    public sealed class EventGamepadUILayerAdded : Event
    {
        public ScreenName ScreenName { get; private set; }

        public static EventGamepadUILayerAdded Create(ScreenName screenName) => new EventGamepadUILayerAdded { ScreenName = screenName };
    }

    public sealed class EventGamepadUILayerRemoved : Event
    {
        public static EventGamepadUILayerRemoved Create() => new EventGamepadUILayerRemoved();
    }

    /// <summary>
    /// The next gamepad UI layer comes after a screen transition.
    /// </summary>
    public sealed class EventGamepadUILayerWaitForTransition : Event
    {
        public static EventGamepadUILayerWaitForTransition Create() => new EventGamepadUILayerWaitForTransition();
    }

    /// <summary>
    /// Any hover state of the UI (tooltips) is cleared.
    /// </summary>
    public sealed class EventUnhoverUI : Event
    {
        public static EventUnhoverUI Create() => new EventUnhoverUI();
    }

    /// <summary>
    /// The player switched between gamepad and keyboard and mouse.
    /// </summary>
    public sealed class EventOnInputSchemaChanged : Event
    {
        public static EventOnInputSchemaChanged Create() => new EventOnInputSchemaChanged();
    }

    public sealed class EventPlaySound : Event
    {
        public FMODUnity.EventReference EventReference { get; private set; }

        public static EventPlaySound Create(FMODUnity.EventReference eventReference) => new EventPlaySound { EventReference = eventReference };
    }

    public sealed class EventCloseRunStartScreen : Event
    {
        public static EventCloseRunStartScreen Create() => new EventCloseRunStartScreen();
    }

    public sealed class EventCloseRunDetailsScreen : Event
    {
        public static EventCloseRunDetailsScreen Create() => new EventCloseRunDetailsScreen();
    }

    public sealed class EventOpenPartyInviteScreen : Event
    {
        public static EventOpenPartyInviteScreen Create() => new EventOpenPartyInviteScreen();
    }

    public sealed class EventClosePartyInviteScreen : Event
    {
        public static EventClosePartyInviteScreen Create() => new EventClosePartyInviteScreen();
    }

    public sealed class EventOpenRadialMenuScreen : Event
    {
        public static EventOpenRadialMenuScreen Create() => new EventOpenRadialMenuScreen();
    }

    /// <summary>
    /// doFadeOut: the menu fades out instead of closing at once.
    /// </summary>
    public sealed class EventCloseRadialMenuScreen : Event
    {
        public bool DoFadeOut { get; private set; }

        public static EventCloseRadialMenuScreen Create(bool doFadeOut) => new EventCloseRadialMenuScreen { DoFadeOut = doFadeOut };
    }

    public sealed class EventOpenStatDetailsScreen : Event
    {
        public static EventOpenStatDetailsScreen Create() => new EventOpenStatDetailsScreen();
    }

    public sealed class EventOpenLogbookScreen : Event
    {
        public static EventOpenLogbookScreen Create() => new EventOpenLogbookScreen();
    }

    public sealed class EventOpenCosmeticsScreen : Event
    {
        public static EventOpenCosmeticsScreen Create() => new EventOpenCosmeticsScreen();
    }

    public sealed class EventOpenLevelPassStoreScreen : Event
    {
        public static EventOpenLevelPassStoreScreen Create() => new EventOpenLevelPassStoreScreen();
    }

    public sealed class EventOpenPartyDetailsScreen : Event
    {
        public static EventOpenPartyDetailsScreen Create() => new EventOpenPartyDetailsScreen();
    }

    public sealed class EventOpenEmotePlayScreen : Event
    {
        public static EventOpenEmotePlayScreen Create() => new EventOpenEmotePlayScreen();
    }

    public sealed class EventOpenPauseScreen : Event
    {
        public static EventOpenPauseScreen Create() => new EventOpenPauseScreen();
    }
}
