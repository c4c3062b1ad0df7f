/*
 * Displays a self-centred area around the local unit: a thin outline ring, a filled gradient disc
 * and a set of filigrees, all sized from the unit's scale times sizeMultiplier. Setup fixes
 * maxRange from that scale and builds the meshes. Each update recentres the effect on the origin,
 * turns it with the aim direction and re-applies the in-range look, which also picks a gradient
 * material by size band.
 */
using FixedPointy;
using LansaLix.FxUtils;
using UnityEngine;
using static LansaLix.VisualEffectsSystem;

namespace LansaLix.Ares
{
    public class PlayerSelfTargetingElement : TargetingElement
    {
        [SerializeField] int segmentFidelity = 5;
        [SerializeField] float lineWidth = 0.03f;
        /// <summary>
        /// This is multiplied into the local unit's size scale, and the result's x becomes the
        /// radius. For example, 2 times 1.3 gives 2.6.
        /// </summary>
        [SerializeField] float sizeMultiplier = 1.3f;
        /// <summary>
        /// Radii above this value, up to largeRange, use gradient material index 1.
        /// </summary>
        [SerializeField] float mediumRange = 3f;
        /// <summary>
        /// Radii above this value use gradient material index 2.
        /// </summary>
        [SerializeField] float largeRange = 7f;
        [SerializeField, AssertNotNull] TargetingFiligrees targetingFiligrees;
        [SerializeField, AssertNotNull] TargetAsset ring;
        [SerializeField, AssertNotNull] TargetAsset gradient;
        /// <summary>
        /// Both arrays need three entries whenever the radius can exceed largeRange.
        /// </summary>
        [SerializeField, AssertNotNull] Material[] gradientMaterialsActive;
        [SerializeField, AssertNotNull] Material[] gradientMaterialsInactive;

        private Vector3 unitSizeScale;
        private float maxRange;

        protected override void InitElement()
        {
            foreach (var targetAsset in targetingFiligrees.Filigrees)
            {
                TargetAssets.Add(targetAsset.TargetAsset);
            }
            TargetAssets.Add(ring);
            TargetAssets.Add(gradient);
        }

        protected override void GenerateAbilityMeshes(TargetElementInfo targetElementInfo)
        {
            unitSizeScale = targetElementInfo.localUnitSizeScale * sizeMultiplier;
            GenerateTargetingAssets(targetElementInfo.abilityId);
        }

        public override void UpdateAbility(TargetElementInfo targetElementInfo)
        {
            // The scale is refreshed on every update, but maxRange is not, so the meshes and
            // material band keep their setup size.
            unitSizeScale = targetElementInfo.localUnitSizeScale * sizeMultiplier;
            SetFxPosition(targetElementInfo.positionOrigin);
            SetFxRotation(Quaternion.LookRotation(-targetElementInfo.toTargetPosDir, Vector3.up));
            SetTargetingIsInRange(IsInRange, true);
        }

        public override void SetTargetingIsInRange(bool setIsInRange, bool forceUpdate = false)
        {
            if (!forceUpdate && setIsInRange == IsInRange)
            {
                return;
            }

            base.SetTargetingIsInRange(setIsInRange, forceUpdate);

            ring.SetInRange(setIsInRange);
            targetingFiligrees.SetInRange(setIsInRange);
            if (gradient != null)
            {
                // The bounds are strict. With the defaults, a radius of 3 gives index 0, 4 gives
                // 1, and 8 gives 2.
                int inactiveMaterialIndex = maxRange > largeRange ? 2 : maxRange > mediumRange ? 1 : 0;
                gradient.RendererMaterial.Material = setIsInRange ? gradientMaterialsActive[inactiveMaterialIndex] : gradientMaterialsInactive[inactiveMaterialIndex];
            }
            UpdateCombatCenter();
        }

        public override void SetActive(bool setIsActive)
        {
            gameObject.SetActive(setIsActive);
        }

        private void GenerateTargetingAssets(string abilityId)
        {
            maxRange = unitSizeScale.x;
            targetingFiligrees.CreateRadialFiligrees(abilityId, 180f, maxRange);
            // The integer division gives 72 points at the default fidelity of 5. A fidelity above
            // 360 would give 0, which is clamped to 1.
            var circlePoints = Mathf.Max(360 / segmentFidelity, 1);
            var mesh = new Mesh();
            // The outline is a thin band just inside the radius, for example from 2.57 to 2.6 with
            // a line width of 0.03.
            ProceduralMeshUtils.CreateRing(mesh, maxRange - lineWidth, maxRange, circlePoints, circlePoints, 0, Mathf.PI * 2);
            ring.SetMesh(mesh, abilityId);

            var gradientMesh = new Mesh();
            // An inner radius of 0 turns the ring routine into a filled disc.
            ProceduralMeshUtils.CreateRing(gradientMesh, 0, maxRange, circlePoints, circlePoints, 0, Mathf.PI * 2f);
            gradient.SetMesh(gradientMesh, abilityId);
        }

        protected override void SetInitialPositionsAndRotations(TargetElementInfo targetElementInfo)
        {
            unitSizeScale = targetElementInfo.localUnitSizeScale * sizeMultiplier;
            maxRange = unitSizeScale.x;

            // Rotating backward onto backward is the identity rotation.
            var lookRotation = Quaternion.FromToRotation(-Vector3.forward, -Vector3.forward);
            targetingFiligrees.SetRadialFiligreeRotations(lookRotation);
            targetingFiligrees.SetRadialFiligreePositions(targetElementInfo.positionOrigin, -Vector3.forward, maxRange);
        }
    }
}
