// Stand-in for the combat arena's geometry in the simulation engine's combat helpers (not rebuilt
// here): the arena's arcs and the overlap of two rings are not known here, so no position is found.
using FixedPointy;
using LansaLix.SharedDataLoader;

namespace LansaLix.Ares
{
    public static partial class CombatEngineHelper
    {
        public static bool TryGetArcToWorldPosition(WorldState.IReadonly worldStateRo, EntityHandle casterEntityHandle, Fix arcAngle, Fix arcScale, out FixVec2 worldPosition)
        {
            worldPosition = FixVec2.Zero;
            return false;
        }

        public static FixVec2 GetRandomPointBetweenTwoPositions(FixVec2 positionA, FixVec2 rangeA, FixVec2 positionB, FixVec2 rangeB,
            WorldState worldState, AssetLibrary assetLibrary)
        {
            return FixVec2.Zero;
        }
    }
}
