// Stand-in for the simulation engine's inventory and equipment databases (not rebuilt here): the
// reads of the action-graph nodes. Nothing here gives items or currency, so every unit has none.
using System.Collections.Generic;
using System.Linq;
using LansaLix.Ares.WorldHandle;

namespace LansaLix.Ares
{
    public sealed partial class InventoryDB : InventoryDB.IReadonly
    {
        public IEnumerable<Handle<Inventory>> GetInventoryStates(EntityHandle owner) => Enumerable.Empty<Handle<Inventory>>();

        public InventoryLocation GetInventoryLocation(EntityHandle owner, Handle<Inventory> inventoryHandle) => default;

        public EntityHandle GetItemEntityHandle(EntityHandle owner, Handle<Inventory> inventoryHandle) => EntityHandle.InvalidEntity;

        public long GetCurrencyAmount(EntityHandle owner, CurrencyType currencyType) => 0;

        public partial interface IReadonly
        {
            IEnumerable<Handle<Inventory>> GetInventoryStates(EntityHandle owner);
            InventoryLocation GetInventoryLocation(EntityHandle owner, Handle<Inventory> inventoryHandle);
            EntityHandle GetItemEntityHandle(EntityHandle owner, Handle<Inventory> inventoryHandle);
            long GetCurrencyAmount(EntityHandle owner, CurrencyType currencyType);
        }
    }

    public sealed partial class EquipmentDB : EquipmentDB.IReadonly
    {
        public bool TryGetEquipmentStateRo(EntityHandle item, out EquipmentState.IReadonly equipmentState)
        {
            equipmentState = null;
            return false;
        }

        public partial interface IReadonly
        {
            bool TryGetEquipmentStateRo(EntityHandle item, out EquipmentState.IReadonly equipmentState);
        }
    }

    public sealed partial class EquipmentState
    {
        public partial interface IReadonly
        {
            string GetItemDataId();
        }
    }

    /// <summary>
    /// The engine's inventory slot tables are not here: the paperdoll is the one location where
    /// equipment is worn, and it takes equipment.
    /// </summary>
    public static partial class InventoryLocationTypeHelper
    {
        public static bool IsActiveEquipmentLocation(InventoryLocationType type) => type == InventoryLocationType.Paperdoll;

        public static bool DoesAcceptItemOfType(InventoryLocationType type, EntityType itemType) => type == InventoryLocationType.Paperdoll && itemType == EntityType.Equipment;
    }

    public enum PaperdollLocationType
    {
        None = 0,
    }

    /// <summary>
    /// The engine's paperdoll slot table is not here, so no paperdoll slot is known as an
    /// accessory slot.
    /// </summary>
    public static partial class PaperdollLocationTypeHelper
    {
        public static PaperdollLocationType LocationIndexToPaperdollType(int index) => PaperdollLocationType.None;

        public static bool IsAccessorySlot(PaperdollLocationType type) => false;
    }
}
