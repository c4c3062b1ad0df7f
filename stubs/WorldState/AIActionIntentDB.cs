// Stand-in for the simulation's AIActionIntentDB (not rebuilt here): the intents AI units set up for
// their next turn, each its timing, the ability and the position aimed at, kept as written.
using System.Collections.Generic;
using FixedPointy;

namespace LansaLix.Ares
{
    /// <summary>
    /// Stand-ins for the simulation's kinds of AI intent.
    /// </summary>
    public enum AIActionTimingType
    {
        None,
        OnNextTurn,
        OnNextTurnDirectAttack,
        Ability,
    }

    public enum AIActionIntentType
    {
        None,
    }

    public enum AIWhenTargetChangedBehavior
    {
        None,
    }

    public sealed partial class AIActionIntentDB : AIActionIntentDB.IReadonly
    {
        private readonly Dictionary<EntityHandle, (AIActionTimingType timingType, string abilityGuid, FixVec2 targetPosition)> intents = new Dictionary<EntityHandle, (AIActionTimingType, string, FixVec2)>();

        public void SetIntent(EntityHandle unit, AIActionTimingType timingType, string abilityGuid, FixVec2 targetPosition) => intents[unit] = (timingType, abilityGuid, targetPosition);

        public void RemoveIntent(EntityHandle unit) => intents.Remove(unit);

        public bool TryGetIntent(EntityHandle unit, out AIActionTimingType timingType, out AIWhenTargetChangedBehavior whenTargetChangedBehavior,
            out AIActionIntentType intentType, out string abilityGuid, out FixVec2 targetPosition, out bool didHitUnit, out string transitionToStateName,
            out int onHitUnitToUnitCooldown, out int hitTargetUnitCooldown)
        {
            bool found = intents.TryGetValue(unit, out var intent);
            timingType = intent.timingType;
            whenTargetChangedBehavior = default;
            intentType = default;
            abilityGuid = intent.abilityGuid;
            targetPosition = intent.targetPosition;
            didHitUnit = false;
            transitionToStateName = null;
            onHitUnitToUnitCooldown = 0;
            hitTargetUnitCooldown = 0;
            return found;
        }

        public bool TryGetDirectAttackIntent(EntityHandle unit, out AIActionIntentType intentType, out string abilityGuid, out Team team,
            out TargetFilterMode targetFilterMode, out bool hasInterrupted, out bool didHitUnit, out Fix chargeDistance, out Fix chargeMinRange,
            out Fix chargeMaxRange, out int cooldown, out bool forceMovement, out string transitionToStateName, out int hitTargetUnitCooldown)
        {
            intentType = default;
            abilityGuid = null;
            team = Team.None;
            targetFilterMode = default;
            hasInterrupted = false;
            didHitUnit = false;
            chargeDistance = Fix.Zero;
            chargeMinRange = Fix.Zero;
            chargeMaxRange = Fix.Zero;
            cooldown = 0;
            forceMovement = false;
            transitionToStateName = null;
            hitTargetUnitCooldown = 0;
            return false;
        }

        public partial interface IReadonly
        {
            bool TryGetIntent(EntityHandle unit, out AIActionTimingType timingType, out AIWhenTargetChangedBehavior whenTargetChangedBehavior,
                out AIActionIntentType intentType, out string abilityGuid, out FixVec2 targetPosition, out bool didHitUnit, out string transitionToStateName,
                out int onHitUnitToUnitCooldown, out int hitTargetUnitCooldown);
        }
    }
}
