namespace LansaLix.Ares.Networking
{
    /// <summary>
    /// Where a player is playing, as the backend keeps it while they are on a server.
    /// </summary>
    public sealed class Activity
    {
        public string playerId = string.Empty;
        public string serverInstanceId = string.Empty;
        public string playerSessionId = string.Empty;
        public string characterId = string.Empty;
        public string characterDisplayName = string.Empty;
        public string playerDisplayName = string.Empty;
    }

    public sealed class OnlineSessionCountWrapper
    {
        public string playerId = string.Empty;
        public int sessionCount;
    }

    /// <summary>
    /// The backend's answer to applying offline progress; the server reads only whether it
    /// succeeded.
    /// </summary>
    public sealed class ApplyOfflineProgressWrapper
    {
    }
}
