/*
 * Plain data for a backend party and its members. Every string starts empty and the member array
 * starts with no entries, so a new object holds no nulls. PartyMemberHelper loops over members to
 * find a player or a unit.
 */
namespace LansaLix.Ares.Networking
{
    /// <summary>
    /// A party as the backend stores and returns it.
    /// </summary>
    public sealed class PartyWrapper
    {
        public enum PartyState
        {
            Idle,
            RunPending,
            RunActive,
        }

        public string partyId = string.Empty;
        public string name = string.Empty;
        public PartyMember[] members = new PartyMember[0];
        public int maxSize;
        /// <summary>
        /// Starts at -1, where the other int fields start at 0.
        /// </summary>
        public int rankedModeDifficultyLevelOverride = -1;
        public string state = string.Empty;
        public string activeRunGameSessionId = string.Empty;
        public bool shouldSkipChangePartyGameSessionPlacement;
    }

    /// <summary>
    /// One member of a backend party.
    /// </summary>
    public sealed class PartyMember
    {
        public string playerId = string.Empty;
        public string characterId = string.Empty;
        public string characterDisplayName = string.Empty;
        public bool isLeader;
        public int rankedModeDifficultyLevel;
        public bool hasPreviouslySubmittedDailyChallengeScore;
        public bool hasPreviouslyPlayedDailyChallenge;
    }
}
