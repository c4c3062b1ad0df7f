// Stand-in for the analytics service (not reachable here): a tracked event is logged and sent nowhere.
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

    public abstract class AnalyticsEvent
    {
        public string selectedOption;

        public enum ProducerType
        {
            Client,
            Server,
        }

        public sealed class XpGainEvent : AnalyticsEvent
        {
            public bool isRanked;
            public int difficultyTier;
            public string runType;
            public string characterClassGuid;
            public int amount;
        }

        public sealed class PartyFormedEvent : AnalyticsEvent
        {
        }
    }
}

namespace LansaLix
{
    using LansaLix.AnalyticsTracking;

    public static class Analytics
    {
        public static void Track(AnalyticsEvent analyticsEvent, AnalyticsIdentity.IReadonly identity, AnalyticsEvent.ProducerType producerType)
        {
            Log.Info(LogGroups.Analytics, $"{producerType} {analyticsEvent.GetType().Name}");
        }
    }
}
