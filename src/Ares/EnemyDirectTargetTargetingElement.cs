/*
 * Draws an enemy's direct-target indicator: a line from the owner toward its current target,
 * capped by a filigree mesh at the far end. UpdateTargetParameters runs the game-state side. It
 * marks the element dead when the owner is dead or near death, starts the retarget animation when
 * the target changes, and moves the targeting destination onto the new target. UpdateAbility then
 * lays out the meshes each frame from the shared TargetElementInfo. The retarget curve drives two
 * things: UpdateRetargetFx scales the filigree, and GetRetargetScale narrows and shortens the line
 * while the animation plays.
 */
using System;
using FixedPointy;
using LansaLix.FxUtils;
using LansaLix.Ares.SharedSOs;
using UnityEngine;

namespace LansaLix.Ares {
    public class EnemyDirectTargetTargetingElement : TargetingElement {
        /// <summary>
        /// Lower bound for the line's z scale. It must not exceed maxAbilityDistance, because
        /// Math.Clamp throws when min is greater than max.
        /// </summary>
        [SerializeField]
        private float minLineLength;
        [SerializeField]
        [AssertNotNull]
        private TargetAsset lineAsset = null;
        [SerializeField]
        [AssertNotNull]
        private TargetAsset filigreeAsset = null;
        [SerializeField]
        private float lineWidth = 0.05f;
        [SerializeField, Range(0f, 2f)]
        private float horizontalOffsetFromTarget = 0.8f;
        [SerializeField, Range(0.01f, 2f)]
        private float filigreeSize = 0.5f;

        /// <summary>
        /// Set in UpdateTargetParameters. While true, UpdateAbility and SetTargetingIsInRange do
        /// nothing, so the visuals keep their last state.
        /// </summary>
        private bool isDead = false;

        protected override void InitElement() {
            TargetAssets.Add(lineAsset);
            TargetAssets.Add(filigreeAsset);
        }

        protected override void GenerateAbilityMeshes(TargetElementInfo targetElementInfo) {
            GenerateTargetingAssets(targetElementInfo.abilityId);
        }

        public override void UpdateAbility(TargetElementInfo targetElementInfo) {
            if (isDead) return;

            SetFxPosition(targetElementInfo.positionOrigin);
            Quaternion directionToMousePosition = Quaternion.LookRotation(targetElementInfo.toTargetPosDir, Vector3.up);
            SetFxRotation(directionToMousePosition);
            // Forced every frame so the line and filigree re-apply the current IsInRange even when
            // it has not changed.
            SetTargetingIsInRange(this.IsInRange, true);

            var lineBodyT = lineAsset.ElementMeshRenderer.transform;
            var lineBodyScale = lineBodyT.localScale;
            // Returns 1 outside the retarget animation. During it, the value scales both the line
            // width here and the line length below.
            float scale = GetRetargetScale();
            lineBodyScale.x = scale;
            // Gap between origin and target, less the offset and clamped to the ability distance.
            // Example: distance 5, offset 0.8, max 10, scale 1 gives 4.2.
            var bridgeDistance = (Math.Clamp(targetElementInfo.distanceToTargetPos - horizontalOffsetFromTarget, 0f, targetElementInfo.maxAbilityDistance) * scale);
            // Continuing the example: with filigreeSize 0.5 the z scale is clamp(4.2 - 0.5,
            // minLineLength, 10) = 3.7.
            lineBodyT.localScale = new Vector3(lineBodyScale.x, lineBodyScale.y, Math.Clamp(bridgeDistance - filigreeSize, minLineLength, targetElementInfo.maxAbilityDistance));

            // Uses the same clamped length as the line's z scale, so the filigree sits at the end
            // of the line.
            filigreeAsset.ElementMeshRenderer.transform.position = (targetElementInfo.positionOrigin + (targetElementInfo.toTargetPosDir * Math.Clamp(bridgeDistance - filigreeSize, minLineLength, targetElementInfo.maxAbilityDistance)));
        }

        public override void SetTargetingIsInRange(bool setIsInRange, bool forceUpdate = false) {
            // Skips repeat calls with an unchanged value unless forced. Because of this,
            // UpdateAbility passes true to push state every frame.
            if (!forceUpdate && setIsInRange == IsInRange) {
                return;
            }

            if (isDead) return;

            // The lines below read IsInRange after the base call rather than the setIsInRange
            // argument.
            base.SetTargetingIsInRange(setIsInRange, forceUpdate);
            lineAsset.SetInRange(IsInRange);
            filigreeAsset.SetInRange(IsInRange);
            UpdateCombatCenter();
        }

        public override void UpdateTargetParameters(EntityHandle ownerEntityHandle, VisualEffectsSystem.Components comps, TargetElementInfo targetElementInfo, ref Vector3 targetingPositionDestination) {
            // Near death counts as dead here. Returning early skips the base update and leaves
            // targetingPositionDestination as it was.
            isDead = comps.unitCombatDbRo.GetIsDead(ownerEntityHandle) || comps.unitCombatDbRo.GetIsNearDeath(ownerEntityHandle);
            if (isDead) return;

            base.UpdateTargetParameters(ownerEntityHandle, comps, targetElementInfo, ref targetingPositionDestination);

            EntityHandle priorTarget = targetElementInfo.directTargetHandle;
            EntityHandle newDirectTarget = comps.unitCombatDbRo.GetDirectTargetEntityHandle(ownerEntityHandle);
            // A retarget animation starts only when switching from one valid target to a different
            // one. The first acquisition from InvalidEntity does not animate.
            if (priorTarget != EntityHandle.InvalidEntity && priorTarget != newDirectTarget) {
                StartRetargetFx();
            }
            // Stored so the next call compares against this handle.
            targetElementInfo.directTargetHandle = newDirectTarget;

            // Set IsInRange
            targetElementInfo.isInRange = newDirectTarget == comps.networkSystemRo.LocalEntityHandle
                && VisualEffectsSystem.HasTargetInRange(comps, ownerEntityHandle, comps.networkSystemRo.LocalEntityHandle, AIActionTimingType.Ability, targetElementInfo.maxAbilityDistance, true)
                && !comps.unitCombatDbRo.GetIsDead(targetElementInfo.localPlayerEntityHandle);

            // Update the position where the outline should start being generated and the transform should move towards
            WorldUnitController directTargetCont = comps.entitiesSystem.GetWorldUnitController(newDirectTarget);
            // If the target has no world controller, the destination is left unchanged.
            if (directTargetCont != null) {
                Vector3 directTargetPosition = directTargetCont.GetEntityWorldPosition().ToVector3();
                // Keeps the destination on the ground plane whatever the target's height.
                directTargetPosition.y = 0f;
                targetingPositionDestination = directTargetPosition;
            }
        }

        protected override void SetInitialPositionsAndRotations(TargetElementInfo targetElementInfo) {
            // Already handled in UpdateAbility
        }

        public override void SetActive(bool setIsActive) {
            gameObject.SetActive(setIsActive);
        }

        private void GenerateTargetingAssets(string abilityId) {
            // Enemy Direct lineAsset
            Mesh directLineMesh = new Mesh();
            // The line mesh is stretched at runtime through its transform's localScale in
            // UpdateAbility. A new Mesh is built on every call.
            ProceduralMeshUtils.CreatePlane(directLineMesh, -lineWidth, 1f, 1, 1, new Vector2(0f, 0.5f));
            lineAsset.SetMesh(directLineMesh, abilityId);

            // Enemy Direct filigreeAsset
            Mesh directFiligreeMesh = new Mesh();
            ProceduralMeshUtils.CreatePlane(directFiligreeMesh, -filigreeSize, filigreeSize, 1, 1, new Vector2(0f, filigreeSize / 2f));
            filigreeAsset.SetMesh(directFiligreeMesh, abilityId);
        }

        private float GetRetargetScale() {
            // Also clears the animation flag once the elapsed time passes the duration, resetting
            // the filigree scale to one.
            if (!isPlayingRetargetFx) return 1.0f;
            if (elapsedCurveTime > retargetFxDuration) {
                isPlayingRetargetFx = false;
                filigreeAsset.transform.localScale = Vector3.one;
                return 1.0f;
            }

            // Normalised animation time. Example: elapsed 0.15 of a 0.3 duration gives t = 0.5,
            // which is then fed to the curve.
            var t = Mathf.Clamp(elapsedCurveTime / retargetFxDuration, 0f, 1f);
            var scale = retargetAnimCurve.Evaluate(t);
            return scale;
        }

        public override void UpdateRetargetFx() {
            if (!isPlayingRetargetFx) return;

            // Advances the shared animation clock by the frame time. GetRetargetScale reads the
            // same clock.
            elapsedCurveTime += Time.deltaTime;
            if (elapsedCurveTime > retargetFxDuration) {
                isPlayingRetargetFx = false;
                filigreeAsset.transform.localScale = Vector3.one;
                return;
            }

            var scale = GetRetargetScale();
            // Uniform scale on the filigree only; the line's scale is applied in UpdateAbility.
            filigreeAsset.transform.localScale = new Vector3(scale, scale, scale);
        }
    }
}
