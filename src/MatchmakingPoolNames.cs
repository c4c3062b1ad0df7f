namespace LansaLix
{
    /// <summary>
    /// The matchmaking pools as the backend names them.
    /// </summary>
    public static class MatchmakingPoolNames
    {
        public const string Deep = nameof(PartySystem.State.MatchmakingPool.Deep);
        public const string Daily = nameof(PartySystem.State.MatchmakingPool.Daily);
    }
}
