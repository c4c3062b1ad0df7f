using LansaLix.Ares.SharedSOs;
using UnityEngine;

namespace LansaLix.Ares
{
	///	Condensed argument for optimization.
	///	Don't pass params into generate/update functions individually (or else we'll get garbage everywhere)
    public class TargetElementInfo
    {
	    //	BOARD
	    public string abilityId;
	    /// <summary>
	    /// Copied into the element's IsInRange on SetAbility and UpdateAbility.
	    /// </summary>
	    public bool isInRange;
	    public EntityHandle directTargetHandle;
	    public bool hasValidTarget;

	    //	SIZE GENERIC
	    public Vector3 combatCenter;

	    //	INFO
	    public TargetInfo.IReadonly targetingInfo;
	    /// <summary>
	    /// Compared with the cached state per ability id; a change forces the meshes to be rebuilt.
	    /// </summary>
	    public bool currentTargetInfoIsMutated;

	    //	CONTROLLER
	    public Vector3 positionOrigin;
	    public Vector3 positionDestination;
	    public Vector3 relativeTargetPos;
	    public Vector3 toTargetPosDir;
        
	    //	DESTINATION
	    public Vector3 pointerPos;
	    /// <summary>
	    /// Written by CalculateDistances or UpdateTargetParameters and read back by the update
	    /// code.
	    /// </summary>
	    public float distanceToTargetPos;
        
	    // ACTIVE-UNIT TRACKING
	    public float maxAbilityDistance;
	    public Vector3 localUnitPosition;
	    public Vector3 unitSizeScale;
	    public GenericEntitySize unitGenericEntitySize;
	    /// <summary>
	    /// Scaled by sizeMultiplier to give the team ring radius from its x component.
	    /// </summary>
	    public Vector3 localUnitSizeScale;
	    public GenericEntitySize targetSize;
	    public float localUnitRadius;

	    //	SECONDARY ABILITY
	    public bool hasSecondaryTargetAbility;
	    /// <summary>
	    /// Same rebuild check as currentTargetInfoIsMutated, applied to the secondary ability id.
	    /// </summary>
	    public bool secondaryTargetIsMutated;
	    public string secondaryTargetAbilityId;
	    public TargetInfo.IReadonly secondaryTargetInfo;
	    public EntityHandle localPlayerEntityHandle;
	    public float distanceToSecondaryTargetPos;
    }
}
