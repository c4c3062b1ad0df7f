/*
 * Draws the aiming indicator for a bouncing (spread) ability. Like a skillshot, it has a stretched
 * outline, an inner line and an end filigree. It adds a radial ring at the aim destination when
 * there is a secondary target, and a chain of BounceTarget pieces linking the units the ability
 * would jump between. UpdateTargetParameters fills TargetElementInfo, places the root and line
 * parent, and rebuilds the chain when the target handles change. UpdateAbility then rotates and
 * resizes the meshes from those stored values.
 */
using UnityEngine;
using FixedPointy;
using System.Collections.Generic;

namespace LansaLix.Ares
{
    public class PlayerSpreadTargetingElement : TargetingElement
    {
        [SerializeField]
        [AssertNotNull]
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
        [SerializeField]
        [AssertNotNull]
        private RadialFiligrees secondaryTargetAsset;
        [SerializeField]
        [AssertNotNull]
        private Transform secondaryTargetParent;
        /// <summary>
        /// Placed startOffset ahead of the origin and rotated toward the aim; the root transform
        /// itself is only positioned, not rotated.
        /// </summary>
        [SerializeField]
        private Transform lineParent;
        /// <summary>
        /// Pool of link visuals for the bounce chain; its count caps how many links can be drawn.
        /// </summary>
        [SerializeField] 
        private List<BounceTarget> bounceTargetAssets = new List<BounceTarget>();

        [SerializeField] private float filigreeOffset = 0.5f;
        [SerializeField] private Vector2 filigreeSize = new Vector2(0.5f, 0.5f);
        [SerializeField] private float startOffset = .5f;
        [SerializeField] private float forcedVisibleLength = 0.5f;
        [SerializeField] private float lineWidth = 0.05f;
        [SerializeField] private float arrowLineOffset = .5f;

        /// <summary>
        /// Copy of the last target handle collection; the chain is rebuilt only when the incoming
        /// collection differs from it.
        /// </summary>
        private List<EntityHandle> bounceTargetHandles = new List<EntityHandle>();
        private bool isInRange;
        /// <summary>
        /// Half the secondary ability's width, used as the radius of the radial ring.
        /// </summary>
        private float secondaryTargetRange;

        /// <summary>
        /// Registers the outline, line, filigree, the ring's pieces and each bounce link's pieces
        /// with the base TargetAssets list.
        /// </summary>
        protected override void InitElement()
        {
            TargetAssets.Add(outlineAsset);
            TargetAssets.Add(lineAsset);
            TargetAssets.Add(filigreeAsset);
            secondaryTargetAsset.AddAssets(TargetAssets);
            foreach (var asset in bounceTargetAssets)
            {
                asset.AddAssets(TargetAssets);
            }
        }

        protected override void GenerateAbilityMeshes(TargetElementInfo targetElementInfo)
        {
            GenerateTargetingAssets(targetElementInfo, targetElementInfo.abilityId);
        }
        
        /// <summary>
        /// Does nothing without targeting info. With target units, it aims at the first unit that
        /// has a world unit controller. With none, it hides the ring and extends the aim to full
        /// max range. Both cases then place the root and line parent and refresh the bounce chain.
        /// </summary>
        public override void UpdateTargetParameters(EntityHandle ownerEntityHandle, VisualEffectsSystem.Components comps, TargetElementInfo targetElementInfo, ref Vector3 targetingDestination)
        {
            if (targetElementInfo.targetingInfo != null)
            {
                var targetUnitHandles = comps.targetingSystemRo.GetTargetUnitHandles();
                var target = TargetSelector.FindTargetPosition(ownerEntityHandle, targetElementInfo.targetingInfo, targetElementInfo.pointerPos.ToFixVec2(), comps.worldStateRo,
                    comps.worldBoardDbRo, 
                    comps.totemDbRo);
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
                            var targetingRadius = comps.unitCombatDbRo.GetTargetingRadius(unitHandle).ToFloat();
                            // The aim stops at the target's edge, with a floor of 0.5, and is
                            // capped at max range. Example: distance 5 and radius 1 give 4; a max
                            // range of 3 cuts it to 3.
                            var distance = Mathf.Max((targetElementInfo.positionOrigin - unitPosition).magnitude - targetingRadius, 0.5f);
                            distance = Mathf.Min(
                                distance,
                                targetElementInfo.targetingInfo.GetRangeRo().GetMaxRange().ToFloat());

                            targetElementInfo.positionDestination = targetElementInfo.positionOrigin +
                                                                     targetElementInfo.toTargetPosDir * distance;
                            // The destination height comes from offsetRoot, not from the unit.
                            targetElementInfo.positionDestination.y = offsetRoot.y;
                            targetElementInfo.distanceToTargetPos = (targetElementInfo.positionDestination - targetElementInfo.positionOrigin).magnitude;
                            // The ring at the destination is shown only when a secondary ability
                            // exists.
                            var showTarget = targetElementInfo.hasSecondaryTargetAbility;
                            secondaryTargetParent.gameObject.SetActive(showTarget);
                            if (showTarget)
                            {
                                var targetObjectRotation = Quaternion.LookRotation(-Vector3.forward, Vector3.up);
                                secondaryTargetParent.rotation = targetObjectRotation;
                                secondaryTargetParent.position = targetElementInfo.positionDestination;
                                secondaryTargetAsset.SetInRange(true, secondaryTargetRange);
                            }

                            // Only the first unit with a controller is used.
                            break;
                        }
                    }
                }
                else
                {
                    secondaryTargetParent.gameObject.SetActive(false);

                    var lineLength = targetElementInfo.targetingInfo.GetRangeRo().GetMaxRange().ToFloat();

                    // The end point is measured from localUnitPosition, while the distance below
                    // is measured from positionOrigin.
                    var endPosition = targetElementInfo.localUnitPosition +
                                       targetElementInfo.toTargetPosDir * lineLength;
                    endPosition.y = 0f;
                    targetingDestination = endPosition;
                    targetElementInfo.distanceToTargetPos = (targetingDestination - targetElementInfo.positionOrigin).magnitude;
                }
                
                // Runs in both branches, so the root and line parent follow the current origin and
                // direction every update.
                SetFxPosition(targetElementInfo.positionOrigin);
                lineParent.position = targetElementInfo.positionOrigin + targetElementInfo.toTargetPosDir * startOffset;
                // The chain is refreshed from the same handle collection that chose the aim
                // target.
                UpdateBounceTargets(comps, targetElementInfo, targetUnitHandles);
            }
        }

        /// <summary>
        /// Rotates only the line parent and the filigree, then resizes the outline and inner line
        /// and places the filigree from the stored distance.
        /// </summary>
        public override void UpdateAbility(TargetElementInfo targetElementInfo)
        {
            var rotation = Quaternion.LookRotation(targetElementInfo.toTargetPosDir, Vector3.up);
            UpdateRotation(rotation);
            SetTargetingIsInRange(targetElementInfo.isInRange, true);
            
            // This local hides the serialized lineWidth field; the outline uses the ability's
            // width and the inner line uses this.lineWidth.
            var lineWidth = targetElementInfo.targetingInfo.GetWidth().ToFloat();
            var visibleLength = Mathf.Max(targetElementInfo.distanceToTargetPos - startOffset, forcedVisibleLength);
            if (outlineAsset.SharedMesh != null)
            {
                slicedOutlineMesh.AdjustSize(outlineAsset.SharedMesh, lineWidth, visibleLength);
            }

            if (lineAsset.SharedMesh != null)
            {
                slicedLineMesh.AdjustSize(lineAsset.SharedMesh, this.lineWidth, Mathf.Max(visibleLength - filigreeOffset - arrowLineOffset, 0.0f));
            }
            
            // Puts the filigree at max(distance - filigreeOffset, forcedVisibleLength +
            // startOffset - filigreeOffset) from the origin. With defaults, a distance of 3 gives
            // 2.5.
            filigreeAsset.ElementMeshRenderer.transform.position = targetElementInfo.positionOrigin + targetElementInfo.toTargetPosDir * Mathf.Max(targetElementInfo.distanceToTargetPos - filigreeOffset, forcedVisibleLength + startOffset - filigreeOffset);
        }

        private void UpdateRotation(Quaternion rotation)
        {
            lineParent.rotation = rotation;
            filigreeAsset.transform.rotation = rotation;
        }
        
        /// <summary>
        /// Walks outward from the first target, one hop per bounce. Each unit found is matched to
        /// the next BounceTarget visual, and links left unused are hidden. Example: with 2 bounces
        /// and 3 links, if the first hop finds A and B and the second hop from A finds C, all three
        /// links are filled and the method returns.
        /// </summary>
        private void UpdateBounceTargets(VisualEffectsSystem.Components comps, TargetElementInfo targetElementInfo, IReadOnlyCollection<EntityHandle> bounceTargets)
        {
            // The cache is refreshed before the walk, so the same collection is not walked again
            // on later calls.
            if (!bounceTargets.Equals(bounceTargetHandles))
            {
                bounceTargets.ShallowCopyTo(bounceTargetHandles);

                var currentElementIndex = 0;
                var searchSource = EntityHandle.InvalidEntity;
                var numBounces = targetElementInfo.targetingInfo.NumBounces;
               
                // The pooled collections go back to their pools when these using scopes end,
                // including on the early return below.
                using var unitPositionHandles = GenericPools.GetList(out List<EntityHandle> unitsToCheck);
                using (GenericPools.GetHashSet(out HashSet<EntityHandle> alreadyBounced, null))
                using (GenericPools.GetHashSet(out HashSet<EntityHandle> bounceTargetsForCurrentList, null))
                using (GenericPools.GetHashSet(out HashSet<EntityHandle> currentlyChecked, null))
                {
                // Only the first handle seeds the walk, as both already bounced and the first
                // frontier.
                foreach (var playerTargetUnit in bounceTargets)
                {
                    alreadyBounced.Add(playerTargetUnit);
                    currentlyChecked.Add(playerTargetUnit);
                    searchSource = playerTargetUnit;
                    break;
                }

                // With no handles, no links are filled and the loop at the end hides all of them.
                if (searchSource != EntityHandle.InvalidEntity)
                {
                    for (var i = 0; i < numBounces; i++)
                    {
                        // currentlyChecked is the frontier for this hop; each unit in it is a
                        // bounce source.
                        foreach (var bounceTarget in currentlyChecked)
                        {
                            searchSource = bounceTarget;
                            // Fills bounceTargetsForCurrentList with the next targets from this
                            // source, with alreadyBounced passed in.
                            TargetSelector.GetSpreadTargetHandles(targetElementInfo.localPlayerEntityHandle,
                                bounceTarget, 
                                targetElementInfo.targetingInfo,
                                alreadyBounced, bounceTargetsForCurrentList, comps.worldStateRo);
                            foreach (var bounceTargetHandle in bounceTargetsForCurrentList)
                            {
                                // Each link runs from the found unit to its source unit, and both
                                // ends are set to the destination height.
                                var targetPos = comps.worldBoardDbRo.GetEntityPosition(searchSource).FixVec2ToVector3();
                                targetPos.y = targetElementInfo.positionDestination.y;
                                var originPos = comps.worldBoardDbRo.GetEntityPosition(bounceTargetHandle).FixVec2ToVector3();
                                originPos.y = targetElementInfo.positionDestination.y;
                                bounceTargetAssets[currentElementIndex].UpdateBounceTarget(originPos, targetPos);
                                currentElementIndex++;
                                // Stops once every link visual is used; skipping the hide loop is
                                // harmless then, because no link is left unused.
                                if (currentElementIndex >= bounceTargetAssets.Count)
                                {
                                    return;
                                }
                            }

                            // Found units are collected apart from currentlyChecked, because that
                            // set is being enumerated, and changing a HashSet during foreach
                            // throws.
                            unitsToCheck.AddRange(bounceTargetsForCurrentList);
                            bounceTargetsForCurrentList.Clear();
                        }

                        // The units found in this hop become the frontier for the next hop.
                        currentlyChecked.Clear();
                        foreach (var t in unitsToCheck)
                        {
                            currentlyChecked.Add(t);
                        }

                        unitsToCheck.Clear();
                    }
                }
                }
                
                // Hides the links not filled in this walk, for example links 1 and 2 when only one
                // link was found.
                for (var i = currentElementIndex; i < bounceTargetAssets.Count; i++)
                {
                    bounceTargetAssets[i].SetElementActive(false);
                }
            }
        }
        
        /// <summary>
        /// Like the base update, but also pushes the in-range state to every bounce link.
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
            foreach (var bounceTargetAsset in bounceTargetAssets)
            {
                bounceTargetAsset.SetInRange(isInRange);
            }
            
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
        /// Builds the meshes for the given ability, places the line parent and, if there is a
        /// secondary ability, sizes the ring. Each bounce link builds its own assets.
        /// </summary>
        private void GenerateTargetingAssets(TargetElementInfo targetElementInfo, string abilityId)
        {
            var sliceAmount = 1;
            var depthSliceAmount = 1;
            outlineAsset.SetMesh(slicedOutlineMesh.GenerateMesh(depthSliceAmount, sliceAmount), abilityId);
            lineAsset.SetMesh(slicedLineMesh.GenerateMesh(depthSliceAmount, sliceAmount), abilityId);
            var filigreeMesh = new Mesh();
            FxUtils.ProceduralMeshUtils.CreatePlane(filigreeMesh, -filigreeSize.x, filigreeSize.y, 1, 1, new Vector2(0.0f, -filigreeSize.y / 2f));
             filigreeAsset.SetMesh(filigreeMesh, abilityId);
             // Sets the line parent's starting position before the first UpdateTargetParameters
             // call.
             lineParent.position = targetElementInfo.positionOrigin + targetElementInfo.toTargetPosDir * startOffset;
             
             if (targetElementInfo.hasSecondaryTargetAbility)
             {
                 // The ring radius is half the secondary ability's width; for example, a width of
                 // 4 gives 2.
                 secondaryTargetRange = targetElementInfo.secondaryTargetInfo.GetWidth().ToFloat() / 2.0f;
                 secondaryTargetAsset.CreateRadialFiligrees(abilityId, 360.0f, 0.0f, secondaryTargetRange);
             }

             foreach (var asset in bounceTargetAssets)
             {
                 asset.GenerateTargetingAssets(abilityId);
             }
             
             UpdateCombatCenter();
        }
        
        /// <summary>
        /// Sets the ring radius and the starting rotation and position of its filigrees, but only
        /// for abilities that have a secondary target.
        /// </summary>
        protected override void SetInitialPositionsAndRotations(TargetElementInfo targetElementInfo)
        {
            if (targetElementInfo.hasSecondaryTargetAbility)
            {
                secondaryTargetRange = targetElementInfo.secondaryTargetInfo.GetWidth().ToFloat() / 2.0f;
                // Rotating forward onto itself yields the identity rotation.
                var rotation = Quaternion.FromToRotation(Vector3.forward, Vector3.forward);
                secondaryTargetAsset.SetInitialRadialFiligreeRotations(rotation, secondaryTargetRange);
                secondaryTargetAsset.SetInitialRadialFiligreePositions(Vector3.forward, secondaryTargetRange);
            }
        }
    }
}
