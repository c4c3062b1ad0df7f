// Stand-in for the simulation's season DB: the premium passes each unit owns.
using System.Collections.Generic;

namespace LansaLix.Ares
{
    public sealed partial class SeasonDB : SeasonDB.IReadonly
    {
        private readonly Dictionary<EntityHandle, List<string>> premiumPassesOwned = new Dictionary<EntityHandle, List<string>>();

        public IReadOnlyList<string> GetPremiumPassesOwnedGuids(EntityHandle unit) => premiumPassesOwned.TryGetValue(unit, out List<string> guids) ? guids : new List<string>();

        public partial interface IReadonly
        {
            IReadOnlyList<string> GetPremiumPassesOwnedGuids(EntityHandle unit);
        }
    }
}
