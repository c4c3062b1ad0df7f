/*
 * Pairs a currency type with an amount for inventory state, and supports copying, hashing for
 * verification and conversion to and from a FlatBuffers table. SetAmount clamps the amount to zero
 * or more. Setup and UnPackTo store the amount as given.
 */
using System;
using FlatBuffers;

namespace LansaLix.Ares
{
    public class InventoryCurrencyState : IVerifyHash, ICopyTo<InventoryCurrencyState>, InventoryCurrencyState.IReadonly
    {
        private CurrencyType currencyType = CurrencyType.None;
        /// <summary>
        /// A 64-bit count; the table stores it as an 8-byte long field.
        /// </summary>
        private long amount = 0;

        public InventoryCurrencyState CopyTo(InventoryCurrencyState copyTo)
        {
            // Overwrites both fields of the target and returns it.
            copyTo.currencyType = this.currencyType;
            copyTo.amount = this.amount; 
            return copyTo;
        }

        public int GetVerifyHash(VerifyHash hash)
        {
            // Hashes the currency type, then the amount; changing this order changes the result
            // for the same state.
            hash.Advance((int)this.currencyType);
            hash.Advance(this.amount);
            return hash.hash;
        }

        /// <summary>
        /// Assigns both values with no check, unlike SetAmount.
        /// </summary>
        public void Setup(CurrencyType currencyType, long amount)
        {
            this.currencyType = currencyType;
            this.amount = amount;
        }

        public void SetCurrencyType(CurrencyType currencyType)
        {
            this.currencyType = currencyType;
        }

        /// <summary>
        /// Reports a negative value through the assertion, including the value in the message, then
        /// clamps it, so -5 is stored as 0 and 12 stays 12.
        /// </summary>
        public void SetAmount(long amount)
        {
            Log.Assert(LogGroups.Gameplay, amount >= 0, amount.ToString());
            amount = Math.Max(0, amount);

            this.amount = amount;
        }

        public CurrencyType GetCurrencyType()
        {
            return this.currencyType;
        }

        public long GetAmount()
        {
            return this.amount;
        }

        /// <summary>
        /// Read-only view of a table with the currency type at vtable offset 4 as a byte and the
        /// amount at offset 6 as a long. An absent field reads as 0.
        /// </summary>
        public struct FbInventoryCurrencyState : IFlatbufferObject
        {
            private FlatBuffers.Table __p;

            public FlatBuffers.ByteBuffer ByteBuffer => this.__p.bb;

            public static void ValidateVersion()
            {
                FlatBufferConstants.FLATBUFFERS_1_12_0();
            }

            public static FbInventoryCurrencyState GetRootAsFbInventoryCurrencyState(FlatBuffers.ByteBuffer _bb)
            {
                return GetRootAsFbInventoryCurrencyState(_bb, default);
            }

            public static FbInventoryCurrencyState GetRootAsFbInventoryCurrencyState(FlatBuffers.ByteBuffer _bb, FbInventoryCurrencyState obj)
            {
                var offset = _bb.GetInt(_bb.Position);
                return obj.__assign(offset + _bb.Position, _bb);
            }

            public void __init(int _i, FlatBuffers.ByteBuffer _bb)
            {
                this.__p = new FlatBuffers.Table(_i, _bb);
            }

            public FbInventoryCurrencyState __assign(int _i, FlatBuffers.ByteBuffer _bb)
            {
                this.__init(_i, _bb);
                return this;
            }

            public byte CurrencyType
            {
                get
                {
                    var o = this.__p.__offset(4);
                    return o != 0 ? this.__p.bb.Get(o + this.__p.bb_pos) : (byte)0;
                }
            }

            public long Amount
            {
                get
                {
                    var o = this.__p.__offset(6);
                    return o != 0 ? this.__p.bb.GetLong(o + this.__p.bb_pos) : 0;
                }
            }

            public static Offset<FbInventoryCurrencyState> CreateFbInventoryCurrencyState(FlatBufferBuilder builder, IFlatBufferContext context, byte currencyType = 0, long amount = 0)
            {
                // Adds the 8-byte amount before the 1-byte type, largest-first, to limit alignment
                // padding.
                builder.StartTable(2);
                AddAmount(builder, amount);
                AddCurrencyType(builder, currencyType);
                return EndFbInventoryCurrencyState(builder);
            }

            public static void StartFbInventoryCurrencyState(FlatBufferBuilder builder) { builder.StartTable(2); }
            public static void AddCurrencyType(FlatBufferBuilder builder, byte currencyType) { builder.AddByte(0, currencyType, 0); }
            public static void AddAmount(FlatBufferBuilder builder, long amount) { builder.AddLong(1, amount, 0); }
            public static Offset<FbInventoryCurrencyState> EndFbInventoryCurrencyState(FlatBufferBuilder builder)
            {
                var o = new Offset<FbInventoryCurrencyState>(builder.EndTable());
                return o;
            }

            public InventoryCurrencyState UnPack()
            {
                var _o = new InventoryCurrencyState();
                return this.UnPackTo(_o);
            }

            public InventoryCurrencyState UnPackTo(InventoryCurrencyState _o)
            {
                // Restores the byte to CurrencyType and copies the amount directly, skipping
                // SetAmount's clamping.
                _o.currencyType = (CurrencyType)this.CurrencyType;
                _o.amount = this.Amount;
                return _o;
            }

            /// <summary>
            /// A null state packs to the default offset; the currency type is narrowed to a byte.
            /// </summary>
            public static Offset<FbInventoryCurrencyState> Pack(FlatBufferBuilder builder, InventoryCurrencyState _o, IFlatBufferContext context)
            {
                if (_o == null)
                    return default(Offset<FbInventoryCurrencyState>);
                var _currencyType = (byte)_o.currencyType;
                var _amount = _o.amount;
                return CreateFbInventoryCurrencyState(builder,
                  context,
                  _currencyType,
                  _amount);
            }
        };

        /// <summary>
        /// Getter-only view. Unlike CosmeticState's read-only view, it does not include
        /// IVerifyHash.
        /// </summary>
        public interface IReadonly
        {
            CurrencyType GetCurrencyType();
            long GetAmount();
        }
    }
}
