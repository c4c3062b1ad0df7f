/*
 * Draws a circle around a unit: filigrees spread over a half arc, a thin outer ring and a filled
 * gradient disc. The radius comes from the unit's GenericEntitySize, mapped to the inspector scale
 * values. The gradient material switches between active and inactive sets depending on range, with
 * the set index chosen by radius band. Each update faces the element away from the target and
 * refreshes the friendly flag from the ability's team alignment. This element has no retarget
 * animation.
 */
using LansaLix.FxUtils;
using UnityEngine;

namespace LansaLix.Ares {
    public class EnemyTeamTargetingElement : TargetingElement {
        [SerializeField]
        private int segmentFidelity = 5;

        [SerializeField]
        private float lineWidth = 0.03f;

        /// <summary>
        /// Radius thresholds that choose between the three gradient materials.
        /// </summary>
        [SerializeField]
        private float mediumRange = 3f;

        [SerializeField]
        private float largeRange = 7f;

        [SerializeField, AssertNotNull]
        private float unitSmallScale = 2f;

        [SerializeField, AssertNotNull]
        private float unitMediumScale = 4f;

        [SerializeField, AssertNotNull]
        private float unitLargeScale = 6f;

        [SerializeField, AssertNotNull]
        private float unitExtraLargeScale = 8f;

        [SerializeField, AssertNotNull]
        private float unitExtraExtraLargeScale = 10f;

        [SerializeField, AssertNotNull]
        private TargetingFiligrees targetingFiligrees = null;

        [SerializeField, AssertNotNull]
        private TargetAsset ring = null;

        [SerializeField, AssertNotNull]
        private TargetAsset gradient = null;

        /// <summary>
        /// Both arrays are indexed 0 to 2 by radius band, so each needs at least three entries.
        /// </summary>
        [SerializeField, AssertNotNull]
        private Material[] gradientMaterialsActive;
        [SerializeField, AssertNotNull]
        private Material[] gradientMaterialsInactive;
        private GenericEntitySize unitGenericEntitySize;
        /// <summary>
        /// Circle radius from GetGenericEntitySize. It stays 0 until meshes are generated or
        /// initial positions are set, which selects gradient index 0.
        /// </summary>
        private float maxRange;

        protected override void InitElement() {
            foreach (var targetingFiligree in targetingFiligrees.Filigrees) {
                TargetAssets.Add(targetingFiligree.TargetAsset);
            }

            TargetAssets.Add(this.ring);
            TargetAssets.Add(this.gradient);
        }

        protected override void GenerateAbilityMeshes(TargetElementInfo targetElementInfo) {
            unitGenericEntitySize = targetElementInfo.unitGenericEntitySize;
            GenerateTargetingAssets(targetElementInfo.abilityId);
        }

        public override void UpdateAbility(TargetElementInfo targetElementInfo) {
            unitGenericEntitySize = targetElementInfo.unitGenericEntitySize;
            SetFxPosition(targetElementInfo.positionOrigin);
            // Looks along the reverse of the target direction, so the element faces away from the
            // target.
            SetFxRotation(Quaternion.LookRotation(-targetElementInfo.toTargetPosDir, Vector3.up));
            SetTargetingIsInRange(this.IsInRange, true);
            SetIsFriendly(targetElementInfo.targetingInfo.GetTeamAlignment() == TeamAlignment.Friendly);
        }

        public override void SetTargetingIsInRange(bool setIsInRange, bool forceUpdate = false) {
            if (!forceUpdate && setIsInRange == IsInRange) {
                return;
            }

            base.SetTargetingIsInRange(setIsInRange, forceUpdate);
            ring.SetInRange(setIsInRange);
            targetingFiligrees.SetInRange(setIsInRange);

            if (gradient != null) {
                // Example with the defaults: Small (2) picks 0, Medium (4) and Large (6) pick 1,
                // and ExtraLarge (8) and ExtraExtraLarge (10) pick 2.
                int currentGradient = maxRange > largeRange ? 2 : (maxRange > mediumRange ? 1 : 0);

                gradient.RendererMaterial.Material = setIsInRange ? gradientMaterialsActive[currentGradient] : gradientMaterialsInactive[currentGradient];
            }
            UpdateCombatCenter();
        }

        public override void SetActive(bool setIsActive) {
            gameObject.SetActive(setIsActive);
        }

        protected override void SetInitialPositionsAndRotations(TargetElementInfo targetElementInfo) {
            unitGenericEntitySize = targetElementInfo.unitGenericEntitySize;
            maxRange = GetGenericEntitySize();

            // From forward to forward, so this is the identity rotation.
            Quaternion rotationFromStart = Quaternion.FromToRotation(Vector3.forward, Vector3.forward);

            targetingFiligrees.SetRadialFiligreeRotations(rotationFromStart);
            targetingFiligrees.SetRadialFiligreePositions(targetElementInfo.positionOrigin, Vector3.forward, maxRange);
            SetIsFriendly(targetElementInfo.targetingInfo.GetTeamAlignment() == TeamAlignment.Friendly);
        }

        private void GenerateTargetingAssets(string abilityId) {
            maxRange = GetGenericEntitySize();
            // Filigrees are spread over a 180-degree arc at the unit-size radius.
            targetingFiligrees.CreateRadialFiligrees(abilityId, 180f, maxRange);

            // Integer division. A fidelity of 5 gives 72 segments, and any fidelity above 360
            // gives 0, which is raised to 1.
            int segments = Mathf.Max(360 / segmentFidelity, 1);

            // Generate the mid ring
            Mesh ringMesh = new Mesh();
            // The inner radius is maxRange - lineWidth, so the ring is a thin band of width
            // lineWidth at the edge.
            ProceduralMeshUtils.CreateRing(ringMesh, maxRange - lineWidth, maxRange, segments, segments, 0, Mathf.PI * 2f, true);
            ring.SetMesh(ringMesh, abilityId);

            // Generate the gradient ring
            Mesh gradientMesh = new Mesh();
            // An inner radius of 0 fills the whole disc for the gradient.
            ProceduralMeshUtils.CreateRing(gradientMesh, 0, maxRange, segments, segments, 0, Mathf.PI * 2f, true);
            gradient.SetMesh(gradientMesh, abilityId);
        }

        private float GetGenericEntitySize() {
            switch (unitGenericEntitySize) {
                case GenericEntitySize.Small: return unitSmallScale;
                case GenericEntitySize.Medium: return unitMediumScale;
                case GenericEntitySize.Large: return unitLargeScale;
                case GenericEntitySize.ExtraLarge: return unitExtraLargeScale;
                case GenericEntitySize.ExtraExtraLarge: return unitExtraExtraLargeScale;
                // Any size value outside the listed cases falls back to the medium scale.
                default: return unitMediumScale;
            }
        }

        public override void UpdateRetargetFx() { }
    }
}
