using System.Collections.Generic;
using System.IO;

namespace LansaLix.Ares.Networking
{
    /// <summary>
    /// What the server sends one client each frame: the new world-state frames, which of the
    /// client's command frames it has, how many it holds ahead, and latency tracking ids. On the
    /// wire each command frame carries its owner, frame and input state; its world commands are
    /// the simulation's and are not carried.
    /// </summary>
    public sealed class WorldStateFramePackage : IUdpMessage
    {
        private readonly EntityHandle playerEntHandle;
        private readonly int mostRecentReceivedCommandFrame;
        private readonly int commandFrameBufferSize;
        private ushort serverLatencyTrackingId;
        private ushort clientLatencyTrackingId;
        private readonly List<WorldStateFrame> worldStateFrames = new List<WorldStateFrame>();

        public WorldStateFramePackage(EntityHandle setPlayerEntHandle, int setMostRecentReceivedCommandFrame, int setCommandFrameBufferSize)
        {
            playerEntHandle = setPlayerEntHandle;
            mostRecentReceivedCommandFrame = setMostRecentReceivedCommandFrame;
            commandFrameBufferSize = setCommandFrameBufferSize;
        }

        public void SetLatencyTrackingInfo(ushort setServerLatencyTrackingId, ushort setClientLatencyTrackingId)
        {
            serverLatencyTrackingId = setServerLatencyTrackingId;
            clientLatencyTrackingId = setClientLatencyTrackingId;
        }

        public void AddWorldStateFrame(WorldStateFrame worldStateFrame)
        {
            worldStateFrames.Add(worldStateFrame);
        }

        public byte[] GetUdpMessageBytes()
        {
            using var stream = new MemoryStream();
            using var writer = new BinaryWriter(stream);
            UdpMessage.WriteHeader(writer, UdpMessageType.WorldStateFramePackage);
            writer.Write(playerEntHandle.id);
            writer.Write(mostRecentReceivedCommandFrame);
            writer.Write(commandFrameBufferSize);
            writer.Write(serverLatencyTrackingId);
            writer.Write(clientLatencyTrackingId);
            writer.Write((byte)worldStateFrames.Count);
            foreach (WorldStateFrame worldStateFrame in worldStateFrames)
            {
                writer.Write(worldStateFrame.GetFrame());
                writer.Write(worldStateFrame.GetExpectedVerifyHash());
                writer.Write((byte)worldStateFrame.GetCommandFrames().Count);
                foreach (CommandFrame commandFrame in worldStateFrame.GetCommandFrames())
                {
                    writer.Write(commandFrame.GetCommandOwnerEntityHandle().id);
                    writer.Write(commandFrame.GetFrame());
                    commandFrame.GetInputState().Write(writer);
                }
            }
            writer.Flush();
            return stream.ToArray();
        }
    }
}
