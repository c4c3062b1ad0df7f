/*
 * Records one inventory slot: the inventory it belongs to, its location, the item entity in it and
 * how many are stacked. SetStackCount ties the count to the item handle, so an invalid handle
 * always stores 0 and a valid one at least 1. Setup sets the item handle before calling
 * SetStackCount because that method reads the handle. The nested FbInventoryState stores the three
 * handle-like values as inline structs and the count as an int.
 */
using System;
using FlatBuffers;

namespace LansaLix.Ares
{
    public class InventoryState : IVerifyHash, ICopyTo<InventoryState>, InventoryState.IReadonly
    {
        /// <summary>
        /// Defaults describe an empty slot: invalid inventory, no location, invalid item and a
        /// count of 0.
        /// </summary>
        private WorldHandle.Handle<WorldHandle.Inventory> inventoryHandle = WorldHandle.Handle<WorldHandle.Inventory>.Invalid;
        private InventoryLocation location = InventoryLocation.None;
        private EntityHandle itemEntHandle = EntityHandle.InvalidEntity;
        private int stackCount = 0;

        public InventoryState CopyTo(InventoryState copyTo)
        {
            copyTo.inventoryHandle = this.inventoryHandle;
            copyTo.location = this.location;
            copyTo.itemEntHandle = this.itemEntHandle; 
            copyTo.stackCount = this.stackCount;
            return copyTo;
        }

        public int GetVerifyHash(VerifyHash hash)
        {
            // Hashes the inventory handle, location, item handle and count in that order;
            // reordering changes the result for the same state.
            hash.Advance(this.inventoryHandle);
            hash.AdvanceStruct(this.location);
            hash.Advance(this.itemEntHandle);
            hash.Advance(this.stackCount);
            return hash.hash;
        }

        /// <summary>
        /// Asserts a real location, then stores the item handle before the count so that
        /// SetStackCount checks and clamps against the new handle.
        /// </summary>
        public void Setup(WorldHandle.Handle<WorldHandle.Inventory> setInventoryHandle, InventoryLocation setLocation, EntityHandle setItemEntHandle, int setStackCount)
        {
            Log.Assert(LogGroups.Gameplay, setLocation.Type != InventoryLocationType.None);
            this.inventoryHandle = setInventoryHandle;
            this.location = setLocation;
            this.itemEntHandle = setItemEntHandle;
            this.SetStackCount(setStackCount);
        }

        public void SetInventoryLocation(InventoryLocation setLocation)
        {
            this.location = setLocation;
        }

        /// <summary>
        /// Does not touch stackCount, so after changing the handle, call SetStackCount to bring the
        /// count back in line; clearing the handle otherwise leaves the old count.
        /// </summary>
        public void SetItemHandle(EntityHandle setItemEntHandle)
        {
            this.itemEntHandle = setItemEntHandle;
        }

        /// <summary>
        /// Asserts the count is not negative and that it is zero exactly when the handle is
        /// invalid. It then stores the count at least 1 for a valid handle and 0 for an invalid
        /// one, e.g. a valid handle with 0 stores 1, and an invalid handle with 5 stores 0.
        /// </summary>
        public void SetStackCount(int setStackCount)
        {
            Log.Assert(LogGroups.Gameplay, setStackCount >= 0, $"{this.location}, {this.itemEntHandle}, {setStackCount}");
            Log.Assert(LogGroups.Gameplay, (setStackCount == 0) == this.itemEntHandle.IsInvalid,
                $"{this.location}, {this.itemEntHandle}, {setStackCount}");
            this.stackCount = this.itemEntHandle.IsValid ? Math.Max(1, setStackCount) : 0;
        }

        public WorldHandle.Handle<WorldHandle.Inventory> GetInventoryHandle()
        {
            return this.inventoryHandle;
        }

        public InventoryLocation GetInventoryLocation()
        {
            return this.location;
        }

        public EntityHandle GetItemEntityHandle()
        {
            return this.itemEntHandle;
        }

        public int GetStackCount()
        {
            return this.stackCount;
        }

        /// <summary>
        /// Read-only view of a table whose inventory handle, location and item handle are inline
        /// structs at vtable offsets 4, 6 and 8, with the stack count as an int at offset 10.
        /// </summary>
        public struct FbInventoryState : IFlatbufferObject
        {
            private FlatBuffers.Table __p;

            public FlatBuffers.ByteBuffer ByteBuffer => this.__p.bb;

            public static void ValidateVersion()
            {
                FlatBufferConstants.FLATBUFFERS_1_12_0();
            }

            public static FbInventoryState GetRootAsFbInventoryState(FlatBuffers.ByteBuffer _bb)
            {
                return GetRootAsFbInventoryState(_bb, default);
            }

            public static FbInventoryState GetRootAsFbInventoryState(FlatBuffers.ByteBuffer _bb, FbInventoryState obj)
            {
                var offset = _bb.GetInt(_bb.Position);
                return obj.__assign(offset + _bb.Position, _bb);
            }

            public void __init(int _i, FlatBuffers.ByteBuffer _bb)
            {
                this.__p = new FlatBuffers.Table(_i, _bb);
            }

            public FbInventoryState __assign(int _i, FlatBuffers.ByteBuffer _bb)
            {
                this.__init(_i, _bb);
                return this;
            }

            public FbHandleInven? InventoryHandle
            {
                get
                {
                    var o = this.__p.__offset(4);
                    // The struct is read in place at the table's position; an absent field gives
                    // null rather than a zeroed struct.
                    return o != 0 ? (FbHandleInven?)new FbHandleInven().__assign(o + this.__p.bb_pos, this.__p.bb) : null;
                }
            }

            public InventoryLocation.FbInventoryLocation? Location
            {
                get
                {
                    var o = this.__p.__offset(6);
                    return o != 0 ? (InventoryLocation.FbInventoryLocation?)new InventoryLocation.FbInventoryLocation().__assign(o + this.__p.bb_pos, this.__p.bb) : null;
                }
            }

            public EntityHandle.FbEntityHandle? ItemEntHandle
            {
                get
                {
                    var o = this.__p.__offset(8);
                    return o != 0 ? (EntityHandle.FbEntityHandle?)new EntityHandle.FbEntityHandle().__assign(o + this.__p.bb_pos, this.__p.bb) : null;
                }
            }

            public int StackCount
            {
                get
                {
                    var o = this.__p.__offset(10);
                    return o != 0 ? this.__p.bb.GetInt(o + this.__p.bb_pos) : (int)0;
                }
            }

            public static Offset<FbInventoryState> CreateFbInventoryState(FlatBufferBuilder builder, IFlatBufferContext context, FbHandleInvenT inventoryHandle = null, InventoryLocation location = default, EntityHandle itemEntHandle = default, int stackCount = 0)
            {
                // Structs must be written inline between StartTable and EndTable, which is why
                // each Pack call sits inside the table. The 4-byte count is added first.
                builder.StartTable(4);
                AddStackCount(builder, stackCount);
                AddItemEntHandle(builder, EntityHandle.FbEntityHandle.Pack(builder, itemEntHandle, context));
                AddLocation(builder, InventoryLocation.FbInventoryLocation.Pack(builder, location, context));
                AddInventoryHandle(builder, FbHandleInven.Pack(builder, inventoryHandle, context));
                return EndFbInventoryState(builder);
            }

            public static void StartFbInventoryState(FlatBufferBuilder builder) { builder.StartTable(4); }
            public static void AddInventoryHandle(FlatBufferBuilder builder, Offset<FbHandleInven> inventoryHandleOffset) { builder.AddStruct(0, inventoryHandleOffset.Value, 0); }
            public static void AddLocation(FlatBufferBuilder builder, Offset<InventoryLocation.FbInventoryLocation> locationOffset) { builder.AddStruct(1, locationOffset.Value, 0); }
            public static void AddItemEntHandle(FlatBufferBuilder builder, Offset<EntityHandle.FbEntityHandle> itemEntHandleOffset) { builder.AddStruct(2, itemEntHandleOffset.Value, 0); }
            public static void AddStackCount(FlatBufferBuilder builder, int stackCount) { builder.AddInt(3, stackCount, 0); }
            public static Offset<FbInventoryState> EndFbInventoryState(FlatBufferBuilder builder)
            {
                var o = new Offset<FbInventoryState>(builder.EndTable());
                return o;
            }

            public InventoryState UnPack()
            {
                var _o = new InventoryState();
                return this.UnPackTo(_o);
            }

            public InventoryState UnPackTo(InventoryState _o)
            {
                // Absent location and item fields become default-valued structs. The count is
                // copied directly, bypassing SetStackCount's checks and clamping.
                _o.inventoryHandle = (WorldHandle.Handle<WorldHandle.Inventory>)(this.InventoryHandle.HasValue ? this.InventoryHandle.Value.UnPack() : null);
                _o.location = this.Location.HasValue ? this.Location.Value.UnPack() : new InventoryLocation();
                _o.itemEntHandle = this.ItemEntHandle.HasValue ? this.ItemEntHandle.Value.UnPack() : new EntityHandle();
                _o.stackCount = this.StackCount;
                return _o;
            }

            /// <summary>
            /// A null state packs to the default offset; the inventory handle is converted to
            /// FbHandleInvenT with an explicit cast before packing.
            /// </summary>
            public static Offset<FbInventoryState> Pack(FlatBufferBuilder builder, InventoryState _o, IFlatBufferContext context)
            {
                if (_o == null)
                    return default(Offset<FbInventoryState>);
                return CreateFbInventoryState(builder,
                  context,
                  (FbHandleInvenT)_o.inventoryHandle,
                  _o.location,
                  _o.itemEntHandle,
                  _o.stackCount);
            }
        };

        /// <summary>
        /// Getter-only view of the slot record for callers that must not change it.
        /// </summary>
        public interface IReadonly
        {
            WorldHandle.Handle<WorldHandle.Inventory> GetInventoryHandle();
            InventoryLocation GetInventoryLocation();
            EntityHandle GetItemEntityHandle();
            int GetStackCount();
        }
    }
}
