// Stand-in for the analytics service (not here): a tracked event is logged.
namespace LansaLix.AnalyticsTracking
{
    public sealed class AnalyticsIdentity : AnalyticsIdentity.IReadonly
    {
        public interface IReadonly
        {
        }
    }

    /// <summary>
    /// The ids a replayed client session stands in with.
    /// </summary>
    public static class AnalyticsIdentityId
    {
        public const string replayPlayerId = "replay-player";
        public const string replayCharId = "replay-character";
        public const string replayPartyId = "replay-party";
    }

    public static class AnalyticsEvent
    {
        public enum ProducerType
        {
            Client,
        }

        public sealed class PartyFormedEvent
        {
            public string selectedOption;
        }
    }
}

namespace LansaLix
{
    using LansaLix.AnalyticsTracking;

    public static class Analytics
    {
        public static void Track(AnalyticsEvent.PartyFormedEvent analyticsEvent, AnalyticsIdentity.IReadonly identity, AnalyticsEvent.ProducerType producerType)
        {
            Log.Info(LogGroups.Analytics, $"{producerType} {nameof(AnalyticsEvent.PartyFormedEvent)}: {analyticsEvent.selectedOption}");
        }
    }
}
