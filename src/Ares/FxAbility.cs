using UnityEngine;
using LansaLix.Ares.SharedSOs;

namespace LansaLix.Ares
{
    /// <summary>
    /// An effect of an ability's cast or impact: it follows the ability's targeting, its
    /// coordinator, and the cast's animation (impact and fire markers, and a playback speed synced
    /// to the caster's animation).
    /// </summary>
    [AddComponentMenu("")]
    public abstract class FxAbility : FxController
    {
        [SerializeField, Tooltip("Locator on the bound entity the effect can be placed at")] protected FxConstraintLocationOption constraintLocationRoot;

        public FxAbilityCoordinator AbilityCoordinator { get; private set; }

        /// <summary>
        /// Set once the impact marker has been handled for this cast, from the animation or the
        /// timeline, whichever came first.
        /// </summary>
        public bool ReceivedImpactMarkerEvent { get; protected set; }

        public bool ReceivedFireMarkerEvent { get; protected set; }

        /// <summary>
        /// Set once the playback speed has been synced to the caster's animation.
        /// </summary>
        public bool IsSynchronized { get; protected set; }

        public int TrackedStatusEffectStackCount { get; set; }

        /// <summary>
        /// The length of the effect's procedural-motion track, set when its timeline is built.
        /// </summary>
        public double TimelineClipDuration { get; set; }

        public void BindAbilityCoordinator(FxAbilityCoordinator coordinator)
        {
            AbilityCoordinator = coordinator;
        }

        protected void OnVfxSystemInitAbilityInternal(VisualEffectsSystem.State.IFxRequest fxRequest, VisualEffectsSystem.Components comps, OnCreateBehavior behavior)
        {
            OnVfxSystemInitInternal(fxRequest, comps, behavior);
        }

        protected void SpawnAbilityInternal(bool isVisible)
        {
            ReceivedImpactMarkerEvent = false;
            ReceivedFireMarkerEvent = false;
            SpawnInternal(isVisible);
        }

        /// <summary>
        /// The coordinator is let go of with the spawn.
        /// </summary>
        protected void DespawnAbilityInternal(bool isVisible)
        {
            AbilityCoordinator = null;
            IsSynchronized = false;
            DespawnInternal(isVisible);
        }

        protected void PlayAbilityInternal()
        {
            PlayInternal();
            OnAbilityCastPlay();
        }

        protected void VfxSystemUpdateAbilityControllerInternal(VisualEffectsSystem.Components comps, float deltaTime)
        {
            VfxSystemUpdateControllerInternal(comps, deltaTime);
        }

        protected void BindAbilityTargetParamsInternal(Vector3 abilityOriginPosition, Vector3 abilityTargetPosition, Quaternion targetDirection, TargetInfo.IReadonly targetInfo)
        {
            BindTargetingParamsInternal(abilityOriginPosition, abilityTargetPosition);
            BindTargetingInfoInternal(targetInfo);
            SetFxRotation(targetDirection);
        }

        protected void OnAnimImpactMarkerInternal()
        {
            ReceivedImpactMarkerEvent = true;
            if (AbilityCoordinator != null)
            {
                AbilityCoordinator.ReceivedImpactEvent = true;
                AbilityCoordinator.OnAnimImpactMarker();
            }
        }

        protected void OnTimelineFireMarkerInternal()
        {
            ReceivedFireMarkerEvent = true;
            if (AbilityCoordinator != null)
            {
                AbilityCoordinator.ReceivedFireEvent = true;
            }
        }

        protected void SynchronizeInternal(AbilityAnimationType animationType, string customAnimationTag)
        {
            IsSynchronized = true;
        }

        public virtual void OnParamBindingComplete(VisualEffectsSystem.Components comps)
        {
        }

        public virtual void BindAbilityTargetParams(Vector3 abilityOriginPosition, Vector3 abilityTargetPosition, TargetInfo.IReadonly targetInfo, VisualEffectsSystem.AbilityPlayedInfo.TargetUnitInfo targetedUnitData)
        {
            BindAbilityTargetParamsInternal(abilityOriginPosition, abilityTargetPosition, Quaternion.LookRotation((abilityTargetPosition - abilityOriginPosition).normalized), targetInfo);
        }

        /// <summary>
        /// Scales the effect's timelines so its impact lines up with the caster's animation.
        /// </summary>
        public virtual void SynchronizePlaybackSpeed(AbilityAnimationType animationType = AbilityAnimationType.MeleeAttack, string customAnimationTag = "", EventOrchestrationSystem.State.IScheduleRequest scheduling = null)
        {
        }

        public virtual void OnAbilityCastPlay()
        {
        }

        public virtual void OnAnimImpactMarker()
        {
        }

        public virtual void OnTimelineFireMarker()
        {
        }

        public virtual void OnProjectileArrived(FxProjectile projectile)
        {
        }
    }
}
