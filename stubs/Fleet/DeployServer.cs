// Stand-in for the fleet layer that places game sessions on servers (no fleet here): one local
// session on this machine, which accepts every player session, is a hub or a run as its setting
// says, and ends when the world server shuts it down.
using System;
using LansaLix.Ares.Networking;

namespace LansaLix.Networking
{
    public interface IDeployServer
    {
        enum ShutdownType
        {
            Normal,
            Inactivity,
            Exception,
        }

        bool IsHub();
        bool AcceptPlayer(string playerSessionId);
        void RemovePlayer(string playerSessionId);
        string GetGameSessionId();
        string GetHostInstanceId();
        string GetLocalHostName();
        NetworkStats GetNetworkStats();
        EnvironmentConfig GetEnvironmentConfig();
        void Shutdown();
    }

    public sealed class LocalDeployServer : IDeployServer
    {
        private readonly bool isHub;
        private readonly string gameSessionId = "local-" + Guid.NewGuid().ToString("N");
        private readonly EnvironmentConfig environmentConfig = new EnvironmentConfig();

        /// <summary>
        /// The bytes the host carried, as it counts them.
        /// </summary>
        public NetworkStats NetworkStats { get; set; } = new NetworkStats(0, 0);

        public bool IsShutDown { get; private set; }

        public LocalDeployServer(bool isHub)
        {
            this.isHub = isHub;
        }

        public bool IsHub() => isHub;

        public bool AcceptPlayer(string playerSessionId) => true;

        public void RemovePlayer(string playerSessionId)
        {
        }
        public string GetGameSessionId() => gameSessionId;
        public string GetHostInstanceId() => Environment.MachineName;
        public string GetLocalHostName() => Environment.MachineName;
        public NetworkStats GetNetworkStats() => NetworkStats;
        public EnvironmentConfig GetEnvironmentConfig() => environmentConfig;
        public void Shutdown() => IsShutDown = true;
    }
}
