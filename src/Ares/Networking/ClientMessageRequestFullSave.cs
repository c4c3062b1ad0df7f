/*
 * Carries a player id and converts it to and from a FlatBuffers table. Pack writes the id as a
 * builder string, then CreateFbClientMessageRequestFullSave opens a one-slot table, adds the
 * offset and closes it; on receipt __init binds the table, and UnPack copies the id into a new
 * object.
 */
using FlatBuffers;

namespace LansaLix.Ares.Networking
{
    /// <summary>
    /// A client asks the world server to save its character sheet in full.
    /// </summary>
    public sealed class ClientMessageRequestFullSave
    {
        private string playerId = string.Empty;

        /// <summary>
        /// Private and the only constructor, so outside this class instances come from UnPack.
        /// </summary>
        private ClientMessageRequestFullSave()
        {
        }

        public string GetPlayerId()
        {
            return this.playerId;
        }

        public struct FbClientMessageRequestFullSave : IFlatbufferObject
        {
            private FlatBuffers.Table __p;
            public FlatBuffers.ByteBuffer ByteBuffer { get { return __p.bb; } }
            public void __init(int _i, FlatBuffers.ByteBuffer _bb) { __p = new FlatBuffers.Table(_i, _bb); }

            /// <summary>
            /// Slot 0 sits at vtable offset 4; a missing field gives null, which UnPackTo stores
            /// over the empty default.
            /// </summary>
            public string PlayerId { get { int o = __p.__offset(4); return o != 0 ? __p.__string(o + __p.bb_pos) : null; } }

            public static FlatBuffers.Offset<FbClientMessageRequestFullSave> CreateFbClientMessageRequestFullSave(FlatBuffers.FlatBufferBuilder builder,
                FlatBuffers.StringOffset playerIdOffset = default) {
                // StartTable's count of 1 sets the vtable size, so AddPlayerId's slot 0 must stay
                // below it.
                builder.StartTable(1);
                ClientMessageRequestFullSave.FbClientMessageRequestFullSave.AddPlayerId(builder, playerIdOffset);
                return ClientMessageRequestFullSave.FbClientMessageRequestFullSave.EndFbClientMessageRequestFullSave(builder);
            }

            public static void AddPlayerId(FlatBuffers.FlatBufferBuilder builder, FlatBuffers.StringOffset playerIdOffset) { builder.AddOffset(0, playerIdOffset.Value, 0); }
            public static FlatBuffers.Offset<FbClientMessageRequestFullSave> EndFbClientMessageRequestFullSave(FlatBuffers.FlatBufferBuilder builder) {
                int o = builder.EndTable();
                return new FlatBuffers.Offset<FbClientMessageRequestFullSave>(o);
            }
            public ClientMessageRequestFullSave UnPack() {
                var _o = new ClientMessageRequestFullSave();
                return this.UnPackTo(_o);
            }
            public ClientMessageRequestFullSave UnPackTo(ClientMessageRequestFullSave _o) {
                _o.playerId = this.PlayerId;
                return _o;
            }
            public static FlatBuffers.Offset<FbClientMessageRequestFullSave> Pack(FlatBuffers.FlatBufferBuilder builder, ClientMessageRequestFullSave _o) {
                // A null object returns the default offset.
                if (_o == null) return default(FlatBuffers.Offset<FbClientMessageRequestFullSave>);
                // Created before the table starts, because the builder cannot write a string
                // inside an open table.
                var _playerId = builder.CreateString(_o.playerId);
                return ClientMessageRequestFullSave.FbClientMessageRequestFullSave.CreateFbClientMessageRequestFullSave(builder,
                    _playerId);
            }
        }
    }
}
