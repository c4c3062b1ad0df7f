using LansaLix.Ares.Networking;

namespace LansaLix
{
    /// <summary>
    /// A friend on the platform, with what the backend knows of them when they play this game.
    /// </summary>
    public sealed class PlatformFriend
    {
        public string playerId = string.Empty;
        public string displayName = string.Empty;
        public bool isOnline;
        public bool isFriend;
        public bool isPlayingArtemis;
        public bool isInHub;
        public string activeHubGameSessionId = string.Empty;
        public int rankedModeDifficultyLevel;
        public string partyId = string.Empty;
        public PartyWrapper party;
    }
}
