/*
 * Base for targeting indicators that cache per-ability meshes in their TargetAssets. SetAbility is
 * the entry point. It runs InitElement once, uses the per-ability mutation dictionaries to decide
 * whether to regenerate meshes or reload cached ones, positions them, then calls UpdateAbility and
 * applies the combat center. Range state, the combat center and the retarget scale pulse are
 * shared with subclasses. UpdateRetargetFx must be called every frame for the pulse to advance.
 */
using System.Collections.Generic;
using LansaLix.Loading;
using UnityEngine;
using TargetInfo = LansaLix.Ares.SharedSOs.TargetInfo;


namespace LansaLix.Ares
{
	public abstract class TargetingElement : FxController
	{
		/// <summary>
		/// Animator parameter names are hashed once and reused for every SetBool call.
		/// </summary>
		private static readonly int isHoveredAnimID = Animator.StringToHash("IsHovered");
		private static readonly int isHiddenAnimID = Animator.StringToHash("IsHidden");
		private static readonly int isFriendlyAnimID = Animator.StringToHash("IsFriendly");

		[SerializeField] protected AnimatorUpdater optionalAnimator;
		[SerializeField] protected AnimationCurve retargetAnimCurve;
		[SerializeField] private List<RangeMode> rangeModes = new List<RangeMode>();
        
		[SerializeField] protected float retargetFxDuration = 0.25f;
		
		public RangeMode CurrentRangeMode { get; private set; }
		public List<RangeMode> RangeModes => rangeModes;
		protected List<TargetAsset> TargetAssets { get; } = new List<TargetAsset>();
		protected bool IsInRange { get; private set; }
		
		private bool isInitialized;
		protected float elapsedCurveTime;
		protected bool isPlayingRetargetFx;

		/// <summary>
		/// Last mutated flag seen for each primary and secondary ability id. A change in that flag
		/// means the mesh cached for that id no longer matches.
		/// </summary>
		private readonly Dictionary<string, bool> abilityIdMutationState = new Dictionary<string, bool>();
		private readonly Dictionary<string, bool> secondaryAbilityIdMutationState = new Dictionary<string, bool>();
		
		private Vector3 combatCenter;

		/// <summary>
		/// Subclasses register their assets into TargetAssets here. SetAbility calls it before the
		/// first mesh is generated.
		/// </summary>
		protected abstract void InitElement();
        public abstract void SetActive(bool isActive);

        /// <summary>
        /// The base only records the flag; subclasses override it to refresh their assets as well.
        /// </summary>
        public virtual void SetTargetingIsInRange(bool setIsInRange, bool forceUpdate = false)
        {
	        IsInRange = setIsInRange;
        }
        public virtual void UpdateAbility(TargetElementInfo targetElementInfo)
        {
	        IsInRange = targetElementInfo.isInRange;
        }

        /// <summary>
        /// Does nothing by default; overrides may rewrite the destination fields of
        /// targetElementInfo.
        /// </summary>
        public virtual void UpdateTargetParameters(EntityHandle ownerEntityHandle, VisualEffectsSystem.Components comps,
	        TargetElementInfo targetElementInfo, ref Vector3 targetingPositionDestination)
        {
	        return;
        }

        public void ClearAbilities()
        {
            foreach (TargetAsset asset in TargetAssets)
            {
                asset.ClearAbilities();
            }
            abilityIdMutationState.Clear();
            secondaryAbilityIdMutationState.Clear();
        }
        
        public void ResetAbility(string abilityId)
        {
            foreach (TargetAsset asset in TargetAssets)
            {
                asset.ClearAbilityId(abilityId);
            }
            // Removing the ids lets SetAbility add them again without a duplicate-key exception.
            secondaryAbilityIdMutationState.Remove(abilityId);
            abilityIdMutationState.Remove(abilityId);
        }
        
        public void DeinitController()
        {
	        DestroyElements();
        }

        public void SetAbility(TargetElementInfo targetElementInfo)
        {
	        // Seeds the range flag before any initialisation or mesh work that may read it.
	        IsInRange = targetElementInfo.isInRange;
	        
	        if (!isInitialized)
	        {
		        isInitialized = true;
		        InitElement();
	        }
	        
	        var doesAbilityIdExist = abilityIdMutationState.TryGetValue(targetElementInfo.abilityId, out bool lastMutationState);
	        // A mismatch counts only for an id already seen; a new id is handled as a first
	        // generation instead.
	        var isDifferentMutatedState = doesAbilityIdExist && (targetElementInfo.currentTargetInfoIsMutated != lastMutationState);
	        
	        var secondaryIsDifferentMutatedState = false;
	        var secondaryDoesAbilityIdExist = false;
	        if (targetElementInfo.hasSecondaryTargetAbility)
	        {
		        secondaryDoesAbilityIdExist = secondaryAbilityIdMutationState.TryGetValue(targetElementInfo.secondaryTargetAbilityId, out bool secondaryLastMutationState);
		        secondaryIsDifferentMutatedState = secondaryDoesAbilityIdExist && (targetElementInfo.secondaryTargetIsMutated != secondaryLastMutationState);
	        }
	        
	        // For example, ability A is cached as unmutated and now arrives mutated. A's meshes
	        // and entry are cleared, the new state is stored below, and meshes are regenerated.
	        if (isDifferentMutatedState)
	        {
		        //	fixes SA: Self-Destruct. If the target ID is adjacent dragon, clone will generates adjacent dragon target ID, 
		        //		but clone doesn't mutate. The cached adjacent dragon target ID is mutated via self-destruct. when we clone, we'd reuse
		        //		the stale mesh instead of generating a new one
		        ResetAbility(targetElementInfo.abilityId);
	        }
	        
	        if (secondaryIsDifferentMutatedState)
	        {
		        ResetAbility(targetElementInfo.secondaryTargetAbilityId);
	        }

	        if (!doesAbilityIdExist || isDifferentMutatedState)
	        {
		        abilityIdMutationState.Add(targetElementInfo.abilityId, targetElementInfo.currentTargetInfoIsMutated);
	        }
	        
	        if (targetElementInfo.hasSecondaryTargetAbility && (!secondaryDoesAbilityIdExist || secondaryIsDifferentMutatedState))
	        {
		        secondaryAbilityIdMutationState.Add(targetElementInfo.secondaryTargetAbilityId, targetElementInfo.secondaryTargetIsMutated);
	        }

	        // A change in the secondary state alone also regenerates all meshes through
	        // GenerateAbilityMeshes. Otherwise each asset reloads the mesh cached under the
	        // primary id.
	        if (!doesAbilityIdExist || isDifferentMutatedState || secondaryIsDifferentMutatedState)
	        {
		        GenerateAbilityMeshes(targetElementInfo);
		        SetInitialPositionsAndRotations(targetElementInfo);
	        }
	        else
	        {
		        LoadAbilityMeshes(targetElementInfo.abilityId, targetElementInfo);
		        SetInitialPositionsAndRotations(targetElementInfo);
	        }

	        UpdateAbility(targetElementInfo);
	        // Applied last, after UpdateAbility, so the assets end with this call's combat center.
	        SetCombatCenter(targetElementInfo.combatCenter);
        }

        private void LoadAbilityMeshes(string abilityId, TargetElementInfo targetElementInfo)
        {
	        foreach (TargetAsset asset in TargetAssets)
	        {
		        asset.LoadAbilityMesh(abilityId);
	        }
	        // Pushes the previously stored center to the freshly loaded meshes; SetAbility
	        // replaces it right after.
	        SetCombatCenter(combatCenter);
        }

        protected abstract void GenerateAbilityMeshes(TargetElementInfo targetElementInfo);
        protected abstract void SetInitialPositionsAndRotations(TargetElementInfo targetElementInfo);

        public void SetCurrentTargetRangeMode(RangeMode setRangeMode)
        {
	        CurrentRangeMode = setRangeMode;
        }

        public virtual void SetIsHiding(bool isHiding)
        {
	        // Without an animator, these calls do nothing.
	        if (optionalAnimator != null && optionalAnimator.Animator != null)
		        optionalAnimator.AnimatorControllerPlayable.SetBool(isHiddenAnimID, isHiding);
        }
        
        public virtual void SetIsFriendly(bool isFriendly)
        {
	        if (optionalAnimator != null && optionalAnimator.Animator != null)
		        optionalAnimator.AnimatorControllerPlayable.SetBool(isFriendlyAnimID, isFriendly);
        }

        public void SetIsHovered(bool isHovered)
        {
	        if (optionalAnimator != null && optionalAnimator.Animator != null)
		        optionalAnimator.AnimatorControllerPlayable.SetBool(isHoveredAnimID, isHovered);
        }

        public virtual void SetAltIsHeld(bool altIsHeld){}
		
		public void StartRetargetFx()
		{
			elapsedCurveTime = 0;
			isPlayingRetargetFx = true;
		}
		private void DestroyElements()
		{
			foreach (TargetAsset asset in TargetAssets)
			{
				asset.DestroyElement();
			}
			// Clearing the list stops later loops over TargetAssets from reaching these assets.
			TargetAssets.Clear();
		}

		public void UpdateCombatCenter()
		{
			foreach (TargetAsset asset in TargetAssets)
			{
				asset.SetCombatCenter(combatCenter);
			}
		}

		private void SetCombatCenter(Vector3 setCombatCenter)
		{
			combatCenter = setCombatCenter;
			UpdateCombatCenter();
		}

        public virtual void UpdateRetargetFx()
        {
	        if (!isPlayingRetargetFx)
	        {
		        return;
	        }

	        // Uses frame delta time, so the pulse advances only while this is called each frame.
	        elapsedCurveTime += Time.deltaTime;
	        // Once past retargetFxDuration, the scale snaps back to one and the pulse stops.
	        if (elapsedCurveTime > retargetFxDuration)
	        {
		        isPlayingRetargetFx = false;
		        transform.localScale = Vector3.one;
		        return;
	        }

	        // Normalised time: with duration 0.25 and 0.1 s elapsed this is 0.4, and the curve
	        // value at 0.4 becomes the uniform scale.
	        float timeFromZeroToOne = Mathf.Clamp(elapsedCurveTime / retargetFxDuration, 0f, 1f);
	        float scaleValue = retargetAnimCurve.Evaluate(timeFromZeroToOne);
	        transform.localScale = new Vector3(scaleValue, scaleValue, scaleValue);
        }
	}
}
