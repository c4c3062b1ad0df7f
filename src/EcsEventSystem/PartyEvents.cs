/*
 * Party and matchmaking event types. The payloads are player, match and party id strings, a rank,
 * an incoming invite message, and values of types nested in PartySystem.State; the other types
 * carry nothing. Each is a sealed Event built through a static Create whose initializer fills the
 * private-setter properties, so the payload is fixed before the event is raised into the DB and
 * handed out.
 */
namespace LansaLix.EcsEventSystem
{
    public sealed class EventPartyInviteSend : Event
    {
        public string PlayerId { get; private set; }
        public PartySystem.State.PartyFormedMethod FormedMethod { get; private set; }

        public static EventPartyInviteSend Create(string playerId, PartySystem.State.PartyFormedMethod formedMethod)
        {
            return new EventPartyInviteSend { PlayerId = playerId, FormedMethod = formedMethod };
        }
    }

    /// <summary>
    /// An invite from another player's party has arrived.
    /// </summary>
    public sealed class EventPartyInvite : Event
    {
        /// <summary>
        /// The invite sits in a private field behind GetPartyInvite rather than a property. Only
        /// Create writes it, and CreateCopy's MemberwiseClone copies the field as it stands.
        /// </summary>
        private WebSocketMessage.PartyInviteIncoming partyInvite;

        public WebSocketMessage.PartyInviteIncoming GetPartyInvite() => partyInvite;

        public static EventPartyInvite Create(WebSocketMessage.PartyInviteIncoming partyInvite)
        {
            return new EventPartyInvite { partyInvite = partyInvite };
        }
    }

    public sealed class EventPartyRefresh : Event
    {
        public static EventPartyRefresh Create() => new EventPartyRefresh();
    }

    /// <summary>
    /// This is a separate type from EventPartyRefresh. Handlers are looked up by exact type, so
    /// subscribing to one never delivers the other.
    /// </summary>
    public sealed class EventPartyRefreshed : Event
    {
        public static EventPartyRefreshed Create() => new EventPartyRefreshed();
    }

    public sealed class EventPartyRunAbandon : Event
    {
        public static EventPartyRunAbandon Create() => new EventPartyRunAbandon();
    }

    public sealed class EventPartyLeave : Event
    {
        public static EventPartyLeave Create() => new EventPartyLeave();
    }

    public sealed class EventPartyRankReset : Event
    {
        public static EventPartyRankReset Create() => new EventPartyRankReset();
    }

    public sealed class EventPartyRankSet : Event
    {
        public int RankToSet { get; private set; }

        /// <summary>
        /// Create stores the rank as given and does no range check, so any int, zero or negative
        /// included, reaches the handlers.
        /// </summary>
        public static EventPartyRankSet Create(int rankToSet) => new EventPartyRankSet { RankToSet = rankToSet };
    }

    public sealed class EventOnPartyRankChanged : Event
    {
        public static EventOnPartyRankChanged Create() => new EventOnPartyRankChanged();
    }

    public sealed class EventPartyMatchmakingStart : Event
    {
        public PartySystem.State.MatchmakingPool MatchmakingPools { get; private set; }
        public PartySystem.State.MatchmakingPartySize MatchmakingPartySizes { get; private set; }

        /// <summary>
        /// The pool and party-size values are passed through unchanged; Create neither checks nor
        /// combines them.
        /// </summary>
        public static EventPartyMatchmakingStart Create(PartySystem.State.MatchmakingPool matchmakingPools, PartySystem.State.MatchmakingPartySize matchmakingPartySizes)
        {
            return new EventPartyMatchmakingStart { MatchmakingPools = matchmakingPools, MatchmakingPartySizes = matchmakingPartySizes };
        }
    }

    public sealed class EventPartyMatchmakingEnd : Event
    {
        public static EventPartyMatchmakingEnd Create() => new EventPartyMatchmakingEnd();
    }

    public sealed class EventPartyMatchmakingMatchFound : Event
    {
        public string MatchId { get; private set; }
        public PartySystem.State.MatchmakingPool Pool { get; private set; }
        public string PartyId { get; private set; }

        /// <summary>
        /// All three values are stored as given, and Create does not check the two strings for
        /// null.
        /// </summary>
        public static EventPartyMatchmakingMatchFound Create(string matchId, PartySystem.State.MatchmakingPool pool, string partyId)
        {
            return new EventPartyMatchmakingMatchFound { MatchId = matchId, Pool = pool, PartyId = partyId };
        }
    }

    public sealed class EventPartyMatchmakingMatchConfirmed : Event
    {
        public PartySystem.State.MatchmakingPool Pool { get; private set; }

        public static EventPartyMatchmakingMatchConfirmed Create(PartySystem.State.MatchmakingPool pool)
        {
            return new EventPartyMatchmakingMatchConfirmed { Pool = pool };
        }
    }

    public sealed class EventPartyMatchmakingMatchCanceled : Event
    {
        public static EventPartyMatchmakingMatchCanceled Create() => new EventPartyMatchmakingMatchCanceled();
    }
}
