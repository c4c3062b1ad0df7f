/*
 * Carries a save game hash and a failure message and converts them to and from a two-field
 * FlatBuffers table: field 0 is the hash and field 1 the message. Pack creates the message string
 * first, then CreateFbServerMessageSetLatestSaveGameReply opens a two-slot table, adds the message
 * offset and the hash, and closes it. A reader calls __init on the buffer, and UnPack copies both
 * fields into a new instance. The class has no getters, so its values leave only by packing.
 */
using FlatBuffers;

namespace LansaLix.Ares.Networking
{
    /// <summary>
    /// The world server answers a request to keep a save game; an empty failure message means it was kept.
    /// </summary>
    public sealed class ServerMessageSetLatestSaveGameReply
    {
        private int saveGameHash;
        private string failureMessage = string.Empty;

        private ServerMessageSetLatestSaveGameReply()
        {
        }

        public ServerMessageSetLatestSaveGameReply(int saveGameHash, string failureMessage)
        {
            this.saveGameHash = saveGameHash;
            this.failureMessage = failureMessage;
        }

        public struct FbServerMessageSetLatestSaveGameReply : IFlatbufferObject
        {
            private FlatBuffers.Table __p;
            public FlatBuffers.ByteBuffer ByteBuffer { get { return __p.bb; } }
            public void __init(int _i, FlatBuffers.ByteBuffer _bb) { __p = new FlatBuffers.Table(_i, _bb); }

            /// <summary>
            /// Slot 4 is field 0, and it reads 0 when absent. AddSaveGameHash uses 0 as the
            /// default, so unless the builder forces defaults a hash of 0 is left out of the buffer
            /// and still reads back as 0.
            /// </summary>
            public int SaveGameHash { get { int o = __p.__offset(4); return o != 0 ? __p.bb.GetInt(o + __p.bb_pos) : (int)0; } }
            /// <summary>
            /// Slot 6 is field 1. Packing an empty message still creates a string, so it is written
            /// and reads back as an empty string; only a buffer that lacks the field reads null.
            /// </summary>
            public string FailureMessage { get { int o = __p.__offset(6); return o != 0 ? __p.__string(o + __p.bb_pos) : null; } }

            public static FlatBuffers.Offset<FbServerMessageSetLatestSaveGameReply> CreateFbServerMessageSetLatestSaveGameReply(FlatBuffers.FlatBufferBuilder builder,
                int saveGameHash = 0,
                FlatBuffers.StringOffset failureMessageOffset = default) {
                builder.StartTable(2);
                ServerMessageSetLatestSaveGameReply.FbServerMessageSetLatestSaveGameReply.AddFailureMessage(builder, failureMessageOffset);
                ServerMessageSetLatestSaveGameReply.FbServerMessageSetLatestSaveGameReply.AddSaveGameHash(builder, saveGameHash);
                return ServerMessageSetLatestSaveGameReply.FbServerMessageSetLatestSaveGameReply.EndFbServerMessageSetLatestSaveGameReply(builder);
            }

            public static void AddSaveGameHash(FlatBuffers.FlatBufferBuilder builder, int saveGameHash) { builder.AddInt(0, saveGameHash, 0); }
            public static void AddFailureMessage(FlatBuffers.FlatBufferBuilder builder, FlatBuffers.StringOffset failureMessageOffset) { builder.AddOffset(1, failureMessageOffset.Value, 0); }
            public static FlatBuffers.Offset<FbServerMessageSetLatestSaveGameReply> EndFbServerMessageSetLatestSaveGameReply(FlatBuffers.FlatBufferBuilder builder) {
                int o = builder.EndTable();
                return new FlatBuffers.Offset<FbServerMessageSetLatestSaveGameReply>(o);
            }
            public ServerMessageSetLatestSaveGameReply UnPack() {
                var _o = new ServerMessageSetLatestSaveGameReply();
                return this.UnPackTo(_o);
            }
            public ServerMessageSetLatestSaveGameReply UnPackTo(ServerMessageSetLatestSaveGameReply _o) {
                _o.saveGameHash = this.SaveGameHash;
                _o.failureMessage = this.FailureMessage;
                return _o;
            }
            public static FlatBuffers.Offset<FbServerMessageSetLatestSaveGameReply> Pack(FlatBuffers.FlatBufferBuilder builder, ServerMessageSetLatestSaveGameReply _o) {
                if (_o == null) return default(FlatBuffers.Offset<FbServerMessageSetLatestSaveGameReply>);
                // Must happen before StartTable in the create call, because the builder can't
                // write a string inside an open table.
                var _failureMessage = builder.CreateString(_o.failureMessage);
                return ServerMessageSetLatestSaveGameReply.FbServerMessageSetLatestSaveGameReply.CreateFbServerMessageSetLatestSaveGameReply(builder,
                    _o.saveGameHash,
                    _failureMessage);
            }
        }
    }
}
