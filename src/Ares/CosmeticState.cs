/*
 * Holds one cosmetic item's identifier, its own slot kind and where it is attached, and converts
 * that to and from a FlatBuffers table. Attachment is stored one of two ways, chosen by
 * cosmeticSlot. For slot kinds that CosmeticSlotTypeHelper reports as saved per class, a bitmask
 * records which character classes have the item attached. For other slot kinds, attachedSlot holds
 * one slot shared by every class. IsAttachedToAnyClass, GetAttachedSlot and SetAttachedSlot each
 * check cosmeticSlot first to pick the representation. CopyTo, GetVerifyHash, Pack and UnPackTo
 * all cover the same four fields.
 */
using System;
using FlatBuffers;

namespace LansaLix.Ares
{
    public class CosmeticState : IVerifyHash, ICopyTo<CosmeticState>, CosmeticState.IReadonly
    {
        /// <summary>
        /// Defaults describe an item with no slot kind that is attached nowhere; the parameterless
        /// constructor and UnPack start from these.
        /// </summary>
        private string cosmeticGuid = string.Empty;
        private CosmeticSlotType cosmeticSlot = CosmeticSlotType.None;
        /// <summary>
        /// Read and written only when cosmeticSlot is not saved per class; for per-class items it
        /// stays None.
        /// </summary>
        private CosmeticSlotType attachedSlot = CosmeticSlotType.None;
        /// <summary>
        /// One bit per character class, taken from CharacterClassTypeHelper.ToFlag; read and
        /// written only when cosmeticSlot is saved per class.
        /// </summary>
        private ushort attachedForClasses = 0;

        public CosmeticState()
        {
        }

        /// <summary>
        /// Asserts a non-empty identifier, and asserts that a per-class slot kind is also
        /// single-attachable, then starts the item with no attachment in either representation.
        /// </summary>
        public CosmeticState(string setCosmeticGuid, CosmeticSlotType setCosmeticSlot)
        {
            Log.Assert(LogGroups.Gameplay, !string.IsNullOrEmpty(setCosmeticGuid));
            Log.Assert(LogGroups.Gameplay, setCosmeticSlot == CosmeticSlotType.None || !CosmeticSlotTypeHelper.IsSavedPerClass(setCosmeticSlot) || CosmeticSlotTypeHelper.IsSingleAttachableSlot(setCosmeticSlot));
            this.cosmeticGuid = setCosmeticGuid;
            this.cosmeticSlot = setCosmeticSlot;
            this.attachedSlot = CosmeticSlotType.None;
            this.attachedForClasses = 0;
        }

        /// <summary>
        /// Runs through the two-argument constructor, so the same assertions apply to the init
        /// record's values.
        /// </summary>
        public CosmeticState(CosmeticStateInit cosmeticStateInit)
            : this(cosmeticStateInit.cosmeticGuid, cosmeticStateInit.cosmeticSlot) { }


        /// <summary>
        /// Overwrites every field of the target and returns it so calls can chain; the identifier
        /// string is shared by reference.
        /// </summary>
        public CosmeticState CopyTo(CosmeticState copyTo)
        {
            copyTo.cosmeticGuid = this.cosmeticGuid;
            copyTo.cosmeticSlot = this.cosmeticSlot;
            copyTo.attachedSlot = this.attachedSlot;
            copyTo.attachedForClasses = this.attachedForClasses;
            return copyTo;
        }

        /// <summary>
        /// Feeds all four fields into the running hash in a fixed order. Reordering these calls
        /// changes the result even when the state is the same.
        /// </summary>
        public int GetVerifyHash(VerifyHash hash)
        {
            hash.Advance(this.cosmeticGuid);
            hash.Advance((int)this.cosmeticSlot);
            hash.Advance((int)this.attachedSlot);
            hash.Advance((int)this.attachedForClasses);
            return hash.hash;
        }

        public string GetCosmeticGuid()
        {
            return this.cosmeticGuid;
        }

        public CosmeticSlotType GetCosmeticSlot()
        {
            return this.cosmeticSlot;
        }

        /// <summary>
        /// Returns the stored field without looking at cosmeticSlot, so a per-class item reports
        /// None here even while attached.
        /// </summary>
        public CosmeticSlotType GetAttachedSlotRaw()
        {
            return this.attachedSlot;
        }

        public ushort GetAttachedForClassesRaw()
        {
            return this.attachedForClasses;
        }

        /// <summary>
        /// For a shared-slot item, any slot other than None counts as attached. For a per-class
        /// item, any set bit counts, e.g. attachedForClasses 0b0100 gives true and 0 gives false.
        /// </summary>
        public bool IsAttachedToAnyClass()
        {
            if (!CosmeticSlotTypeHelper.IsSavedPerClass(this.cosmeticSlot))
            {
                return this.attachedSlot != CosmeticSlotType.None;
            }
            else
            {
                return this.attachedForClasses != 0;
            }
        }

        /// <summary>
        /// A per-class item can only sit in its own slot kind, so a set class bit returns
        /// cosmeticSlot and a clear bit returns None. A shared-slot item returns attachedSlot
        /// whatever class is asked.
        /// </summary>
        public CosmeticSlotType GetAttachedSlot(CharacterClassType characterClassType)
        {
            if (CosmeticSlotTypeHelper.IsSavedPerClass(this.cosmeticSlot))
            {
                if ((attachedForClasses & CharacterClassTypeHelper.ToFlag(characterClassType)) == 0)
                {
                    return CosmeticSlotType.None;
                }
                else
                {
                    return this.cosmeticSlot;
                }
            }
            else
            {
                return this.attachedSlot;
            }
        }

        /// <summary>
        /// An item whose cosmeticSlot is None is logged as an error and left unchanged. For a
        /// per-class item, None clears only that class's bit, and any other slot sets it. For a
        /// shared-slot item, the new slot replaces attachedSlot for every class, and
        /// characterClassType has no effect.
        /// </summary>
        public void SetAttachedSlot(CharacterClassType characterClassType, CosmeticSlotType setAttachedSlot)
        {
            if (this.cosmeticSlot == CosmeticSlotType.None)
            {
                Log.Error(LogGroups.Gameplay, "Trying to attach non-CosmeticData " + this.cosmeticGuid + " to a slot");
            }
            else if (CosmeticSlotTypeHelper.IsSavedPerClass(this.cosmeticSlot))
            {
                if (setAttachedSlot == CosmeticSlotType.None)
                {
                    // Example: flags 0b0110 with the class bit 0b0010 cleared become 0b0100. The
                    // mask can only remove bits, so narrowing back to ushort keeps the remaining
                    // ones.
                    attachedForClasses = (ushort)(attachedForClasses & ~CharacterClassTypeHelper.ToFlag(characterClassType));
                }
                else
                {
                    // A per-class item may only be attached to its own slot kind; the offending
                    // slot is included in the assertion message.
                    Log.Assert(LogGroups.Gameplay, setAttachedSlot == cosmeticSlot, setAttachedSlot.ToString());
                    attachedForClasses |= CharacterClassTypeHelper.ToFlag(characterClassType);
                }
            }
            else
            {
                this.attachedSlot = setAttachedSlot;
            }
        }

        /// <summary>
        /// Read-only view of a table in a ByteBuffer. Fields 0 to 3 sit at vtable offsets 4, 6, 8
        /// and 10. A field absent from the table reads as its default, null or 0.
        /// </summary>
        public struct FbCosmeticState : IFlatbufferObject
        {
            private FlatBuffers.Table __p;

            public FlatBuffers.ByteBuffer ByteBuffer => this.__p.bb;

            public static void ValidateVersion()
            {
                FlatBufferConstants.FLATBUFFERS_1_12_0();
            }

            public static FbCosmeticState GetRootAsFbCosmeticState(FlatBuffers.ByteBuffer _bb)
            {
                return GetRootAsFbCosmeticState(_bb, default);
            }

            public static FbCosmeticState GetRootAsFbCosmeticState(FlatBuffers.ByteBuffer _bb, FbCosmeticState obj)
            {
                // The buffer starts with a 32-bit offset, relative to Position, to the root table;
                // adding Position gives the table's absolute index.
                var offset = _bb.GetInt(_bb.Position);
                return obj.__assign(offset + _bb.Position, _bb);
            }

            public void __init(int _i, FlatBuffers.ByteBuffer _bb)
            {
                this.__p = new FlatBuffers.Table(_i, _bb);
            }

            public FbCosmeticState __assign(int _i, FlatBuffers.ByteBuffer _bb)
            {
                this.__init(_i, _bb);
                return this;
            }

            public string CosmeticGuid
            {
                get
                {
                    var o = this.__p.__offset(4);
                    // An absent identifier reads as null, not the empty string that the class
                    // defaults to.
                    return o != 0 ? this.__p.__string(o + this.__p.bb_pos) : null;
                }
            }

            /// <summary>
            /// Exposes the identifier's stored bytes without building a string.
            /// </summary>
            public ArraySegment<byte>? GetCosmeticGuidBytes() { return this.__p.__vector_as_arraysegment(4); }
            public byte[] GetCosmeticGuidArray() { return this.__p.__vector_as_array<byte>(4); }
            public byte CosmeticSlot
            {
                get
                {
                    var o = this.__p.__offset(6);
                    return o != 0 ? this.__p.bb.Get(o + this.__p.bb_pos) : (byte)0;
                }
            }
            public byte AttachedSlot
            {
                get
                {
                    var o = this.__p.__offset(8);
                    return o != 0 ? this.__p.bb.Get(o + this.__p.bb_pos) : (byte)0;
                }
            }
            public ushort AttachedForClasses
            {
                get
                {
                    var o = this.__p.__offset(10);
                    return o != 0 ? this.__p.bb.GetUshort(o + this.__p.bb_pos) : (ushort)0;
                }
            }

            public static Offset<FbCosmeticState> CreateFbCosmeticState(FlatBufferBuilder builder,
                IFlatBufferContext context,
                StringOffset cosmeticGuidOffset = default(StringOffset),
                byte cosmeticSlot = 0,
                byte attachedSlot = 0,
                ushort attachedForClasses = 0)
            {
                // Adds the fields largest-first: the 4-byte string offset, then the ushort, then
                // the two bytes, which keeps padding small. The identifier string must already be
                // created before StartTable.
                builder.StartTable(4);
                AddCosmeticGuid(builder, cosmeticGuidOffset);
                AddAttachedForClasses(builder, attachedForClasses);
                AddAttachedSlot(builder, attachedSlot);
                AddCosmeticSlot(builder, cosmeticSlot);
                return EndFbCosmeticState(builder);
            }

            public static void StartFbCosmeticState(FlatBufferBuilder builder) { builder.StartTable(4); }
            /// <summary>
            /// The field numbers 0 to 3 here must match the offsets 4, 6, 8 and 10 used by the
            /// getters (4 + 2 × field number).
            /// </summary>
            public static void AddCosmeticGuid(FlatBufferBuilder builder, StringOffset cosmeticGuidOffset) { builder.AddOffset(0, cosmeticGuidOffset.Value, 0); }
            public static void AddCosmeticSlot(FlatBufferBuilder builder, byte cosmeticSlot) { builder.AddByte(1, cosmeticSlot, 0); }
            public static void AddAttachedSlot(FlatBufferBuilder builder, byte attachedSlot) { builder.AddByte(2, attachedSlot, 0); }
            public static void AddAttachedForClasses(FlatBufferBuilder builder, ushort attachedForClasses) { builder.AddUshort(3, attachedForClasses, 0); }
            public static Offset<FbCosmeticState> EndFbCosmeticState(FlatBufferBuilder builder)
            {
                var o = new Offset<FbCosmeticState>(builder.EndTable());
                return o;
            }

            public CosmeticState UnPack()
            {
                var _o = new CosmeticState();
                return this.UnPackTo(_o);
            }

            /// <summary>
            /// Overwrites all four fields directly and bypasses the constructor's assertions; the
            /// stored bytes are cast straight back to CosmeticSlotType.
            /// </summary>
            public CosmeticState UnPackTo(CosmeticState _o)
            {
                _o.cosmeticGuid = this.CosmeticGuid;
                _o.cosmeticSlot = (CosmeticSlotType)this.CosmeticSlot;
                _o.attachedSlot = (CosmeticSlotType)this.AttachedSlot;
                _o.attachedForClasses = this.AttachedForClasses;
                return _o;
            }

            /// <summary>
            /// A null state packs to the default offset. A null identifier writes no string, so the
            /// field is absent and unpacks as null; the slot enums are narrowed to bytes.
            /// </summary>
            public static Offset<FbCosmeticState> Pack(FlatBufferBuilder builder, CosmeticState _o, IFlatBufferContext context)
            {
                if (_o == null)
                    return default(Offset<FbCosmeticState>);
                var _cosmeticGuid = _o.cosmeticGuid == null ? default(StringOffset) : builder.CreateString(_o.cosmeticGuid);
                var _cosmeticSlot = (byte)_o.cosmeticSlot;
                var _attachedSlot = (byte)_o.attachedSlot;
                var _attachedForClasses = _o.attachedForClasses;
                return CreateFbCosmeticState(builder,
                  context,
                  _cosmeticGuid,
                  _cosmeticSlot,
                  _attachedSlot,
                  _attachedForClasses);
            }
        };

        /// <summary>
        /// Getter-only view that lets holders read and hash the state without being able to change
        /// its attachment.
        /// </summary>
        public interface IReadonly : IVerifyHash
        {
            string GetCosmeticGuid();
            CosmeticSlotType GetCosmeticSlot();
            CosmeticSlotType GetAttachedSlotRaw();
            ushort GetAttachedForClassesRaw();

            bool IsAttachedToAnyClass();
            CosmeticSlotType GetAttachedSlot(CharacterClassType characterClassType);
        }
    }
}
