using System.Linq;
using FixedPointy;
using LansaLix.SharedDataLoader;

namespace LansaLix.Ares
{
public static partial class CombatEngineHelper
{
    private const int NumRandomPointTries = 10;

    /// <summary>
    /// The world position of a point on the arc around the caster, in its combat zone's coordinates:
    /// arcAngle degrees (towards the y axis) from the caster's direction to the zone's centre, at
    /// arcScale times the zone's fence radius from the caster. False, with the zero position, when
    /// the caster is in no combat zone.
    /// </summary>
    public static bool TryGetArcToWorldPosition(WorldState.IReadonly worldStateRo, EntityHandle casterEntityHandle, Fix arcAngle, Fix arcScale, out FixVec2 worldPosition)
    {
        worldPosition = FixVec2.Zero;
        CombatZoneDB.IReadonly combatZoneDbRo = worldStateRo.GetCombatZoneDBRo();
        EntityHandle combatZoneEntityHandle = worldStateRo.GetUnitCombatDBRo().GetCombatZoneEntityHandle(casterEntityHandle);
        if (!combatZoneDbRo.GetCombatZones().Contains(combatZoneEntityHandle))
        {
            return false;
        }

        WorldBoardDB.IReadonly worldBoardDbRo = worldStateRo.GetWorldBoardDBRo();
        FixVec2 casterPosition = worldBoardDbRo.GetEntityPosition(casterEntityHandle);
        FixVec2 toCenter = worldBoardDbRo.GetEntityPosition(combatZoneEntityHandle) - casterPosition;
        // A caster at the centre faces along the x axis.
        FixVec2 direction = toCenter == FixVec2.Zero ? FixVec2.UnitX : toCenter.Normalize();
        Fix cos = FixMath.Cos(arcAngle);
        Fix sin = FixMath.Sin(arcAngle);
        var arcDirection = new FixVec2(direction.X * cos - direction.Y * sin, direction.X * sin + direction.Y * cos);
        worldPosition = casterPosition + arcDirection * (combatZoneDbRo.GetFenceRadius(combatZoneEntityHandle) * arcScale);
        return true;
    }

    /// <summary>
    /// A random point, drawn with the world's random numbers, between rangeA.X and rangeA.Y from
    /// positionA and between rangeB.X and rangeB.Y from positionB: points are drawn around positionA
    /// until one is also in range of positionB. When none of the tries is, the last one drawn is
    /// given.
    /// </summary>
    public static FixVec2 GetRandomPointBetweenTwoPositions(FixVec2 positionA, FixVec2 rangeA, FixVec2 positionB, FixVec2 rangeB,
        WorldState worldState, AssetLibrary assetLibrary)
    {
        RNG rng = worldState.GetRNG();
        FixVec2 point = positionA;
        for (int tryIndex = 0; tryIndex < NumRandomPointTries; tryIndex++)
        {
            FixVec2 direction = rng.NextFixVec2();
            point = positionA + direction * (rangeA.X + rng.NextFix() * (rangeA.Y - rangeA.X));
            Fix sqrDistanceToB = (point - positionB).GetSqrMagnitude();
            if (sqrDistanceToB >= FixMath.Square(rangeB.X) && sqrDistanceToB <= FixMath.Square(rangeB.Y))
            {
                return point;
            }
        }

        Log.Warning(LogGroups.Gameplay, $"No random point found between {positionA} (range {rangeA}) and {positionB} (range {rangeB})");
        return point;
    }
}
}
