/*
 * Draws a fixed-length straight-line outline with a filigree near its far end, aimed from the
 * owner toward the target. Line length is fixed when the meshes are generated, using the
 * straight-line maximum range or the ability's maximum distance depending on the range mode. After
 * that, UpdateAbility only rotates the element and moves it to sit startOffset ahead of the
 * origin.
 */
using FixedPointy;
using LansaLix.FxUtils;
using UnityEngine;

namespace LansaLix.Ares {
    public class EnemyStraightLineTargetingElement : TargetingElement {
        [SerializeField]
        [AssertNotNull]
        private TargetAsset outlineAsset = null;

        [SerializeField]
        [AssertNotNull]
        private TextureSlicedMesh slicedOutlineMesh = null;

        [SerializeField, AssertNotNull]
        private TargetAsset filigreeAsset = null;

        [SerializeField]
        private Vector2 filigreeSize = new Vector2(0.5f, 0.5f);

        [SerializeField]
        private float startOffset = 0.5f;

        [SerializeField]
        private float filigreeOffset = 1.0f;

        protected override void InitElement() {
            TargetAssets.Add(outlineAsset);
            TargetAssets.Add(filigreeAsset);
        }

        protected override void GenerateAbilityMeshes(TargetElementInfo targetElementInfo) {
            float maxRange;
            // Range limits to line length
            if (CurrentRangeMode == RangeMode.StraightLine) {
                maxRange = targetElementInfo.targetingInfo.GetRangeRo().GetMaxRange().ToFloat();
            }
            else {
                maxRange = targetElementInfo.maxAbilityDistance;
            }

            GenerateTargetingAssets(targetElementInfo.targetingInfo, maxRange, targetElementInfo.abilityId);
        }

        public override void UpdateAbility(TargetElementInfo targetElementInfo) {
            Quaternion directionToMousePosition = Quaternion.LookRotation(targetElementInfo.toTargetPosDir, Vector3.up);
            SetFxRotation(directionToMousePosition);
            // Starts the line startOffset ahead of the origin. The mesh length already subtracts
            // this offset, so the line ends at the intended range.
            SetFxPosition(targetElementInfo.positionOrigin + (startOffset * targetElementInfo.toTargetPosDir));
            // Forced so the in-range materials are re-applied on every update.
            SetTargetingIsInRange(this.IsInRange, true);
        }

        public override void SetTargetingIsInRange(bool setIsInRange, bool forceUpdate = false) {
            if (!forceUpdate && setIsInRange == IsInRange) {
                return;
            }

            base.SetTargetingIsInRange(setIsInRange, forceUpdate);
            outlineAsset.SetInRange(IsInRange);
            filigreeAsset.SetInRange(IsInRange);
            UpdateCombatCenter();
        }

        public override void SetActive(bool setIsActive) {
            gameObject.SetActive(setIsActive);
        }

        private void GenerateTargetingAssets(SharedSOs.TargetInfo.IReadonly targetingInfo, float maxRange, string abilityId) {
            float minRange = targetingInfo.GetRangeRo().GetMinRange().ToFloat();
            // Example: maximum 8, minimum 1 and offset 0.5 give a 6.5 line.
            float lineLength = maxRange - minRange - startOffset;

            // Straight Line Outline
            float width = targetingInfo.GetWidth().ToFloat();
            outlineAsset.SetMesh(slicedOutlineMesh.GenerateMesh(width, lineLength), abilityId);

            // Straight Line Filigree
            Mesh filigreeMesh = new Mesh();
            // Puts the filigree filigreeOffset short of the line end. With the example above and
            // the default offset of 1, it sits at 5.5.
            ProceduralMeshUtils.CreatePlane(filigreeMesh, -filigreeSize.x, filigreeSize.y, 1, 1, new Vector2(0, lineLength - filigreeOffset));
            filigreeAsset.SetMesh(filigreeMesh, abilityId);
        }

        protected override void SetInitialPositionsAndRotations(TargetElementInfo targetElementInfo) {
            // Already handled in UpdateAbility
        }
    }
}
