// Stand-in for the analytics service (not reachable here): events are handed to it and sent nowhere.
namespace LansaLix
{
    public static class Analytics
    {
        public static void Track(AnalyticsTracking.AnalyticsEvent analyticsEvent, string identity, AnalyticsTracking.AnalyticsEvent.ProducerType producerType)
        {
        }
    }
}

namespace LansaLix.AnalyticsTracking
{
    public abstract class AnalyticsEvent
    {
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
            public string selectedOption;
        }
    }
}
