/*
 * Hides the unit's equipped weapon while it is in combat and a totem controller is tracked, and
 * shows it again once combat ends unless the tracked totem is still playing its outro. Combat
 * state arrives through NotifyEcsEvent, which maps enter and exit events onto OnEnterCombat and
 * OnExitCombat, while totem tracking is set and cleared from outside by entity handle.
 * VfxSystemUpdateController compares the wanted visibility with the cached isEquippedWeaponVisible
 * flag, so a visibility request is sent only when it changes.
 */
using FixedPointy;
using LansaLix.EcsEventSystem;
using LansaLix.SharedDataLoader;
using UnityEngine;
using UnityEngine.Serialization;
using Event = LansaLix.EcsEventSystem.Event;



namespace LansaLix.Ares
{
    [AddComponentMenu("FxAbilityCoordinator Clairvoyant")]
    public class FxAbilityCoordinatorClairvoyant : FxAbilityCoordinator
    {
        public WorldTotemController TrackedTotemController => trackedTotemController;


        public void TrackTotemController(WorldTotemController totemController)
        {
            trackedTotemController = totemController;
        }

        /// <summary>
        /// Clears only when the handle matches, so a clear meant for an older totem does not drop a
        /// newer one.
        /// </summary>
        public void ClearTrackedTotemController(EntityHandle totemHandle)
        {
            if (trackedTotemController != null && trackedTotemController.EntityHandle == totemHandle)
            {
                trackedTotemController = null;
            }
        }

        public override void OnEnterCombat()
        {
            // Marks the weapon as visible on combat entry so the next update sends a hide request
            // if a totem is tracked.
            isInCombat = true;
            isEquippedWeaponVisible = true;
            
        }

        public override void OnExitCombat()
        {
            isInCombat = false;
        }

        public override void NotifyEcsEvent(Event evt, WorldState.IReadonly worldStateRo, AssetLibrary assetLibrary)
        {
            switch (evt)
            {
                case EventOnUnitEnterCombat:
                    OnEnterCombat();
                    break;
                case EventOnUnitExitCombat:
                    OnExitCombat();
                    break;
            }
        }

        public override void Despawn(bool isVisible = true)
        {
            // Drops the totem reference before the shared reset; isInCombat and
            // isEquippedWeaponVisible keep their values.
            trackedTotemController = null;
            DespawnAbilityCoordinatorInternal(isVisible);
        }

        public override void VfxSystemUpdateController(VisualEffectsSystem.Components comps, float deltaTime)
        {
            // Example: in combat, with a totem tracked and the weapon flagged visible, one hide
            // request is sent and the flag flips to false, so later frames send nothing until
            // combat ends.
            if (isInCombat)
            {
                if (isEquippedWeaponVisible)
                {
                    bool shouldHideWeapon = true;

                    if (trackedTotemController == null)
                    {
                        shouldHideWeapon = false;
                    } 

                    if (shouldHideWeapon)
                    {
                        isEquippedWeaponVisible = false;
                        // If VfxRequest is null the flag still flips but no request goes out.
                        VfxRequest?.SetUnitWeaponVisible(VisualEffectsSystem.State.RequestContext.ClassBehavior, BoundViewerEntityHandle, false);
                    }
                }
            }
            else if (!isEquippedWeaponVisible) // !isInCombat
            {
                bool shouldShowWeapon = true;
                // An active outro on the tracked totem holds back the show; it is tried again on
                // each update until the outro ends or the totem is cleared.
                if (trackedTotemController != null && trackedTotemController.TotemFxStateController != null && trackedTotemController.TotemFxStateController.IsOutroStateActive)
                {
                    shouldShowWeapon = false;
                }

                if (shouldShowWeapon)
                {
                    isEquippedWeaponVisible = true;
                    VfxRequest?.SetUnitWeaponVisible(VisualEffectsSystem.State.RequestContext.ClassBehavior, BoundViewerEntityHandle, true);
                }
            }
        }

        private WorldTotemController trackedTotemController;
        private bool isInCombat;
        private bool isEquippedWeaponVisible;
    }
}
