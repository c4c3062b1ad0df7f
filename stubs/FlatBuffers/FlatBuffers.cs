// Adapter that gives the FlatBuffers 1.12 names (namespace FlatBuffers) that the generated Fb*
// structs use to the served Google.FlatBuffers package, which does the encoding.
using System;

namespace FlatBuffers
{
    public static class FlatBufferConstants
    {
        public static void FLATBUFFERS_1_12_0()
        {
        }
    }

    public interface IFlatbufferObject
    {
        void __init(int _i, ByteBuffer _bb);

        ByteBuffer ByteBuffer { get; }
    }

    public class ByteBuffer : Google.FlatBuffers.ByteBuffer
    {
        public ByteBuffer(byte[] buffer) : base(buffer)
        {
        }

        public ByteBuffer(byte[] buffer, int pos) : base(buffer, pos)
        {
        }
    }

    public struct Offset<T> where T : struct
    {
        public int Value;

        public Offset(int value)
        {
            Value = value;
        }
    }

    public struct StringOffset
    {
        public int Value;

        public StringOffset(int value)
        {
            Value = value;
        }
    }

    public struct VectorOffset
    {
        public int Value;

        public VectorOffset(int value)
        {
            Value = value;
        }
    }

    public struct Table
    {
        public int bb_pos;
        public ByteBuffer bb;

        public Table(int _i, ByteBuffer _bb)
        {
            bb_pos = _i;
            bb = _bb;
        }

        private Google.FlatBuffers.Table Google => new Google.FlatBuffers.Table(bb_pos, bb);

        public int __offset(int vtableOffset) => Google.__offset(vtableOffset);
        public int __indirect(int offset) => Google.__indirect(offset);
        public string __string(int offset) => Google.__string(offset);
        public int __vector_len(int offset) => Google.__vector_len(offset);
        public int __vector(int offset) => Google.__vector(offset);
        public ArraySegment<byte>? __vector_as_arraysegment(int offset) => Google.__vector_as_arraysegment(offset);
        public T[] __vector_as_array<T>(int offset) where T : struct => Google.__vector_as_array<T>(offset);

        public T __union<T>(int offset) where T : struct, IFlatbufferObject
        {
            T t = new T();
            t.__init(__indirect(offset), bb);
            return t;
        }

    }

    public struct Struct
    {
        public int bb_pos;
        public ByteBuffer bb;

        public Struct(int _i, ByteBuffer _bb)
        {
            bb_pos = _i;
            bb = _bb;
        }
    }

    public class FlatBufferBuilder : Google.FlatBuffers.FlatBufferBuilder
    {
        public FlatBufferBuilder(int initialSize) : base(initialSize)
        {
        }

        public new StringOffset CreateString(string s)
        {
            return s == null ? default : new StringOffset(base.CreateString(s).Value);
        }

        public new VectorOffset EndVector()
        {
            return new VectorOffset(base.EndVector().Value);
        }

        /// <summary>
        /// Writes the offsets of a vector, last first, as a vector is built back to front.
        /// </summary>
        public void Add<T>(Offset<T>[] offsets) where T : struct
        {
            for (int i = offsets.Length - 1; i >= 0; i--)
                AddOffset(offsets[i].Value);
        }

        public void Add(StringOffset[] offsets)
        {
            for (int i = offsets.Length - 1; i >= 0; i--)
                AddOffset(offsets[i].Value);
        }
    }
}
