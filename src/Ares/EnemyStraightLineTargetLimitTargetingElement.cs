/*
 * Draws a straight-line outline from the owner toward the target that stops where the first
 * blocking unit is met, with a filigree at the far end. UpdateTargetParameters asks TargetSelector
 * for the limiting position and unit. It marks the element in range only when that unit is the
 * living local player, and pulls the destination back to the edge of the limiting unit.
 * UpdateAbility then resizes the sliced outline mesh to the current distance and keeps the
 * filigree at its tip. The element tracks its own isInRange flag for the early-out in
 * SetTargetingIsInRange.
 */
using FixedPointy;
using LansaLix.FxUtils;
using UnityEngine;

namespace LansaLix.Ares {
    public class EnemyStraightLineTargetLimitTargetingElement : TargetingElement {
        [SerializeField]
        [AssertNotNull]
        private TextureSlicedMesh slicedOutlineMesh = null;

        [SerializeField]
        [AssertNotNull]
        private TargetAsset outlineAsset = null;

        [SerializeField]
        [AssertNotNull]
        private TargetAsset filigreeAsset = null;

        [SerializeField]
        private Vector2 filigreeSize = new Vector2(0.5f, 0.5f);

        [SerializeField]
        private float filigreeOffset = 0.5f;

        [SerializeField]
        private float startOffset = 0.5f;

        /// <summary>
        /// Minimum drawn outline length, so the line stays visible even when the target is very
        /// close.
        /// </summary>
        [SerializeField]
        private float forcedVisibleLength = 0.5f;

        private bool isInRange;

        protected override void InitElement() {
            TargetAssets.Add(outlineAsset);
            TargetAssets.Add(filigreeAsset);
        }

        protected override void GenerateAbilityMeshes(TargetElementInfo targetElementInfo) {
            GenerateTargetingAssets(targetElementInfo.targetingInfo, targetElementInfo.abilityId);
        }

        public override void UpdateAbility(TargetElementInfo targetElementInfo) {
            SetFxPosition(targetElementInfo.positionOrigin);
            Quaternion directionToMousePosition = Quaternion.LookRotation(targetElementInfo.toTargetPosDir, Vector3.up);
            SetFxRotation(directionToMousePosition);
            SetTargetingIsInRange(targetElementInfo.isInRange, true);

            float width = targetElementInfo.targetingInfo.GetWidth().ToFloat();

            // The shared mesh exists only after GenerateTargetingAssets has run. Until then, only
            // the filigree and outline transforms move.
            if (outlineAsset.SharedMesh != null) {
                // Outline length is the distance minus startOffset, floored at
                // forcedVisibleLength. Example: distance 4 and offset 0.5 give 3.5; distance 0.6
                // gives the floor, 0.5.
                slicedOutlineMesh.AdjustSize(outlineAsset.SharedMesh, width, Mathf.Max(targetElementInfo.distanceToTargetPos - startOffset, forcedVisibleLength));
            }
            // The outline begins at startOffset, so this keeps the filigree at its tip. Distance 4
            // places it at 0.5 + 3.5 = 4; distance 0.6 places it at 0.5 + 0.5 = 1.
            filigreeAsset.ElementMeshRenderer.transform.position = (targetElementInfo.positionOrigin + (targetElementInfo.toTargetPosDir * Mathf.Max(targetElementInfo.distanceToTargetPos, forcedVisibleLength + startOffset)));
            outlineAsset.transform.position = targetElementInfo.positionOrigin + (targetElementInfo.toTargetPosDir * startOffset);
        }

        public override void UpdateTargetParameters(EntityHandle ownerEntityHandle, VisualEffectsSystem.Components comps, TargetElementInfo targetElementInfo, ref Vector3 targetingPositionDestination) {
            base.UpdateTargetParameters(ownerEntityHandle, comps, targetElementInfo, ref targetingPositionDestination);

            // Without targeting info, the base destination is kept as is.
            if (targetElementInfo.targetingInfo != null) {
                var foundTargetLimitTargetPosition = TargetSelector.FindTargetLimitTargetPosition(ownerEntityHandle, targetElementInfo.targetingInfo, targetingPositionDestination.ToFixVec2(), comps.worldStateRo, comps.worldBoardDbRo, comps.totemDbRo, out EntityHandle limitEntityHandle);
                Vector3 limitPosition = FixedPointyUnityExtensions.FixVec2ToVector3(foundTargetLimitTargetPosition);

                // Set IsInRange
                targetElementInfo.isInRange = false;
                if (limitEntityHandle.IsValid) {
                    targetElementInfo.isInRange = targetElementInfo.localPlayerEntityHandle == limitEntityHandle
                        && !comps.unitCombatDbRo.GetIsDead(targetElementInfo.localPlayerEntityHandle);

                    // Stop the line at the edge of the unit that limits it
                    WorldUnitController limitUnitCont = comps.entitiesSystem.GetWorldUnitController(limitEntityHandle);
                    if (limitUnitCont != null) {
                        Vector3 lineDirection = (limitPosition - targetElementInfo.positionOrigin).normalized;
                        // Flattened so the shortened end point stays on the ground plane.
                        lineDirection.y = 0f;
                        float limitRadius = comps.unitCombatDbRo.GetTargetingRadius(limitEntityHandle).ToFloat();
                        // Distance to the limiting unit's centre minus its radius, clamped between
                        // 0.5 and the maximum range. Example: a unit 6 away with radius 1 and a
                        // maximum range of 10 gives 5.
                        float lineLength = Mathf.Clamp((targetElementInfo.positionOrigin - limitUnitCont.GetEntityWorldPosition().ToVector3()).magnitude - limitRadius, 0.5f, targetElementInfo.targetingInfo.GetRangeRo().GetMaxRange().ToFloat());
                        limitPosition = targetElementInfo.positionOrigin + lineDirection * lineLength;
                        limitPosition.y = 0f;
                    }
                }
                targetingPositionDestination = limitPosition;
            }
        }

        public override void SetTargetingIsInRange(bool setIsInRange, bool forceUpdate = false) {
            if (!forceUpdate && setIsInRange == isInRange) {
                return;
            }

            base.SetTargetingIsInRange(setIsInRange, forceUpdate);
            this.isInRange = setIsInRange;
            outlineAsset.SetInRange(this.isInRange);
            filigreeAsset.SetInRange(this.isInRange);
            UpdateCombatCenter();
        }

        public override void SetActive(bool setIsActive) {
            gameObject.SetActive(setIsActive);
        }

        private void GenerateTargetingAssets(SharedSOs.TargetInfo.IReadonly targetingInfo, string abilityId) {
            float startingLength = 1;
            var width = targetingInfo.GetWidth().ToFloat();
            // The mesh is generated at 1 by 1 and immediately resized to the ability width and a
            // starting length of 1. UpdateAbility later resizes it again every frame.
            outlineAsset.SetMesh(slicedOutlineMesh.GenerateMesh(1f, 1f), abilityId);
            slicedOutlineMesh.AdjustSize(outlineAsset.SharedMesh, width, startingLength);

            // Straight Line Target Limit Filigree
            Mesh filigreeMesh = new Mesh();
            // The filigree plane is shifted back by filigreeOffset so that it sits just behind the
            // point it is placed at.
            ProceduralMeshUtils.CreatePlane(filigreeMesh, -filigreeSize.x, filigreeSize.y, 1, 1, new Vector2(0, -filigreeOffset));
            filigreeAsset.SetMesh(filigreeMesh, abilityId);
        }

        protected override void SetInitialPositionsAndRotations(TargetElementInfo targetElementInfo) {
            // Already handled in UpdateAbility
        }
    }
}
