// Stand-in for the simulation's inventory DB: the cosmetics each unit owns.
using System.Collections.Generic;

namespace LansaLix.Ares
{
    public sealed partial class InventoryDB : InventoryDB.IReadonly
    {
        private readonly Dictionary<EntityHandle, List<string>> cosmeticsOwned = new Dictionary<EntityHandle, List<string>>();

        public IReadOnlyList<string> GetCosmeticsOwned(EntityHandle unit) => cosmeticsOwned.TryGetValue(unit, out List<string> guids) ? guids : new List<string>();

        public partial interface IReadonly
        {
            IReadOnlyList<string> GetCosmeticsOwned(EntityHandle unit);
        }
    }
}
