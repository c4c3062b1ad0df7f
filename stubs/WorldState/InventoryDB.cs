// Stand-in for the simulation's InventoryDB (not rebuilt here): each unit's inventory slots and
// currencies, held in the project's own state containers.
using System.Collections.Generic;
using LansaLix.Ares.WorldHandle;

namespace LansaLix.Ares
{
    public sealed partial class InventoryDB : InventoryDB.IReadonly
    {
        private readonly Dictionary<EntityHandle, List<InventoryState>> inventories = new Dictionary<EntityHandle, List<InventoryState>>();
        private readonly Dictionary<EntityHandle, List<InventoryCurrencyState>> currencies = new Dictionary<EntityHandle, List<InventoryCurrencyState>>();

        private static List<T> For<T>(Dictionary<EntityHandle, List<T>> byUnit, EntityHandle unit)
        {
            if (!byUnit.TryGetValue(unit, out var list))
                byUnit.Add(unit, list = new List<T>());
            return list;
        }

        private static List<T> Read<T>(Dictionary<EntityHandle, List<T>> byUnit, EntityHandle unit) => byUnit.TryGetValue(unit, out var list) ? list : new List<T>();

        public void AddInventoryState(EntityHandle unit, InventoryState inventoryState) => For(inventories, unit).Add(inventoryState);

        public IEnumerable<Handle<Inventory>> GetInventoryStates(EntityHandle unit)
        {
            foreach (InventoryState state in Read(inventories, unit))
                yield return state.GetInventoryHandle();
        }

        private InventoryState Find(EntityHandle unit, Handle<Inventory> inventoryHandle) => Read(inventories, unit).Find(state => state.GetInventoryHandle() == inventoryHandle);

        public InventoryLocation GetInventoryLocation(EntityHandle unit, Handle<Inventory> inventoryHandle) => Find(unit, inventoryHandle)?.GetInventoryLocation() ?? InventoryLocation.None;
        public EntityHandle GetItemEntityHandle(EntityHandle unit, Handle<Inventory> inventoryHandle) => Find(unit, inventoryHandle)?.GetItemEntityHandle() ?? EntityHandle.InvalidEntity;

        public void SetCurrencyAmount(EntityHandle unit, CurrencyType currencyType, long amount)
        {
            var list = For(currencies, unit);
            InventoryCurrencyState state = list.Find(c => c.GetCurrencyType() == currencyType);
            if (state == null)
            {
                list.Add(state = new InventoryCurrencyState());
                state.SetCurrencyType(currencyType);
            }
            state.SetAmount(amount);
        }

        public long GetCurrencyAmount(EntityHandle unit, CurrencyType currencyType) => Read(currencies, unit).Find(c => c.GetCurrencyType() == currencyType)?.GetAmount() ?? 0;

        public partial interface IReadonly
        {
            IEnumerable<Handle<Inventory>> GetInventoryStates(EntityHandle unit);
            InventoryLocation GetInventoryLocation(EntityHandle unit, Handle<Inventory> inventoryHandle);
            EntityHandle GetItemEntityHandle(EntityHandle unit, Handle<Inventory> inventoryHandle);
            long GetCurrencyAmount(EntityHandle unit, CurrencyType currencyType);
        }
    }
}
