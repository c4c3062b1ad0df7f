namespace LansaLix.Ares.Networking
{
    public enum GameParameterKey
    {
        World,
    }

    /// <summary>
    /// One key and value of a game placement request.
    /// </summary>
    public sealed class GameParameter
    {
        public GameParameterKey key;
        public string value;

        public GameParameter(GameParameterKey key, string value)
        {
            this.key = key;
            this.value = value;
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
