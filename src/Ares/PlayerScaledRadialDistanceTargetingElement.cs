/*
 * Shows an ability whose effect is split into concentric distance segments: an outer disc sized by
 * the targeting width, and inner rings at the segment boundaries. The rings light up according to
 * the furthest segment that any valid enemy falls in. Mesh generation stores width and
 * numSegments, and the initial placement reuses them, so GenerateAbilityMeshes must run before
 * SetInitialPositionsAndRotations for the same ability. Each UpdateTargetParameters call tests the
 * enemies in the local player's combat zone against the targeting info and drives ring visibility
 * and colouring from the result.
 */
using FixedPointy;
using static LansaLix.Ares.SharedSOs.TargetInfo;
using System.Collections.Generic;
using UnityEngine;
using static LansaLix.VisualEffectsSystem;

namespace LansaLix.Ares
{
    public class PlayerScaledRadialDistanceTargetingElement : TargetingElement
    {
        [AssertNotNull]
        [SerializeField] private RadialFiligrees radialFiligrees;
        [AssertNotNull]
        [SerializeField] private List<RadialFiligrees> elementScaledRadialRings = new List<RadialFiligrees>();
        /// <summary>
        /// Full targeting width, set in CreateRings and reused by SetInitialPositionsAndRotations
        /// to size each ring.
        /// </summary>
        private float width;
        /// <summary>
        /// Configured segment count. During updates, ring i is shown only while i is below this
        /// value.
        /// </summary>
        private int numSegments;
        /// <summary>
        /// Radius of the outer disc. It comes from the targeting width, not the maximum range.
        /// </summary>
        private float maxRange;

        protected override void InitElement()
        {
            radialFiligrees.AddAssets(TargetAssets);
            foreach (var asset in elementScaledRadialRings)
            {
                asset.AddAssets(TargetAssets);
            }
        }

        protected override void GenerateAbilityMeshes(TargetElementInfo targetElementInfo)
        {
            GenerateTargetingAssets(targetElementInfo.targetingInfo, targetElementInfo.abilityId);
        }

        public override void UpdateTargetParameters(EntityHandle ownerEntityHandle, Components comps, TargetElementInfo targetElementInfo, ref Vector3 targetingPositionDestination)
        {
            // The FX point is clamped to the maximum range, so a pointer 12 units away with a
            // maximum range of 8 places it 8 units along the aim direction.
            var distance = Mathf.Min(targetElementInfo.distanceToTargetPos, targetElementInfo.targetingInfo.GetRangeRo().GetMaxRange().ToFloat());
            var targetPos = targetElementInfo.positionOrigin + targetElementInfo.toTargetPosDir * distance;

            SetFxPosition(targetPos);

            var unitCombatDbRo = comps.unitCombatDbRo;

            // Determine if we are in range
            using (GenericPools.GetList(out List<EntityHandle> entityHandlesOut, unitCombatDbRo.GetUnitsInCombatZone(unitCombatDbRo.GetCombatZoneEntityHandle(targetElementInfo.localPlayerEntityHandle), Team.Enemy)))
            using (GenericPools.GetList(out List<EntityHandle> validEntityHandles))
            {
                var isInRange = false;
                foreach (var entityHandle in entityHandlesOut)
                {
                    var canTargetAndInRange = HasTargetInRange(comps, ownerEntityHandle, entityHandle, targetElementInfo.targetingInfo, targetElementInfo.positionOrigin.ToFixVec2(), true);
                    // Dead units are excluded even when HasTargetInRange passes. A single
                    // qualifying enemy is enough to make the whole element in range.
                    if (canTargetAndInRange && !unitCombatDbRo.GetIsDead(entityHandle))
                    {
                        isInRange = true;
                        validEntityHandles.Add(entityHandle);
                    }
                }

                targetElementInfo.isInRange = isInRange;

                // This local shadows the field and holds the highest segment reached by any valid
                // enemy, or 0 when there is none.
                var numSegments = 0;
                foreach (var entityHandle in validEntityHandles)
                {
                    var hitPosition = comps.worldBoardDbRo.GetEntityPosition(entityHandle).FixVec2ToVector3();
                    var hitRadiusFix = unitCombatDbRo.GetTargetingRadius(entityHandle);
                    // The segment accounts for the enemy's targeting radius as well as its
                    // distance from the origin.
                    var newCurrentSegment = DamageHelper.GetAppliedScaledDistanceSegments(targetElementInfo.positionOrigin.ToFixVec2(), hitPosition.ToFixVec2(), hitRadiusFix, targetElementInfo.targetingInfo);

                    if (newCurrentSegment > numSegments)
                    {
                        numSegments = newCurrentSegment;
                    }
                }

                // Forced, because this class's override ignores unforced calls.
                SetTargetingIsInRange(targetElementInfo.isInRange, true);
                elementScaledRadialRings[0].gameObject.SetActive(false);
                for (int ringIndex = 1; ringIndex < elementScaledRadialRings.Count; ringIndex++)
                {
                    // Example: with 5 ring entries, a configured count of 4 and a highest hit
                    // segment of 2, rings 1 and 2 are shown lit, ring 3 is shown unlit, and ring 4
                    // is hidden.
                    if (ringIndex < this.numSegments)
                    {
                        elementScaledRadialRings[ringIndex].gameObject.SetActive(true);
                        var inRange = ringIndex <= numSegments && targetElementInfo.isInRange;
                        elementScaledRadialRings[ringIndex].SetInRange(inRange, 0);
                    }
                    else
                    {
                        elementScaledRadialRings[ringIndex].gameObject.SetActive(false);
                    }
                }
            }
        }

        public override void SetTargetingIsInRange(bool setIsInRange, bool forceUpdate = false)
        {
            // Unforced calls do nothing, so every update in this element forces the refresh.
            if (!forceUpdate) { return; }
            base.SetTargetingIsInRange(setIsInRange, forceUpdate);

            radialFiligrees.SetInRange(setIsInRange, maxRange);
            UpdateCombatCenter();
        }

        public override void SetActive(bool setIsActive)
        {
            gameObject.SetActive(setIsActive);
        }

        private void GenerateTargetingAssets(IReadonly targetingInfo, string abilityId)
        {
            maxRange = targetingInfo.GetWidth().ToFloat();
            radialFiligrees.CreateRadialFiligrees(abilityId, 360, 0, maxRange);
            CreateRings(targetingInfo, abilityId);
        }

        protected override void SetInitialPositionsAndRotations(TargetElementInfo targetElementInfo)
        {
            var targetingInfo = targetElementInfo.targetingInfo;
            maxRange = targetElementInfo.targetingInfo.GetWidth().ToFloat();
            var lookRotation = Quaternion.FromToRotation(Vector3.forward, Vector3.forward);
            // The rings are turned 180 degrees about the up axis.
            lookRotation *= Quaternion.Euler(Vector3.up * 180);

            radialFiligrees.SetInitialRadialFiligreeRotations(lookRotation, maxRange);
            radialFiligrees.SetInitialRadialFiligreePositions(Vector3.forward, maxRange);

            numSegments = (int)targetElementInfo.targetingInfo.NumSegments;
            // Both bounds apply, so having fewer ring objects than segments simply leaves the
            // extra boundaries undrawn.
            for (int ringIndex = 1; ringIndex < numSegments && ringIndex < elementScaledRadialRings.Count; ringIndex++)
            {
                float ringWidth = 0f;
                if (targetingInfo.UseCustomSegments)
                {
                    // Custom segments are percentages of the width. For example, a width of 8 with
                    // an entry of 50 gives a ring radius of 4.
                    ringWidth = width * targetingInfo.CustomSegments[ringIndex] / 100f;
                }
                else
                {
                    // Evenly spaced rings shrink toward the centre. With a width of 8 and 4
                    // segments, rings 1, 2 and 3 get radii 6, 4 and 2.
                    ringWidth = width / numSegments * (numSegments - ringIndex);
                }
                elementScaledRadialRings[ringIndex].SetInitialRadialFiligreeRotations(lookRotation, ringWidth);
                elementScaledRadialRings[ringIndex].SetInitialRadialFiligreePositions(Vector3.forward, ringWidth);
            }
        }

        private void CreateRings(IReadonly targetingInfo, string abilityId)
        {
            width = targetingInfo.GetWidth().ToFloat();
            numSegments = (int)targetingInfo.NumSegments;
            for (int ringIndex = 1; ringIndex < numSegments && ringIndex < elementScaledRadialRings.Count; ringIndex++)
            {
                float ringWidth = 0f;
                if (targetingInfo.UseCustomSegments)
                {
                    ringWidth = width * targetingInfo.CustomSegments[ringIndex] / 100f;
                }
                else
                {
                    ringWidth = width / numSegments * (numSegments - ringIndex);
                }
                // These radii must match the ones computed in SetInitialPositionsAndRotations,
                // since both use the same formula.
                elementScaledRadialRings[ringIndex].CreateRadialFiligrees(abilityId, 360, 0, ringWidth);
            }
        }
    }
}
