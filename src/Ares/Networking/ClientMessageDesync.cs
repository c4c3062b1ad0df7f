/*
 * Carries the frame number a client reports as out of sync, and converts it to and from a
 * FlatBuffers table. Pack writes the plain object's single int through
 * CreateFbClientMessageDesync, and a reader binds received bytes with __init and calls UnPack to
 * get a new plain object back.
 */
using FlatBuffers;

namespace LansaLix.Ares.Networking
{
    /// <summary>
    /// A client tells the world server that its simulation went out of sync on a frame.
    /// </summary>
    public sealed class ClientMessageDesync
    {
        private int frameDesync;

        /// <summary>
        /// Private and the only constructor, so outside this class an instance only comes from
        /// UnPack.
        /// </summary>
        private ClientMessageDesync()
        {
        }

        public int GetFrameDesync()
        {
            return this.frameDesync;
        }

        public struct FbClientMessageDesync : IFlatbufferObject
        {
            private FlatBuffers.Table __p;
            public FlatBuffers.ByteBuffer ByteBuffer { get { return __p.bb; } }
            public void __init(int _i, FlatBuffers.ByteBuffer _bb) { __p = new FlatBuffers.Table(_i, _bb); }

            /// <summary>
            /// Vtable offset 4 is slot 0; when the slot is missing, as it is whenever 0 was
            /// written, this returns 0.
            /// </summary>
            public int FrameDesync { get { int o = __p.__offset(4); return o != 0 ? __p.bb.GetInt(o + __p.bb_pos) : (int)0; } }

            public static FlatBuffers.Offset<FbClientMessageDesync> CreateFbClientMessageDesync(FlatBuffers.FlatBufferBuilder builder,
                int frameDesync = 0) {
                builder.StartTable(1);
                ClientMessageDesync.FbClientMessageDesync.AddFrameDesync(builder, frameDesync);
                return ClientMessageDesync.FbClientMessageDesync.EndFbClientMessageDesync(builder);
            }

            /// <summary>
            /// A value equal to the default 0 is not written, and the getter above turns the
            /// missing slot back into 0.
            /// </summary>
            public static void AddFrameDesync(FlatBuffers.FlatBufferBuilder builder, int frameDesync) { builder.AddInt(0, frameDesync, 0); }
            public static FlatBuffers.Offset<FbClientMessageDesync> EndFbClientMessageDesync(FlatBuffers.FlatBufferBuilder builder) {
                int o = builder.EndTable();
                return new FlatBuffers.Offset<FbClientMessageDesync>(o);
            }
            public ClientMessageDesync UnPack() {
                var _o = new ClientMessageDesync();
                return this.UnPackTo(_o);
            }
            public ClientMessageDesync UnPackTo(ClientMessageDesync _o) {
                _o.frameDesync = this.FrameDesync;
                return _o;
            }
            public static FlatBuffers.Offset<FbClientMessageDesync> Pack(FlatBuffers.FlatBufferBuilder builder, ClientMessageDesync _o) {
                // A null object yields the default offset rather than an empty table.
                if (_o == null) return default(FlatBuffers.Offset<FbClientMessageDesync>);
                return ClientMessageDesync.FbClientMessageDesync.CreateFbClientMessageDesync(builder,
                    _o.frameDesync);
            }
        }
    }
}
