/*
 * Draws a circular indicator around the unit itself: a thin ring, a filled gradient disc and
 * radial filigrees, all sized from the unit's local size scale times sizeMultiplier. The
 * gradient's material is picked by radius band and by whether the ability is in range.
 * UpdateAbility re-centres and re-orients the effect on each update.
 */
using UnityEngine;
using LansaLix.FxUtils;

namespace LansaLix.Ares
{
	public class PlayerTeamTargetingElement : TargetingElement
	{
		[SerializeField] private int segmentFidelity = 5;
		[SerializeField] private float lineWidth = 0.03f;
		
		[SerializeField] private float sizeMultiplier = 1.3f;
		[SerializeField] private float mediumRange = 3f;
		[SerializeField] private float largeRange = 7f;
		
		[SerializeField, AssertNotNull] private TargetingFiligrees targetingFiligrees;

		[AssertNotNull, SerializeField] private TargetAsset ring;
		[AssertNotNull, SerializeField] private TargetAsset gradient;
		
		[AssertNotNull, SerializeField] private Material[] gradientMaterialsActive;
		[AssertNotNull, SerializeField] private Material[] gradientMaterialsInactive;

		private Vector3 unitSizeScale;
		private float maxRange;

		protected override void InitElement()
		{
			foreach (var filigree in targetingFiligrees.Filigrees)
			{
				TargetAssets.Add(filigree.TargetAsset);
			}

			TargetAssets.Add(ring);
			TargetAssets.Add(gradient);
		}

		protected override void GenerateAbilityMeshes(TargetElementInfo targetElementInfo)
		{
			// For example, a local x scale of 2 with multiplier 1.3 gives a radius of 2.6. That
			// radius is stored in maxRange when meshes are generated or positions are initialised.
			unitSizeScale = targetElementInfo.localUnitSizeScale * sizeMultiplier;
			GenerateTargetingAssets(targetElementInfo.abilityId);
		}

		public override void UpdateAbility(TargetElementInfo targetElementInfo)
		{
			unitSizeScale = targetElementInfo.localUnitSizeScale * sizeMultiplier;
			
			SetFxPosition(targetElementInfo.positionOrigin);
			// The direction is negated, so the effect's forward axis points away from the target.
			var dir = -targetElementInfo.toTargetPosDir;
			SetFxRotation(Quaternion.LookRotation(dir, Vector3.up));

			SetTargetingIsInRange(IsInRange, true);
		}
        
		public override void SetTargetingIsInRange(bool setIsInRange, bool forceUpdate = false)
		{

			if (!forceUpdate && setIsInRange == IsInRange)
			{
				return;
			}
			
			base.SetTargetingIsInRange(setIsInRange, forceUpdate);
			
			ring.SetInRange(setIsInRange);
			targetingFiligrees.SetInRange(setIsInRange);
			
			if(gradient != null)
			{
				// Radius bands pick the material: index 2 above largeRange (7), index 1 above
				// mediumRange (3), otherwise index 0. For example, maxRange 2.6 uses index 0. Both
				// arrays need three entries whenever the radius exceeds largeRange.
				int materialIndex = maxRange > largeRange ? 2 : maxRange > mediumRange ? 1 : 0;
				gradient.RendererMaterial.Material = setIsInRange ? gradientMaterialsActive[materialIndex] : gradientMaterialsInactive[materialIndex];
			}
			
			UpdateCombatCenter();
		}
        
		public override void SetActive(bool setIsActive)
		{
			gameObject.SetActive(setIsActive);
		}

		protected override void SetInitialPositionsAndRotations(TargetElementInfo targetElementInfo)
		{
			unitSizeScale = targetElementInfo.localUnitSizeScale * sizeMultiplier;
			maxRange = unitSizeScale.x;
			var rotation = Quaternion.FromToRotation(Vector3.forward, Vector3.forward);
			targetingFiligrees.SetRadialFiligreeRotations(rotation);
			targetingFiligrees.SetRadialFiligreePositions(targetElementInfo.positionOrigin, Vector3.forward, maxRange);
		}

		private void GenerateTargetingAssets(string abilityId)
		{
			maxRange = unitSizeScale.x;
			targetingFiligrees.CreateRadialFiligrees(abilityId, 180, maxRange);

			// Integer division: with segmentFidelity 5 this gives 72 segments. Max keeps at least
			// one segment for fidelities above 360.
			var segments = Mathf.Max(360 / segmentFidelity, 1);
            
			//	outline
			Mesh ringMesh = new Mesh();
			// The ring spans lineWidth inward from the outer radius; the gradient below is a full
			// disc starting at radius 0.
			ProceduralMeshUtils.CreateRing(ringMesh, maxRange - lineWidth, maxRange, segments, segments, 0, Mathf.PI * 2f);
			ring.SetMesh(ringMesh, abilityId);
            
			//	gradient
			Mesh gradientMesh = new Mesh();
			ProceduralMeshUtils.CreateRing(gradientMesh, 0.0f, maxRange, segments, segments, 0, Mathf.PI * 2f);
			gradient.SetMesh(gradientMesh, abilityId);
		}
	}
}
