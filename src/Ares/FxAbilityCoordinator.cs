/*
 * Base coordinator that holds per-ability flags which subclasses read while an ability plays. A
 * cast sets the wait-for-impact flag, the animation impact marker clears it, and despawn resets
 * all three event flags before handing off to the shared despawn path. The event, combat-enter and
 * combat-exit hooks are empty here, so subclasses override only the ones they need.
 */
using LansaLix.EcsEventSystem;
using LansaLix.SharedDataLoader;
using UnityEngine;
using Event = LansaLix.EcsEventSystem.Event;

namespace LansaLix.Ares
{
    [AddComponentMenu("")]
    public class FxAbilityCoordinator : FxController
    {
        //--- Interface
        public bool ReceivedFireEvent { get; set; }
        
        public bool ReceivedImpactEvent { get; set; }
        
        public bool IsWaitingForImpactEvent { get; set; }

        public int TrackedStatusEffectStackCount { get; set; }

        public virtual void NotifyEcsEvent(Event evt, WorldState.IReadonly worldStateRo, AssetLibrary assetLibrary)
        {
        }

        public virtual void OnAbilityCastPlay(FxAbilityCast fxAbilityCastInstance)
        {
            // OnAnimImpactMarker or despawn clears this again; the weaver coordinator, for one,
            // skips its normal update while this is true and no impact has been received.
            IsWaitingForImpactEvent = true;
        }

        public virtual void OnAnimImpactMarker()
        {
            OnAnimImpactMarkerAbilityCoordinatorInternal();
        }

        /// <summary>
        /// Kept apart from the virtual method so an override can still run the base reset without
        /// calling base.
        /// </summary>
        protected void OnAnimImpactMarkerAbilityCoordinatorInternal()
        {
            IsWaitingForImpactEvent = false;
        }
        
        public virtual void OnEnterCombat()
        {
        }

        public virtual void OnExitCombat()
        {
        }

        public override void Despawn(bool isVisible = true)
        {
            DespawnAbilityCoordinatorInternal(isVisible);
        }

        /// <summary>
        /// Protected so subclass Despawn overrides can clear their own state first and then run
        /// this reset; TrackedStatusEffectStackCount is left unchanged here.
        /// </summary>
        protected void DespawnAbilityCoordinatorInternal(bool isVisible)
        {
            IsWaitingForImpactEvent = false;
            ReceivedFireEvent = false;
            ReceivedImpactEvent = false;
            DespawnInternal(isVisible);
        }
    }
}
