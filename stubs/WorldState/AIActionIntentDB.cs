// Stand-in for the simulation's AIActionIntentDB (not rebuilt here): the intents AI units set up for
// their next turn, kept as written: each regular intent its timing, the ability and the position
// aimed at, and the direct attacks.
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

        /// <summary>
        /// A direct attack an AI unit is set to make at its direct target on its next turn.
        /// </summary>
        public struct DirectAttackIntent
        {
            public AIActionIntentType intentType;
            public string abilityGuid;
            public Team team;
            public TargetFilterMode targetFilterMode;
            public bool hasInterrupted;
            public bool didHitUnit;
            public Fix chargeDistance;
            public Fix chargeMinRange;
            public Fix chargeMaxRange;
            public int cooldown;
            public bool forceMovement;
            public string transitionToStateName;
            public int hitTargetUnitCooldown;
        }

        private readonly Dictionary<EntityHandle, DirectAttackIntent> directAttackIntents = new Dictionary<EntityHandle, DirectAttackIntent>();

        public void SetDirectAttackIntent(EntityHandle unit, DirectAttackIntent intent) => directAttackIntents[unit] = intent;

        public void RemoveDirectAttackIntent(EntityHandle unit) => directAttackIntents.Remove(unit);

        public bool TryGetDirectAttackIntent(EntityHandle unit, out AIActionIntentType intentType, out string abilityGuid, out Team team,
            out TargetFilterMode targetFilterMode, out bool hasInterrupted, out bool didHitUnit, out Fix chargeDistance, out Fix chargeMinRange,
            out Fix chargeMaxRange, out int cooldown, out bool forceMovement, out string transitionToStateName, out int hitTargetUnitCooldown)
        {
            bool found = directAttackIntents.TryGetValue(unit, out DirectAttackIntent intent);
            intentType = intent.intentType;
            abilityGuid = intent.abilityGuid;
            team = intent.team;
            targetFilterMode = intent.targetFilterMode;
            hasInterrupted = intent.hasInterrupted;
            didHitUnit = intent.didHitUnit;
            chargeDistance = intent.chargeDistance;
            chargeMinRange = intent.chargeMinRange;
            chargeMaxRange = intent.chargeMaxRange;
            cooldown = intent.cooldown;
            forceMovement = intent.forceMovement;
            transitionToStateName = intent.transitionToStateName;
            hitTargetUnitCooldown = intent.hitTargetUnitCooldown;
            return found;
        }

        public partial interface IReadonly
        {
            bool TryGetIntent(EntityHandle unit, out AIActionTimingType timingType, out AIWhenTargetChangedBehavior whenTargetChangedBehavior,
                out AIActionIntentType intentType, out string abilityGuid, out FixVec2 targetPosition, out bool didHitUnit, out string transitionToStateName,
                out int onHitUnitToUnitCooldown, out int hitTargetUnitCooldown);
        }
    }
}
