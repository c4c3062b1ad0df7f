/*
 * Carries a player id and a success flag from the world server, and converts them to and from a
 * FlatBuffers table of two fields. Pack builds the id string first and then the table. UnPack
 * reads both fields into a new instance made through the private constructor. ServerMessage's
 * union packs and unpacks it under tag FbServerMessageAcknowledgeFullSave.
 */
using FlatBuffers;

namespace LansaLix.Ares.Networking
{
    /// <summary>
    /// The world server tells a client that its full save finished.
    /// </summary>
    public sealed class ServerMessageAcknowledgeFullSave
    {
        /// <summary>
        /// Starts empty, but UnPackTo can set it to null when the received table has no id.
        /// </summary>
        private string playerId = string.Empty;
        private bool success;

        /// <summary>
        /// Only UnPack uses it, filling in both fields afterwards.
        /// </summary>
        private ServerMessageAcknowledgeFullSave()
        {
        }

        public ServerMessageAcknowledgeFullSave(string playerId, bool success)
        {
            this.playerId = playerId;
            this.success = success;
        }

        public struct FbServerMessageAcknowledgeFullSave : IFlatbufferObject
        {
            private FlatBuffers.Table __p;
            public FlatBuffers.ByteBuffer ByteBuffer { get { return __p.bb; } }
            public void __init(int _i, FlatBuffers.ByteBuffer _bb) { __p = new FlatBuffers.Table(_i, _bb); }

            /// <summary>
            /// Vtable offset 4 is field 0; an absent field reads as null.
            /// </summary>
            public string PlayerId { get { int o = __p.__offset(4); return o != 0 ? __p.__string(o + __p.bb_pos) : null; } }
            /// <summary>
            /// Vtable offset 6 is field 1; any nonzero byte reads as true, and an absent field
            /// reads as false.
            /// </summary>
            public bool Success { get { int o = __p.__offset(6); return o != 0 ? 0 != __p.bb.Get(o + __p.bb_pos) : (bool)false; } }

            public static FlatBuffers.Offset<FbServerMessageAcknowledgeFullSave> CreateFbServerMessageAcknowledgeFullSave(FlatBuffers.FlatBufferBuilder builder,
                FlatBuffers.StringOffset playerIdOffset = default,
                bool success = false) {
                builder.StartTable(2);
                ServerMessageAcknowledgeFullSave.FbServerMessageAcknowledgeFullSave.AddPlayerId(builder, playerIdOffset);
                ServerMessageAcknowledgeFullSave.FbServerMessageAcknowledgeFullSave.AddSuccess(builder, success);
                return ServerMessageAcknowledgeFullSave.FbServerMessageAcknowledgeFullSave.EndFbServerMessageAcknowledgeFullSave(builder);
            }

            public static void AddPlayerId(FlatBuffers.FlatBufferBuilder builder, FlatBuffers.StringOffset playerIdOffset) { builder.AddOffset(0, playerIdOffset.Value, 0); }
            /// <summary>
            /// A false flag equals the default and is not written; it reads back as false through
            /// Success.
            /// </summary>
            public static void AddSuccess(FlatBuffers.FlatBufferBuilder builder, bool success) { builder.AddBool(1, success, false); }
            public static FlatBuffers.Offset<FbServerMessageAcknowledgeFullSave> EndFbServerMessageAcknowledgeFullSave(FlatBuffers.FlatBufferBuilder builder) {
                int o = builder.EndTable();
                return new FlatBuffers.Offset<FbServerMessageAcknowledgeFullSave>(o);
            }
            public ServerMessageAcknowledgeFullSave UnPack() {
                var _o = new ServerMessageAcknowledgeFullSave();
                return this.UnPackTo(_o);
            }
            public ServerMessageAcknowledgeFullSave UnPackTo(ServerMessageAcknowledgeFullSave _o) {
                _o.playerId = this.PlayerId;
                _o.success = this.Success;
                return _o;
            }
            public static FlatBuffers.Offset<FbServerMessageAcknowledgeFullSave> Pack(FlatBuffers.FlatBufferBuilder builder, ServerMessageAcknowledgeFullSave _o) {
                if (_o == null) return default(FlatBuffers.Offset<FbServerMessageAcknowledgeFullSave>);
                // The string must be built before CreateFbServerMessageAcknowledgeFullSave opens
                // the table, since the builder cannot add a string while a table is open.
                var _playerId = builder.CreateString(_o.playerId);
                return ServerMessageAcknowledgeFullSave.FbServerMessageAcknowledgeFullSave.CreateFbServerMessageAcknowledgeFullSave(builder,
                    _playerId,
                    _o.success);
            }
        }
    }
}
