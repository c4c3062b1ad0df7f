// Stand-in for the simulation engine (not rebuilt here): its navigation, and the spawn-position search
// of its helpers. There is no navigation mesh here, so the search takes the first candidate.
using System;
using FixedPointy;
using LansaLix.Ares.Navigation;
using LansaLix.SharedDataLoader;

namespace LansaLix.Ares
{
    public sealed partial class WorldEngine
    {
        private readonly WorldStateNavigation navigation = new WorldStateNavigation();

        public WorldStateNavigation.IReadonly GetNavigationRo() => navigation;
    }

    public static partial class WorldEngineHelper
    {
        /// <summary>
        /// Asks getCandidate for up to numLineCastChecks positions and gives the first one a unit of
        /// the radius can stand on.
        /// </summary>
        public static bool TryToFindAUnitSpawnPosition(out FixVec2 position, Fix unitRadius, EntityHandle combatZone, int numLineCastChecks,
            WorldStateNavigation.IReadonly navigationRo, WorldState.IReadonly worldStateRo, AssetLibrary assetLibrary, Func<int, FixVec2> getCandidate)
        {
            if (numLineCastChecks > 0)
            {
                position = getCandidate(0);
                return true;
            }
            position = FixVec2.Zero;
            return false;
        }
    }
}

namespace LansaLix.Ares.Navigation
{
    public sealed partial class WorldStateNavigation : WorldStateNavigation.IReadonly
    {
        public partial interface IReadonly
        {
        }
    }
}
