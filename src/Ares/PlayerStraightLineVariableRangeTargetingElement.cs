/*
 * Draws a straight-line targeting indicator whose length follows the pointer.
 * UpdateTargetParameters clamps the pointer distance to the ability's range and writes the
 * destination into the shared TargetElementInfo. UpdateAbility then stretches a one-unit outline
 * mesh to that length and moves the arrow filigree to its end. A secondary target gets either a
 * radial filigree ring or a totem aura at the destination, chosen by whether it is a totem aura.
 * Range state is kept in a private flag that is separate from the base IsInRange property.
 */
using FixedPointy;
using LansaLix.Ares.SharedSOs;
using UnityEngine;
using LansaLix.FxUtils;

namespace LansaLix.Ares
{
	public class PlayerStraightLineVariableRangeTargetingElement : TargetingElement
	{
		[SerializeField, AssertNotNull] private TextureSlicedMesh slicedOutlineMesh;
		[SerializeField] private float startOffset = 0.5f;
		/// <summary>
		/// Minimum outline length, so the strip stays visible when the pointer is almost on the
		/// origin.
		/// </summary>
		[SerializeField] private float forcedVisibleLength = 0.5f;

		[SerializeField, AssertNotNull] private TargetAsset outlineAsset;

		[SerializeField, AssertNotNull] private TargetAsset arrowFiligreeAsset;

		[SerializeField] private Vector2 arrowFiligreeSize = new Vector2(0.5f, 0.5f);
		[SerializeField] private float arrowFiligreeOffset = 0.5f;

		[SerializeField, AssertNotNull] private TotemAuraTargetingAsset totemRadialAsset;

		[SerializeField, AssertNotNull] private GameObject primaryTargetParentObject;
		[SerializeField, AssertNotNull] private GameObject secondaryTargetParentObject;
		[SerializeField, AssertNotNull] private GameObject secondaryTotemParentObject;

		[AssertNotNull, SerializeField] private RadialFiligrees secondarySelectionAssets;

		/// <summary>
		/// This element's own range flag, changed only through SetTargetingIsInRange. UpdateAbility
		/// re-applies it rather than reading targetElementInfo.isInRange.
		/// </summary>
		private bool isInRange;
		private float secondaryRange;

		protected override void InitElement()
		{
			TargetAssets.Add(outlineAsset);
			TargetAssets.Add(arrowFiligreeAsset);
			secondarySelectionAssets.AddAssets(TargetAssets);
			totemRadialAsset.AddAssets(TargetAssets);
		}

		protected override void GenerateAbilityMeshes(TargetElementInfo targetElementInfo)
		{
			GenerateTargetingAssets(targetElementInfo, targetElementInfo.abilityId);
		}

		private void SetPositions(TargetElementInfo targetElementInfo)
		{
			SetFxPosition(targetElementInfo.positionOrigin);
			primaryTargetParentObject.transform.position = targetElementInfo.positionOrigin + (targetElementInfo.toTargetPosDir * startOffset);
			secondaryTargetParentObject.transform.position = targetElementInfo.positionDestination;
			secondaryTotemParentObject.transform.position = targetElementInfo.positionDestination;
		}

		public override void UpdateAbility(TargetElementInfo targetElementInfo)
		{
			//	move
			Quaternion lookRotation = Quaternion.LookRotation(targetElementInfo.toTargetPosDir, Vector3.up);

			SetFxRotation(lookRotation);
			SetPositions(targetElementInfo);

			bool hasSecondaryTargetAbility = targetElementInfo.hasSecondaryTargetAbility;
			bool secondaryIsTotemAura = hasSecondaryTargetAbility && targetElementInfo.secondaryTargetInfo.IsTotemAura;
            
			secondaryTargetParentObject.gameObject.SetActive(hasSecondaryTargetAbility && !secondaryIsTotemAura);
			secondaryTotemParentObject.gameObject.SetActive(hasSecondaryTargetAbility && secondaryIsTotemAura);

			// Forced, so the assets refresh on every update using the stored flag.
			SetTargetingIsInRange(isInRange, true);

			var scale = outlineAsset.ElementMeshRenderer.transform.localScale;
			outlineAsset.ElementMeshRenderer.transform.localScale = scale;
			
			
			var width = targetElementInfo.targetingInfo.GetWidth().ToFloat();
			
			// The outline runs from startOffset to the destination. For example, distance 6 and
			// startOffset 0.5 give 5.5. A distance of 0.5 gives 0, which is raised to
			// forcedVisibleLength.
			float outlineLength = Mathf.Max(targetElementInfo.distanceToTargetPos - startOffset, forcedVisibleLength);
			
			// The mesh is resized only when one is already loaded, so an update before any mesh
			// exists leaves the outline as it is.
			if(outlineAsset.SharedMesh != null)
			{
				slicedOutlineMesh.AdjustSize(outlineAsset.SharedMesh, width, outlineLength);
			}
			
			var outlineTransform = outlineAsset.ElementMeshRenderer.transform;
			outlineTransform.position = targetElementInfo.positionOrigin + (targetElementInfo.toTargetPosDir * startOffset);
			// The arrow sits outlineLength units from the origin itself, not from the outline's
			// start at startOffset.
			arrowFiligreeAsset.transform.position = targetElementInfo.positionOrigin + (targetElementInfo.toTargetPosDir * outlineLength);

			transform.rotation = lookRotation;
		}

		public override void UpdateTargetParameters(EntityHandle ownerEntityHandle, VisualEffectsSystem.Components comps, TargetElementInfo targetElementInfo,
			ref Vector3 targetingPositionDestination)
		{
			Range.IReadonly range = targetElementInfo.targetingInfo.GetRangeRo();
			// Without a range, the destination and distance keep their earlier values.
			if (range != null)
			{
				var distanceToTargetPos = (targetElementInfo.positionOrigin - targetElementInfo.pointerPos).magnitude;
				// Clamped between 0.5 and the max range. For example, with max range 6 a pointer
				// 10 units away gives 6, and a pointer 0.2 units away gives 0.5.
				distanceToTargetPos = Mathf.Clamp(distanceToTargetPos, 0.5f, range.GetMaxRange().ToFloat());
				
				// The destination follows toTargetPosDir rather than the pointer position, so only
				// the pointer's distance from the origin is used.
				Vector3 offsetFromOrigin = targetElementInfo.positionOrigin + (targetElementInfo.toTargetPosDir * distanceToTargetPos);
				
				targetElementInfo.positionDestination = offsetFromOrigin;
				targetElementInfo.distanceToTargetPos = distanceToTargetPos;
			}
		}
		
		public override void SetTargetingIsInRange(bool setIsInRange, bool forceUpdate = false)
		{
			if (!forceUpdate && setIsInRange == isInRange)
			{
				return;
			}
			
			base.SetTargetingIsInRange(setIsInRange, forceUpdate);
			isInRange = setIsInRange;

			outlineAsset.SetInRange(isInRange);
			arrowFiligreeAsset.SetInRange(IsInRange);

			secondarySelectionAssets.SetInRange(isInRange, secondaryRange);
			
			UpdateCombatCenter();
		}
        
		public override void SetActive(bool setIsActive)
		{
			gameObject.SetActive(setIsActive);
		}

		private void GenerateTargetingAssets(TargetElementInfo targetElementInfo, string abilityId)
		{
			//	outline
			var targetingInfo = targetElementInfo.targetingInfo;
			// Built one unit long; UpdateAbility resizes it to the live length with AdjustSize on
			// every update.
			int outlineLength = 1;
			var width = targetingInfo.GetWidth().ToFloat();
			Mesh outlineMesh = slicedOutlineMesh.GenerateMesh(width, outlineLength);
			outlineAsset.SetMesh(outlineMesh, abilityId);

			//	filigree
			Mesh filigreeMesh = new Mesh();
			// arrowFiligreeOffset shifts the plane inside its own mesh. Its placement along the
			// line is set on each update in UpdateAbility.
			ProceduralMeshUtils.CreatePlane(filigreeMesh, -arrowFiligreeSize.x, arrowFiligreeSize.y, 1, 1, 
				new Vector2(0, arrowFiligreeOffset));
			arrowFiligreeAsset.SetMesh(filigreeMesh, abilityId);
			
			if (targetElementInfo.hasSecondaryTargetAbility)
			{
				var secondaryIsTotemAura = targetElementInfo.secondaryTargetInfo.IsTotemAura;
				// Half the secondary width becomes the ring radius, which SetTargetingIsInRange
				// also passes on.
				secondaryRange = targetElementInfo.secondaryTargetInfo.GetWidth().ToFloat() / 2;
				if (secondaryIsTotemAura)
				{
					totemRadialAsset.CreateTargetingAssets(abilityId, secondaryRange);
				}
				else
				{
					secondarySelectionAssets.CreateRadialFiligrees(abilityId, 360.0f, 0.0f, secondaryRange);
				}
			}
		}

		protected override void SetInitialPositionsAndRotations(TargetElementInfo targetElementInfo)
		{
			if (targetElementInfo.hasSecondaryTargetAbility)
			{
				secondaryRange = targetElementInfo.secondaryTargetInfo.GetWidth().ToFloat() / 2;
				// Forward-to-forward gives the identity rotation.
				var rotation = Quaternion.FromToRotation(Vector3.forward, Vector3.forward);
				secondarySelectionAssets.SetInitialRadialFiligreeRotations(rotation, secondaryRange);
				secondarySelectionAssets.SetInitialRadialFiligreePositions(Vector3.forward, secondaryRange);
				
				var secondaryIsTotemAura = targetElementInfo.secondaryTargetInfo.IsTotemAura;
				// Shows the totem parent or the filigree parent, never both, depending on the
				// secondary target type.
				secondaryTargetParentObject.gameObject.SetActive(!secondaryIsTotemAura);
				secondaryTotemParentObject.gameObject.SetActive(secondaryIsTotemAura);
			}
			else
			{
				secondaryTargetParentObject.gameObject.SetActive(false);
				secondaryTotemParentObject.gameObject.SetActive(false);	
			}
			
		}

   }
}
