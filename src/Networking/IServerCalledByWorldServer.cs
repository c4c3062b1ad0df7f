using LansaLix.Ares.Networking;

namespace LansaLix.Networking
{
    /// <summary>
    /// The host that carries the world server's datagrams: the world server tells it to drop a
    /// client's connection.
    /// </summary>
    public interface IServerCalledByWorldServer
    {
        void RemoveClient(uint clientId, DisconnectReason reason);
    }
}
