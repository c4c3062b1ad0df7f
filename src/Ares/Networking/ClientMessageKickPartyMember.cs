/*
 * Carries the party, its leader, and the player and character to remove as four strings, and
 * converts them to and from a FlatBuffers table. To send, Pack writes each string into the builder
 * first and then hands the four offsets to CreateFbClientMessageKickPartyMember, which opens the
 * table, adds the fields and closes it. To receive, a reader binds the buffer with __init, and
 * UnPack copies every field into a new object made by the private constructor. The string fields
 * start empty, but UnPack overwrites them with whatever the getters return.
 */
using FlatBuffers;

namespace LansaLix.Ares.Networking
{
    /// <summary>
    /// A party leader asks the world server to kick a member from the party.
    /// </summary>
    public sealed class ClientMessageKickPartyMember
    {
        private string partyId = string.Empty;
        private string partyLeaderPlayerId = string.Empty;
        private string playerIdToKick = string.Empty;
        private string characterIdToKick = string.Empty;

        /// <summary>
        /// Used by UnPack to create an empty object that UnPackTo then fills.
        /// </summary>
        private ClientMessageKickPartyMember()
        {
        }

        /// <summary>
        /// The arguments are stored as given, with no check for null or empty.
        /// </summary>
        public ClientMessageKickPartyMember(string partyId, string partyLeaderPlayerId, string playerIdToKick, string characterIdToKick)
        {
            this.partyId = partyId;
            this.partyLeaderPlayerId = partyLeaderPlayerId;
            this.playerIdToKick = playerIdToKick;
            this.characterIdToKick = characterIdToKick;
        }

        public string GetPlayerIdToKick()
        {
            return this.playerIdToKick;
        }

        public string GetCharacterIdToKick()
        {
            return this.characterIdToKick;
        }

        public struct FbClientMessageKickPartyMember : IFlatbufferObject
        {
            private FlatBuffers.Table __p;
            public FlatBuffers.ByteBuffer ByteBuffer { get { return __p.bb; } }
            public void __init(int _i, FlatBuffers.ByteBuffer _bb) { __p = new FlatBuffers.Table(_i, _bb); }

            /// <summary>
            /// Each getter maps its slot to a vtable offset of 4 plus 2 per slot, so slot 3 is 4 +
            /// 2 × 3 = 10; a missing field returns null, not an empty string.
            /// </summary>
            public string PartyId { get { int o = __p.__offset(4); return o != 0 ? __p.__string(o + __p.bb_pos) : null; } }
            public string PartyLeaderPlayerId { get { int o = __p.__offset(6); return o != 0 ? __p.__string(o + __p.bb_pos) : null; } }
            public string PlayerIdToKick { get { int o = __p.__offset(8); return o != 0 ? __p.__string(o + __p.bb_pos) : null; } }
            public string CharacterIdToKick { get { int o = __p.__offset(10); return o != 0 ? __p.__string(o + __p.bb_pos) : null; } }

            public static FlatBuffers.Offset<FbClientMessageKickPartyMember> CreateFbClientMessageKickPartyMember(FlatBuffers.FlatBufferBuilder builder,
                FlatBuffers.StringOffset partyIdOffset = default,
                FlatBuffers.StringOffset partyLeaderPlayerIdOffset = default,
                FlatBuffers.StringOffset playerIdToKickOffset = default,
                FlatBuffers.StringOffset characterIdToKickOffset = default) {
                // The 4 must cover every slot added; fields go in from last to first, and since
                // the vtable records each slot's position, the order does not change how they read
                // back.
                builder.StartTable(4);
                ClientMessageKickPartyMember.FbClientMessageKickPartyMember.AddCharacterIdToKick(builder, characterIdToKickOffset);
                ClientMessageKickPartyMember.FbClientMessageKickPartyMember.AddPlayerIdToKick(builder, playerIdToKickOffset);
                ClientMessageKickPartyMember.FbClientMessageKickPartyMember.AddPartyLeaderPlayerId(builder, partyLeaderPlayerIdOffset);
                ClientMessageKickPartyMember.FbClientMessageKickPartyMember.AddPartyId(builder, partyIdOffset);
                return ClientMessageKickPartyMember.FbClientMessageKickPartyMember.EndFbClientMessageKickPartyMember(builder);
            }

            /// <summary>
            /// An offset of 0 equals the default and is left out, so a default StringOffset from
            /// the Create parameters leaves the field absent.
            /// </summary>
            public static void AddPartyId(FlatBuffers.FlatBufferBuilder builder, FlatBuffers.StringOffset partyIdOffset) { builder.AddOffset(0, partyIdOffset.Value, 0); }
            public static void AddPartyLeaderPlayerId(FlatBuffers.FlatBufferBuilder builder, FlatBuffers.StringOffset partyLeaderPlayerIdOffset) { builder.AddOffset(1, partyLeaderPlayerIdOffset.Value, 0); }
            public static void AddPlayerIdToKick(FlatBuffers.FlatBufferBuilder builder, FlatBuffers.StringOffset playerIdToKickOffset) { builder.AddOffset(2, playerIdToKickOffset.Value, 0); }
            public static void AddCharacterIdToKick(FlatBuffers.FlatBufferBuilder builder, FlatBuffers.StringOffset characterIdToKickOffset) { builder.AddOffset(3, characterIdToKickOffset.Value, 0); }
            public static FlatBuffers.Offset<FbClientMessageKickPartyMember> EndFbClientMessageKickPartyMember(FlatBuffers.FlatBufferBuilder builder) {
                int o = builder.EndTable();
                return new FlatBuffers.Offset<FbClientMessageKickPartyMember>(o);
            }
            public ClientMessageKickPartyMember UnPack() {
                var _o = new ClientMessageKickPartyMember();
                return this.UnPackTo(_o);
            }
            /// <summary>
            /// Fills an existing object, so a caller can reuse one; all four fields are replaced,
            /// and an absent field becomes null.
            /// </summary>
            public ClientMessageKickPartyMember UnPackTo(ClientMessageKickPartyMember _o) {
                _o.partyId = this.PartyId;
                _o.partyLeaderPlayerId = this.PartyLeaderPlayerId;
                _o.playerIdToKick = this.PlayerIdToKick;
                _o.characterIdToKick = this.CharacterIdToKick;
                return _o;
            }
            public static FlatBuffers.Offset<FbClientMessageKickPartyMember> Pack(FlatBuffers.FlatBufferBuilder builder, ClientMessageKickPartyMember _o) {
                if (_o == null) return default(FlatBuffers.Offset<FbClientMessageKickPartyMember>);
                // All strings are written before the table is started, because the builder cannot
                // write a string while a table is open.
                var _partyId = builder.CreateString(_o.partyId);
                var _partyLeaderPlayerId = builder.CreateString(_o.partyLeaderPlayerId);
                var _playerIdToKick = builder.CreateString(_o.playerIdToKick);
                var _characterIdToKick = builder.CreateString(_o.characterIdToKick);
                return ClientMessageKickPartyMember.FbClientMessageKickPartyMember.CreateFbClientMessageKickPartyMember(builder,
                    _partyId,
                    _partyLeaderPlayerId,
                    _playerIdToKick,
                    _characterIdToKick);
            }
        }
    }
}
