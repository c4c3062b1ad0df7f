// Stand-in for the simulation's movement test (not rebuilt here): the navmesh and the board are the simulation's and are not checked, so a move reaches its destination and runs into nothing.
using System.Collections.Generic;
using FixedPointy;

namespace LansaLix.Ares
{
    public static partial class WorldEngineHelper
    {
        public static void TestMoveEntityPosition(EntityHandle unit, FixVec2 from, FixVec2 to, int updateRate, WorldStateNavigation.IReadonly navigation,
            WorldBoardDB.IReadonly worldBoardDB, out FixVec2 newPosition, List<EntityHandle> collidedEntities)
        {
            newPosition = to;
        }
    }
}
