using LansaLix.Ares.Networking;

namespace LansaLix.EcsEventSystem
{
    /// <summary>
    /// Asks to be placed in a game with the given parameters, the hub for instance.
    /// </summary>
    public sealed class EventRequestGamePlacement : Event
    {
        public GameParameters GameParameters { get; private set; }

        public static EventRequestGamePlacement Create(GameParameters gameParameters)
        {
            return new EventRequestGamePlacement { GameParameters = gameParameters };
        }
    }

    /// <summary>
    /// Asks to be placed in a given game session; isJoiningParty when it is the party's session.
    /// </summary>
    public sealed class EventRequestGamePlacementGameSessionId : Event
    {
        public string GameSessionId { get; private set; }
        public bool IsJoiningParty { get; private set; }

        public static EventRequestGamePlacementGameSessionId Create(string gameSessionId, bool isJoiningParty)
        {
            return new EventRequestGamePlacementGameSessionId { GameSessionId = gameSessionId, IsJoiningParty = isJoiningParty };
        }
    }

    public sealed class EventOnRunConnected : Event
    {
        public static EventOnRunConnected Create() => new EventOnRunConnected();
    }
}
