/*
 * Frames and classifies raw UDP packets. A packed message starts with the magic byte followed by a
 * type byte; anything else is treated as a flat buffer message. DeserializeFromBinary uses
 * GetMessageType to choose a path. Packed command-frame and world-state packages are wrapped whole
 * without parsing, and empty, short or unknown input yields an empty FlatBufferMessage after
 * logging. WriteHeader and ReadHeader write and read the same two-byte prefix.
 */
using System;
using System.IO;

// Used by Udp network manager on Client, Server, Hub, and Proxy.

namespace LansaLix.Ares.Networking
{
    public static class UdpMessage
    {
        // each packed udp msg sent across the wire is prefixed with a single magic byte
        // to distinguish packed udp messages (first byte == magic number) from flat buffer messages (first byte != magic number)
        public const byte HeaderMagicNumber = 0xFB;

        public static FlatBufferMessage DeserializeFromBinary(
            byte[] bytes)
        {
            var messageType = GetMessageType(bytes);
            switch (messageType)
            {
                // A packet that GetMessageType rejected, either under 2 bytes or with an undefined
                // type byte, has already been logged, so an empty message comes back with no
                // further logging.
                case UdpMessageType.None:
                    return new FlatBufferMessage() { };
                case UdpMessageType.FlatBufferMessage:
                    // Malformed flat buffer bytes throw during parsing; the catch logs and returns
                    // an empty message so one bad packet does not escape to the caller.
                    try
                    {
                        return FlatBufferMessage.DeserializeFromBinary(bytes);
                    }
                    catch (Exception e)
                    {
                        Log.MaliciousBytesError(LansaLix.Logging.LogType.Error,
                            $"Failed to deserialize UDP message.  Bad bytes were sent. [DDI] {e}");
                        return new FlatBufferMessage() { };
                    }

                // The whole buffer, including the two header bytes, is kept in the wrapper; the
                // consumer must skip the header when it reads the payload.
                case UdpMessageType.CommandFramePackage:
                    return new FlatBufferMessage()
                    {
                        message = new FbMessageTypeUnion()
                        {
                            Type = FbMessageType.FbCommandFramePackageMinimized,
                            Value = new CommandFramePackageMinimized(bytes),
                        },
                    };
                case UdpMessageType.WorldStateFramePackage:
                    return new FlatBufferMessage()
                    {
                        message = new FbMessageTypeUnion()
                        {
                            Type = FbMessageType.FbWorldStateFramePackageMinimized,
                            Value = new WorldStateFramePackageMinimized(bytes),
                        },
                    };
                // Reached for any defined UdpMessageType value with no case above; logged and
                // returned as an empty message.
                default:
                    Log.MaliciousBytesError(LansaLix.Logging.LogType.Error,
                        $"Unknown UdpMessageData type {messageType}");
                    return new FlatBufferMessage() { };
            }
        }

        /// <summary>
        /// Writes exactly two bytes, magic then type, the layout GetMessageType checks at bytes[0]
        /// and bytes[1].
        /// </summary>
        public static void WriteHeader(BinaryWriter writer, UdpMessageType messageType)
        {
            writer.Write((byte)HeaderMagicNumber);
            writer.Write((byte)messageType);
        }

        /// <summary>
        /// Consumes both header bytes; a wrong magic byte only trips the assert, and the second
        /// byte is still returned as the type.
        /// </summary>
        public static UdpMessageType ReadHeader(BinaryReader reader)
        {
            var magicNumber = reader.ReadByte();
            Log.Assert(LogGroups.Networking, magicNumber == HeaderMagicNumber);
            return (UdpMessageType)reader.ReadByte();
        }
        
        public static UdpMessageType GetMessageType(byte[] bytes)
        {
            // Messages under 2 bytes are rejected even when they do not start with the magic byte,
            // so a 1-byte flat buffer message is treated as None.
            if (bytes.Length < 2)
            {
                Log.MaliciousBytesError(LansaLix.Logging.LogType.Error,
                    $"Unexpectedly small message: [DDI] {bytes.Length} bytes");
                return UdpMessageType.None;
            }

            // For example, {0x10, ...} is handed to the flat buffer path, while {0xFB, t, ...} is
            // classified by t.
            if (bytes[0] != HeaderMagicNumber)
            {
                return UdpMessageType.FlatBufferMessage;
            }

            var result = (UdpMessageType)bytes[1];
            // Cast alone accepts any byte, so IsDefined filters out type bytes with no enum member
            // and turns them into None.
            if (!Enum.IsDefined(typeof(UdpMessageType), result))
            {
                Log.MaliciousBytesError(LansaLix.Logging.LogType.Error, $"Unknown message type: {result}");
                return UdpMessageType.None;
            }

            return result;
        }
    }
}
