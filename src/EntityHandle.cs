/*
 * Identifies an entity by an int id, where zero means no entity. Equality, hashing and text all
 * use the id alone. A nested flatbuffer struct writes the id as one four-byte inline value and
 * reads it back into a handle.
 */
using System;
using FlatBuffers;

namespace LansaLix
{
    /// <summary>
    /// Names an entity of the world state. The default value names none.
    /// </summary>
    [Serializable]
    public readonly struct EntityHandle : IEquatable<EntityHandle>
    {
        public static readonly EntityHandle InvalidEntity = default;

        public readonly int id;

        public EntityHandle(int setId)
        {
            id = setId;
        }

        /// <summary>
        /// Validity rests only on the id being zero, so new EntityHandle(0) equals InvalidEntity
        /// and counts as invalid.
        /// </summary>
        public bool IsValid => id != 0;
        public bool IsInvalid => id == 0;

        public bool Equals(EntityHandle other) => id == other.id;
        public override bool Equals(object obj) => obj is EntityHandle other && Equals(other);
        public override int GetHashCode() => id;
        public override string ToString() => id.ToString();

        public static bool operator ==(EntityHandle a, EntityHandle b) => a.id == b.id;
        public static bool operator !=(EntityHandle a, EntityHandle b) => a.id != b.id;

        /// <summary>
        /// Flatbuffer struct form: the id as one inline int.
        /// </summary>
        public struct FbEntityHandle : IFlatbufferObject
        {
            private Struct __p;

            public ByteBuffer ByteBuffer => __p.bb;

            public void __init(int _i, ByteBuffer _bb)
            {
                __p = new Struct(_i, _bb);
            }

            public FbEntityHandle __assign(int _i, ByteBuffer _bb)
            {
                __init(_i, _bb);
                return this;
            }

            /// <summary>
            /// The id is the struct's only field, so it sits at offset 0 from the struct's position
            /// in the buffer.
            /// </summary>
            public int Id => __p.bb.GetInt(__p.bb_pos + 0);

            public EntityHandle UnPack()
            {
                return new EntityHandle(Id);
            }

            public static Offset<FbEntityHandle> Pack(FlatBufferBuilder builder, EntityHandle _o, IFlatBufferContext context)
            {
                // Aligns to four bytes and reserves four more, so that PutInt writes the id
                // directly after. builder.Offset then gives the struct's position, which Offset
                // wraps; context is not used.
                builder.Prep(4, 4);
                builder.PutInt(_o.id);
                return new Offset<FbEntityHandle>(builder.Offset);
            }
        }
    }
}
