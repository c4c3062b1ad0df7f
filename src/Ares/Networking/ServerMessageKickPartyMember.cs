/*
 * Carries the id of the party member to kick and converts it to and from a one-field FlatBuffers
 * table. Pack builds the id string, then CreateFbServerMessageKickPartyMember opens the table,
 * adds the string offset at field 0 and closes it. Reading goes through __init and then UnPack or
 * the PlayerIdToKick property, and GetPlayerIdToKick returns the unpacked value.
 */
using FlatBuffers;

namespace LansaLix.Ares.Networking
{
    /// <summary>
    /// The world server tells a client that a party member was kicked.
    /// </summary>
    public sealed class ServerMessageKickPartyMember
    {
        private string playerIdToKick = string.Empty;

        private ServerMessageKickPartyMember()
        {
        }

        public ServerMessageKickPartyMember(string playerIdToKick)
        {
            this.playerIdToKick = playerIdToKick;
        }

        public string GetPlayerIdToKick()
        {
            return this.playerIdToKick;
        }

        public struct FbServerMessageKickPartyMember : IFlatbufferObject
        {
            private FlatBuffers.Table __p;
            public FlatBuffers.ByteBuffer ByteBuffer { get { return __p.bb; } }
            public void __init(int _i, FlatBuffers.ByteBuffer _bb) { __p = new FlatBuffers.Table(_i, _bb); }

            /// <summary>
            /// Reads vtable slot 4 (field 0). A buffer without that field gives null, and UnPackTo
            /// stores that null over the empty-string initial value.
            /// </summary>
            public string PlayerIdToKick { get { int o = __p.__offset(4); return o != 0 ? __p.__string(o + __p.bb_pos) : null; } }

            public static FlatBuffers.Offset<FbServerMessageKickPartyMember> CreateFbServerMessageKickPartyMember(FlatBuffers.FlatBufferBuilder builder,
                FlatBuffers.StringOffset playerIdToKickOffset = default) {
                // One slot is reserved, matching the single field index 0 used by
                // AddPlayerIdToKick.
                builder.StartTable(1);
                ServerMessageKickPartyMember.FbServerMessageKickPartyMember.AddPlayerIdToKick(builder, playerIdToKickOffset);
                return ServerMessageKickPartyMember.FbServerMessageKickPartyMember.EndFbServerMessageKickPartyMember(builder);
            }

            /// <summary>
            /// The offset must come from a string created before the table was started. With the
            /// default offset value 0 the field is skipped, so the reader sees null.
            /// </summary>
            public static void AddPlayerIdToKick(FlatBuffers.FlatBufferBuilder builder, FlatBuffers.StringOffset playerIdToKickOffset) { builder.AddOffset(0, playerIdToKickOffset.Value, 0); }
            public static FlatBuffers.Offset<FbServerMessageKickPartyMember> EndFbServerMessageKickPartyMember(FlatBuffers.FlatBufferBuilder builder) {
                int o = builder.EndTable();
                return new FlatBuffers.Offset<FbServerMessageKickPartyMember>(o);
            }
            public ServerMessageKickPartyMember UnPack() {
                var _o = new ServerMessageKickPartyMember();
                return this.UnPackTo(_o);
            }
            public ServerMessageKickPartyMember UnPackTo(ServerMessageKickPartyMember _o) {
                _o.playerIdToKick = this.PlayerIdToKick;
                return _o;
            }
            public static FlatBuffers.Offset<FbServerMessageKickPartyMember> Pack(FlatBuffers.FlatBufferBuilder builder, ServerMessageKickPartyMember _o) {
                // A null message builds nothing and returns the default offset, whose value is 0.
                if (_o == null) return default(FlatBuffers.Offset<FbServerMessageKickPartyMember>);
                var _playerIdToKick = builder.CreateString(_o.playerIdToKick);
                return ServerMessageKickPartyMember.FbServerMessageKickPartyMember.CreateFbServerMessageKickPartyMember(builder,
                    _playerIdToKick);
            }
        }
    }
}
