namespace LansaLix
{
    public static class ServerConfig
    {
        public enum ServerType
        {
            Local,
            Cloud,
        }
    }

    /// <summary>
    /// How the client is set up to run: which servers it talks to and whether it must stay
    /// offline.
    /// </summary>
    public sealed class ClientConfig : ClientConfig.IReadonly
    {
        public ServerConfig.ServerType serverType = ServerConfig.ServerType.Local;
        public bool mockBackend = true;
        public bool forceOffline;
        private bool useOfflineAssetPaths;

        public ServerConfig.ServerType GetServerType() => serverType;

        public bool IsMockBackend() => mockBackend;

        public bool IsForceOffline() => forceOffline;

        /// <summary>
        /// Downloaded assets (catalogs and the like) are then looked up at their offline paths.
        /// </summary>
        public void ChangeToOfflineMode()
        {
            useOfflineAssetPaths = true;
        }

        public interface IReadonly
        {
            ServerConfig.ServerType GetServerType();
        }
    }

    public sealed class EnvironmentConfig : EnvironmentConfig.IReadonly
    {
        public enum EnvironmentType
        {
            Local,
        }

        public EnvironmentType environmentType = EnvironmentType.Local;

        public EnvironmentType GetEnvironmentType() => environmentType;

        public interface IReadonly
        {
            EnvironmentType GetEnvironmentType();
        }
    }
}
