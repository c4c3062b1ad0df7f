// Stand-in for the simulation's season DB: each unit's season state, as the project's SeasonContext,
// and the premium passes it owns.
using System.Collections.Generic;

namespace LansaLix.Ares
{
    public sealed partial class SeasonDB : SeasonDB.IReadonly
    {
        private readonly Dictionary<EntityHandle, SeasonContext> contexts = new Dictionary<EntityHandle, SeasonContext>();

        private SeasonContext Read(EntityHandle unit) => contexts.TryGetValue(unit, out SeasonContext context) ? context : new SeasonContext();

        public IReadOnlyList<string> GetPremiumPassesOwnedGuids(EntityHandle unit) => Read(unit).GetPremiumPassesOwnedGuids();

        public partial interface IReadonly
        {
            IReadOnlyList<string> GetPremiumPassesOwnedGuids(EntityHandle unit);
        }
    }
}
