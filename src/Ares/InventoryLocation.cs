/*
 * Value type naming one slot as a location type plus an index. It supplies value equality and a
 * hash code built from both parts, hashing for verification, short JSON and Unity field names, and
 * a fixed-layout FlatBuffers struct.
 */
using System;
using FlatBuffers;
using Newtonsoft.Json;
using UnityEngine;

namespace LansaLix.Ares
{
    [Serializable]
    public struct InventoryLocation : IVerifyHash
    {
        /// <summary>
        /// Marks "no location"; InventoryState uses it as the starting value of its location.
        /// </summary>
        public static readonly InventoryLocation None = new InventoryLocation(InventoryLocationType.None, 0);

        /// <summary>
        /// The JSON keys are the short names "typ" and "idx", so renaming them would stop existing
        /// serialized data from loading.
        /// </summary>
        [JsonProperty("typ")] [SerializeField] private InventoryLocationType type;
        [JsonProperty("idx")] [SerializeField] private int index;

        public InventoryLocationType Type => type;
        public int Index => index;

        public InventoryLocation(InventoryLocationType type, int index)
        {
            this.type = type;
            this.index = index;
        }

        public int GetVerifyHash(VerifyHash hash)
        {
            hash.Advance((int)type);
            hash.Advance(index);
            return hash.hash;
        }

        /// <summary>
        /// Checks the index against the slot count for this location type, e.g. with 10 slots,
        /// indices 0 to 9 pass and 10 or -1 fail.
        /// </summary>
        public bool IsIndexValid()
        {
            return index >= 0 && index < InventoryLocationTypeHelper.GetMaxNumSlots(type);
        }

        public bool DoesAcceptItemOfType(EntityType itemType)
        {
            return InventoryLocationTypeHelper.DoesAcceptItemOfType(type, itemType);
        }

        public override bool Equals(object obj)
        {
            if (obj is InventoryLocation other)
            {
                return this.type == other.type && this.index == other.index;
            }

            return false;
        }

        /// <summary>
        /// Combines the ConsistentHash values of both fields, so locations that Equals treats as
        /// equal get equal hash codes. The unchecked block lets the multiplications wrap instead of
        /// throwing on overflow.
        /// </summary>
        public override int GetHashCode()
        {
            unchecked
            {
                var hashCode = 186638336;
                hashCode = hashCode * -1521134295 + ConsistentHash.GetHash((int)type);
                hashCode = hashCode * -1521134295 + ConsistentHash.GetHash(index);
                return hashCode;
            }
        }

        /// <summary>
        /// Both operators route through Equals, so they compare type and index only.
        /// </summary>
        public static bool operator ==(InventoryLocation left, InventoryLocation right)
        {
            return left.Equals(right);
        }

        public static bool operator !=(InventoryLocation left, InventoryLocation right)
        {
            return !(left == right);
        }

        public override string ToString()
        {
            return $"{this.type}-{InventoryLocationTypeHelper.GetLocationIndexDebugName(this.type, this.index)}";
        }

        /// <summary>
        /// Fixed 8-byte inline struct: the type byte is at offset 0, then 3 padding bytes, then the
        /// int index at offset 4.
        /// </summary>
        public struct FbInventoryLocation : IFlatbufferObject
        {
            private FlatBuffers.Struct __p;

            public FlatBuffers.ByteBuffer ByteBuffer => this.__p.bb;

            public void __init(int _i, FlatBuffers.ByteBuffer _bb)
            {
                this.__p = new FlatBuffers.Struct(_i, _bb);
            }

            public FbInventoryLocation __assign(int _i, FlatBuffers.ByteBuffer _bb)
            {
                this.__init(_i, _bb);
                return this;
            }

            public byte Type
            {
                get
                {
                    var pos = this.__p.bb_pos;
                    return this.__p.bb.Get(pos + 0);
                }
            }

            public int Index
            {
                get
                {
                    var pos = this.__p.bb_pos;
                    return this.__p.bb.GetInt(pos + 4);
                }
            }

            public static Offset<FbInventoryLocation> CreateFbInventoryLocation(FlatBufferBuilder builder, IFlatBufferContext context, byte Type, int Index)
            {
                // The builder writes backwards, so the index goes in first and ends up at offset
                // 4, and the type byte goes in last at offset 0. Prep aligns the 8 bytes to 4.
                builder.Prep(4, 8);
                builder.PutInt(Index);
                builder.Pad(3);
                builder.PutByte(Type);
                return new Offset<FbInventoryLocation>(builder.Offset);
            }

            public InventoryLocation UnPack()
            {
                // Starts from a default location, then fills both fields from the buffer.
                return this.UnPackTo(default(InventoryLocation));
            }

            public InventoryLocation UnPackTo(InventoryLocation _o)
            {
                _o.type = (InventoryLocationType)this.Type;
                _o.index = this.Index;
                return _o;
            }

            public static Offset<FbInventoryLocation> Pack(FlatBufferBuilder builder, InventoryLocation _o, IFlatBufferContext context)
            {
                return CreateFbInventoryLocation(builder, context, (byte)_o.type, _o.index);
            }
        };
    }
};
