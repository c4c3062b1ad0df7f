namespace LansaLix
{
    /// <summary>
    /// The client's game states. A state may have a transition state in and one out, in which the
    /// game-state machine waits for the systems to be ready before it moves on.
    /// </summary>
    public enum GameState
    {
        Init,
        InitTransitionOut,
        WorldTransitionIn,
        World,
        WorldTransitionOut,
        EndRun,
        EndRunTransitionOut,
        ShutDownTransitionIn,
        ShutDown,
        MainMenuTransitionIn,
        MainMenu,
        MainMenuTransitionOut,
        CreditsTransitionIn,
        Credits,
        CreditsTransitionOut,
    }
}
