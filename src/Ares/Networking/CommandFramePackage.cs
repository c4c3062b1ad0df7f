using System;
using System.Collections.Generic;
using System.IO;
using LansaLix.Logging;

namespace LansaLix.Ares.Networking
{
    /// <summary>
    /// What a client sends each tick: its command frames not yet acknowledged, the last world-state
    /// frame it received, and latency tracking ids. On the wire it is minimized: a frame's input
    /// state is left out when it equals the previous frame's, known from the frame before it in
    /// the package or from the input state the server last received. The world commands in the
    /// frames are the simulation's and are not carried.
    /// </summary>
    public sealed class CommandFramePackage
    {
        private readonly int mostRecentServerWorldStateFrameAckByClient;
        private readonly ushort clientLatencyTrackingId;
        private readonly ushort mostRecentServerLatencyTrackingId;
        private readonly List<CommandFrame> commandFrames;
        private EntityHandle playerEntHandle;

        // what it was converted from, for VerifyMinimization
        private byte[] minimizedBytes;
        private InputStateAtFrame minimizedAgainst;

        public CommandFramePackage(int setMostRecentServerWorldStateFrameAckByClient, ushort setClientLatencyTrackingId, ushort setMostRecentServerLatencyTrackingId, List<CommandFrame> setCommandFrames)
        {
            mostRecentServerWorldStateFrameAckByClient = setMostRecentServerWorldStateFrameAckByClient;
            clientLatencyTrackingId = setClientLatencyTrackingId;
            mostRecentServerLatencyTrackingId = setMostRecentServerLatencyTrackingId;
            commandFrames = setCommandFrames;
        }

        public int GetMostRecentServerWorldStateFrameAckByClient() => mostRecentServerWorldStateFrameAckByClient;
        public ushort GetClientLatencyTrackingId() => clientLatencyTrackingId;
        public ushort GetMostRecentServerLatencyTrackingId() => mostRecentServerLatencyTrackingId;
        public List<CommandFrame> GetCommandFrames() => commandFrames;
        public EntityHandle GetPlayerEntHandle() => playerEntHandle;
        public void SetPlayerEntHandle(EntityHandle setPlayerEntHandle) => playerEntHandle = setPlayerEntHandle;

        /// <summary>
        /// True when the player moved or commanded anything in one of the frames.
        /// </summary>
        public bool HasClientInput()
        {
            foreach (CommandFrame commandFrame in commandFrames)
            {
                if (commandFrame.GetInputState().moveDirection != FixedPointy.FixVec2.Zero || commandFrame.GetWorldCommands().Count > 0)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// The package as the client sends it, minimized against the input state the server last
        /// received from it.
        /// </summary>
        public CommandFramePackageMinimized Minimize(InputStateAtFrame mostRecentReceivedInputState)
        {
            using var stream = new MemoryStream();
            using var writer = new BinaryWriter(stream);
            UdpMessage.WriteHeader(writer, UdpMessageType.CommandFramePackage);
            writer.Write(mostRecentServerWorldStateFrameAckByClient);
            writer.Write(clientLatencyTrackingId);
            writer.Write(mostRecentServerLatencyTrackingId);
            writer.Write((byte)commandFrames.Count);
            InputStateAtFrame previous = mostRecentReceivedInputState;
            foreach (CommandFrame commandFrame in commandFrames)
            {
                InputState inputState = commandFrame.GetInputState();
                bool isSameAsPrevious = previous.isValid && previous.frame == commandFrame.GetFrame() - 1 && previous.inputState.moveDirection == inputState.moveDirection;
                writer.Write(commandFrame.GetFrame());
                writer.Write(!isSameAsPrevious);
                if (!isSameAsPrevious)
                {
                    inputState.Write(writer);
                }
                previous = new InputStateAtFrame(commandFrame.GetFrame(), inputState);
            }
            writer.Flush();
            return new CommandFramePackageMinimized(stream.ToArray());
        }

        /// <summary>
        /// Reads a minimized package. Bytes that are cut short, run on, hold too many frames or
        /// leave out an input state that can't be known are blamed on the sender and give false.
        /// </summary>
        public static bool TryToConvertFromMinimized(CommandFramePackageMinimized minimized, InputStateAtFrame mostRecentReceivedInputState, out CommandFramePackage commandFramePackage)
        {
            commandFramePackage = null;
            try
            {
                using var reader = new BinaryReader(new MemoryStream(minimized.bytes));
                UdpMessage.ReadHeader(reader);
                int ack = reader.ReadInt32();
                ushort clientLatencyTrackingId = reader.ReadUInt16();
                ushort serverLatencyTrackingId = reader.ReadUInt16();
                int numCommandFrames = reader.ReadByte();
                var commandFrames = new List<CommandFrame>(numCommandFrames);
                InputStateAtFrame previous = mostRecentReceivedInputState;
                for (int i = 0; i < numCommandFrames; ++i)
                {
                    int frame = reader.ReadInt32();
                    InputState inputState;
                    if (reader.ReadBoolean())
                    {
                        inputState = InputState.Read(reader);
                    }
                    else if (previous.isValid && previous.frame == frame - 1)
                    {
                        inputState = previous.inputState;
                    }
                    else
                    {
                        Log.MaliciousBytesError(LogType.Error, $"CommandFramePackage leaves out the input state of frame {frame} [DDI] with no frame before it");
                        return false;
                    }
                    commandFrames.Add(new CommandFrame(frame, inputState));
                    previous = new InputStateAtFrame(frame, inputState);
                }
                if (reader.BaseStream.Position != reader.BaseStream.Length)
                {
                    Log.MaliciousBytesError(LogType.Error, $"CommandFramePackage has {reader.BaseStream.Length - reader.BaseStream.Position} bytes past its end [DDI]");
                    return false;
                }
                commandFramePackage = new CommandFramePackage(ack, clientLatencyTrackingId, serverLatencyTrackingId, commandFrames)
                {
                    minimizedBytes = minimized.bytes,
                    minimizedAgainst = mostRecentReceivedInputState,
                };
                return true;
            }
            catch (EndOfStreamException e)
            {
                Log.MaliciousBytesError(LogType.Error, $"CommandFramePackage cut short [DDI] {e.Message}");
                return false;
            }
        }

        /// <summary>
        /// Asserts that the package minimizes back to the bytes it was read from.
        /// </summary>
        public void VerifyMinimization()
        {
            if (minimizedBytes != null)
            {
                byte[] bytes = Minimize(minimizedAgainst).bytes;
                Log.Assert(LogGroups.Networking, bytes.AsSpan().SequenceEqual(minimizedBytes), "CommandFramePackage was not minimized as expected");
            }
        }
    }
}
