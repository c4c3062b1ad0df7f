namespace LansaLix.Ares
{
    /// <summary>
    /// What a joining client starts from: the world as it was after the frame before the one it
    /// joins at, who it is for, which server sent it, and whether the player is resuming a unit
    /// they had.
    /// </summary>
    public sealed class InitialWorldSync
    {
        private int initialFrame;
        private readonly WorldState worldState = new WorldState();
        private string playerId = string.Empty;
        private string serverVersion = string.Empty;
        private string serverInstanceId = string.Empty;
        private string serverInstanceRegion = string.Empty;
        private string clientIp = string.Empty;
        private bool isResuming;

        public void Set(int setInitialFrame, WorldState.IReadonly setWorldState, string setPlayerId, string setServerVersion, string setServerInstanceId, string setServerInstanceRegion, string setClientIp)
        {
            initialFrame = setInitialFrame;
            setWorldState.CopyTo(worldState, WorldState.CopyOptions.None);
            playerId = setPlayerId;
            serverVersion = setServerVersion;
            serverInstanceId = setServerInstanceId;
            serverInstanceRegion = setServerInstanceRegion;
            clientIp = setClientIp;
            isResuming = false;
        }

        public void SetIsResuming(bool setIsResuming)
        {
            isResuming = setIsResuming;
        }

        public string GetPlayerId()
        {
            return playerId;
        }
    }
}
