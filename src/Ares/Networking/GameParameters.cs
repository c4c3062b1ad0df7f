namespace LansaLix.Ares.Networking
{
    public enum GameParameterKey
    {
        World,
        PartyId,
        RunId,
        MaxPlayerCount,
        IsDailyChallenge,
        IsRanked,
        SaveGameId,
        SaveGamePlayerId,
        WorldStageOverride,
        WorldSeedOverride,
        ChallengeRating,
        TierOverride,
        DifficultyOverride,
    }

    public static class GameParameterKeyExtensions
    {
        /// <summary>
        /// The name a game session's properties carry the key under.
        /// </summary>
        public static string GetName(this GameParameterKey key)
        {
            return key.ToString();
        }
    }

    /// <summary>
    /// One name and value of a game placement request, as the game session carries it.
    /// </summary>
    public sealed class GameParameter
    {
        public string name;
        public string value;

        public GameParameter(GameParameterKey key, string value)
        {
            name = key.GetName();
            this.value = value;
        }

        public string GetValue()
        {
            return value;
        }
    }

    public static class GameParameterExtensions
    {
        /// <summary>
        /// The first parameter of the key's name, or null.
        /// </summary>
        public static GameParameter GetParameter(this GameParameter[] gameParameters, GameParameterKey key)
        {
            string name = key.GetName();
            foreach (GameParameter gameParameter in gameParameters)
            {
                if (gameParameter.name == name)
                {
                    return gameParameter;
                }
            }
            return null;
        }
    }

    /// <summary>
    /// The parameters a game placement asks for.
    /// </summary>
    public sealed class GameParameters
    {
        public GameParameter[] parameters;

        public GameParameters(GameParameter[] parameters)
        {
            this.parameters = parameters;
        }
    }
}
