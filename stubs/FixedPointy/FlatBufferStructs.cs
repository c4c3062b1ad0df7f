// Stand-in for the FixedPointy library's generated flatbuffer structs: Fix as one inline int of raw
// bits, FixVec2 as two.
using FlatBuffers;
using LansaLix;

namespace FixedPointy
{
    public partial struct Fix
    {
        public struct FbFix : IFlatbufferObject
        {
            private Struct __p;

            public ByteBuffer ByteBuffer => __p.bb;

            public void __init(int _i, ByteBuffer _bb) => __p = new Struct(_i, _bb);

            public FbFix __assign(int _i, ByteBuffer _bb)
            {
                __init(_i, _bb);
                return this;
            }

            public Fix UnPack() => new Fix(__p.bb.GetInt(__p.bb_pos));

            public static Offset<FbFix> Pack(FlatBufferBuilder builder, Fix _o, IFlatBufferContext context)
            {
                builder.Prep(4, 4);
                builder.PutInt(_o.Raw);
                return new Offset<FbFix>(builder.Offset);
            }
        }
    }

    public partial struct FixVec2
    {
        public struct FbFixVec2 : IFlatbufferObject
        {
            private Struct __p;

            public ByteBuffer ByteBuffer => __p.bb;

            public void __init(int _i, ByteBuffer _bb) => __p = new Struct(_i, _bb);

            public FbFixVec2 __assign(int _i, ByteBuffer _bb)
            {
                __init(_i, _bb);
                return this;
            }

            public FixVec2 UnPack() => new FixVec2(new Fix(__p.bb.GetInt(__p.bb_pos)), new Fix(__p.bb.GetInt(__p.bb_pos + 4)));

            public static Offset<FbFixVec2> Pack(FlatBufferBuilder builder, FixVec2 _o, IFlatBufferContext context)
            {
                builder.Prep(4, 8);
                builder.PutInt(_o.Y.Raw);
                builder.PutInt(_o.X.Raw);
                return new Offset<FbFixVec2>(builder.Offset);
            }
        }
    }
}
