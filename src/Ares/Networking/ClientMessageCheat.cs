/*
 * A client-to-server cheat message in FlatBuffers form, as a table with no fields: packing writes
 * an empty table and unpacking yields an empty object.
 */
using FlatBuffers;

namespace LansaLix.Ares.Networking
{
    /// <summary>
    /// A client asks the world server for a cheat.
    /// </summary>
    public sealed class ClientMessageCheat
    {
        /// <summary>
        /// Private, so instances are made only from within the class, as UnPack does.
        /// </summary>
        private ClientMessageCheat()
        {
        }

        public struct FbClientMessageCheat : IFlatbufferObject
        {
            private FlatBuffers.Table __p;
            public FlatBuffers.ByteBuffer ByteBuffer { get { return __p.bb; } }
            public void __init(int _i, FlatBuffers.ByteBuffer _bb) { __p = new FlatBuffers.Table(_i, _bb); }

            public static FlatBuffers.Offset<FbClientMessageCheat> CreateFbClientMessageCheat(FlatBuffers.FlatBufferBuilder builder) {
                // Starts a table of zero fields; EndTable must follow on the same builder before
                // another table is started.
                builder.StartTable(0);
                return ClientMessageCheat.FbClientMessageCheat.EndFbClientMessageCheat(builder);
            }

            public static FlatBuffers.Offset<FbClientMessageCheat> EndFbClientMessageCheat(FlatBuffers.FlatBufferBuilder builder) {
                int o = builder.EndTable();
                return new FlatBuffers.Offset<FbClientMessageCheat>(o);
            }
            public ClientMessageCheat UnPack() {
                var _o = new ClientMessageCheat();
                return this.UnPackTo(_o);
            }
            /// <summary>
            /// Nothing is read because the table has no fields, so the given object comes back
            /// unchanged.
            /// </summary>
            public ClientMessageCheat UnPackTo(ClientMessageCheat _o) {
                return _o;
            }
            public static FlatBuffers.Offset<FbClientMessageCheat> Pack(FlatBuffers.FlatBufferBuilder builder, ClientMessageCheat _o) {
                // A null message packs to the default offset, zero, and no table is written.
                if (_o == null) return default(FlatBuffers.Offset<FbClientMessageCheat>);
                return ClientMessageCheat.FbClientMessageCheat.CreateFbClientMessageCheat(builder);
            }
        }
    }
}
