namespace LansaLix.EcsEventSystem
{
    /// <summary>
    /// A system's view of the application state, filled from it when the system starts.
    /// </summary>
    public abstract class EcsComponents
    {
        public abstract void Init(ClientApplicationState appState, GameState gameState);

        public virtual void Deinit()
        {
        }
    }

    /// <summary>
    /// What the client's start drives on every system, whatever its components.
    /// </summary>
    public abstract class EcsSystem
    {
        public abstract void Initialize(ClientApplicationState appState, GameState gameState);

        public abstract void Deinitialize();

        public abstract void Update(GameState gameState);

        /// <summary>
        /// Called once when the game-state machine enters gameState, before that frame's updates.
        /// transitionInFailed tells a transition-out state that the transition in before it did
        /// not complete.
        /// </summary>
        public abstract void OnEnterState(GameState gameState, bool transitionInFailed);
    }

    /// <summary>
    /// A system with its own components; it overrides the hooks it needs.
    /// </summary>
    public abstract class EcsSystem<TComps> : EcsSystem where TComps : EcsComponents, new()
    {
        private readonly TComps comps = new TComps();

        public sealed override void Initialize(ClientApplicationState appState, GameState gameState)
        {
            comps.Init(appState, gameState);
            Initialize(comps);
        }

        public sealed override void Deinitialize()
        {
            Deinitialize(comps);
            comps.Deinit();
        }

        public sealed override void Update(GameState gameState)
        {
            Update(comps, gameState);
        }

        public sealed override void OnEnterState(GameState gameState, bool transitionInFailed)
        {
            switch (gameState)
            {
                case GameState.InitTransitionOut:
                    OnEnterState_InitTransitionOut(comps, transitionInFailed);
                    break;
                case GameState.WorldTransitionIn:
                    OnEnterState_WorldTransitionIn(comps);
                    break;
                case GameState.World:
                    OnEnterState_World(comps);
                    break;
                case GameState.WorldTransitionOut:
                    OnEnterState_WorldTransitionOut(comps, transitionInFailed);
                    break;
                case GameState.EndRunTransitionOut:
                    OnEnterState_EndRunTransitionOut(comps, transitionInFailed);
                    break;
                case GameState.ShutDownTransitionIn:
                    OnEnterState_ShutDownTransitionIn(comps);
                    break;
            }
        }

        public virtual void Initialize(TComps comps)
        {
        }

        public virtual void Deinitialize(TComps comps)
        {
        }

        public virtual void Update(TComps comps, GameState gameState)
        {
        }

        public virtual void OnEnterState_InitTransitionOut(TComps comps, bool transitionInFailed)
        {
        }

        public virtual void OnEnterState_WorldTransitionIn(TComps comps)
        {
        }

        public virtual void OnEnterState_World(TComps comps)
        {
        }

        public virtual void OnEnterState_WorldTransitionOut(TComps comps, bool transitionInFailed)
        {
        }

        public virtual void OnEnterState_EndRunTransitionOut(TComps comps, bool transitionInFailed)
        {
        }

        public virtual void OnEnterState_ShutDownTransitionIn(TComps comps)
        {
        }
    }
}
