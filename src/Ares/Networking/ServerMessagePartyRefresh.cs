/*
 * Represents a party refresh with no data and converts it to and from an empty FlatBuffers table.
 * Pack builds a table with zero slots, and UnPack returns a new instance with nothing copied, so
 * the message carries nothing beyond its own presence.
 */
using FlatBuffers;

namespace LansaLix.Ares.Networking
{
    /// <summary>
    /// The world server tells a client to refresh its party.
    /// </summary>
    public sealed class ServerMessagePartyRefresh
    {
        public ServerMessagePartyRefresh()
        {
        }

        public struct FbServerMessagePartyRefresh : IFlatbufferObject
        {
            private FlatBuffers.Table __p;
            public FlatBuffers.ByteBuffer ByteBuffer { get { return __p.bb; } }
            public void __init(int _i, FlatBuffers.ByteBuffer _bb) { __p = new FlatBuffers.Table(_i, _bb); }

            public static FlatBuffers.Offset<FbServerMessagePartyRefresh> CreateFbServerMessagePartyRefresh(FlatBuffers.FlatBufferBuilder builder) {
                // Zero slots are reserved, so the finished table holds only its vtable and no
                // fields.
                builder.StartTable(0);
                return ServerMessagePartyRefresh.FbServerMessagePartyRefresh.EndFbServerMessagePartyRefresh(builder);
            }

            public static FlatBuffers.Offset<FbServerMessagePartyRefresh> EndFbServerMessagePartyRefresh(FlatBuffers.FlatBufferBuilder builder) {
                int o = builder.EndTable();
                return new FlatBuffers.Offset<FbServerMessagePartyRefresh>(o);
            }
            public ServerMessagePartyRefresh UnPack() {
                var _o = new ServerMessagePartyRefresh();
                return this.UnPackTo(_o);
            }
            /// <summary>
            /// With no fields to read, the instance passed in is returned unchanged.
            /// </summary>
            public ServerMessagePartyRefresh UnPackTo(ServerMessagePartyRefresh _o) {
                return _o;
            }
            public static FlatBuffers.Offset<FbServerMessagePartyRefresh> Pack(FlatBuffers.FlatBufferBuilder builder, ServerMessagePartyRefresh _o) {
                // A null message builds nothing and returns the default offset with value 0, while
                // any non-null instance builds the same empty table.
                if (_o == null) return default(FlatBuffers.Offset<FbServerMessagePartyRefresh>);
                return ServerMessagePartyRefresh.FbServerMessagePartyRefresh.CreateFbServerMessagePartyRefresh(builder);
            }
        }
    }
}
