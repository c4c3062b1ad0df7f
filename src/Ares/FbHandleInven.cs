using FlatBuffers;
using LansaLix.Ares.WorldHandle;

namespace LansaLix.Ares
{
    /// <summary>
    /// Flatbuffer struct form of an inventory handle: the id as one inline int.
    /// </summary>
    public struct FbHandleInven : IFlatbufferObject
    {
        private Struct __p;

        public ByteBuffer ByteBuffer => __p.bb;

        public void __init(int _i, ByteBuffer _bb)
        {
            __p = new Struct(_i, _bb);
        }

        public FbHandleInven __assign(int _i, ByteBuffer _bb)
        {
            __init(_i, _bb);
            return this;
        }

        public int Id => __p.bb.GetInt(__p.bb_pos + 0);

        public FbHandleInvenT UnPack()
        {
            return new FbHandleInvenT { Id = Id };
        }

        public static Offset<FbHandleInven> Pack(FlatBufferBuilder builder, FbHandleInvenT _o, IFlatBufferContext context)
        {
            if (_o == null)
                return default;
            builder.Prep(4, 4);
            builder.PutInt(_o.Id);
            return new Offset<FbHandleInven>(builder.Offset);
        }
    }

    /// <summary>
    /// The object form of FbHandleInven, converted to and from the handle it stands for; none
    /// converts to the invalid handle.
    /// </summary>
    public sealed class FbHandleInvenT
    {
        public int Id;

        public static explicit operator FbHandleInvenT(Handle<Inventory> handle) => new FbHandleInvenT { Id = handle.id };

        public static explicit operator Handle<Inventory>(FbHandleInvenT handle) => handle == null ? Handle<Inventory>.Invalid : new Handle<Inventory>(handle.Id);
    }
}
