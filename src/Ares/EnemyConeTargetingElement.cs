/*
 * Builds and places a cone-shaped targeting indicator made of radial filigree arcs and two thin
 * side-line meshes, turned toward a target direction. Each of the three entry points
 * (GenerateAbilityMeshes, UpdateAbility and SetInitialPositionsAndRotations) first recomputes the
 * shared maxRange field, so the meshes, the filigrees and the in-range display all use the same
 * reach. In Cone range mode that reach comes from the ability's own targeting range; in any other
 * mode it is the caller's maxAbilityDistance. Side lines are used only when the cone is not a full
 * 360 degree circle, and each is yawed by half the cone angle to its own side.
 */
using FixedPointy;
using LansaLix.Ares.SharedSOs;
using LansaLix.FxUtils;
using UnityEngine;

namespace LansaLix.Ares
{
    public class EnemyConeTargetingElement : TargetingElement
    {
        [SerializeField]
        [AssertNotNull]
        private TargetAsset coneLeftAsset;
        [SerializeField]
        [AssertNotNull]
        private TargetAsset coneRightAsset;
        [SerializeField]
        [AssertNotNull]
        private RadialFiligrees radialFiligrees;
        [SerializeField]
        private float lineWidth = 0.05f;
        [SerializeField]
        private float coneSideOffset = 1;
        /// <summary>
        /// Reach of the indicator in world units. It is written by each entry point before use, and
        /// SetTargetingIsInRange reads whatever value was stored last; before any entry point has
        /// run it holds its default of zero.
        /// </summary>
        private float maxRange;

        /// <summary>
        /// Adds both side-line assets to the base TargetAssets collection, right before left, and
        /// only then passes that collection to the filigrees, so the side lines are already in it.
        /// </summary>
        protected override void InitElement()
        {
            TargetAssets.Add(coneRightAsset);
            TargetAssets.Add(coneLeftAsset);
            radialFiligrees.AddAssets(TargetAssets);
        }

        protected override void GenerateAbilityMeshes(TargetElementInfo targetElementInfo)
        {
            // Must run before GenerateTargetingAssets, which reads maxRange to size the filigrees
            // and to place the side lines.
            maxRange = CurrentRangeMode == RangeMode.Cone
                ? targetElementInfo.targetingInfo.GetRangeRo().GetMaxRange().ToFloat()
                : targetElementInfo.maxAbilityDistance;
            GenerateTargetingAssets(targetElementInfo.abilityId, targetElementInfo.targetingInfo);
        }
        
        public override void UpdateAbility(TargetElementInfo targetElementInfo)
        {
            maxRange = CurrentRangeMode == RangeMode.Cone
                ? targetElementInfo.targetingInfo.GetRangeRo().GetMaxRange().ToFloat()
                : targetElementInfo.maxAbilityDistance;
            // Turns the indicator's forward axis along toTargetPosDir, using world up as the up
            // reference, and then moves it to the origin.
            var rotation = Quaternion.LookRotation(targetElementInfo.toTargetPosDir, Vector3.up);
            SetFxRotation(rotation);
            SetFxPosition(targetElementInfo.positionOrigin);
            // Re-applies the current IsInRange value with forceUpdate, so the filigrees receive
            // the newly computed maxRange even when the in-range state itself has not changed.
            SetTargetingIsInRange(IsInRange, true);
        }
        
        public override void SetTargetingIsInRange(bool setIsInRange, bool forceUpdate = false)
        {
            // Without forceUpdate an unchanged state does nothing, so repeated calls with the same
            // value skip the asset updates and UpdateCombatCenter.
            if (!forceUpdate && setIsInRange == IsInRange)
            {
                return;
            }
            base.SetTargetingIsInRange(setIsInRange, forceUpdate);
            radialFiligrees.SetInRange(setIsInRange, maxRange);
            coneLeftAsset.SetInRange(setIsInRange);
            coneRightAsset.SetInRange(setIsInRange);
            UpdateCombatCenter();
        }

        public override void SetActive(bool setIsActive)
        {
            gameObject.SetActive(setIsActive);
        }

        private void GenerateTargetingAssets(string abilityId, TargetInfo.IReadonly targetingInfo)
        {
            var width = targetingInfo.GetWidth().ToFloat();
            var halfWidth = width / 2;
            var minRange = targetingInfo.GetRangeRo().GetMinRange().ToFloat();
            var length = maxRange - minRange;
            // Width is a cone angle in degrees. A value approximately equal to 360 is a full
            // circle, which has no edges and so gets no side lines.
            var fullWidth = Mathf.Approximately(width, 360f);
            radialFiligrees.CreateRadialFiligrees(abilityId, width, minRange, maxRange);
            
            if (!fullWidth)
            {
                // Left Mesh
                var leftMesh = new Mesh();
                // Each side line is shortened by coneSideOffset and centred so that its far end
                // lands exactly at maxRange. For example, minRange 2, maxRange 10 and offset 1
                // give length 8 and side length 7, centred at 10 - 3.5 = 6.5, so the line spans 3
                // to 10.
                var coneSideLength = length - coneSideOffset;
                ProceduralMeshUtils.CreatePlane(leftMesh, -lineWidth, coneSideLength, 1, 1, new Vector2(0, maxRange - coneSideLength / 2));
                coneLeftAsset.SetMesh(leftMesh, abilityId);
                
                // Right Mesh
                var rightMesh = new Mesh();
                ProceduralMeshUtils.CreatePlane(rightMesh, -lineWidth, coneSideLength, 1, 1, new Vector2(0, maxRange - coneSideLength / 2));
                coneRightAsset.SetMesh(rightMesh, abilityId);

                // Both lines start along local forward and are yawed about Y by plus and minus
                // half the cone angle; a 90 degree cone puts them at +45 and -45.
                coneLeftAsset.transform.localRotation = Quaternion.Euler(0f,  halfWidth, 0f);
                coneRightAsset.transform.localRotation = Quaternion.Euler(0f,  -halfWidth, 0f);
            }
        }
        
        protected override void SetInitialPositionsAndRotations(TargetElementInfo targetElementInfo)
        {
            var fullWidth = Mathf.Approximately(targetElementInfo.targetingInfo.GetWidth().ToFloat(), 360f);
            maxRange = CurrentRangeMode == RangeMode.Cone
                ? targetElementInfo.targetingInfo.GetRangeRo().GetMaxRange().ToFloat()
                : targetElementInfo.maxAbilityDistance;
            // Rotating forward onto itself gives the identity rotation, so the filigrees start
            // unrotated in local space.
            var rotation = Quaternion.FromToRotation(Vector3.forward, Vector3.forward);
            radialFiligrees.SetInitialRadialFiligreeRotations(rotation, maxRange);
            radialFiligrees.SetInitialRadialFiligreePositions(Vector3.forward, maxRange);
            radialFiligrees.UpdateFiligreeVisibility(targetElementInfo.targetingInfo.GetWidth().ToFloat());
            // Matches GenerateTargetingAssets: a full circle hides both side lines, while a
            // partial cone shows them again and re-applies their half-angle yaw.
            if (!fullWidth)
            {
                coneLeftAsset.gameObject.SetActive(true);
                coneRightAsset.gameObject.SetActive(true);
                var halfWidth = targetElementInfo.targetingInfo.GetWidth().ToFloat() / 2;
                coneLeftAsset.transform.localRotation = Quaternion.Euler(0f, halfWidth, 0f);
                coneRightAsset.transform.localRotation = Quaternion.Euler(0f, -halfWidth, 0f);
            }
            else
            {
                coneLeftAsset.gameObject.SetActive(false);
                coneRightAsset.gameObject.SetActive(false);
            }
        }
    }
}
