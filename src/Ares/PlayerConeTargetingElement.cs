/*
 * Draws the aiming preview for a cone ability: a radial filigree arc over the cone's width and
 * range, plus two side lines marking its edges unless the width is a full 360 degrees. maxRange is
 * recomputed during mesh generation, during initial layout and on each update. It takes the
 * ability's max range in Cone mode and the overall ability distance in other modes, and goes to
 * the filigrees whenever the in-range state is applied. The side-line meshes are built once,
 * pointing forward, and are afterwards only rotated by plus and minus half the width.
 */
using UnityEngine;
using FixedPointy;
using LansaLix.FxUtils;
using LansaLix.Ares.SharedSOs;

namespace LansaLix.Ares
{
    /// <summary>
    /// Handles the targeting element for player cone abilities.
    /// Manages visual feedback for cone targeting, including filigrees and lines.
    /// </summary>
    public class PlayerConeTargetingElement : TargetingElement
    {
        [SerializeField] private float lineWidth = 0.05f;
        /// <summary>
        /// Length trimmed from the side lines compared with the cone's depth.
        /// </summary>
        [SerializeField] private float coneSideOffset = 1f;
        [SerializeField, AssertNotNull] private TargetAsset coneLeftAsset;
        [SerializeField, AssertNotNull] private TargetAsset coneRightAsset;
        [SerializeField, AssertNotNull] private RadialFiligrees radialFiligrees;
        /// <summary>
        /// Filled from CurrentRangeMode in GenerateAbilityMeshes, UpdateAbility and
        /// SetInitialPositionsAndRotations.
        /// </summary>
        private float maxRange;

        protected override void GenerateAbilityMeshes(TargetElementInfo targetElementInfo)
        {
            // Example: Cone mode with a max range of 6 gives 6; any other mode uses
            // maxAbilityDistance instead.
            maxRange = CurrentRangeMode == RangeMode.Cone ? targetElementInfo.targetingInfo.GetRangeRo().GetMaxRange().ToFloat() : targetElementInfo.maxAbilityDistance;
            GenerateTargetingAssets(targetElementInfo, targetElementInfo.abilityId);
        }

        public override void UpdateAbility(TargetElementInfo targetElementInfo)
        {
            maxRange = CurrentRangeMode == RangeMode.Cone ? targetElementInfo.targetingInfo.GetRangeRo().GetMaxRange().ToFloat() : targetElementInfo.maxAbilityDistance;
            SetRotation(targetElementInfo.targetingInfo, targetElementInfo.toTargetPosDir);
            // Placement comes before the in-range state is re-applied with forceUpdate, which
            // pushes the fresh maxRange to the filigrees even when the flag itself is unchanged.
            SetFxPosition(targetElementInfo.positionOrigin);

            // Set to range first
            SetTargetingIsInRange(IsInRange, forceUpdate: true);
        }

        protected override void InitElement()
        {
            radialFiligrees.AddAssets(TargetAssets);
            TargetAssets.Add(coneRightAsset);
            TargetAssets.Add(coneLeftAsset);
        }

        public override void SetTargetingIsInRange(bool setIsInRange, bool forceUpdate = false)
        {
            if (!forceUpdate && setIsInRange == IsInRange)
            {
                return;
            }

            base.SetTargetingIsInRange(setIsInRange, forceUpdate);

            // Filigrees also receive maxRange, so their reach follows the current range mode.
            radialFiligrees.SetInRange(setIsInRange, maxRange);
            coneLeftAsset.SetInRange(IsInRange);
            coneRightAsset.SetInRange(IsInRange);

            UpdateCombatCenter();
        }

        public override void SetActive(bool setIsActive)
        {
            gameObject.SetActive(setIsActive);
        }
        #region MESH

        private void GenerateTargetingAssets(TargetElementInfo targetElementInfo, string abilityId)
        {
            var targetingInfo = targetElementInfo.targetingInfo;

            // Width is in degrees: it is compared with 360 and halved into a yaw angle elsewhere.
            var width = targetingInfo.GetWidth().ToFloat();
            var minRange = targetingInfo.GetRangeRo().GetMinRange().ToFloat();

            // Depth of the cone band, for example a max of 6 and a min of 1 gives 5.
            var length = maxRange - minRange;

            // A full circle has no edges, so no side meshes are built for it;
            // SetInitialPositionsAndRotations hides their objects.
            if (!Mathf.Approximately(width, 360))
            {
                var leftMesh = new Mesh();

                var adjustedLength = length - coneSideOffset;
                // Continuing the example with coneSideOffset 1: adjustedLength is 4 and the offset
                // is 6 - 2 = 4, the midpoint of a strip 4 long that ends at max range.
                ProceduralMeshUtils.CreatePlane(leftMesh, -lineWidth, adjustedLength, 1, 1, new Vector2(0, maxRange - adjustedLength / 2));
                coneLeftAsset.SetMesh(leftMesh, abilityId);

                var rightMesh = new Mesh();
                // Same mesh as the left side; the two differ only by rotation.
                ProceduralMeshUtils.CreatePlane(rightMesh, -lineWidth, adjustedLength, 1, 1, new Vector2(0, maxRange - adjustedLength / 2));
                coneRightAsset.SetMesh(rightMesh, abilityId);
            }

            // Built for every width, including 360, spanning from min range to max range.
            radialFiligrees.CreateRadialFiligrees(abilityId, width, minRange, maxRange);
        }

        protected override void SetInitialPositionsAndRotations(TargetElementInfo targetElementInfo)
        {
            var isTarget360 = Mathf.Approximately(targetElementInfo.targetingInfo.GetWidth().ToFloat(), 360f);
            maxRange = CurrentRangeMode == RangeMode.Cone ? targetElementInfo.targetingInfo.GetRangeRo().GetMaxRange().ToFloat() : targetElementInfo.maxAbilityDistance;

            // Identity rotation, since it turns forward onto forward.
            var rotation = Quaternion.FromToRotation(Vector3.forward, Vector3.forward);
            radialFiligrees.SetInitialRadialFiligreeRotations(rotation, maxRange);
            radialFiligrees.SetInitialRadialFiligreePositions(Vector3.forward, maxRange);

            if (!isTarget360)
            {
                coneLeftAsset.gameObject.SetActive(true);
                coneRightAsset.gameObject.SetActive(true);
                var halfWidth = targetElementInfo.targetingInfo.GetWidth().ToFloat() / 2;
                // Example: a 90 degree cone yaws the left line by +45 and the right line by -45.
                coneLeftAsset.transform.localRotation = Quaternion.Euler(0f, halfWidth, 0f);
                coneRightAsset.transform.localRotation = Quaternion.Euler(0f, -halfWidth, 0f);
            }
            else
            {
                coneLeftAsset.gameObject.SetActive(false);
                coneRightAsset.gameObject.SetActive(false);
            }

            radialFiligrees.UpdateFiligreeVisibility(targetElementInfo.targetingInfo.GetWidth().ToFloat());
        }

        /// <summary>
        /// Turns the FX root to the aim and gives each side line the aim composed with its
        /// half-width yaw. Both lines are hidden for a 360 degree width; the null checks let either
        /// one be absent.
        /// </summary>
        private void SetRotation(TargetInfo.IReadonly targetingInfo, Vector3 toTargetPosDir)
        {
            var width = targetingInfo.GetWidth().ToFloat();
            var halfWidth = width / 2;

            bool isTarget360 = Mathf.Approximately(width, 360f);

            // fx rotation
            Quaternion rotation = Quaternion.LookRotation(toTargetPosDir, Vector3.up);
            SetFxRotation(rotation);

            if (coneLeftAsset != null)
            {
                coneLeftAsset.transform.rotation = rotation * Quaternion.Euler(0f, halfWidth, 0f);
                coneLeftAsset.gameObject.SetActive(!isTarget360);
            }

            if (coneRightAsset != null)
            {
                coneRightAsset.transform.rotation = rotation * Quaternion.Euler(0f, -halfWidth, 0f);
                coneRightAsset.gameObject.SetActive(!isTarget360);
            }
        }

        #endregion
    }
}
