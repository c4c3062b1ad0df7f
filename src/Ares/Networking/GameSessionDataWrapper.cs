namespace LansaLix.Ares.Networking
{
    /// <summary>
    /// The data a game session is placed with, beyond its parameters: JSON of the daily challenge
    /// and of the party, either blank when the session has none.
    /// </summary>
    public sealed class GameSessionDataWrapper
    {
        public string dailyChallengeJson = string.Empty;
        public string partyInformationJson = string.Empty;
    }
}
