using LansaLix.Loading;

namespace LansaLix
{
    /// <summary>
    /// The game-state machine. It moves from the current state towards the target one through the
    /// transition states between them, and stays in a transition state while the waits added to
    /// prolongingGameStateTransition are pending.
    /// </summary>
    public static class GameFsmSystem
    {
        public struct GameStateInfo
        {
            public GameState gameState;
        }

        public sealed class State
        {
            public GameStateInfo gameStateTarget;
            public readonly LoadingWaitList prolongingGameStateTransition = new LoadingWaitList();
            private GameStateInfo gameStateCur;
            private bool isWorldChangeRequested;

            public GameStateInfo GetGameStateCur()
            {
                return gameStateCur;
            }

            public void RequestGameState(GameState gameState)
            {
                gameStateTarget.gameState = gameState;
            }

            /// <summary>
            /// The client was placed in another world: the machine leaves the world and enters it
            /// again.
            /// </summary>
            public void RequestWorldChange()
            {
                isWorldChangeRequested = true;
            }

            /// <summary>
            /// Moves at most one state. Returns true when it entered a new state; transitionInFailed
            /// is then true for a transition out that left a transition in before it completed.
            /// </summary>
            public bool Update(LoadingWaitList.Components waitComps, out bool transitionInFailed)
            {
                transitionInFailed = false;
                GameState cur = gameStateCur.gameState;
                GameState target = gameStateTarget.gameState;
                if (IsTransition(cur) && !prolongingGameStateTransition.Update(waitComps))
                {
                    return false;
                }

                GameState next;
                switch (cur)
                {
                    case GameState.InitTransitionOut:
                    case GameState.WorldTransitionOut:
                    case GameState.EndRunTransitionOut:
                        next = GetTransitionIn(target) ?? target;
                        break;
                    case GameState.WorldTransitionIn:
                        transitionInFailed = target != GameState.World;
                        next = transitionInFailed ? GameState.WorldTransitionOut : GameState.World;
                        break;
                    case GameState.ShutDownTransitionIn:
                        next = GameState.ShutDown;
                        break;
                    default:
                        if (cur == target && !(cur == GameState.World && isWorldChangeRequested))
                        {
                            return false;
                        }
                        isWorldChangeRequested = false;
                        next = GetTransitionOut(cur) ?? GetTransitionIn(target) ?? target;
                        break;
                }
                Log.Info(LogGroups.Gameflow, $"Game state {cur} -> {next}");
                gameStateCur.gameState = next;
                return true;
            }
        }

        private static bool IsTransition(GameState gameState)
        {
            return gameState == GameState.InitTransitionOut || gameState == GameState.WorldTransitionIn ||
                   gameState == GameState.WorldTransitionOut || gameState == GameState.EndRunTransitionOut ||
                   gameState == GameState.ShutDownTransitionIn;
        }

        private static GameState? GetTransitionIn(GameState gameState)
        {
            switch (gameState)
            {
                case GameState.World: return GameState.WorldTransitionIn;
                case GameState.ShutDown: return GameState.ShutDownTransitionIn;
                default: return null;
            }
        }

        private static GameState? GetTransitionOut(GameState gameState)
        {
            switch (gameState)
            {
                case GameState.Init: return GameState.InitTransitionOut;
                case GameState.World: return GameState.WorldTransitionOut;
                case GameState.EndRun: return GameState.EndRunTransitionOut;
                default: return null;
            }
        }
    }
}
