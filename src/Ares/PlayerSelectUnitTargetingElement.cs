/*
 * Drives the visuals for an ability that targets a single friendly unit chosen near the pointer.
 * UpdateTargetParameters resolves the pointer to a unit, snapping the destination onto that unit
 * and recording its size. UpdateAbility then places the parent objects and switches between a free
 * aiming marker and a selection ring matched to the unit's size. A range ring around the origin
 * and a secondary-target ring are shown or hidden according to the targeting info. The per-size
 * selection radii are cached in selectionRanges during setup and reused whenever the in-range look
 * is refreshed.
 */
using FixedPointy;
using LansaLix.FxUtils;
using System.Collections.Generic;
using UnityEngine;
using static LansaLix.VisualEffectsSystem;

namespace LansaLix.Ares
{
    public class PlayerSelectUnitTargetingElement : TargetingElement
    {
        [UnityEngine.SerializeField] float lineWidth = 0.05f;
        [UnityEngine.SerializeField] int segmentFidelity = 5;
        [UnityEngine.SerializeField] float targetSize = 1f;
        [UnityEngine.SerializeField] float selectionSizeScale = 1f;
        [AssertNotNull]
        [UnityEngine.SerializeField] RadialFiligrees[] selectionAssets;
        [AssertNotNull]
        [UnityEngine.SerializeField] RadialFiligrees secondarySelectionAssets;
        [AssertNotNull]
        [UnityEngine.SerializeField] RadialFiligrees rangeAssets;
        [AssertNotNull]
        [UnityEngine.SerializeField] TargetingFiligrees targetFiligrees;
        [AssertNotNull]
        [UnityEngine.SerializeField] GameObject secondaryTargetParentObject;
        [AssertNotNull]
        [UnityEngine.SerializeField] GameObject targetParentObject;
        [AssertNotNull]
        [UnityEngine.SerializeField] GameObject selectionParentObject;
        [AssertNotNull]
        [UnityEngine.SerializeField] GameObject rangeParentObject;
        float rangeWidth;
        /// <summary>
        /// The last selection state that was applied. SetSelection compares against it so the
        /// objects are not toggled every frame.
        /// </summary>
        bool hasValidTarget;
        /// <summary>
        /// One radius per selection asset, filled in index order during setup. Until then it is
        /// empty, so the in-range refresh skips the selection assets.
        /// </summary>
        readonly List<float> selectionRanges = new List<float>();
        bool ignoresRange;
        /// <summary>
        /// Half the secondary ability's width. It stays 0 until an ability with a secondary target
        /// is set up.
        /// </summary>
        float secondaryRange;

        protected override void InitElement()
        {
            foreach (var asset in selectionAssets)
            {
                asset.AddAssets(TargetAssets);
            }

            foreach (var targetAsset in targetFiligrees.Filigrees)
            {
                TargetAssets.Add(targetAsset.TargetAsset);
            }

            secondarySelectionAssets.AddAssets(TargetAssets);
            rangeAssets.AddAssets(TargetAssets);
        }

        protected override void GenerateAbilityMeshes(TargetElementInfo targetElementInfo)
        {
            // Both values are stored before generation, because GenerateTargetingAssets reads
            // them.
            rangeWidth = targetElementInfo.targetingInfo.GetRangeRo().GetMaxRange().ToFloat();
            ignoresRange = targetElementInfo.targetingInfo.GetDoesIgnoreRange();

            GenerateTargetingAssets(targetElementInfo, targetElementInfo.abilityId);
        }

        private void SetParentTransforms(TargetElementInfo targetElementInfo)
        {
            // The destination may already have been snapped onto the selected unit's position by
            // UpdateTargetParameters.
            var actualTargetPosition = targetElementInfo.positionDestination;

            targetParentObject.transform.position = actualTargetPosition;
            // The aiming marker faces opposite the aim direction.
            targetParentObject.transform.rotation = Quaternion.LookRotation(-targetElementInfo.toTargetPosDir, Vector3.up);
            secondaryTargetParentObject.transform.position = targetElementInfo.positionDestination;
            selectionParentObject.transform.position = targetElementInfo.positionDestination;
            rangeParentObject.transform.position = targetElementInfo.positionOrigin;
        }

        public override void UpdateAbility(TargetElementInfo targetElementInfo)
        {
            SetParentTransforms(targetElementInfo);
            SetSelection(targetElementInfo);
            SetTargetingIsInRange(IsInRange, true);
        }

        void SetSelection(TargetElementInfo targetElementInfo, bool forceUpdate = false)
        {
            // Objects are only toggled when the target state flips, or when a caller forces the
            // change during setup.
            if (hasValidTarget != targetElementInfo.hasValidTarget || forceUpdate)
            {
                hasValidTarget = targetElementInfo.hasValidTarget;
                // The aiming marker and the selection ring are mutually exclusive.
                targetParentObject.gameObject.SetActive(!hasValidTarget);
                selectionParentObject.gameObject.SetActive(hasValidTarget);
                var hasSecondaryTarget = targetElementInfo.hasSecondaryTargetAbility;
                // The secondary ring needs both a selected target and an ability that has a
                // secondary target.
                secondaryTargetParentObject.gameObject.SetActive(hasValidTarget && hasSecondaryTarget);
                if (hasValidTarget)
                {
                    for (int index = 0; index < selectionAssets.Length; index++)
                    {
                        // For example, a target size of 1 leaves only selectionAssets[1] active
                        // and hides every other size.
                        selectionAssets[index].gameObject.SetActive(index == (byte)targetElementInfo.targetSize);
                    }

                    // Unhiding happens only when a target is gained. Losing a target only swaps
                    // the parent objects.
                    SetIsHiding(false);
                }
            }
        }

        public override void UpdateTargetParameters(EntityHandle ownerEntityHandle, Components comps, TargetElementInfo targetElementInfo, ref Vector3 targetingDestination)
        {
            var worldStateRo = comps.worldStateRo;

            var pointerPosition = targetElementInfo.pointerPos;
            // The y value is replaced with offsetRoot.y. The validity check uses the raw pointer
            // position, while the unit selection below uses this adjusted copy.
            pointerPosition.y = offsetRoot.y;
            var isValid = TargetSelector.IsValid(comps.networkSystemRo.LocalEntityHandle, targetElementInfo.targetingInfo, targetElementInfo.pointerPos.ToFixVec2(), worldStateRo);
            // This comes from the validity check alone, so it stays true even if the selection
            // below finds no unit.
            targetElementInfo.hasValidTarget = isValid;
            if (isValid)
            {
                using (GenericPools.GetList(out List<EntityHandle> targetEntityHandles))
                {
                    TargetSelector.Select(comps.networkSystemRo.LocalEntityHandle, Team.Friendly, targetElementInfo.targetingInfo, false, pointerPosition.ToFixVec2(), comps.worldStateRo, targetEntityHandles);
                    if (targetEntityHandles.Count > 0)
                    {
                        // The first entry in the selection result is used as the target. An
                        // invalid handle leaves the destination unchanged.
                        var closestTarget = targetEntityHandles[0];
                        if (closestTarget != EntityHandle.InvalidEntity)
                        {
                            targetElementInfo.positionDestination = comps.worldBoardDbRo.GetEntityPosition(closestTarget).FixVec2ToVector3();
                            // The destination keeps the origin's height, so the markers stay on
                            // the caster's plane.
                            targetElementInfo.positionDestination.y = targetElementInfo.positionOrigin.y;
                            targetElementInfo.hasValidTarget = true;

                            // Size information is only overwritten when the lookup succeeds.
                            // Otherwise the previous values remain.
                            if (FxTargetingControllerPlayer.TryGetUnitSizeScale(closestTarget, comps.worldStateRo, comps.assetLibrary, out var unitSizeScale, out var targetSize))
                            {
                                targetElementInfo.unitSizeScale = unitSizeScale;
                                targetElementInfo.targetSize = targetSize;
                            }
                        }
                    }
                }
            }

            // The FX root stays on the origin. Child objects are moved separately in
            // SetParentTransforms.
            SetFxPosition(targetElementInfo.positionOrigin);
        }

        public override void SetTargetingIsInRange(bool setIsInRange, bool forceUpdate = false)
        {
            // This runs before the early return, so range-ring visibility follows ignoresRange on
            // every call.
            rangeParentObject.gameObject.SetActive(!ignoresRange);

            if (!forceUpdate && setIsInRange == IsInRange)
            {
                return;
            }

            base.SetTargetingIsInRange(setIsInRange, forceUpdate);

            // The secondary ring uses the argument directly, while the other assets read IsInRange
            // after the base call.
            secondarySelectionAssets.SetInRange(setIsInRange, secondaryRange);
            rangeAssets.SetInRange(IsInRange, rangeWidth);
            targetFiligrees.SetInRange(IsInRange);
            for (int index = 0; index < selectionAssets.Length; index++)
            {
                if (index < selectionRanges.Count)
                {
                    // Selection rings are always given true, so they keep the in-range look
                    // whatever the range state is.
                    selectionAssets[index].SetInRange(true, selectionRanges[index]);
                }
            }

            UpdateCombatCenter();
        }

        public override void SetActive(bool setIsActive)
        {
            gameObject.SetActive(setIsActive);
        }

        private void GenerateTargetingAssets(TargetElementInfo targetElementInfo, string abilityId)
        {
            // Selection and secondary objects start hidden until SetSelection reports a valid
            // target.
            secondaryTargetParentObject.gameObject.SetActive(false);
            selectionParentObject.gameObject.SetActive(false);
            rangeParentObject.gameObject.SetActive(!ignoresRange);

            // The aiming filigrees cover a half circle, offset by the negated targetSize.
            targetFiligrees.CreateRadialFiligrees(abilityId, 180f, -targetSize);

            selectionRanges.Clear();
            for (int index = 0; index < selectionAssets.Length; index++)
            {
                // The radius is half the size scale's x, times selectionSizeScale. For example, an
                // x of 2 with a scale of 1 gives 1.
                var selectionRange = FxTargetingControllerPlayer.TryGetUnitSizeScale((GenericEntitySize)(byte)index).x * selectionSizeScale / 2.0f;
                selectionRanges.Add(selectionRange);
                selectionAssets[index].CreateRadialFiligrees(abilityId, 360, 0, selectionRange);
            }

            // The secondary ring is only built when the ability has a secondary target. Its radius
            // stays at its previous value otherwise.
            if (targetElementInfo.hasSecondaryTargetAbility)
            {
                secondaryRange = targetElementInfo.secondaryTargetInfo.GetWidth().ToFloat() / 2f;
                secondarySelectionAssets.CreateRadialFiligrees(abilityId, 360, 0, secondaryRange);
            }

            if (!ignoresRange)
            {
                int circlePoints = (int)Mathf.Max(rangeWidth / segmentFidelity, 1f);
                var mesh = new Mesh();
                ProceduralMeshUtils.CreateRing(mesh, rangeWidth, rangeWidth + lineWidth, circlePoints, circlePoints, 0, Mathf.PI * 2f);
                rangeAssets.CreateRadialFiligrees(abilityId, 360, 0, rangeWidth);
            }
        }

        protected override void SetInitialPositionsAndRotations(TargetElementInfo targetElementInfo)
        {
            var lookRotation = Quaternion.LookRotation(-targetElementInfo.toTargetPosDir, Vector3.up);
            targetFiligrees.SetRadialFiligreeRotations(lookRotation);
            targetFiligrees.SetRadialFiligreePositions(targetElementInfo.positionDestination, targetElementInfo.toTargetPosDir, 1);

            ignoresRange = targetElementInfo.targetingInfo.GetDoesIgnoreRange();
            Quaternion sideFacing;
            if (targetElementInfo.hasSecondaryTargetAbility)
            {
                secondaryRange = targetElementInfo.secondaryTargetInfo.GetWidth().ToFloat() / 2f;
                var secondaryCirleNoRotation = Quaternion.FromToRotation(Vector3.forward, Vector3.forward);
                secondarySelectionAssets.SetInitialRadialFiligreeRotations(secondaryCirleNoRotation, secondaryRange);
                secondarySelectionAssets.SetInitialRadialFiligreePositions(Vector3.forward, secondaryRange);
            }

            // This is the identity rotation. The selection rings are positioned along the backward
            // axis instead.
            sideFacing = Quaternion.FromToRotation(-Vector3.forward, -Vector3.forward);
            selectionRanges.Clear();
            for (int index = 0; index < selectionAssets.Length; index++)
            {
                var selectionRange = FxTargetingControllerPlayer.TryGetUnitSizeScale((GenericEntitySize)(byte)index).x * selectionSizeScale / 2.0f;
                selectionRanges.Add(selectionRange);
                selectionAssets[index].SetInitialRadialFiligreeRotations(sideFacing, selectionRange);
                selectionAssets[index].SetInitialRadialFiligreePositions(-Vector3.forward, selectionRange);
            }

            if (!ignoresRange)
            {
                rangeWidth = targetElementInfo.targetingInfo.GetRangeRo().GetMaxRange().ToFloat();
                var noRotation = Quaternion.FromToRotation(Vector3.forward, Vector3.forward);
                rangeAssets.SetInitialRadialFiligreeRotations(noRotation, rangeWidth);
                rangeAssets.SetInitialRadialFiligreePositions(Vector3.forward, rangeWidth);
            }

            // Forcing here makes the selection objects match the current target state from the
            // first frame.
            SetSelection(targetElementInfo, true);
        }
    }
}
