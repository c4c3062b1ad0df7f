/*
 * Holds a desync reply (a frame number and a state dump string) and converts it to and from a
 * FlatBuffers table through the nested struct. Pack writes the string into the builder first and
 * then builds the table. A reader calls __init on a buffer position, and UnPack copies both fields
 * into a new instance. The class itself has no getters, so its values leave only by packing.
 */
using FlatBuffers;

namespace LansaLix.Ares.Networking
{
    /// <summary>
    /// The world server answers a client that went out of sync.
    /// </summary>
    public sealed class ServerMessageDesyncReply
    {
        private int frameDesync;
        private string dumpState = string.Empty;

        private ServerMessageDesyncReply()
        {
        }

        public ServerMessageDesyncReply(int frameDesync, string dumpState)
        {
            this.frameDesync = frameDesync;
            this.dumpState = dumpState;
        }

        public struct FbServerMessageDesyncReply : IFlatbufferObject
        {
            private FlatBuffers.Table __p;
            public FlatBuffers.ByteBuffer ByteBuffer { get { return __p.bb; } }
            /// <summary>
            /// Must run before either property is read: it points the table view at position _i of
            /// _bb, and every accessor finds its field through that table's vtable.
            /// </summary>
            public void __init(int _i, FlatBuffers.ByteBuffer _bb) { __p = new FlatBuffers.Table(_i, _bb); }

            /// <summary>
            /// Slot 4 is field 0 in the vtable, and an offset of 0 means the field was never
            /// written, so the default 0 comes back. AddFrameDesync passes 0 as the default, so
            /// unless the builder forces defaults, a frame of 0 is left out and still reads as 0.
            /// </summary>
            public int FrameDesync { get { int o = __p.__offset(4); return o != 0 ? __p.bb.GetInt(o + __p.bb_pos) : (int)0; } }
            /// <summary>
            /// Slot 6 is field 1. When it is absent this returns null rather than the empty string
            /// the class field starts with, so UnPack can leave dumpState null.
            /// </summary>
            public string DumpState { get { int o = __p.__offset(6); return o != 0 ? __p.__string(o + __p.bb_pos) : null; } }

            public static FlatBuffers.Offset<FbServerMessageDesyncReply> CreateFbServerMessageDesyncReply(FlatBuffers.FlatBufferBuilder builder,
                int frameDesync = 0,
                FlatBuffers.StringOffset dumpStateOffset = default) {
                builder.StartTable(2);
                ServerMessageDesyncReply.FbServerMessageDesyncReply.AddDumpState(builder, dumpStateOffset);
                ServerMessageDesyncReply.FbServerMessageDesyncReply.AddFrameDesync(builder, frameDesync);
                return ServerMessageDesyncReply.FbServerMessageDesyncReply.EndFbServerMessageDesyncReply(builder);
            }

            public static void AddFrameDesync(FlatBuffers.FlatBufferBuilder builder, int frameDesync) { builder.AddInt(0, frameDesync, 0); }
            public static void AddDumpState(FlatBuffers.FlatBufferBuilder builder, FlatBuffers.StringOffset dumpStateOffset) { builder.AddOffset(1, dumpStateOffset.Value, 0); }
            public static FlatBuffers.Offset<FbServerMessageDesyncReply> EndFbServerMessageDesyncReply(FlatBuffers.FlatBufferBuilder builder) {
                int o = builder.EndTable();
                return new FlatBuffers.Offset<FbServerMessageDesyncReply>(o);
            }
            public ServerMessageDesyncReply UnPack() {
                var _o = new ServerMessageDesyncReply();
                return this.UnPackTo(_o);
            }
            public ServerMessageDesyncReply UnPackTo(ServerMessageDesyncReply _o) {
                _o.frameDesync = this.FrameDesync;
                _o.dumpState = this.DumpState;
                return _o;
            }
            public static FlatBuffers.Offset<FbServerMessageDesyncReply> Pack(FlatBuffers.FlatBufferBuilder builder, ServerMessageDesyncReply _o) {
                if (_o == null) return default(FlatBuffers.Offset<FbServerMessageDesyncReply>);
                // The string must be built before CreateFbServerMessageDesyncReply calls
                // StartTable, because a FlatBuffers builder can't write a string while a table is
                // open.
                var _dumpState = builder.CreateString(_o.dumpState);
                return ServerMessageDesyncReply.FbServerMessageDesyncReply.CreateFbServerMessageDesyncReply(builder,
                    _o.frameDesync,
                    _dumpState);
            }
        }
    }
}
