/*
 * Draws the aiming indicator for a straight skillshot. The indicator has an outline stretched to
 * the aim distance, a thinner inner line and a filigree at the end. When the ability has a
 * secondary target it adds one of three markers: a second skillshot outline, a straight-line
 * outline or a radial ring. InitElement registers the assets with the base list and
 * GenerateAbilityMeshes builds their meshes. UpdateTargetParameters writes direction and distances
 * from the current target units into the shared TargetElementInfo, and UpdateAbility turns those
 * values into transforms and mesh sizes.
 */
using UnityEngine;
using FixedPointy;

namespace LansaLix.Ares
{
    public class PlayerSkillshotTargetingElement : TargetingElement
    {
        [AssertNotNull]
        [SerializeField]
        private TargetAsset outlineAsset;
        [AssertNotNull]
        [SerializeField]
        private TextureSlicedMesh slicedOutlineMesh;
        [AssertNotNull]
        [SerializeField]
        private TargetAsset lineAsset;
        [AssertNotNull]
        [SerializeField]
        private TextureSlicedMesh slicedLineMesh;
        [AssertNotNull]
        [SerializeField]
        private TargetAsset filigreeAsset;
        /// <summary>
        /// Ring of filigrees shown around the aim destination when the secondary range mode is
        /// neither skillshot nor straight line; its radius is secondaryTargetRange.
        /// </summary>
        [SerializeField]
        [AssertNotNull]
        private RadialFiligrees secondaryRadialTargetAsset;
        
        /// <summary>
        /// The three secondary parents are toggled so that at most one secondary marker is visible
        /// at a time.
        /// </summary>
        [SerializeField]
        [AssertNotNull]
        private Transform secondaryRadialTargetParent;
        [SerializeField]
        [AssertNotNull]
        private TargetAsset secondarySkillshotOutlineAsset;
        [AssertNotNull]
        [SerializeField]
        private TextureSlicedMesh secondarySkillshotSlicedOutlineMesh;
        [SerializeField]
        [AssertNotNull]
        private Transform secondarySkillshotTargetParent;
        [AssertNotNull]
        [SerializeField] 
        private Transform secondaryStraightLineTargetParent;
        [SerializeField]
        [AssertNotNull]
        private TargetAsset secondaryStraightLineOutlineAsset;
        [AssertNotNull]
        [SerializeField]
        private TextureSlicedMesh secondaryStraightLineSlicedOutlineMesh;
        [AssertNotNull]
        [SerializeField]
        private TargetAsset secondaryStraightLineFiligreeAsset;

        /// <summary>
        /// Distance pulled back from the aim end to place the filigree; it is also subtracted from
        /// the inner line length.
        /// </summary>
        [SerializeField] private float filigreeOffset = 0.5f;
        [SerializeField] private Vector2 filigreeSize = new Vector2(0.5f, 0.5f);
        /// <summary>
        /// Gap between the origin and the start of the indicator; it is subtracted from the visible
        /// length.
        /// </summary>
        [SerializeField] private float startOffset = .5f;
        /// <summary>
        /// Minimum outline length, so the indicator keeps a visible size when the target is very
        /// close.
        /// </summary>
        [SerializeField] private float forcedVisibleLength = 0.5f;
        /// <summary>
        /// Width of the inner line only; the outline takes its width from the ability's targeting
        /// info instead.
        /// </summary>
        [SerializeField] private float lineWidth = 0.05f;
        /// <summary>
        /// Extra amount the inner line is shortened by, on top of filigreeOffset.
        /// </summary>
        [SerializeField] private float arrowLineOffset = .5f;

        /// <summary>
        /// Last in-range state pushed to the assets, so SetTargetingIsInRange can skip unchanged,
        /// unforced calls.
        /// </summary>
        private bool isInRange;
        /// <summary>
        /// Max range of the secondary ability for skillshot and straight-line modes, half its width
        /// for the radial ring; set in GenerateTargetingAssets and SetInitialPositionsAndRotations.
        /// </summary>
        private float secondaryTargetRange;
        
        /// <summary>
        /// Registers the outline, line, filigree and all secondary assets with the base
        /// TargetAssets list; the radial ring adds its own pieces through AddAssets.
        /// </summary>
        protected override void InitElement()
        {
            TargetAssets.Add(outlineAsset);
            TargetAssets.Add(lineAsset);
            TargetAssets.Add(filigreeAsset);
            secondaryRadialTargetAsset.AddAssets(TargetAssets);
            TargetAssets.Add(secondarySkillshotOutlineAsset);
            TargetAssets.Add(secondaryStraightLineOutlineAsset);
            TargetAssets.Add(secondaryStraightLineFiligreeAsset);
        }
        
        /// <summary>
        /// Until this runs, the SharedMesh of each asset is null and UpdateAbility skips resizing
        /// it.
        /// </summary>
        protected override void GenerateAbilityMeshes(TargetElementInfo targetElementInfo)
        {
            GenerateTargetingAssets(targetElementInfo, targetElementInfo.abilityId);
        }
        
        /// <summary>
        /// Does nothing without targeting info. With target units, it aims at the first unit that
        /// has a world unit controller and then stops. With none, it hides the secondary markers
        /// and extends the aim to full max range along the current direction. The results are
        /// stored in targetElementInfo, which UpdateAbility reads.
        /// </summary>
        public override void UpdateTargetParameters(EntityHandle ownerEntityHandle, VisualEffectsSystem.Components comps, TargetElementInfo targetElementInfo, ref Vector3 targetingDestination)
        {
            if (targetElementInfo.targetingInfo != null)
            {
                var targetUnitHandles = comps.targetingSystemRo.GetTargetUnitHandles();
                // Reset first, so an empty target list leaves the indicator out of range.
                targetElementInfo.isInRange = false;
                if (targetUnitHandles.Count > 0)
                {
                    // Set as soon as any handle exists, before it is known whether one of them has
                    // a world unit controller.
                    targetElementInfo.isInRange = true;
                    foreach (var unitHandle in targetUnitHandles)
                    {
                        var worldUnitController = comps.entitiesSystem.GetWorldUnitController(unitHandle);
                        if (worldUnitController != null)
                        {
                            var unitPosition = worldUnitController.GetEntityWorldPosition().ToVector3();
                            targetElementInfo.toTargetPosDir =
                                (unitPosition - targetElementInfo.positionOrigin).normalized;
                            // The vertical part is dropped so the indicator points along the
                            // ground plane.
                            targetElementInfo.toTargetPosDir.y = 0.0f;
                            var targetingRadius = comps.unitCombatDbRo.GetTargetingRadius(unitHandle).ToFloat();
                            // The aim stops at the edge of the target's radius, with a floor of
                            // 0.5, and is then capped at max range. Example: distance 5 and radius
                            // 1 give 4, which a max range of 3 cuts to 3. A unit whose radius
                            // reaches the origin gives 0.5.
                            var distance = Mathf.Max((targetElementInfo.positionOrigin - unitPosition).magnitude - targetingRadius, 0.5f);
                            distance = Mathf.Min(
                                distance,
                                targetElementInfo.targetingInfo.GetRangeRo().GetMaxRange().ToFloat());

                            targetElementInfo.positionDestination = targetElementInfo.positionOrigin +
                                                                     targetElementInfo.toTargetPosDir * distance;
                            // The destination height comes from offsetRoot, not from the unit.
                            targetElementInfo.positionDestination.y = offsetRoot.y;
                            // Recomputed from the clamped destination, so it can differ from the
                            // clamped distance by any height difference between origin and
                            // offsetRoot.
                            targetElementInfo.distanceToTargetPos = (targetElementInfo.positionDestination - targetElementInfo.positionOrigin).magnitude;
                            if (targetElementInfo.hasSecondaryTargetAbility)
                            {
                                UpdateSecondaryTargetParameters(comps, targetElementInfo, unitPosition, targetUnitHandles);
                            }
                            else
                            {
                                // Without a secondary ability, all three secondary markers are
                                // hidden.
                                secondarySkillshotTargetParent.gameObject.SetActive(false);
                                secondaryRadialTargetParent.gameObject.SetActive(false);
                                secondaryStraightLineTargetParent.gameObject.SetActive(false);
                            }

                            // Only the first unit with a controller is used; any later units are
                            // ignored.
                            break;
                        }
                    }
                }
                else
                {
                    secondaryRadialTargetParent.gameObject.SetActive(false);
                    secondarySkillshotTargetParent.gameObject.SetActive(false);
                    secondaryStraightLineTargetParent.gameObject.SetActive(false);

                    // With no target, the line runs the full max range along the last known
                    // direction.
                    var lineLength = targetElementInfo.targetingInfo.GetRangeRo().GetMaxRange().ToFloat();

                    var endPosition = targetElementInfo.positionOrigin +
                                       targetElementInfo.toTargetPosDir * lineLength;
                    endPosition.y = 0f;
                    // The end point is returned to the caller through the ref parameter;
                    // positionDestination is not changed in this branch.
                    targetingDestination = endPosition;
                    targetElementInfo.distanceToTargetPos = (targetingDestination - targetElementInfo.positionOrigin).magnitude;
                }
            }
        }
        
        /// <summary>
        /// Shows the secondary marker that matches the secondary ability's range mode, places it at
        /// the primary destination, and records how far the secondary point lies from that
        /// destination.
        /// </summary>
        private void UpdateSecondaryTargetParameters(VisualEffectsSystem.Components comps, TargetElementInfo targetElementInfo, Vector3 unitPosition, System.Collections.Generic.IReadOnlyCollection<EntityHandle> targetUnits)
        {
            RangeMode rangeMode = targetElementInfo.secondaryTargetInfo.GetRangeMode();

            secondarySkillshotTargetParent.gameObject.SetActive(rangeMode == RangeMode.SecondarySkillshot);
            secondaryStraightLineTargetParent.gameObject.SetActive(rangeMode == RangeMode.SecondaryStraightLine);
            // Exactly one parent is left active, and the radial ring covers every mode other than
            // the two line modes.
            secondaryRadialTargetParent.gameObject.SetActive(rangeMode != RangeMode.SecondarySkillshot && rangeMode != RangeMode.SecondaryStraightLine);
            
            // Only the default (radial) branch uses this rotation.
            var targetObjectRotation = Quaternion.LookRotation(-Vector3.forward, Vector3.up);
            switch (rangeMode)
            {
                case RangeMode.SecondarySkillshot:
                {
                    // The secondary point is searched for starting from the primary target unit's
                    // position.
                    var secondaryTargetPosition = TargetSelector.FindTargetPosition(
                        targetElementInfo.localPlayerEntityHandle,
                        targetElementInfo.secondaryTargetInfo,
                        unitPosition.ToFixVec2(),
                        comps.worldStateRo,
                        comps.worldBoardDbRo,
                        comps.totemDbRo
                    );

                    // Skips the first handle and, if a second target unit exists, uses its board
                    // position instead of the searched one. With a single target, the searched
                    // position is kept.
                    var i = 0;
                    foreach (var targetUnitHandle in targetUnits)
                    {
                        if (i > 0)
                        {
                            secondaryTargetPosition =
                                comps.worldBoardDbRo.GetEntityPosition(targetUnitHandle);
                            break;
                        }

                        i++;
                    }

                    // UpdateAbility uses this length to stretch the secondary outline from the
                    // destination.
                    targetElementInfo.distanceToSecondaryTargetPos =
                        (targetElementInfo.positionDestination -
                         secondaryTargetPosition.FixVec2ToVector3()).magnitude;
                    secondarySkillshotTargetParent.position = targetElementInfo.positionDestination;
                    // The secondary marker is always shown as in range.
                    secondarySkillshotOutlineAsset.SetInRange(true);
                    break;
                }
                case RangeMode.SecondaryStraightLine:
                {
                    // Same search as the skillshot case, but a second target unit does not
                    // override the result.
                    var secondaryTargetPosition = TargetSelector.FindTargetPosition(
                        targetElementInfo.localPlayerEntityHandle,
                        targetElementInfo.secondaryTargetInfo,
                        unitPosition.ToFixVec2(),
                        comps.worldStateRo,
                        comps.worldBoardDbRo,
                        comps.totemDbRo
                    );

                    targetElementInfo.distanceToSecondaryTargetPos =
                        (targetElementInfo.positionDestination - secondaryTargetPosition.FixVec2ToVector3()).magnitude;
                    secondaryStraightLineTargetParent.position = targetElementInfo.positionDestination;
                    secondaryStraightLineOutlineAsset.SetInRange(true);
                    break;
                }
                default:
                    // The ring faces -forward, is centered on the primary destination and uses
                    // secondaryTargetRange as its radius.
                    secondaryRadialTargetParent.rotation = targetObjectRotation;
                    secondaryRadialTargetParent.position = targetElementInfo.positionDestination;
                    secondaryRadialTargetAsset.SetInRange(true, secondaryTargetRange);
                    break;
            }
        }
        
        /// <summary>
        /// Turns the values from UpdateTargetParameters into transforms and mesh sizes. Call it
        /// after that method in the same update, or it uses stale distances.
        /// </summary>
        public override void UpdateAbility(TargetElementInfo targetElementInfo)
        {
            // The whole effect starts startOffset ahead of the origin along the aim direction.
            SetFxPosition(targetElementInfo.positionOrigin +
                           targetElementInfo.toTargetPosDir * startOffset);

            var rotation = Quaternion.LookRotation(targetElementInfo.toTargetPosDir, Vector3.up);
            SetFxRotation(rotation);
            // Forced, so the assets are refreshed every call whatever the cached flag says.
            SetTargetingIsInRange(targetElementInfo.isInRange, true);

            // This local hides the serialized lineWidth field. The outline uses the ability's
            // width, while the inner line below uses this.lineWidth.
            var lineWidth = targetElementInfo.targetingInfo.GetWidth().ToFloat();
            // Example with defaults: a distance of 3 gives 2.5. A distance of 0.7 gives 0.2, which
            // is raised to the forced 0.5.
            var visibleLength = Mathf.Max(targetElementInfo.distanceToTargetPos - startOffset, forcedVisibleLength);
            if (outlineAsset.SharedMesh != null)
            {
                slicedOutlineMesh.AdjustSize(outlineAsset.SharedMesh, lineWidth, visibleLength);
            }

            if (lineAsset.SharedMesh != null)
            {
                // The inner line ends short of the filigree and arrow. With a visible length of
                // 2.5 and default offsets it is 1.5; with 0.5 it clamps to 0.
                slicedLineMesh.AdjustSize(lineAsset.SharedMesh, this.lineWidth, Mathf.Max(visibleLength - filigreeOffset - arrowLineOffset, 0.0f));
            }

            // Puts the filigree at startOffset + visibleLength - filigreeOffset from the origin.
            // With defaults that is max(distance - 0.5, 0.5), for example 2.5 for a distance of 3.
            filigreeAsset.ElementMeshRenderer.transform.position = targetElementInfo.positionOrigin +
                                                                        targetElementInfo.toTargetPosDir *
                                                                        Mathf.Max(targetElementInfo.distanceToTargetPos - filigreeOffset, forcedVisibleLength + startOffset - filigreeOffset);

            if (!targetElementInfo.hasSecondaryTargetAbility)
                return;

            // The radial ring needs no resizing here, because its size was fixed when it was
            // created.
            switch (targetElementInfo.secondaryTargetInfo.GetRangeMode())
            {
                case RangeMode.SecondarySkillshot:
                    if (secondarySkillshotOutlineAsset.SharedMesh != null)
                    {
                        secondarySkillshotSlicedOutlineMesh.AdjustSize(secondarySkillshotOutlineAsset.SharedMesh,
                            targetElementInfo.secondaryTargetInfo.GetWidth().ToFloat(),
                            targetElementInfo.distanceToSecondaryTargetPos);
                    }

                    break;
                case RangeMode.SecondaryStraightLine:
                {
                    if (secondaryStraightLineOutlineAsset.SharedMesh != null)
                    {
                        secondaryStraightLineSlicedOutlineMesh.AdjustSize(
                            secondaryStraightLineOutlineAsset.SharedMesh,
                            targetElementInfo.secondaryTargetInfo.GetWidth().ToFloat(),
                            targetElementInfo.distanceToSecondaryTargetPos);
                    }

                    break;
                }
            }
        }

        /// <summary>
        /// Applies the in-range state to the outline, line and filigree, skipping the work when
        /// nothing changed and no update is forced.
        /// </summary>
        public override void SetTargetingIsInRange(bool setIsInRange, bool forceUpdate = false)
        {
            if (!forceUpdate && setIsInRange == isInRange)
                return;

            base.SetTargetingIsInRange(setIsInRange, forceUpdate);
            isInRange = setIsInRange;
            outlineAsset.SetInRange(isInRange);
            lineAsset.SetInRange(isInRange);
            filigreeAsset.SetInRange(isInRange);
            UpdateCombatCenter();
        }

        /// <summary>
        /// Only toggles this GameObject; the base implementation is not called.
        /// </summary>
        public override void SetActive(bool setIsActive)
        {
            gameObject.SetActive(setIsActive);
        }

        /// <summary>
        /// Builds all meshes for the given ability and sizes the secondary marker that matches its
        /// range mode. It must run before UpdateAbility can resize anything.
        /// </summary>
        private void GenerateTargetingAssets(TargetElementInfo targetElementInfo, string abilityId)
        {
            var sliceAmount = 1;
            var depthSliceAmount = 1;
            outlineAsset.SetMesh(slicedOutlineMesh.GenerateMesh(depthSliceAmount, sliceAmount), abilityId);
            lineAsset.SetMesh(slicedLineMesh.GenerateMesh(depthSliceAmount, sliceAmount), abilityId);
            var filigreeMesh = new Mesh();
            // Builds a single-quad plane from filigreeSize, with the width passed negated and the
            // pivot shifted by half the height.
            FxUtils.ProceduralMeshUtils.CreatePlane(filigreeMesh, -filigreeSize.x, filigreeSize.y, 1, 1, new Vector2(0.0f, -filigreeSize.y / 2f));
             filigreeAsset.SetMesh(filigreeMesh, abilityId);

            if (targetElementInfo.hasSecondaryTargetAbility)
            {
                switch (targetElementInfo.secondaryTargetInfo.GetRangeMode())
                {
                    case RangeMode.SecondarySkillshot:
                        // Line-type secondaries use the secondary ability's max range.
                        secondaryTargetRange =
                            targetElementInfo.secondaryTargetInfo.GetRangeRo().GetMaxRange().ToFloat();
                        secondarySkillshotOutlineAsset.SetMesh(
                            secondarySkillshotSlicedOutlineMesh.GenerateMesh(
                                targetElementInfo.secondaryTargetInfo.GetWidth().ToFloat(), sliceAmount), abilityId);
                        break;
                    case RangeMode.SecondaryStraightLine:
                        secondaryTargetRange =
                            targetElementInfo.secondaryTargetInfo.GetRangeRo().GetMaxRange().ToFloat();
                        secondaryStraightLineOutlineAsset.SetMesh(
                            secondaryStraightLineSlicedOutlineMesh.GenerateMesh(
                                targetElementInfo.secondaryTargetInfo.GetWidth().ToFloat(), sliceAmount), abilityId);
                        break;
                    default:
                        // The radial secondary uses half the width as its radius (a width of 4
                        // gives 2) and builds a full 360-degree ring.
                        secondaryTargetRange = targetElementInfo.secondaryTargetInfo.GetWidth().ToFloat() / 2.0f;
                        secondaryRadialTargetAsset.CreateRadialFiligrees(abilityId, 360.0f, 0.0f,
                            secondaryTargetRange);
                        break;
                }
            }

            UpdateCombatCenter();
        }
        
        /// <summary>
        /// Sets secondaryTargetRange the same way as GenerateTargetingAssets. For the radial ring,
        /// it also sets the starting rotation and position of the filigrees.
        /// </summary>
        protected override void SetInitialPositionsAndRotations(TargetElementInfo targetElementInfo)
        {
            if (targetElementInfo.hasSecondaryTargetAbility)
            {
                var rangeType = targetElementInfo.secondaryTargetInfo.GetRangeMode();
                if (rangeType == RangeMode.SecondarySkillshot ||
                    rangeType == RangeMode.SecondaryStraightLine)
                {
                    secondaryTargetRange = targetElementInfo.secondaryTargetInfo.GetRangeRo().GetMaxRange().ToFloat();
                }
                else
                {
                    secondaryTargetRange = targetElementInfo.secondaryTargetInfo.GetWidth().ToFloat() / 2.0f;
                    // Rotating forward onto itself yields the identity rotation.
                    var rotation = Quaternion.FromToRotation(Vector3.forward, Vector3.forward);
                    secondaryRadialTargetAsset.SetInitialRadialFiligreeRotations(rotation, secondaryTargetRange);
                    // The filigrees start out pushed along forward by the ring radius.
                    secondaryRadialTargetAsset.SetInitialRadialFiligreePositions(Vector3.forward, secondaryTargetRange);
                }
            }
        }
    }
}
