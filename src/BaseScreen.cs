using System;
using LansaLix.EcsEventSystem;
using UnityEngine;

namespace LansaLix
{
    /// <summary>
    /// A screen as the screen system drives it: created when opened, updated each frame, handed
    /// its visual once loaded and the player's inputs while open, and taken down when destroyed.
    /// </summary>
    public abstract class BaseScreen
    {
        public abstract ScreenName GetScreenName();

        /// <summary>
        /// The scene that holds the visual, if it is loaded as a scene of its own.
        /// </summary>
        public virtual string GetVisualSceneToLoad()
        {
            return null;
        }

        public abstract string GetVisualResourceName();

        public virtual bool DoesBlockInteractions()
        {
            return false;
        }

        public abstract bool IsOpen();

        internal abstract bool ClosesOnRequest { get; }

        internal abstract bool IsClosing { get; }

        internal abstract BaseScreenVisual GetVisual();

        internal abstract void Initialize(ClientApplicationState appState, GameState gameState, IScreenOpenParams screenParams);

        internal abstract void Deinitialize();

        internal abstract void Update();

        internal abstract void RegisterVisual(BaseScreenVisual visual);

        internal abstract bool ApplyScreenInput(InputSignal inputSignal);
    }

    /// <summary>
    /// A screen with its visual and its components. Each frame it handles its events, runs the
    /// callbacks its visual deferred, then updates with the visual once there is one.
    /// </summary>
    public abstract class BaseScreen<TVisual, TComps> : BaseScreen
        where TVisual : BaseScreenVisual
        where TComps : BaseScreen<TVisual, TComps>.Components, new()
    {
        /// <summary>
        /// The parts of the application state every screen reads, then the screen's own.
        /// </summary>
        public abstract class Components : EcsComponents
        {
            public EventSystemState events;
            public NetworkSystem.State.IReadonly networkRo;
            public LocalizationSystem.State.IReadonly localizationRo;
            public ScreenSystem.State screens;
            public InputSystem.State input;

            public sealed override void Init(ClientApplicationState appState, GameState gameState)
            {
                events = appState.EventSystemState;
                networkRo = appState.Network;
                localizationRo = appState.GetLocalizationRo();
                screens = appState.Screens;
                input = appState.Input;
                InitInternal(appState, gameState);
            }

            public sealed override void Deinit()
            {
                DeinitInternal();
            }

            public abstract void InitInternal(ClientApplicationState appState, GameState gameState);

            public virtual void DeinitInternal()
            {
            }
        }

        private readonly TComps comps = new TComps();
        private readonly DeferredCallbacks<TComps> callbacks = new DeferredCallbacks<TComps>();
        protected readonly ScreenStateHelper screenStateHelper = new ScreenStateHelper();
        private TVisual visual;

        protected EventHandlers<TComps> EventHandlers { get; private set; }

        protected abstract SystemId EventSystemId { get; }

        /// <summary>
        /// Whether the update with the visual is the standard one alone.
        /// </summary>
        protected virtual bool UseStandardUpdateWithVisual => false;

        public TVisual GetVisualSpecific()
        {
            return visual;
        }

        public override bool IsOpen()
        {
            return screenStateHelper.IsOpen(visual);
        }

        internal override bool ClosesOnRequest => screenStateHelper.ClosesOnRequest;

        internal override bool IsClosing => screenStateHelper.IsClosing;

        internal override BaseScreenVisual GetVisual()
        {
            return visual;
        }

        internal override void Initialize(ClientApplicationState appState, GameState gameState, IScreenOpenParams screenParams)
        {
            comps.Init(appState, gameState);
            EventHandlers = new EventHandlers<TComps>(EventSystemId);
            InitializeInternal(comps, screenParams);
        }

        internal override void Deinitialize()
        {
            EventHandlers.UnsubscribeAll(comps.events);
            comps.Deinit();
            visual = null;
        }

        internal override void Update()
        {
            EventHandlers.HandleEvents(comps.events, comps);
            callbacks.InvokeAll(comps);
            if (visual != null)
            {
                UpdateInternalWithVisual(visual, comps);
            }
        }

        /// <summary>
        /// The visual starts hidden; the screen shows it when it has something to show.
        /// </summary>
        internal override void RegisterVisual(BaseScreenVisual setVisual)
        {
            visual = (TVisual)setVisual;
            visual.SetVisible(false);
            OnRegisterVisual(visual, comps);
        }

        internal override bool ApplyScreenInput(InputSignal inputSignal)
        {
            return IsOpen() && visual.ApplyScreenInput(inputSignal, comps);
        }

        protected abstract void InitializeInternal(TComps comps, IScreenOpenParams screenParams = null);

        protected virtual void OnRegisterVisual(TVisual visual, TComps comps)
        {
        }

        protected virtual void UpdateInternalWithVisual(TVisual visual, TComps comps)
        {
            if (UseStandardUpdateWithVisual)
            {
                StandardUpdateWithVisual(visual, comps);
            }
        }

        /// <summary>
        /// The visual is locked while the screen closes; false then, as there is nothing more to
        /// update.
        /// </summary>
        protected bool StandardUpdateWithVisual(TVisual visual, TComps comps)
        {
            visual.SetLocked(screenStateHelper.IsClosing);
            return !screenStateHelper.IsClosing;
        }

        /// <summary>
        /// Work for the next update, with the screen's components: visuals call back from their
        /// input handling through this.
        /// </summary>
        protected void AddCallback(Action<TComps> callback)
        {
            callbacks.AddCallback(callback);
        }

        /// <summary>
        /// The screen stops counting as open and its visual fades out; onFaded runs at the update
        /// after the fade ends.
        /// </summary>
        protected void DoFadeTransitionToCloseScreen(TComps comps, Action<TComps> onFaded)
        {
            screenStateHelper.BeginClose();
            if (visual == null)
            {
                AddCallback(onFaded);
                return;
            }
            visual.FadeOut(() => AddCallback(onFaded));
        }
    }
}
