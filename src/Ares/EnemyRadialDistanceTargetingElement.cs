/*
 * Shows a full-circle radial filigree whose radius is the ability's targeting width, centred on
 * the aimed point along the direction to the target. The element keeps its own isInRange flag and
 * re-applies it with force each frame. The retarget animation scales the whole filigree group
 * along the shared curve.
 */
using FixedPointy;
using UnityEngine;

namespace LansaLix.Ares {
    public class EnemyRadialDistanceTargetingElement : TargetingElement {

        [AssertNotNull]
        [SerializeField]
        private RadialFiligrees targetAssets = null;

        [SerializeField, AssertNotNull]
        private Transform targetParent = null;

        /// <summary>
        /// Kept here separately from the base IsInRange. The early-out in SetTargetingIsInRange
        /// compares against this field.
        /// </summary>
        private bool isInRange = false;
        /// <summary>
        /// Radius from the targeting width, set both when meshes are generated and when initial
        /// positions are set.
        /// </summary>
        private float maxRange;

        protected override void InitElement() {
            targetAssets.AddAssets(TargetAssets);
        }

        protected override void GenerateAbilityMeshes(TargetElementInfo targetElementInfo) {
            GenerateTargetingAssets(targetElementInfo.targetingInfo, targetElementInfo.abilityId);
        }

        public override void UpdateAbility(TargetElementInfo targetElementInfo) {
            var unityPosition = targetElementInfo.positionOrigin + (targetElementInfo.toTargetPosDir * (targetElementInfo.distanceToTargetPos));
            SetFxPosition(targetElementInfo.positionOrigin);
            // The filigree parent moves to the aimed point, while the element's own fx position
            // stays at the origin.
            targetParent.position = unityPosition;
            SetTargetingIsInRange(isInRange, true);
        }

        public override void SetTargetingIsInRange(bool setIsInRange, bool forceUpdate = false) {
            if (!forceUpdate && setIsInRange == isInRange) {
                return;
            }

            base.SetTargetingIsInRange(setIsInRange, forceUpdate);
            this.isInRange = setIsInRange;
            targetAssets.SetInRange(setIsInRange, maxRange);
            UpdateCombatCenter();
        }
        public override void SetActive(bool setIsActive) {
            gameObject.SetActive(setIsActive);
        }
        private void GenerateTargetingAssets(SharedSOs.TargetInfo.IReadonly targetingInfo, string abilityId) {
            // Radial Filigree
            maxRange = targetingInfo.GetWidth().ToFloat();
            // A full 360-degree arc of filigrees at radius maxRange.
            targetAssets.CreateRadialFiligrees(abilityId, 360f, 0, maxRange);
        }
        protected override void SetInitialPositionsAndRotations(TargetElementInfo targetElementInfo) {
            maxRange = targetElementInfo.targetingInfo.GetWidth().ToFloat();

            // From forward to forward, so this is the identity rotation.
            Quaternion rotationFromStart = Quaternion.FromToRotation(Vector3.forward, Vector3.forward);

            targetAssets.SetInitialRadialFiligreeRotations(rotationFromStart, maxRange);
            targetAssets.SetInitialRadialFiligreePositions(Vector3.forward, maxRange);
        }
        public override void UpdateRetargetFx() {
            if (!isPlayingRetargetFx) return;

            elapsedCurveTime += Time.deltaTime;
            if (elapsedCurveTime > retargetFxDuration) {
                isPlayingRetargetFx = false;
                targetAssets.transform.localScale = Vector3.one;
                return;
            }

            // Normalised time into the retarget curve. Example: elapsed 0.2 of a 0.4 duration
            // gives t = 0.5.
            var t = Mathf.Clamp(elapsedCurveTime / retargetFxDuration, 0f, 1f);
            var scale = retargetAnimCurve.Evaluate(t);
            targetAssets.transform.localScale = new Vector3(scale, scale, scale);
        }
    }
}
