/*
 * Shows where a ping will land and what it will select. UpdatePing drives it outside the usual
 * update path: it places the FX at the origin, then TrySetPingSelection moves a selection ring
 * onto the pinged entity if there is one; otherwise the free target marker follows the
 * destination. The ring comes from one of two pools: unit rings indexed by unit size, and
 * interactable rings indexed by the floored targeting radius. Visibility switches only when the
 * pinged handle changes, so the cached handle is reset whenever meshes are rebuilt or the layout
 * is reset.
 */
using System.Collections.Generic;
using UnityEngine;
using System;
using FixedPointy;
using LansaLix.SharedDataLoader;
using LansaLix.Ares.SharedSOs;

namespace LansaLix.Ares
{
    // Handles the targeting element for player ping abilities.
    public class PlayerPingTargetingElement : TargetingElement
    {
        /// <summary>
        /// Passed negated to the target filigrees when they are created.
        /// </summary>
        [SerializeField] private float targetSize = 1f;
        /// <summary>
        /// Multiplier on the unit size scale used for unit ring radii.
        /// </summary>
        [SerializeField] private float selectionSizeScale = 1f;
        /// <summary>
        /// Added to each interactable ring's index to get its radius: 0.5, 1.5, 2.5 with the
        /// default.
        /// </summary>
        [SerializeField] private float interactableSelectionRadiusBuffer = 0.5f;
        /// <summary>
        /// Indexed by unit size: element i is built for (GenericEntitySize)i.
        /// </summary>
        [SerializeField, AssertNotNull] private RadialFiligrees[] unitSelectionAssets;
        /// <summary>
        /// Indexed by the pinged entity's floored targeting radius.
        /// </summary>
        [SerializeField, AssertNotNull] private RadialFiligrees[] interactableSelectionAssets;
        [SerializeField, AssertNotNull] private TargetingFiligrees targetFiligrees;
        /// <summary>
        /// Active only while no entity is pinged.
        /// </summary>
        [SerializeField, AssertNotNull] private GameObject targetParentObject;
        /// <summary>
        /// Active only while an entity is pinged.
        /// </summary>
        [SerializeField, AssertNotNull] private GameObject selectionParentObject;
        /// <summary>
        /// Ring radius per unit size, parallel to unitSelectionAssets; SetTargetingIsInRange reads
        /// it.
        /// </summary>
        private readonly List<float> selectionRanges = new();

        /// <summary>
        /// Last handle acted on; comparing against it limits visibility changes to moments when the
        /// ping target changes.
        /// </summary>
        private EntityHandle currentPingTargetHandle;

        protected override void InitElement()
        {
            foreach (var asset in unitSelectionAssets)
            {
                asset.AddAssets(TargetAssets);
            }

            foreach (var asset in interactableSelectionAssets)
            {
                asset.AddAssets(TargetAssets);
            }

            foreach (var asset in targetFiligrees.Filigrees)
            {
                TargetAssets.Add(asset.TargetAsset);
            }
        }

        protected override void GenerateAbilityMeshes(TargetElementInfo targetElementInfo)
        {
            GenerateTargetingAssets(targetElementInfo, targetElementInfo.abilityId);

        }

        /// <summary>
        /// Puts the free target marker at the destination, turned to face back along the aim.
        /// </summary>
        private void SetParentTransforms(TargetElementInfo targetElementInfo)
        {
            // NOTE: Unlike the other targeting elements - this one uses destination as it is very close to poitner pos. If we wanted to make this follow faster than normal we would use pointee pos as well. But in other elements if we set this destination it would create a very snappy movement.
            var pointDestination = targetElementInfo.positionDestination;

            // Set position
            targetParentObject.transform.position = pointDestination;

            // Set rotation
            targetParentObject.transform.rotation = Quaternion.LookRotation(-targetElementInfo.toTargetPosDir, Vector3.up);
        }

        /// <summary>
        /// The marker is moved only when no entity is pinged; otherwise it keeps its last pose
        /// while hidden.
        /// </summary>
        public void UpdatePing(WorldState.IReadonly worldStateRo, CreateUnityEntitiesSystem.State.IReadonly entitiesSystemRo, TargetingSystem.State.IReadonly targetingSystemRo, AssetLibrary assetLibrary, TargetElementInfo targetElementInfo)
        {
            // We run this on its own loop because unlike the other targeting elements we don't need to go through the WB preview.
            SetFxPosition(targetElementInfo.positionOrigin);

            if (!TrySetPingSelection(worldStateRo, entitiesSystemRo, targetingSystemRo, assetLibrary, targetElementInfo.positionDestination.ToFixVec2()))
            {
                SetParentTransforms(targetElementInfo);
            }
        }

        /// <summary>
        /// Returns whether an entity is pinged.
        /// </summary>
        private bool TrySetPingSelection(WorldState.IReadonly worldStateRo, CreateUnityEntitiesSystem.State.IReadonly entitiesSystemRo, TargetingSystem.State.IReadonly targetingSystemRo, AssetLibrary assetLibrary, FixVec2 targetPosition, bool forceUpdate = false)
        {
            var pingTarget = targetingSystemRo.GetPingedEntityHandle();
            var traversableDb = worldStateRo.GetUnitCombatDBRo();
            var hasPingTarget = pingTarget.IsValid;

            if (hasPingTarget)
            {
                // A pinged entity replaces the passed position, so the ring sits on the entity
                // rather than under the pointer.
                targetPosition = targetingSystemRo.GetPingedEntityPosition();
            }

            var pointDestination = targetPosition.FixVec2ToVector3();

            // Height comes from the target marker, so the ring and the marker share one plane.
            pointDestination.y = targetParentObject.transform.position.y;

            // Position selection where the targeted object is and the world selection where the raycast hit.
            selectionParentObject.transform.position = pointDestination;

            // The position above updates on every call, but visibility changes only when the
            // handle differs or forceUpdate is set.
            if (currentPingTargetHandle != pingTarget ||
                forceUpdate)
            {
                currentPingTargetHandle = pingTarget;

                // Exactly one of the marker and the selection is visible, depending on whether the
                // handle is valid.
                targetParentObject.gameObject.SetActive(currentPingTargetHandle.IsInvalid);
                selectionParentObject.gameObject.SetActive(currentPingTargetHandle.IsValid);

                if (currentPingTargetHandle.IsValid)
                {
                    // Show selection if valid ping target

                    // If Unit turn of all selectable and show the selection of the target's size. Otherwise use the default.
                    if (targetingSystemRo.GetPingedEntityType() == EntityType.Unit
                    && FxTargetingControllerPlayer.TryGetUnitSizeScale(currentPingTargetHandle, worldStateRo, assetLibrary, out var unitScale, out var unitSizeEnum))
                    {
                        foreach (var interactableSelectionAsset in interactableSelectionAssets)
                        {
                            interactableSelectionAsset.gameObject.SetActive(false);
                        }

                        for (int i = 0; i < unitSelectionAssets.Length; i++)
                        {
                            // Only the ring whose index equals the size enum value stays visible.
                            unitSelectionAssets[i].gameObject.SetActive(i == (int)unitSizeEnum);
                        }
                    }
                    else
                    {
                        foreach (var selectionAsset in unitSelectionAssets)
                        {
                            selectionAsset.gameObject.SetActive(false);
                        }

                        // Example: a radius of 2.7 floors to 2; with three interactable rings,
                        // index 2 is shown, sized 2 + 0.5 = 2.5. A radius of 5 is clamped to the
                        // last index, 2.
                        var selectionRadius = Mathf.FloorToInt(targetingSystemRo.GetPingedEntityTargetingRadius().ToFloat());
                        selectionRadius = Math.Clamp(selectionRadius, 0, interactableSelectionAssets.Length - 1);

                        for (int i = 0; i < interactableSelectionAssets.Length; i++)
                        {
                            interactableSelectionAssets[i].gameObject.SetActive(i == selectionRadius);
                        }
                    }

                    SetIsHiding(false);
                }
                else
                {
                    // Turn off all selectables
                    ClearSelectables();
                }
            }
            
            // After the check above, the cached handle equals this call's ping target, so this
            // reports the current state.
            return currentPingTargetHandle.IsValid;
        }

        /// <summary>
        /// Unit rings get their radius only for indices that have an entry in selectionRanges;
        /// interactable rings are passed 0.
        /// </summary>
        public override void SetTargetingIsInRange(bool setIsInRange, bool forceUpdate = false)
        {
            if (!forceUpdate && setIsInRange == IsInRange)
            {
                return;
            }

            base.SetTargetingIsInRange(setIsInRange, forceUpdate);

            targetFiligrees.SetInRange(IsInRange);

            for (int i = 0; i < unitSelectionAssets.Length; i++)
            {
                if (i < selectionRanges.Count)
                {
                    unitSelectionAssets[i].SetInRange(setIsInRange, selectionRanges[i]);
                }
            }

            foreach (var interactableSelectionAsset in interactableSelectionAssets)
            {
                interactableSelectionAsset.SetInRange(setIsInRange, 0f);
            }

            UpdateCombatCenter();
        }

        /// <summary>
        /// Forces the state even if it is unchanged.
        /// </summary>
        public void SetPingSelectionIsActive(bool pingSelectionIsActive)
        {
            SetTargetingIsInRange(pingSelectionIsActive, true);
        }

        /// <summary>
        /// After the toggle, the element is always forced to the out-of-range state.
        /// </summary>
        public override void SetActive(bool setIsActive)
        {
            gameObject.SetActive(setIsActive);
            SetTargetingIsInRange(false, true);
        }

        private void GenerateTargetingAssets(TargetElementInfo targetElementInfo, string abilityId)
        {
            // The handle is reset and visibility set to the no-target state, so a later ping
            // with a target compares as changed.
            currentPingTargetHandle = EntityHandle.InvalidEntity;
            targetParentObject.gameObject.SetActive(true);
            selectionParentObject.gameObject.SetActive(false);
            // Target filigrees span 180 degrees, with targetSize passed negated.
            targetFiligrees.CreateRadialFiligrees(abilityId, 180f, -targetSize);
            selectionRanges.Clear();
            for (int i = 0; i < unitSelectionAssets.Length; i++)
            {
                // Example: a size whose scale has an x of 2, with selectionSizeScale 1, gives a
                // radius of 1. The cast ties ring order to the same enum order that
                // TrySetPingSelection indexes by.
                var scale = FxTargetingControllerPlayer.TryGetUnitSizeScale((GenericEntitySize)i).x * selectionSizeScale / 2f;
                selectionRanges.Add(scale);
                unitSelectionAssets[i].CreateRadialFiligrees(abilityId, 360, 0, scale);
            }

            for (int i = 0; i < interactableSelectionAssets.Length; i++)
            {
                // Radii grow by one per index, starting at the buffer.
                interactableSelectionAssets[i].CreateRadialFiligrees(abilityId, 360, 0, i + interactableSelectionRadiusBuffer);
            }
            // Forced, so the new radii are applied at once.
            SetTargetingIsInRange(false, true);
        }

        /// <summary>
        /// Resets the layout: the handle is cleared so the next ping compares as changed, the
        /// marker is placed, the radii are recomputed as in GenerateTargetingAssets, the rings are
        /// hidden and the element is forced out of range.
        /// </summary>
        protected override void SetInitialPositionsAndRotations(TargetElementInfo targetElementInfo)
        {
            currentPingTargetHandle = EntityHandle.InvalidEntity;
            SetParentTransforms(targetElementInfo);

            // Target rotations
            var lookRotation = Quaternion.LookRotation(-targetElementInfo.toTargetPosDir, Vector3.up);
            targetFiligrees.SetRadialFiligreeRotations(lookRotation);

            // Target positions
            targetFiligrees.SetRadialFiligreePositions(targetElementInfo.positionDestination, targetElementInfo.toTargetPosDir, 1);

            // Unit Selection
            var rotation = Quaternion.FromToRotation(-Vector3.forward, -Vector3.forward);
            // The rotation above is the identity, since it maps a vector onto itself.
            selectionRanges.Clear();
            for (int i = 0; i < unitSelectionAssets.Length; i++)
            {
                var scale = FxTargetingControllerPlayer.TryGetUnitSizeScale((GenericEntitySize)i).x * selectionSizeScale / 2f;
                selectionRanges.Add(scale);
                unitSelectionAssets[i].SetInitialRadialFiligreeRotations(rotation, scale);
                unitSelectionAssets[i].SetInitialRadialFiligreePositions(-Vector3.forward, scale);
            }

            // Interactable Selection
            for (int i = 0; i < interactableSelectionAssets.Length; i++)
            {
                interactableSelectionAssets[i].SetInitialRadialFiligreeRotations(rotation, i + interactableSelectionRadiusBuffer);
                interactableSelectionAssets[i].SetInitialRadialFiligreePositions(-Vector3.forward, i + interactableSelectionRadiusBuffer);
            }

            ClearSelectables();
            SetIsHiding(false);
            SetTargetingIsInRange(false, true);
        }

        /// <summary>
        /// Hides the individual rings; the visibility of the parent objects is left to
        /// TrySetPingSelection.
        /// </summary>
        private void ClearSelectables()
        {
            foreach (var unitSelectionAsset in unitSelectionAssets)
            {
                unitSelectionAsset.gameObject.SetActive(false);
            }

            foreach (var interactableSelectionAsset in interactableSelectionAssets)
            {
                interactableSelectionAsset.gameObject.SetActive(false);
            }
        }
    }
}
