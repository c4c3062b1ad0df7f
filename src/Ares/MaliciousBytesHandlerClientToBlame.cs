using System;

namespace LansaLix.Ares
{
    /// <summary>
    /// The client that bad bytes are put down to while they are being read: by client id while a
    /// datagram is read, by its unit while its commands run. At most one is set.
    /// </summary>
    public sealed class MaliciousBytesHandlerClientToBlame
    {
        public long ClientIdToBlame { get; private set; } = -1;
        public EntityHandle ClientEntHandleToBlame { get; private set; } = EntityHandle.InvalidEntity;

        public void SetClientToBlame(uint clientId)
        {
            ClearClientToBlame();
            ClientIdToBlame = clientId;
        }

        public void SetClientToBlame(EntityHandle clientEntHandle)
        {
            ClearClientToBlame();
            ClientEntHandleToBlame = clientEntHandle;
        }

        public void ClearClientToBlame()
        {
            ClientIdToBlame = -1;
            ClientEntHandleToBlame = EntityHandle.InvalidEntity;
        }

        public bool HasClientToBlame()
        {
            return ClientIdToBlame >= 0 || ClientEntHandleToBlame.IsValid;
        }
    }

    /// <summary>
    /// Blames the client for bad bytes until disposed.
    /// </summary>
    public readonly struct SetMaliciousBytesHandlerClientToBlameInThisScope : IDisposable
    {
        private readonly WorldServer worldServer;

        public SetMaliciousBytesHandlerClientToBlameInThisScope(WorldServer setWorldServer, uint clientId)
        {
            worldServer = setWorldServer;
            worldServer.SetMaliciousBytesHandlerClientToBlame(clientId);
        }

        public SetMaliciousBytesHandlerClientToBlameInThisScope(WorldServer setWorldServer, EntityHandle clientEntHandle)
        {
            worldServer = setWorldServer;
            worldServer.SetMaliciousBytesHandlerClientToBlame(clientEntHandle);
        }

        public void Dispose()
        {
            worldServer.ClearMaliciousBytesHandlerClientToBlame();
        }
    }
}
