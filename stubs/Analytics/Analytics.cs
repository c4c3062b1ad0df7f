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

        public sealed class StageStartEvent : AnalyticsEvent
        {
            public bool isRanked;
            public int difficultyTier;
            public string runType;
            public int value2;
            public string stageGuid;
            public int challengeRating;
            public int maxPlayerCount;
        }

        public sealed class BytesTransmittedEvent : AnalyticsEvent
        {
            public bool isRanked;
            public int difficultyTier;
            public string runType;
            public string stageGuid;
            public long duration;
            public int amount;
            public int challengeRating;
        }

        public sealed class ServerHealthEvent : AnalyticsEvent
        {
            public bool isRanked;
            public int difficultyTier;
            public string runType;
            public long duration;
            public int amount;
            public int value1;
            public int value2;
            public int value3;
            public int value4;
            public int value5;
            public int maxPlayerCount;
            public int challengeRating;
            public bool result;
            public string option1;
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
            // Only the producer type and the event's class name reach the log; the identity and
            // the event's fields are not used, whereas the analytics service is handed the event
            // to send.
            Log.Info(LogGroups.Analytics, $"{producerType} {analyticsEvent.GetType().Name}");
        }

        /// <summary>
        /// Tracked events are sent nowhere, so none wait to be flushed.
        /// </summary>
        public static void Flush()
        {
        }
    }

    /// <summary>
    /// The analytics service takes no settings: there is nothing to configure.
    /// </summary>
    public static class AnalyticsHelper
    {
        public static void Configure(AnalyticsConfigurationData configurationData, bool isCloudServer, EnvironmentConfig environmentConfig, bool isLocal, bool isClient, bool isOffline)
        {
        }
    }
}
