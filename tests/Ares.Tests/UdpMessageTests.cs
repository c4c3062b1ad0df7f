using System.Collections.Generic;
using System.IO;
using FlatBuffers;
using LansaLix;
using LansaLix.Ares.Networking;
using LansaLix.Logging;
using Xunit;

namespace Ares.Tests
{
    [Collection("ReplayHelper")]
    public class UdpMessageTests
    {
        private sealed class Handler : IMaliciousBytesHandler
        {
            public readonly List<string> errors = new List<string>();

            public bool HandleMaliciousBytesError(string errorMsg)
            {
                errors.Add(errorMsg);
                return true;
            }
        }

        [Fact]
        public void APackedMessageReadsBackWithItsTypeAndBytes()
        {
            var stream = new MemoryStream();
            var writer = new BinaryWriter(stream);
            UdpMessage.WriteHeader(writer, UdpMessageType.CommandFramePackage);
            writer.Write(42);
            byte[] bytes = stream.ToArray();

            UdpMessageType readType = UdpMessage.ReadHeader(new BinaryReader(new MemoryStream(bytes)));
            FlatBufferMessage message = UdpMessage.DeserializeFromBinary(bytes);

            Assert.Equal(UdpMessageType.CommandFramePackage, UdpMessage.GetMessageType(bytes));
            Assert.Equal(UdpMessageType.CommandFramePackage, readType);
            Assert.Equal(FbMessageType.FbCommandFramePackageMinimized, message.message.Type);
            Assert.Same(bytes, Assert.IsType<CommandFramePackageMinimized>(message.message.Value).GetUdpMessageBytes());
        }

        [Fact]
        public void AServerMessageSerializedInsideAFlatBufferMessageReadsBack()
        {
            var sent = new FlatBufferMessage()
            {
                message = new FbMessageTypeUnion()
                {
                    Type = FbMessageType.FbServerMessage,
                    Value = new ServerMessage(new ServerMessageOnlineSessionCount("player", 12)),
                },
            };

            FlatBufferMessage read = UdpMessage.DeserializeFromBinary(FlatBufferMessage.SerializeToBinary(sent));
            ServerMessage serverMessage = read.message.As<ServerMessage>();
            var sessionCount = serverMessage.message.As<ServerMessageOnlineSessionCount>();

            Assert.Equal(FbServerMessageType.FbServerMessageOnlineSessionCount, serverMessage.message.Type);
            Assert.Equal(("player", 12), (sessionCount.GetPlayerId(), sessionCount.GetSessionCount()));
        }

        [Fact]
        public void BadPacketsAreReportedAsMaliciousBytesAndGiveNoMessage()
        {
            var handler = new Handler();
            Log.SetMaliciousBytesHandler(handler);
            try
            {
                byte[] kick = FlatBufferMessage.SerializeToBinary(new FlatBufferMessage()
                {
                    message = new FbMessageTypeUnion()
                    {
                        Type = FbMessageType.FbClientMessageKickPartyMember,
                        Value = new ClientMessageKickPartyMember("party", "leader", "p2", "c2"),
                    },
                });

                FlatBufferMessage tooSmall = UdpMessage.DeserializeFromBinary(new byte[] { UdpMessage.HeaderMagicNumber });
                FlatBufferMessage unknownType = UdpMessage.DeserializeFromBinary(new byte[] { UdpMessage.HeaderMagicNumber, 200, 1 });
                FlatBufferMessage truncated = UdpMessage.DeserializeFromBinary(kick[..6]);

                Assert.Null(tooSmall.message);
                Assert.Null(unknownType.message);
                Assert.Null(truncated.message);
                Assert.Equal(3, handler.errors.Count);
                Assert.Contains("Unexpectedly small message", handler.errors[0]);
                Assert.Contains("Unknown message type", handler.errors[1]);
                Assert.Contains("Failed to deserialize UDP message", handler.errors[2]);
                Assert.Equal("p2", UdpMessage.DeserializeFromBinary(kick).message.AsFbClientMessageKickPartyMember().GetPlayerIdToKick());
            }
            finally
            {
                Log.SetMaliciousBytesHandler(null);
            }
        }
    }
}
