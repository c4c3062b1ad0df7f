using System;

namespace LansaLix.Ares.Networking
{
    /// <summary>
    /// A data guid the backend names.
    /// </summary>
    [Serializable]
    public sealed class DailyChallengeGuid
    {
        public string guid = string.Empty;
    }

    /// <summary>
    /// A class the daily challenge offers, with the trinket it comes with (or none).
    /// </summary>
    [Serializable]
    public sealed class DailyChallengeCharacterClass
    {
        public string guid = string.Empty;
        public string trinketGuid;
    }

    /// <summary>
    /// A stage book of the daily challenge, in the order given.
    /// </summary>
    [Serializable]
    public sealed class StageBookDaily
    {
        public string guid = string.Empty;
        public int order;
    }

    /// <summary>
    /// One daily challenge as the backend sets it, for one party size.
    /// </summary>
    [Serializable]
    public sealed class DailyChallenge
    {
        public int partySize;
        public int seed;
        public DateTime startDateUtc;
        public DateTime endDateUtc;
        public DailyChallengeGuid[] stageMutators = new DailyChallengeGuid[0];
        public DailyChallengeCharacterClass[] characterClasses = new DailyChallengeCharacterClass[0];
        public StageBookDaily[] stageBooks = new StageBookDaily[0];
        public DailyChallengeGuid villain = new DailyChallengeGuid();
    }

    public sealed class DailyChallengesWrapper
    {
        public DailyChallenge[] dailyChallenges = new DailyChallenge[0];
    }
}
