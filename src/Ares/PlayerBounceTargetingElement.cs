/*
 * Draws the aiming preview for a bounce ability: a stretched outline and side lines from the
 * caster toward the first target that resolves to a unit, a filigree near the far end, an optional
 * ring at the destination for a secondary effect, and a segment between each pair of consecutive
 * target units. UpdateTargetParameters writes direction, destination and distance into the shared
 * TargetElementInfo, and UpdateAbility reads those fields to rotate and size the meshes, so it
 * relies on them being current. Meshes are built once in GenerateTargetingAssets and resized on
 * each update with AdjustSize. The in-range flag is cached locally and pushed to every asset.
 */
using System.Collections.Generic;
using UnityEngine;
using FixedPointy;
using LansaLix.FxUtils;

namespace LansaLix.Ares
{
    /// <summary>
    /// Handles the targeting element for player bounce abilities.
    /// Manages visual feedback for targeting, including outlines, lines, and bounce targets.
    /// </summary>
    public class PlayerBounceTargetingElement : TargetingElement
    {
        #region Serialized Fields
        /// <summary>
        /// Distance the end filigree sits back from the far end of the outline; it also shortens
        /// the side lines.
        /// </summary>
        [SerializeField] private float filigreeOffset = 0.5f;
        [SerializeField] private Vector2 filigreeSize = new Vector2(0.5f, 0.5f);
        /// <summary>
        /// Gap between the origin and the point where the outline and side lines begin.
        /// </summary>
        [SerializeField] private float startOffset = 0.5f;
        /// <summary>
        /// Minimum outline length, so a target right next to the caster still leaves a visible
        /// shape.
        /// </summary>
        [SerializeField] private float forcedVisibleLength = 0.5f;
        [SerializeField] private float lineWidth = 0.05f;
        /// <summary>
        /// Extra length taken off the side lines on top of filigreeOffset.
        /// </summary>
        [SerializeField] private float arrowLineOffset = 0.5f;
        [SerializeField, AssertNotNull] private TargetAsset outlineAsset;
        [SerializeField, AssertNotNull] private TextureSlicedMesh slicedOutlineMesh;
        [SerializeField, AssertNotNull] private TargetAsset lineAsset;
        [SerializeField, AssertNotNull] private TextureSlicedMesh slicedLineMesh;
        [SerializeField, AssertNotNull] private TargetAsset filigreeAsset;
        [SerializeField, AssertNotNull] private RadialFiligrees secondaryTargetAsset;
        [SerializeField, AssertNotNull] private Transform secondaryTargetParent;
        /// <summary>
        /// Moved to the origin plus startOffset along the aim and turned to face the aim on each
        /// update.
        /// </summary>
        [SerializeField] private Transform lineParent;
        /// <summary>
        /// Segments used in order, one per hop: a chain of n target handles draws into the first n
        /// - 1 entries.
        /// </summary>
        [SerializeField] private List<BounceTarget> bounceTargetAssets = new List<BounceTarget>();
        #endregion

        #region Private Fields
        /// <summary>
        /// Last applied in-range state; SetTargetingIsInRange compares against it to skip repeat
        /// work unless forced.
        /// </summary>
        private bool isInRange;
        /// <summary>
        /// Radius of the destination ring, half the secondary ability's width; set when meshes are
        /// built and passed to the ring in UpdateTargetParameters.
        /// </summary>
        private float secondaryTargetRange;
        /// <summary>
        /// Handles from the last chain rebuild, compared with the incoming collection so an
        /// unchanged chain is not redrawn.
        /// </summary>
        private List<EntityHandle> bounceTargetHandles = new List<EntityHandle>();
        #endregion

        #region Initialization

        /// <summary>
        /// Registers every visual piece in the base TargetAssets list, including the pieces owned
        /// by the secondary ring and by each bounce segment, so base-class handling covers all of
        /// them.
        /// </summary>
        protected override void InitElement()
        {
            TargetAssets.Add(outlineAsset);
            TargetAssets.Add(lineAsset);
            TargetAssets.Add(filigreeAsset);
            secondaryTargetAsset.AddAssets(TargetAssets);
            foreach (var bounceTarget in bounceTargetAssets)
            {
                bounceTarget.AddAssets(TargetAssets);
            }
        }

        /// <summary>
        /// Generates the meshes needed for the ability's targeting.
        /// </summary>
        protected override void GenerateAbilityMeshes(TargetElementInfo targetElementInfo)
        {
            GenerateTargetingAssets(targetElementInfo, targetElementInfo.abilityId);
        }

        /// <summary>
        /// Resolves where the preview points. When the targeting system reports targets, the first
        /// one with a world unit sets the direction and a destination stopped at its edge;
        /// otherwise the ref destination is pushed out to max range. Nothing happens when there is
        /// no targeting info.
        /// </summary>
        public override void UpdateTargetParameters(EntityHandle ownerEntityHandle, VisualEffectsSystem.Components comps, TargetElementInfo targetElementInfo, ref Vector3 targetingDestination)
        {
            if (targetElementInfo.targetingInfo != null)
            {
                var targetHandles = comps.targetingSystemRo.GetTargetUnitHandles();

                // The system will always default to 0 if we do not have a valid target. This can change based on some more custom logic. For now we get the angle from the target so lets get the target pos first.
                TargetSelector.FindTargetPosition(ownerEntityHandle, targetElementInfo.targetingInfo, targetElementInfo.pointerPos.ToFixVec2(), comps.worldStateRo, comps.worldBoardDbRo, comps.totemDbRo);

                // Reset on every call so an empty target list reads as out of range.
                targetElementInfo.isInRange = false;

                if (targetHandles.Count > 0)
                {
                    // Set before the loop, so the flag stays true even if no handle resolves to a
                    // world unit.
                    targetElementInfo.isInRange = true;

                    foreach (var targetHandle in targetHandles)
                    {
                        var worldUnit = comps.entitiesSystem.GetWorldUnitController(targetHandle);

                        if (worldUnit != null)
                        {
                            var targetPos = worldUnit.GetEntityWorldPosition().ToVector3();

                            // The y component is zeroed after normalizing to keep the direction on
                            // the ground plane.
                            targetElementInfo.toTargetPosDir = (targetPos - targetElementInfo.positionOrigin).normalized;
                            targetElementInfo.toTargetPosDir.y = 0;

                            float targetRadius = comps.unitCombatDbRo.GetTargetingRadius(targetHandle).ToFloat();

                            // Actual target found. Ability over range will snap back to max range with use of Vector2.ClampMagnitude in targetSelector position but zoom needs to be set to max distance.
                            float targetPosDistance = Mathf.Max((targetElementInfo.positionOrigin - targetPos).magnitude - targetRadius, 0.5f);
                            // Worked example: a target 6 units away with radius 1 gives 5, and a
                            // max range of 4 clamps it to 4. A target 1 away with radius 1 gives
                            // 0, which the line above raises to the 0.5 floor.
                            targetPosDistance = Mathf.Min(targetPosDistance, targetElementInfo.targetingInfo.GetRangeRo().GetMaxRange().ToFloat());

                            // This is the position that we will set the targeting element to instead of the pointer.
                            targetElementInfo.positionDestination = targetElementInfo.positionOrigin + targetElementInfo.toTargetPosDir * targetPosDistance;
                            // Height comes from offsetRoot rather than from the target unit.
                            targetElementInfo.positionDestination.y = offsetRoot.y;
                            targetElementInfo.distanceToTargetPos = (targetElementInfo.positionDestination - targetElementInfo.positionOrigin).magnitude;

                            // The ring at the destination shows only when the ability has a
                            // secondary part; the no-target branch hides it as well.
                            var hasSecondaryTargetingSetup = targetElementInfo.hasSecondaryTargetAbility;
                            secondaryTargetParent.gameObject.SetActive(hasSecondaryTargetingSetup);
                            if (hasSecondaryTargetingSetup)
                            {
                                // Fixed facing that does not depend on the aim direction.
                                var rotation = Quaternion.LookRotation(-Vector3.forward, Vector3.up);
                                secondaryTargetParent.rotation = rotation;
                                secondaryTargetParent.position = targetElementInfo.positionDestination;
                                secondaryTargetAsset.SetInRange(true, secondaryTargetRange);
                            }
                            // Only the first target with a world unit drives the preview.
                            break;
                        }
                    }
                }
                else
                {
                    secondaryTargetParent.gameObject.SetActive(false);

                    float max = targetElementInfo.targetingInfo.GetRangeRo().GetMaxRange().ToFloat();
                    // Starts from localUnitPosition and reuses whatever direction the info already
                    // holds. Example: a max range of 5 puts the destination 5 units out along
                    // toTargetPosDir at ground height.
                    var destination = targetElementInfo.localUnitPosition + targetElementInfo.toTargetPosDir * max;
                    destination.y = 0;
                    // Only this branch writes the ref destination; with a target,
                    // positionDestination on the info is set instead.
                    targetingDestination = destination;
                    targetElementInfo.distanceToTargetPos = (targetingDestination - targetElementInfo.positionOrigin).magnitude;
                }

                SetFxPosition(targetElementInfo.positionOrigin);

                // Same placement as in GenerateTargetingAssets, so the lines begin startOffset
                // ahead of the origin.
                lineParent.position = targetElementInfo.positionOrigin + targetElementInfo.toTargetPosDir * startOffset;

                // Runs in both branches with the current handle list.
                UpdateBounceTargets(comps, targetElementInfo, targetHandles);
            }
        }

        /// <summary>
        /// Updates the Visuals of the targeting element
        /// </summary>
        public override void UpdateAbility(TargetElementInfo targetElementInfo)
        {
            var rotation = Quaternion.LookRotation(targetElementInfo.toTargetPosDir, Vector3.up);
            UpdateRotation(rotation);

            // Set to range first
            SetTargetingIsInRange(targetElementInfo.isInRange, forceUpdate: true);

            // Width is used directly as the outline's world width.
            var width = targetElementInfo.targetingInfo.GetWidth().ToFloat();
            // Example: a distance of 3 with startOffset 0.5 gives 2.5; a distance of 0.6 gives
            // 0.1, which is raised to forcedVisibleLength 0.5.
            var targetLength = Mathf.Max(targetElementInfo.distanceToTargetPos - startOffset, forcedVisibleLength);

            // Set our main mesh size
            if (outlineAsset.SharedMesh != null)
            {
                slicedOutlineMesh.AdjustSize(outlineAsset.SharedMesh, width, targetLength);
            }

            // Set our side lines.
            if (lineAsset.SharedMesh != null)
            {
                // With the defaults and a 2.5 outline the side lines are 2.5 - 0.5 - 0.5 = 1.5;
                // the clamp at 0 keeps short outlines from producing a negative length.
                slicedLineMesh.AdjustSize(lineAsset.SharedMesh, lineWidth, Mathf.Max(targetLength - filigreeOffset - arrowLineOffset, 0));
            }

            // Puts the filigree filigreeOffset short of where the outline ends: a distance of 3
            // gives 2.5, which equals startOffset + targetLength - filigreeOffset. The second term
            // applies the same rule at the forced minimum length: 0.5 + 0.5 - 0.5 = 0.5.
            filigreeAsset.ElementMeshRenderer.transform.position = targetElementInfo.positionOrigin + targetElementInfo.toTargetPosDir * Mathf.Max(targetElementInfo.distanceToTargetPos - filigreeOffset, (forcedVisibleLength + startOffset) - filigreeOffset);
        }

        /// <summary>
        /// Turns the line parent and the filigree to the aim; the secondary ring keeps its own
        /// fixed facing.
        /// </summary>
        private void UpdateRotation(Quaternion rotation)
        {
            lineParent.rotation = rotation;
            filigreeAsset.transform.rotation = rotation;
        }

        /// <summary>
        /// Rebuilds the segments when Equals reports the incoming handles differ from the cached
        /// list. It walks the handles in order, and for each one after the first whose unit and
        /// previous unit both exist, draws segment i from the previous unit to this one at the
        /// destination height. Example: handles A, B, C give A to B in segment 0 and B to C in
        /// segment 1. The segment list needs at least count - 1 entries.
        /// </summary>
        private void UpdateBounceTargets(VisualEffectsSystem.Components comps, TargetElementInfo targetElementInfo, IReadOnlyCollection<EntityHandle> bounceTargets)
        {
            if (!bounceTargets.Equals(bounceTargetHandles))
            {
                // The cache is updated before drawing, so a later call with the same handles can
                // skip the rebuild.
                bounceTargets.ShallowCopyTo(bounceTargetHandles);

                var i = 0;
                // This holds the previous handle; while it is still invalid, the loop is on its
                // first handle.
                var firstTarget = EntityHandle.InvalidEntity;
                var lastWorldUnit = (WorldUnitController)null;
                foreach (var targetHelper in bounceTargets)
                {
                    var worldUnit = comps.entitiesSystem.GetWorldUnitController(targetHelper);

                    if (firstTarget != EntityHandle.InvalidEntity && worldUnit != null && lastWorldUnit != null)
                    {
                        var worldPos = lastWorldUnit.GetEntityWorldPosition().ToVector3();
                        worldPos.y = targetElementInfo.positionDestination.y;

                        var nextWorldPos = worldUnit.GetEntityWorldPosition().ToVector3();
                        nextWorldPos.y = targetElementInfo.positionDestination.y;

                        // Arguments are the current unit's position first, then the previous
                        // unit's.
                        bounceTargetAssets[i].UpdateBounceTarget(nextWorldPos, worldPos);
                        i += 1;
                    }

                    // A missing unit clears lastWorldUnit, so the pair that follows it is skipped
                    // too.
                    lastWorldUnit = worldUnit;
                    firstTarget = targetHelper;
                }

                // Set all missing assets to off.
                for (int j = Mathf.Max(bounceTargets.Count - 1, 0); j < bounceTargetAssets.Count; j++)
                {
                    // Starts at count - 1: with 3 handles, segments 0 and 1 stay and 2 onward are
                    // hidden; with 0 or 1 handle all are hidden.
                    bounceTargetAssets[j].SetElementActive(false);
                }
            }
        }

        /// <summary>
        /// UpdateAbility always forces this call. The secondary ring is not updated here; its state
        /// is set in UpdateTargetParameters.
        /// </summary>
        public override void SetTargetingIsInRange(bool setIsInRange, bool forceUpdate = false)
        {
            if (!forceUpdate && setIsInRange == isInRange)
            {
                return;
            }

            base.SetTargetingIsInRange(setIsInRange, forceUpdate);

            // Cached after the base call, so the early return compares with the last value that
            // was applied.
            isInRange = setIsInRange;
            outlineAsset.SetInRange(isInRange);
            lineAsset.SetInRange(isInRange);
            filigreeAsset.SetInRange(isInRange);

            foreach (var bounceTarget in bounceTargetAssets)
            {
                bounceTarget.SetInRange(isInRange);
            }

            UpdateCombatCenter();
        }

        /// <summary>
        /// Only toggles the GameObject and leaves the in-range state as it was.
        /// </summary>
        public override void SetActive(bool setIsActive)
        {
            gameObject.SetActive(setIsActive);
        }
        #endregion

        #region MESH

        private void GenerateTargetingAssets(TargetElementInfo targetElementInfo, string abilityId)
        {
            // One depth slice and one subdivision; the final sizes come later from AdjustSize in
            // UpdateAbility.
            var subDivisions = 1;
            var depth = 1;

            // main outline
            outlineAsset.SetMesh(slicedOutlineMesh.GenerateMesh(depth, subDivisions), abilityId);

            // lines
            lineAsset.SetMesh(slicedLineMesh.GenerateMesh(depth, subDivisions), abilityId);

            // filigree
            var mesh = new Mesh();
            var row = new Vector2(0, -filigreeSize.y / 2f);
            // The filigree quad is built once here; UpdateAbility only moves it, and
            // UpdateRotation turns it.
            ProceduralMeshUtils.CreatePlane(mesh, -filigreeSize.x, filigreeSize.y, 1, 1, row);
            filigreeAsset.SetMesh(mesh, abilityId);

            lineParent.position = targetElementInfo.positionOrigin + targetElementInfo.toTargetPosDir * startOffset;
            if (targetElementInfo.hasSecondaryTargetAbility)
            {
                // Example: a secondary width of 4 gives a ring radius of 2, drawn over a full 360
                // degrees from radius 0.
                secondaryTargetRange = targetElementInfo.secondaryTargetInfo.GetWidth().ToFloat() / 2f;
                secondaryTargetAsset.CreateRadialFiligrees(abilityId, 360, 0, secondaryTargetRange);
            }
            foreach (var bounceTarget in bounceTargetAssets)
            {
                bounceTarget.GenerateTargetingAssets(abilityId);
            }
            UpdateCombatCenter();
        }

        /// <summary>
        /// Recomputes the same ring radius as GenerateTargetingAssets and lays out the ring pieces
        /// with an identity rotation, since the rotation from forward to forward is none.
        /// </summary>
        protected override void SetInitialPositionsAndRotations(TargetElementInfo targetElementInfo)
        {
            if (targetElementInfo.hasSecondaryTargetAbility)
            {
                secondaryTargetRange = targetElementInfo.secondaryTargetInfo.GetWidth().ToFloat() / 2f;
                var rotation = Quaternion.FromToRotation(Vector3.forward, Vector3.forward);
                secondaryTargetAsset.SetInitialRadialFiligreeRotations(rotation, secondaryTargetRange);
                secondaryTargetAsset.SetInitialRadialFiligreePositions(Vector3.forward, secondaryTargetRange);
            }
        }
        #endregion
    }
}
