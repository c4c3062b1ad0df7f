/*
 * Player data events: currency, cosmetic and pass refreshes, a save acknowledgement, a file write
 * failure and a log out. Two of them carry a payload, an int save id and a force flag. Like every
 * Event, each is built by a static Create and is handled at most once by each system.
 */
namespace LansaLix.EcsEventSystem
{
    public sealed class EventOnPremiumCurrencyRefreshed : Event
    {
        public static EventOnPremiumCurrencyRefreshed Create() => new EventOnPremiumCurrencyRefreshed();
    }

    public sealed class EventOnCosmeticsOwnedUpdated : Event
    {
        public static EventOnCosmeticsOwnedUpdated Create() => new EventOnCosmeticsOwnedUpdated();
    }

    public sealed class EventOnPremiumPassesOwnedUpdated : Event
    {
        public static EventOnPremiumPassesOwnedUpdated Create() => new EventOnPremiumPassesOwnedUpdated();
    }

    public sealed class EventOnSaveGameAcknowledged : Event
    {
        public int SaveGameId { get; private set; }

        /// <summary>
        /// SaveGameId is the only field set, and a copy made by CreateCopy keeps the same id.
        /// </summary>
        public static EventOnSaveGameAcknowledged Create(int saveGameId) => new EventOnSaveGameAcknowledged { SaveGameId = saveGameId };
    }

    /// <summary>
    /// Asks for the premium currency to be fetched again; force skips any wait between fetches.
    /// </summary>
    public sealed class EventRefreshPremiumCurrency : Event
    {
        public bool Force { get; private set; }

        public static EventRefreshPremiumCurrency Create(bool force) => new EventRefreshPremiumCurrency { Force = force };
    }

    /// <summary>
    /// Writing a file of the player's progress failed.
    /// </summary>
    public sealed class EventFileIoFailed : Event
    {
        public static EventFileIoFailed Create() => new EventFileIoFailed();
    }

    public sealed class EventLogOut : Event
    {
        public static EventLogOut Create() => new EventLogOut();
    }
}
