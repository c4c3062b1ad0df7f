/*
 * Draws a circular area marker for an ability aimed at a ground point, plus a ring around the
 * caster showing the allowed distance band. Generating the meshes caches the two radii,
 * targetWidth and rangeWidth, and builds both rings from them. Each later update moves the marker
 * along the aim direction and re-applies the in-range look at those same radii. In totem
 * radial-distance mode the marker stays on the origin, and no range ring is built or placed.
 */
using FixedPointy;
using static LansaLix.Ares.SharedSOs.TargetInfo;
using UnityEngine;
using static LansaLix.VisualEffectsSystem;

namespace LansaLix.Ares
{
    public class PlayerRadialDistanceTargetingElement : TargetingElement
    {
        [AssertNotNull]
        [SerializeField] private RadialFiligrees rangeAssets;
        [AssertNotNull]
        [SerializeField] private RadialFiligrees targetAssets;
        [AssertNotNull]
        [SerializeField] private Transform targetParentTransform;
        [AssertNotNull]
        [SerializeField] private Transform rangeParentTransform;
        /// <summary>
        /// Radius of the target disc, which is half the configured width, so a width of 4 gives 2.
        /// It is also passed to SetInRange, so it must be set before the first in-range refresh.
        /// </summary>
        private float targetWidth;
        /// <summary>
        /// Outer radius of the range ring, taken from the maximum range. In totem mode,
        /// SetInitialPositionsAndRotations leaves it unchanged.
        /// </summary>
        private float rangeWidth;

        protected override void InitElement()
        {
            rangeAssets.AddAssets(TargetAssets);
            targetAssets.AddAssets(TargetAssets);
        }

        protected override void GenerateAbilityMeshes(TargetElementInfo targetElementInfo)
        {
            // GenerateTargetingAssets reads both radii, so they are stored before it is called.
            targetWidth = targetElementInfo.targetingInfo.GetWidth().ToFloat() / 2f;
            rangeWidth = targetElementInfo.targetingInfo.GetRangeRo().GetMaxRange().ToFloat();

            GenerateTargetingAssets(targetElementInfo.targetingInfo, targetElementInfo.abilityId);
        }

        public override void UpdateAbility(TargetElementInfo targetElementInfo)
        {
            var distance = targetElementInfo.distanceToTargetPos;
            // The point is not clamped to the range. For example, origin (0,0,0), direction
            // (1,0,0) and distance 5 give (5,0,0).
            var moveTargetPos = targetElementInfo.positionOrigin + targetElementInfo.toTargetPosDir * distance;

            var rangeModelIsTotem = targetElementInfo.targetingInfo.GetRangeMode() == RangeMode.TotemRadialDistance;

            targetParentTransform.position = rangeModelIsTotem ? targetElementInfo.positionOrigin : moveTargetPos;
            rangeParentTransform.position = targetElementInfo.positionOrigin;
            if (!rangeModelIsTotem)
            {
                // The marker faces opposite the aim direction. In totem mode this step is skipped,
                // so the marker keeps whatever rotation it last had.
                targetParentTransform.rotation = Quaternion.LookRotation(-targetElementInfo.toTargetPosDir, Vector3.up);
            }

            // Forcing with the current IsInRange re-applies both rings' look on every update, even
            // when the in-range state has not changed.
            SetTargetingIsInRange(IsInRange, true);
        }

        public override void SetTargetingIsInRange(bool setIsInRange, bool forceUpdate = false)
        {
            // Unforced calls that would not change the state return before any visuals are
            // touched.
            if (!forceUpdate && setIsInRange == IsInRange)
            {
                return;
            }
            base.SetTargetingIsInRange(setIsInRange, forceUpdate);

            targetAssets.SetInRange(IsInRange, targetWidth);
            rangeAssets.SetInRange(IsInRange, rangeWidth);
            UpdateCombatCenter();
        }

        public override void SetActive(bool setIsActive)
        {
            gameObject.SetActive(setIsActive);
        }

        private void GenerateTargetingAssets(IReadonly targetingInfo, string abilityId)
        {
            var rangeMode = targetingInfo.GetRangeMode();
            var minRange = targetingInfo.GetRangeRo().GetMinRange().ToFloat();

            // The target marker is a full 360-degree disc starting at radius 0.
            targetAssets.CreateRadialFiligrees(abilityId, 360, 0, targetWidth);
            if (rangeMode != RangeMode.TotemRadialDistance)
            {
                // The range ring is a band from the minimum to the maximum range, for example 2 to
                // 10, rather than a filled disc.
                rangeAssets.CreateRadialFiligrees(abilityId, 360, minRange, rangeWidth);
            }
        }

        protected override void SetInitialPositionsAndRotations(TargetElementInfo targetElementInfo)
        {
            targetWidth = targetElementInfo.targetingInfo.GetWidth().ToFloat() / 2f;
            // Rotating forward onto forward yields the identity rotation, so the filigrees keep
            // their authored orientation.
            var lookRotation = Quaternion.FromToRotation(Vector3.forward, Vector3.forward);

            targetAssets.SetInitialRadialFiligreeRotations(lookRotation, targetWidth);
            targetAssets.SetInitialRadialFiligreePositions(Vector3.forward, targetWidth);

            var rangeMode = targetElementInfo.targetingInfo.GetRangeMode();
            if (rangeMode != RangeMode.TotemRadialDistance)
            {
                rangeWidth = targetElementInfo.targetingInfo.GetRangeRo().GetMaxRange().ToFloat();
                rangeAssets.SetInitialRadialFiligreeRotations(lookRotation, rangeWidth);
                rangeAssets.SetInitialRadialFiligreePositions(Vector3.forward, rangeWidth);
            }
        }
    }
}
