// Stand-in for the simulation's targeting (not rebuilt here), as the targeting guides and effects read it: a position stands as aimed, and no unit is found or contained, since finding targets is the simulation's rule.
using System.Collections.Generic;
using FixedPointy;
using LansaLix.Ares.SharedSOs;

namespace LansaLix.Ares
{
    public static partial class TargetSelector
    {
        public static FixVec2 FindTargetPosition(EntityHandle caster, TargetInfo.IReadonly targetInfo, FixVec2 targetPosition, WorldState.IReadonly worldStateRo,
            WorldBoardDB.IReadonly worldBoardDB, TotemDB.IReadonly totemDB)
        {
            return targetPosition;
        }

        public static bool IsValid(EntityHandle caster, TargetInfo.IReadonly targetInfo, FixVec2 targetPosition, WorldState.IReadonly worldStateRo) => false;

        public static void Select(EntityHandle caster, Team casterTeam, TargetInfo.IReadonly targetInfo, bool isPrediction, FixVec2 targetPosition, WorldState.IReadonly worldStateRo, List<EntityHandle> targets)
        {
        }

        public static bool ContainsTarget(EntityHandle caster, Team casterTeam, EntityHandle target, TargetInfo.IReadonly targetInfo, bool isPrediction, FixVec2 targetPosition,
            out FixVec2 hitPosition, WorldState.IReadonly worldStateRo)
        {
            hitPosition = targetPosition;
            return false;
        }

        public static void GetSpreadTargetHandles(EntityHandle caster, EntityHandle spreadSource, TargetInfo.IReadonly targetInfo, HashSet<EntityHandle> alreadyTargeted,
            HashSet<EntityHandle> spreadTargets, WorldState.IReadonly worldStateRo)
        {
        }
    }
}
