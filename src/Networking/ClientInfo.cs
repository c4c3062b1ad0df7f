using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using LansaLix.Ares;
using LansaLix.Ares.Networking;

namespace LansaLix.Networking
{
    /// <summary>
    /// One client of the world server: who it is, its unit, and where its command and world-state
    /// frames stand. It is kept after a dirty disconnect so the player can come back to their unit.
    /// </summary>
    public sealed class ClientInfo
    {
        public enum State
        {
            None,
            Connecting,
            Connected,
            DirtyDisconnected,
        }

        /// <summary>
        /// A set of states: each state's flag is 1 shifted by the state.
        /// </summary>
        [Flags]
        public enum StateFlag
        {
            Connecting = 1 << State.Connecting,
            Connected = 1 << State.Connected,
            DirtyDisconnected = 1 << State.DirtyDisconnected,
        }

        // uint.MaxValue once the host no longer holds a connection for it
        public uint clientId;
        public readonly string playerSessionId;
        public readonly string playerId;
        public readonly string characterId;
        public readonly string characterDisplayName;
        public readonly string playerDisplayName;
        public readonly byte[] clientSaveGameFileBytes;
        public readonly bool forceSaveGame;
        public readonly byte[] clientPlayerSaveFileBytes;
        public long clientTimeUtcUnixOffsetSecs;

        public State state = State.Connecting;
        public EntityHandle entHandle = EntityHandle.InvalidEntity;

        // the host's connection steps for the client; paused while it waits on the client
        public Task connectingCoroutine;
        public bool connectingPaused;

        public int mostRecentReceivedCommandFrame;
        public InputStateAtFrame mostRecentReceivedInputState = InputStateAtFrame.Invalid;
        public int initialServerWorldStateFrameSentToClient;
        public int mostRecentServerWorldStateFrameSentToClient;
        public int mostRecentServerWorldStateFrameAckByClient;
        public WorldStateFrame mostRecentWorldStateFrameAckByClient;
        public int currentCommandFrameBufferSize;
        public readonly Queue<WorldStateFramePackage> worldStateFramePackagesToSend = new Queue<WorldStateFramePackage>();

        public int desyncCommandFrame = -1;
        public bool hasSavedFirstSaveGame;
        public float lastInputTime;
        public float timeLastReceivedCommandFrameSecs;
        public ushort mostRecentClientLatencyTrackingId;
        public long mostRecentRTT;
        public int numMaliciousByteErrors;
        public int lastMaliciousByteErrorSimFrame;

        public ClientInfo(uint setClientId, string setPlayerSessionId, string setPlayerId, string setCharacterId, string setCharacterDisplayName, string setPlayerDisplayName,
            byte[] setClientSaveGameFileBytes, bool setForceSaveGame, byte[] setClientPlayerSaveFileBytes, long setClientTimeUtcUnixOffsetSecs)
        {
            clientId = setClientId;
            playerSessionId = setPlayerSessionId;
            playerId = setPlayerId;
            characterId = setCharacterId;
            characterDisplayName = setCharacterDisplayName;
            playerDisplayName = setPlayerDisplayName;
            clientSaveGameFileBytes = setClientSaveGameFileBytes;
            forceSaveGame = setForceSaveGame;
            clientPlayerSaveFileBytes = setClientPlayerSaveFileBytes;
            clientTimeUtcUnixOffsetSecs = setClientTimeUtcUnixOffsetSecs;
        }

        public bool IsConnecting()
        {
            return state == State.Connecting;
        }

        /// <summary>
        /// The same player coming back on a new connection: it connects again from the start,
        /// keeping its unit, with nothing of the old connection held against it.
        /// </summary>
        public void ResetForReconnect(uint setClientId, long setClientTimeUtcUnixOffsetSecs)
        {
            clientId = setClientId;
            clientTimeUtcUnixOffsetSecs = setClientTimeUtcUnixOffsetSecs;
            state = State.Connecting;
            connectingCoroutine = null;
            connectingPaused = false;
            desyncCommandFrame = -1;
            numMaliciousByteErrors = 0;
            worldStateFramePackagesToSend.Clear();
        }
    }
}
