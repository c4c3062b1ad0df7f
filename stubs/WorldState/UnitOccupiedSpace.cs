// Stand-in for the simulation's AI movement record of the space a unit takes up (not rebuilt here).
using FixedPointy;

namespace LansaLix.Ares
{
    public readonly struct UnitOccupiedSpace
    {
        public readonly EntityHandle entityHandle;
        public readonly FixVec2 position;
        public readonly Fix radius;
        public readonly string unitDataGuid;

        public UnitOccupiedSpace(EntityHandle setEntityHandle, FixVec2 setPosition, Fix setRadius, string setUnitDataGuid)
        {
            entityHandle = setEntityHandle;
            position = setPosition;
            radius = setRadius;
            unitDataGuid = setUnitDataGuid;
        }
    }
}
