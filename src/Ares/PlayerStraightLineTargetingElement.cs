/*
 * Draws a fixed-length straight-line targeting indicator: an outline strip and an end filigree,
 * plus either a radial filigree ring or a totem aura at the far end when the ability has a
 * secondary target. Meshes are built once per ability in GenerateAbilityMeshes, which also stores
 * maxRange. UpdateAbility then recomputes the far point from that stored range, orients the effect
 * along the aim direction, and toggles which secondary visual is shown. Derived distances are
 * written back into the shared TargetElementInfo, so positions read later in the same call see the
 * new endpoint.
 */
using FixedPointy;
using LansaLix.Ares.SharedSOs;
using UnityEngine;
using LansaLix.FxUtils;

namespace LansaLix.Ares
{
	public class PlayerStraightLineTargetingElement : TargetingElement
	{
		[SerializeField, AssertNotNull] private TargetAsset outlineAsset;
		[AssertNotNull, SerializeField] private TextureSlicedMesh slicedOutlineMesh;
		[SerializeField] private float startOffset = 0.5f;

		[SerializeField] private float filigreeOffset = 1f;
		[SerializeField] private Vector2 filigreeSize = new Vector2(0.5f, 0.5f);

		[SerializeField, AssertNotNull] private TargetAsset filigreeAsset;

		[SerializeField, AssertNotNull] private TotemAuraTargetingAsset totemRadialAsset;

		[SerializeField, AssertNotNull] private GameObject primaryTargetParentObject;
		[SerializeField, AssertNotNull] private GameObject secondaryTargetParentObject;
		[SerializeField, AssertNotNull] private GameObject secondaryTotemParentObject;

		[AssertNotNull, SerializeField] private RadialFiligrees secondarySelectionAssets;

		/// <summary>
		/// Radius of the secondary ring, half the secondary target's width. It is passed to the
		/// radial filigrees whenever the range state is refreshed.
		/// </summary>
		private float secondaryRange;
		private float maxRange;

		protected override void InitElement()
		{
			TargetAssets.Add(outlineAsset);
			TargetAssets.Add(filigreeAsset);
			secondarySelectionAssets.AddAssets(TargetAssets);
			totemRadialAsset.AddAssets(TargetAssets);
		}
		
        protected override void GenerateAbilityMeshes(TargetElementInfo targetElementInfo)
        {
	        // In StraightLine mode the length comes from the ability's own max range; otherwise it
	        // comes from the caller-supplied maxAbilityDistance. UpdateAbility reuses this stored
	        // value.
	        maxRange = CurrentRangeMode == RangeMode.StraightLine ? targetElementInfo.targetingInfo.GetRangeRo().GetMaxRange().ToFloat() : targetElementInfo.maxAbilityDistance;
	        GenerateTargetingAssets(targetElementInfo, targetElementInfo.abilityId);
        }

		private void SetPositions(TargetElementInfo targetElementInfo)
		{
			SetFxPosition(targetElementInfo.positionOrigin);
			// Primary visuals start startOffset units out from the origin along the aim direction,
			// so the strip does not begin at the origin itself.
			primaryTargetParentObject.transform.position = targetElementInfo.positionOrigin + (targetElementInfo.toTargetPosDir * startOffset);
			secondaryTargetParentObject.transform.position = targetElementInfo.positionDestination;
			secondaryTotemParentObject.transform.position = targetElementInfo.positionDestination;
		}
        
        public override void UpdateAbility(TargetElementInfo targetElementInfo)
        {
	        CalculateDistances(targetElementInfo);
	        Quaternion lookRotation = Quaternion.LookRotation(targetElementInfo.toTargetPosDir, Vector3.up);

	        SetFxRotation(lookRotation);
	        SetPositions(targetElementInfo);
	        // Forced, so the assets and combat center refresh on every update even when the range
	        // flag is unchanged.
	        SetTargetingIsInRange(IsInRange, true);
            
	        bool hasSecondaryTargetAbility = targetElementInfo.hasSecondaryTargetAbility;
	        bool secondaryIsTotemAura = hasSecondaryTargetAbility && targetElementInfo.secondaryTargetInfo.IsTotemAura;
            
	        // When there is a secondary target, exactly one of the two secondary parents is shown,
	        // chosen by whether it is a totem aura. Without a secondary target, both are hidden.
	        secondaryTargetParentObject.gameObject.SetActive(hasSecondaryTargetAbility && !secondaryIsTotemAura);
	        secondaryTotemParentObject.gameObject.SetActive(hasSecondaryTargetAbility && secondaryIsTotemAura);
        }
        
        public override void SetTargetingIsInRange(bool setIsInRange, bool forceUpdate = false)
        {
	        // Skips the asset refresh when the flag is unchanged, unless the caller forces it.
	        if (!forceUpdate && setIsInRange == IsInRange)
	        {
		        return;
	        }
	        base.SetTargetingIsInRange(setIsInRange, forceUpdate);
	        
	        outlineAsset.SetInRange(IsInRange);
	        filigreeAsset.SetInRange(IsInRange);

	        secondarySelectionAssets.SetInRange(IsInRange, secondaryRange);
	        
	        UpdateCombatCenter();
        }
        
        public override void SetActive(bool setIsActive)
        {
	        gameObject.SetActive(setIsActive);
        }

        private void CalculateDistances(TargetElementInfo targetElementInfo)
        {
	        var minRange = targetElementInfo.targetingInfo.GetRangeRo().GetMinRange().ToFloat();
	        // Length of the line beyond startOffset. For example, maxRange 6, minRange 1 and
	        // startOffset 0.5 give 4.5, and the destination lands 4.5 units from the origin along
	        // toTargetPosDir. Both values are written into the shared info object.
	        var distance = maxRange - minRange - startOffset;
	        targetElementInfo.positionDestination = targetElementInfo.positionOrigin + (targetElementInfo.toTargetPosDir * distance);
	        targetElementInfo.distanceToTargetPos = distance;
        }

		private void GenerateTargetingAssets(TargetElementInfo targetElementInfo, string abilityId)
		{
			CalculateDistances(targetElementInfo);
			
			//	outline
			var width = targetElementInfo.targetingInfo.GetWidth().ToFloat();
			Mesh outlineMesh = slicedOutlineMesh.GenerateMesh(width, targetElementInfo.distanceToTargetPos);
			outlineAsset.SetMesh(outlineMesh, abilityId);
			
			//	filigree
			Mesh filigreeMesh = new Mesh();
			// The last argument offsets the filigree plane to the line length minus
			// filigreeOffset. For example, a 4.5-unit line with offset 1 places it at 3.5.
			ProceduralMeshUtils.CreatePlane(filigreeMesh, -filigreeSize.x, filigreeSize.y, 1, 1, 
				new Vector2(0, targetElementInfo.distanceToTargetPos - filigreeOffset));
			filigreeAsset.SetMesh(filigreeMesh, abilityId);
			
			
			if (targetElementInfo.hasSecondaryTargetAbility)
			{
				var secondaryIsTotemAura = targetElementInfo.secondaryTargetInfo.IsTotemAura;
				// The ring radius is half the secondary width; for example, width 3 gives 1.5.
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
				// Rotating from forward to forward is the identity, so the filigrees start
				// unrotated.
				var rotation = Quaternion.FromToRotation(Vector3.forward, Vector3.forward);
				secondarySelectionAssets.SetInitialRadialFiligreeRotations(rotation, secondaryRange);
				secondarySelectionAssets.SetInitialRadialFiligreePositions(Vector3.forward, secondaryRange);
				
				var secondaryIsTotemAura = targetElementInfo.secondaryTargetInfo.IsTotemAura;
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
