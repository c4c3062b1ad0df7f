/*
 * Shows an outer radial filigree plus a set of concentric rings that split the ability's width
 * into distance segments. It clamps the indicator to the ability's maximum range and tests whether
 * the local player is in range. Rings up to the segment count the local player falls into are
 * highlighted. Ring radii come either from equal steps or from percentage values in
 * CustomSegments. CreateRings stores width and numSegments, and SetInitialPositionsAndRotations
 * reads width, so mesh generation must run first. Otherwise every ring radius would be zero.
 */
using FixedPointy;
using System.Collections.Generic;
using UnityEngine;

namespace LansaLix.Ares {
    public class EnemyScaledRadialDistanceTargetingElement : TargetingElement {
        [SerializeField, AssertNotNull]
        private List<RadialFiligrees> elementScaledRadialRings = new();

        [SerializeField, AssertNotNull]
        private RadialFiligrees radialFiligrees = null;

        /// <summary>
        /// Targeting width as a float, set in CreateRings.
        /// </summary>
        private float width;
        private int numSegments;
        private float maxRange;

        protected override void InitElement() {
            radialFiligrees.AddAssets(TargetAssets);

            foreach (var elementScaledRadialRing in elementScaledRadialRings) {
                elementScaledRadialRing.AddAssets(TargetAssets);
            }
        }

        protected override void GenerateAbilityMeshes(TargetElementInfo targetElementInfo) {
            GenerateTargetingAssets(targetElementInfo.targetingInfo, targetElementInfo.abilityId);
        }

        public override void UpdateTargetParameters(EntityHandle ownerEntityHandle, VisualEffectsSystem.Components comps, TargetElementInfo targetElementInfo, ref Vector3 targetingPositionDestination) {
            base.UpdateTargetParameters(ownerEntityHandle, comps, targetElementInfo, ref targetingPositionDestination);

            // Clamp targeting at max range
            var effectiveDistance = Mathf.Min(targetElementInfo.distanceToTargetPos, targetElementInfo.targetingInfo.GetRangeRo().GetMaxRange().ToFloat());
            SetFxPosition(targetElementInfo.positionOrigin + (targetElementInfo.toTargetPosDir * effectiveDistance));

            // Set isInRange and the scale of rings
            targetElementInfo.isInRange = VisualEffectsSystem.HasTargetInRange(comps, ownerEntityHandle, comps.networkSystemRo.LocalEntityHandle, targetElementInfo.targetingInfo, targetElementInfo.positionOrigin.ToFixVec2(), true)
                                          && !comps.unitCombatDbRo.GetIsDead(targetElementInfo.localPlayerEntityHandle);
            // Forced so the outer filigree refreshes every update, not only on change.
            SetTargetingIsInRange(targetElementInfo.isInRange, true);

            Fix entityRadius = comps.unitCombatDbRo.GetTargetingRadius(targetElementInfo.localPlayerEntityHandle);
            // Counts how many segments reach the local player, taking the player's targeting
            // radius into account.
            int appliedDistanceSegments = DamageHelper.GetAppliedScaledDistanceSegments(targetElementInfo.positionOrigin.ToFixVec2(), targetElementInfo.localUnitPosition.ToFixVec2(), entityRadius, targetElementInfo.targetingInfo);
            elementScaledRadialRings[0].gameObject.SetActive(false);
            for (int i = 1; i < elementScaledRadialRings.Count; i++) {
                if (i < numSegments) {
                    elementScaledRadialRings[i].gameObject.SetActive(true);
                    // Example: appliedDistanceSegments 2 and numSegments 4 highlight rings 1 and
                    // 2, leave ring 3 shown but dimmed, and hide ring 4 and beyond. Nothing is
                    // highlighted while out of range.
                    bool isHighlighted = i <= appliedDistanceSegments && targetElementInfo.isInRange;
                    elementScaledRadialRings[i].SetInRange(isHighlighted, 20f);
                }
                else {
                    elementScaledRadialRings[i].gameObject.SetActive(false);
                }
            }
        }

        public override void SetTargetingIsInRange(bool setIsInRange, bool forceUpdate = false) {
            // Compares against the base IsInRange, which the forced call in UpdateTargetParameters
            // refreshes every update.
            if (!forceUpdate && setIsInRange == IsInRange) {
                return;
            }

            base.SetTargetingIsInRange(setIsInRange, forceUpdate);
            radialFiligrees.SetInRange(setIsInRange, 1f);
            UpdateCombatCenter();
        }

        public override void SetActive(bool setIsActive) {
            gameObject.SetActive(setIsActive);
        }

        private void GenerateTargetingAssets(SharedSOs.TargetInfo.IReadonly targetingInfo, string abilityId) {
            maxRange = targetingInfo.GetWidth().ToFloat();
            radialFiligrees.CreateRadialFiligrees(abilityId, 360f, 0, maxRange);

            CreateRings(targetingInfo, abilityId);
        }

        protected override void SetInitialPositionsAndRotations(TargetElementInfo targetElementInfo) {
            var targetingInfo = targetElementInfo.targetingInfo;

            maxRange = targetElementInfo.targetingInfo.GetWidth().ToFloat();

            Quaternion rotationFromStart = Quaternion.FromToRotation(Vector3.forward, Vector3.forward);
            // Turns the identity rotation half a turn about the up axis.
            rotationFromStart *= Quaternion.Euler(Vector3.up * 180f);

            radialFiligrees.SetInitialRadialFiligreeRotations(rotationFromStart, maxRange);
            radialFiligrees.SetInitialRadialFiligreePositions(Vector3.forward, maxRange);

            numSegments = targetElementInfo.targetingInfo.NumSegments;
            // Ring i's radius is recomputed here the same way as in CreateRings, so the initial
            // placement matches the generated meshes.
            for (int i = 1; i < numSegments && i < elementScaledRadialRings.Count; i++) {
                float segmentRange = 0f;
                if (targetingInfo.UseCustomSegments) {
                    // CustomSegments holds percentages of the width. Example: width 6 and a value
                    // of 50 give radius 3.
                    segmentRange = width * targetingInfo.CustomSegments[i] / 100f;
                } else {
                    // Equal steps shrinking inward. Example: width 6 and 3 segments give ring 1
                    // radius 4 and ring 2 radius 2.
                    segmentRange = width / numSegments * (numSegments - i);
                }

                elementScaledRadialRings[i].SetInitialRadialFiligreeRotations(rotationFromStart, segmentRange);
                elementScaledRadialRings[i].SetInitialRadialFiligreePositions(Vector3.forward, segmentRange);
            }
        }

        private void CreateRings(SharedSOs.TargetInfo.IReadonly targetingInfo, string abilityId) {
            width = targetingInfo.GetWidth().ToFloat();
            numSegments = targetingInfo.NumSegments;

            // Starts at 1 because ring 0 stays hidden. Stops at whichever is smaller, the segment
            // count or the ring list size.
            for (int i = 1; i < numSegments && i < elementScaledRadialRings.Count; i++) {
                float segmentRange = 0f;

                if (targetingInfo.UseCustomSegments) {
                    // Use custom segments
                    segmentRange = width * targetingInfo.CustomSegments[i] / 100f;
                }
                else {
                    // Scale down by segment
                    segmentRange = width / numSegments * (numSegments - i);
                }

                elementScaledRadialRings[i].CreateRadialFiligrees(abilityId, 360f, 0, segmentRange);
            }
        }
    }
}
