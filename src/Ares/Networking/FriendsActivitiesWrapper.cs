namespace LansaLix.Ares.Networking
{
    /// <summary>
    /// What the backend knows of a player's friends who are playing.
    /// </summary>
    public sealed class FriendsActivitiesWrapper
    {
        public FriendActivity[] friendsActivities = new FriendActivity[0];
    }

    /// <summary>
    /// A friend who is playing: where, at which rank, and in which party.
    /// </summary>
    public sealed class FriendActivity
    {
        public string playerId = string.Empty;
        public bool isInHub;
        public string activeHubGameSessionId = string.Empty;
        public int rankedModeDifficultyLevel;
        public string partyId = string.Empty;
        public PartyWrapper party;
    }
}
