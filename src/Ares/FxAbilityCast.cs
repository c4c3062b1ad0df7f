/*
 * Drives the caster-side visuals of an ability cast. It plays a default or custom timeline, can
 * hide the caster's weapon, and fires a default projectile between bound targeting endpoints. It
 * also spawns impact and damage-victim effects and reports extra wait durations to a scheduler.
 * VfxSystemInitController resolves the asset GUID handles and collects child
 * FxExtensionAbilityCast components; when any of them supplies custom projectile visuals, the
 * default projectile is bypassed and marker events and wait queries go to the extensions instead.
 * Targeting state (abilityPlayedInfo, defaultTargetedUnitInfo and the targeting transforms) is
 * filled by BindAbilityPlayedInfo, BindAbilityTargetParams or RebindCurrentAbilityTargetParams,
 * read by projectile and impact code, and cleared by UnbindAbilityTargetingParams on Despawn or
 * deinit.
 */
using System.Collections.Generic;
using static LansaLix.VisualEffectsSystem;
using UnityEngine;
using UnityEngine.Serialization;
using Cinemachine;
using LansaLix.Ares;
using LansaLix.Ares.SharedSOs;
using UnityEngine.Playables;
using UnityEngine.Timeline;
using LansaLix.Playables;

namespace LansaLix.Ares
{
// ---------------------------------------------------------------------------
#region --------- FxAbilityCast -------------------------------------------
[AddComponentMenu(nameof(FxAbilityCast))]
public sealed class FxAbilityCast : FxAbility {
	/// <summary>
	/// Channeled makes Play refuse to show anything until the played info has targets, registers
	/// the handle with the bound unit controller, and makes Kill unbind the controller first;
	/// OneShot skips all of that.
	/// </summary>
	public enum FxPlaybackMode { OneShot, Channeled }
	public enum FxTriggerMode { PlayedByInstigatorUnitOnly, PlayedByActionNodeOnly }
	public enum FxTriggerFilters { None, PlayOnlyIfHitsTargets }
	/// <summary>
	/// OnStart hides the weapon in OnAbilityCastPlay and OnAnimImpactMarker hides it at the impact
	/// marker; any value other than Never makes Despawn show the weapon again.
	/// </summary>
	public enum FxHideWeaponOptions { Never, OnStart, OnAnimImpactMarker }
	/// <summary>
	/// OnStart and OnAnimImpactMarker spawn impacts for all targets through SpawnImpactFxAll, while
	/// OnProjectileArrived spawns a single impact for the arriving projectile's target.
	/// </summary>
	public enum FxImpactTriggerOptions { None, OnAnimImpactMarker, OnProjectileArrived, OnStart }
	/// <summary>
	/// Within this class only OnProjectileArrived is acted on, in OnProjectileArrived and only when
	/// the projectile did not miss.
	/// </summary>
	public enum FxVictimTriggerOptions { None, OnDamagedEvent, OnProjectileArrived }
	/// <summary>
	/// None stops PrepareDefaultProjectile from spawning the default projectile; the other values
	/// pick the event that plays it. All of them are ignored when an extension supplies projectile
	/// visuals.
	/// </summary>
	public enum FxProjectileTriggerOption { None, OnStart, OnAnimImpactMarker, OnTimelineFireMarker }
	/// <summary>
	/// ReturnToCaster makes UpdateDefaultProjectileVisuals replay the projectile back toward
	/// TargetingTransformOrigin once it has arrived.
	/// </summary>
	public enum FxProjectileReturnOptions { None, ReturnToCaster }

	[SerializeField] [Tooltip("Affects behavior when this effect is triggered")] [FormerlySerializedAs("fxPlaybackMode")]
	FxPlaybackMode playbackMode = FxPlaybackMode.OneShot;
	public FxPlaybackMode AbilityPlaybackMode => playbackMode;

	[SerializeField] [Space] [Tooltip("Options to temporarily hide caster's equipped weapon")]
	FxHideWeaponOptions hideWeaponOption = FxHideWeaponOptions.Never;

	/// <summary>
	/// Activated in Play and deactivated in Despawn; both steps skip a null root.
	/// </summary>
	[Space] [Tooltip("Root for embedded visual assets")] [AssertNotNull] [SerializeField]
	Transform visualsRoot;

	/// <summary>
	/// Exposed as Director; SynchronizePlaybackSpeed measures its AbilityImpactMarker first when
	/// both timelines are playing.
	/// </summary>
	[SerializeField] [Space] [AssertNotNull] [Tooltip("Timeline played when this effect is triggered")]
	PlayableDirector timelineDefault;

	[SerializeField] [AssertNotNull] [Tooltip("Optional Timeline to play that overrides the Default")]
	PlayableDirector timelineCustom;

	#region --------- Param Bindings -------------------------------------------
	[SerializeField] [Space] [Tooltip("Required condition for this effect to play")]
	FxTriggerMode abilityFxTrigger = FxTriggerMode.PlayedByInstigatorUnitOnly;
	public FxTriggerMode AbilityFxTriggerMode => abilityFxTrigger;

	
	[SerializeField] [Tooltip("Optional conditions needed for this effect to play")]
	FxTriggerFilters abilityFxTriggerFilter = FxTriggerFilters.None;
	public FxTriggerFilters AbilityFxTriggerFilter => abilityFxTriggerFilter;
	
	[FormerlySerializedAs("splashFxTrigger")] [SerializeField] [Tooltip("Controls when ImpactFX spawn")]
	FxImpactTriggerOptions impactFxTrigger = FxImpactTriggerOptions.OnAnimImpactMarker;
	public FxImpactTriggerOptions ImpactTrigger => impactFxTrigger;

	[FormerlySerializedAs("optionalSplashFx")] [Space] [SerializeField] 
	ComponentReferenceFxAbilityImpact optionalImpactFx = default;
	/// <summary>
	/// Empty when no reference is set; VfxSystemInitController turns a non-empty value into
	/// assetGuidHandleImpactFx.
	/// </summary>
	public string AssetAddressOptionalImpactFx => optionalImpactFx?.AssetGUID ?? string.Empty;

	[FormerlySerializedAs("optionalVictimFx")] [Space] [SerializeField] [Tooltip("Optional FX to spawn when Ability has resolved its Impact event for each target affected")]
	ComponentReferenceFxDamageVictim optionalDamageVictimFx = default;
	/// <summary>
	/// Feeds both assetGuidHandleVictimFx at init and TryGetDamageFxAssetGuid.
	/// </summary>
	public string AssetAddressOptionalVictimFx => optionalDamageVictimFx?.AssetGUID ?? string.Empty;

	[FormerlySerializedAs("victimFxTrigger")] [SerializeField] 
	FxVictimTriggerOptions damageVictimFxTrigger = FxVictimTriggerOptions.OnDamagedEvent;
	public FxVictimTriggerOptions DamageVictimFxTrigger => damageVictimFxTrigger;
	#endregion ------ Param Bindings -------------------------------------------


	#region --------- Targeting Projectile -------------------------------------------
	[Space] [SerializeField] [Tooltip("Determines when projectiles are triggered")]
	FxProjectileTriggerOption projectileTriggerOption;
	public FxProjectileTriggerOption ProjectileTriggerOption => projectileTriggerOption;
	
	[FormerlySerializedAs("constraintLocationProjectile")] [SerializeField] [Tooltip("Projectiles will be emitted from this Locator on the Caster")]
	FxConstraintLocationOption projectileSourceConstraint;
	public FxConstraintLocationOption ProjectileSourceConstraint => projectileSourceConstraint;

	[Tooltip("Projectile will travel to this Locator on the Target, if there is one.\n\nIf 'None' or no Target, projectile will travel to the Ability targeted world position")] [SerializeField]
	FxConstraintLocationOption projectileDestinationConstraint = FxConstraintLocationOption.Body;
	public FxConstraintLocationOption ProjectileDestinationConstraint => projectileDestinationConstraint;

	[Tooltip("Protectile behavior after arriving at final target")]
	[SerializeField] FxProjectileReturnOptions projectileReturnOption = FxProjectileReturnOptions.None;
	public FxProjectileReturnOptions ProjectileReturnOption => projectileReturnOption;

	[Tooltip("Interpolation style")] [Space] [SerializeField] 
	FxProjectile.Trajectory projectileTrajectory;
	public FxProjectile.Trajectory ProjectileTrajectory => projectileTrajectory;
	
	// parabolic params
	[SerializeField] [Range(0f, 10f)] float projectileTrajectoryValueMin = 2f;
	public float ProjectileTrajectoryValueMin => projectileTrajectoryValueMin;
	
	[SerializeField] [Range(0f, 10f)] float projectileTrajectoryValueMax = 3f;
	public float ProjectileTrajectoryValueMax => projectileTrajectoryValueMax;

	[Space]
	[Range(0.1f, 50f)] [Tooltip("Interpolation speed")] [SerializeField]
	float projectileVelocity = 5f;
	public float ProjectileVelocity => projectileVelocity;

	/// <summary>
	/// IsPlaying, Despawn, the update path and the wait-duration code use this without a null
	/// check, so it is expected to be assigned.
	/// </summary>
	[Space] [AssertNotNull] [Tooltip("Embedded visual assets enabled when projectile is triggered")] [SerializeField]
	FxProjectile defaultProjectileVisuals = default;

	/// <summary>
	/// Refilled in place by InitializeAbilityCastExtensions, so the same list instance is returned
	/// by FxAbilityCastExtensions across rescans.
	/// </summary>
	List<FxExtensionAbilityCast> fxAbilityCastExtensions = new();
	public List<FxExtensionAbilityCast> FxAbilityCastExtensions => fxAbilityCastExtensions;
	/// <summary>
	/// True when at least one collected extension has custom projectile visuals. In that case the
	/// default projectile is never prepared, fired or updated.
	/// </summary>
	public bool HasExtensionProjectileVisuals { get; private set; }
	/// <summary>
	/// RefreshAbilityCastExtensions rescans the children only when this is set or forced, and
	/// clears it.
	/// </summary>
	public bool ExtensionsChanged { get; set; } = false;

	#endregion ------ Targeting Projectile -------------------------------------------

	#region --------- Assets -------------------------------------------
	/// <summary>
	/// Valid only between VfxSystemInitController and VfxSystemDeinitController; the spawn methods
	/// return early while a handle is invalid.
	/// </summary>
	Guid128Handle assetGuidHandleImpactFx = default;
	Guid128Handle assetGuidHandleVictimFx = default;
	#endregion ------ Assets -------------------------------------------
	/// <summary>
	/// Builds a new handle from the address string on each call, so it works even before
	/// VfxSystemInitController has run; an empty address yields Guid128Handle.Invalid and false.
	/// </summary>
	public bool TryGetDamageFxAssetGuid(out Guid128Handle assetGuidDamagedFx)
	{
		if (!string.IsNullOrEmpty(AssetAddressOptionalVictimFx))
		{
			assetGuidDamagedFx = new Guid128Handle(AssetAddressOptionalVictimFx);
			return true;
		}
		else
		{
			assetGuidDamagedFx = Guid128Handle.Invalid;
			return false;
		}	
	}

	#region --------- Tunings -------------------------------------------

	/// <summary>
	/// Scales timeline speed so the timeline's impact marker lines up with the animation's impact
	/// event. For example, a marker at 0.6 s and an animation impact at 0.4 s give a ratio of 1.5,
	/// so the timeline runs 1.5 times faster. OnAnimImpactMarker resets the speed afterwards.
	/// </summary>
	public override void SynchronizePlaybackSpeed(AbilityAnimationType animationType = AbilityAnimationType.MeleeAttack, string customAnimationTag = "", EventOrchestrationSystem.State.IScheduleRequest scheduling = null)
	{
		if (BoundUnitController == null || BoundViewerEntityHandle.IsInvalid)
		{
			return;
		}

		// Stored before the animation lookup, so OnAnimImpactMarker can still request a scheduled
		// wait when no impact time is found.
		this.scheduling = scheduling;
		if (BoundUnitController.TryGetAbilityAnimationEventTime(new AbilityAnimationTypeTag(animationType, customAnimationTag), "AbilityImpact", out animationImpactTime) && animationImpactTime > 0f)
		{
			SynchronizeInternal(animationType, customAnimationTag);
			
			IMarker markerTime = null;
			double playbackSpeedRatio = 0;
			// The ratio comes from the default timeline when it plays, and from the override
			// timeline only otherwise; the same ratio is then applied to whichever of them is
			// playing.
			if (IsDirectorPlaying())
			{
				if (this.GetMarker<AbilityImpactMarker>(Director, out markerTime))
				{
					playbackSpeedRatio = animationImpactTime > 0f ? markerTime.time / animationImpactTime : 0;
				}
			}
			else if (IsOverrideDirectorPlaying())
			{
				if (this.GetMarker<AbilityImpactMarker>(OverrideDirector, out markerTime))
				{
					playbackSpeedRatio = animationImpactTime > 0f ? markerTime.time / animationImpactTime : 0;
				}
			}

			// A ratio of 0, meaning no marker was found, leaves both timelines at their current
			// speed.
			if (playbackSpeedRatio > 0)
			{
				if (IsDirectorPlaying())
				{
					SetPlaybackSpeed(Director, playbackSpeedRatio);
				}
				
				if (IsOverrideDirectorPlaying())
				{
					SetPlaybackSpeed(OverrideDirector, playbackSpeedRatio);
				}
			}
		}
	}

	#endregion ------ Tunings -------------------------------------------

	#region --------- Params -------------------------------------------
	
	public AbilityPlayedInfo AbilityPlayed => abilityPlayedInfo;
	public AbilityPlayedInfo.TargetUnitInfo DefaultTargetedUnitInfo => defaultTargetedUnitInfo;
	public GenericEntitySize AbilityTargetingSize { get; set; }
	#endregion ------

	/// <summary>
	/// Derives the targeting size from the default target's unit data and falls back to Medium when
	/// either lookup fails. It then prepares the default projectile unless an extension owns
	/// projectile visuals, and forwards the call to every extension.
	/// </summary>
	public override void OnParamBindingComplete(Components comps)
	{
		AbilityTargetingSize = GenericEntitySize.Medium;
		if (comps.scriptableObjectDbRo.TryGetGuid(defaultTargetedUnitInfo.unitHandle, out var unitDataGuid, false) &&
		    comps.assetLibrary.TryGetData<UnitData>(unitDataGuid, out var unitData))
		{
			AbilityTargetingSize = unitData.GetGenericSize();
		}
		
		if (!HasExtensionProjectileVisuals)
		{
			PrepareDefaultProjectile();
		}

		foreach (var extension in fxAbilityCastExtensions)
		{
			extension.OnParamBindingComplete(comps);
		}
	}

	#region --------- FxAbility -------------------------------------------

	/// <summary>
	/// The order here is default projectile, extensions, coordinator, impact effects, then weapon
	/// hiding; the projectile fires only when the trigger option is OnStart.
	/// </summary>
	public override void OnAbilityCastPlay()
	{
		if (!HasExtensionProjectileVisuals && projectileTriggerOption == FxProjectileTriggerOption.OnStart)
		{
			FireDefaultProjectile();
		}

		foreach (var extension in fxAbilityCastExtensions)
		{
			extension.OnAbilityCastPlay();
		}

		AbilityCoordinator?.OnAbilityCastPlay(this);
		
		if (impactFxTrigger == FxImpactTriggerOptions.OnStart)
		{
			SpawnImpactFxAll();	
		}

		if (hideWeaponOption == FxHideWeaponOptions.OnStart)
		{
			VfxRequest?.SetUnitWeaponVisible(VisualEffectsSystem.State.RequestContext.Ability, BoundViewerEntityHandle, false);	
		}
	}

	/// <summary>
	/// ReceivedImpactMarkerEvent gates repeated markers. When nothing is bound, setting it here
	/// makes later impact markers no-ops too, without touching speed, weapon or effects.
	/// </summary>
	public override void OnAnimImpactMarker()
	{
		if (!ReceivedImpactMarkerEvent)
		{
			if (BoundUnitController == null || BoundViewerEntityHandle.IsInvalid)
			{
				ReceivedImpactMarkerEvent = true;
				return;
			}
			
			// Undoes the speed change from SynchronizePlaybackSpeed so the rest of each timeline
			// after impact plays at its normal rate.
			ResetPlaybackSpeed(Director);
			ResetPlaybackSpeed(OverrideDirector);
			
			if (hideWeaponOption == FxHideWeaponOptions.OnAnimImpactMarker)
			{
				VfxRequest?.SetUnitWeaponVisible(VisualEffectsSystem.State.RequestContext.Ability, BoundViewerEntityHandle, false);	
			}
			
			OnAnimImpactMarkerInternal();

			if (impactFxTrigger == FxImpactTriggerOptions.OnAnimImpactMarker)
			{
				SpawnImpactFxAll();
			}

			// With extension projectile visuals, every extension receives the marker whatever
			// projectileTriggerOption says.
			if (HasExtensionProjectileVisuals)
			{
				foreach (var extension in fxAbilityCastExtensions)
				{
					extension.OnAnimImpactMarker();
				}
			}
			else if (projectileTriggerOption == FxProjectileTriggerOption.OnAnimImpactMarker)
			{
				FireDefaultProjectile();
			}

			// Asks for the remaining projectile flight time after impact; scheduling is null
			// unless SynchronizePlaybackSpeed stored a request, and Clear resets it.
			if (TryGetScheduledWaitDurationOnAnimImpactMarker(out float totalWaitDuration))
			{
				scheduling?.RequestAbilityFxScheduledWaitDuration(BoundViewerEntityHandle, false, totalWaitDuration);
			}
		}
	}

	/// <summary>
	/// Same single-shot gating as the impact marker, using ReceivedFireMarkerEvent.
	/// </summary>
	public override void OnTimelineFireMarker()
	{
		if (!ReceivedFireMarkerEvent)
		{
			OnTimelineFireMarkerInternal();

			if (HasExtensionProjectileVisuals)
			{
				foreach (var extension in fxAbilityCastExtensions)
				{
					extension.OnTimelineFireMarker();
				}
			}
			else if (projectileTriggerOption == FxProjectileTriggerOption.OnTimelineFireMarker)
			{
				FireDefaultProjectile();
			}
		}
	}

	/// <summary>
	/// Routes timeline notifications to the two marker handlers; any other notification type is
	/// ignored.
	/// </summary>
	public override void OnNotifyTimelineMarker(Playable origin, INotification notification, object context)
	{
		if (notification is AbilityFireMarker)
		{
		   OnTimelineFireMarker();
	   }

	   if (notification is LansaLix.Playables.AbilityImpactMarker)
	    {
	        OnAnimImpactMarker();
	    }
	}
	
	/// <summary>
	/// Called for the default projectile by UpdateDefaultProjectileVisuals. The miss effect plays
	/// only on the outbound leg, and the victim effect only on a hit; projectile.OnArrived runs
	/// last in every case.
	/// </summary>
	public override void OnProjectileArrived(FxProjectile projectile)
	{
		if (impactFxTrigger == FxImpactTriggerOptions.OnProjectileArrived)
		{
			SpawnImpactFx(projectile.TargetedUnitData, out _);
		}

		if (projectile.MissedTarget)
		{
			if (!projectile.IsReturningHome)
			{
				SpawnProjectileMissedFx(projectile);
			}
		}
		else if (damageVictimFxTrigger == FxVictimTriggerOptions.OnProjectileArrived)
		{
			SpawnDamageVictimFx(projectile.TargetedUnitData);
		}
		
		projectile.OnArrived();
	}
	#endregion ------ FxAbility	-------------------------------------------

	#region --------- Targeting-calculations -------------------------------------------
	/// <summary>
	/// With the default projectile, OnStart runs the animation and the flight in parallel, so the
	/// wait is the longer one: anim 0.5 and flight 1.8 give 1.8. OnAnimImpactMarker runs them in
	/// sequence, so 0.5 plus 1.8 gives 2.3. Other options leave 0 and return false. With
	/// extensions, the first one that returns true supplies the value.
	/// </summary>
	public bool TryGetScheduledWaitDurationOnPlayed(float animImpactTime, out float totalWaitDuration)
	{
		// NOTE: request must be made before transition into CombatPlaying
		// NOTE: this is a fragile almost-backwards flow of logic
		
		totalWaitDuration = 0f;
		
		if (HasExtensionProjectileVisuals)
		{
			foreach (var extension in fxAbilityCastExtensions)
			{
				if (extension.TryGetScheduledWaitDurationOnPlayed(animImpactTime, out totalWaitDuration))
				{
					return true;
				}
			}
			return false;
		}
		else
		{
			float flightDuration;

			switch (projectileTriggerOption)
			{
				case FxProjectileTriggerOption.OnStart:
				{
					totalWaitDuration = animImpactTime > (flightDuration = GetDefaultProjectileFlightTime()) ? animImpactTime : flightDuration;
					break;
				}
				
				case FxProjectileTriggerOption.OnAnimImpactMarker:
				{
					totalWaitDuration = animImpactTime + (flightDuration = GetDefaultProjectileFlightTime());
					break;
				}
			}

			return totalWaitDuration > 0;
		}
	}
	
	/// <summary>
	/// For OnStart the projectile is already flying, so only the remaining share counts: a flight
	/// time of 1.8 with 25% left gives 0.45, and a projectile that is not moving gives 0 and false.
	/// For OnAnimImpactMarker the projectile launches now, so the full flight time is used.
	/// </summary>
	public bool TryGetScheduledWaitDurationOnAnimImpactMarker(out float totalWaitDuration)
	{
		// NOTE: this is a fragile var name, but it means "additional time needed after impact Animation Marker is reached"
		totalWaitDuration = 0f;
		
		if (HasExtensionProjectileVisuals)
		{
			foreach (var extension in fxAbilityCastExtensions)
			{
				if (extension.TryGetScheduledWaitDurationOnAnimImpactMarker(out totalWaitDuration))
				{
					return true;
				}
			}

			return false;
		}
		else
		{
			switch (projectileTriggerOption)
			{
				case FxProjectileTriggerOption.OnStart:
				{
					if (defaultProjectileVisuals.IsMoving)
					{
						totalWaitDuration = GetDefaultProjectileFlightTime() * defaultProjectileVisuals.ProjectileTweener.GetPercentRemaining();
					}
				
					break;
				}
				case FxProjectileTriggerOption.OnAnimImpactMarker:
				{
					totalWaitDuration = GetDefaultProjectileFlightTime();
					break;
				}
			}

			return totalWaitDuration > 0;
		}
	}
	
	/// <summary>
	/// Distance between the current targeting endpoints divided by velocity. For example, 9 units
	/// at 5 per second gives 1.8 s, returned as 1.62. A velocity of 0 or less returns 0.
	/// </summary>
	public float GetDefaultProjectileFlightTime()
	{
		var flightDuration = 0f;
		if (projectileVelocity > 0)
		{
			GetTargetingEndpoints(out var originTargetPosition, out var destinationTargetPosition);
		
			var distance = (destinationTargetPosition - originTargetPosition).magnitude;
			flightDuration = distance / projectileVelocity;
		}

		// NOTE: returned value is slightly less than the actual flight time so that
		// NOTE: other Fx that want to sync with Projectile's arrival do not start
		// NOTE: their waitTime *after* the Projectile has arrived
		return 0.9f * flightDuration;
	}
	#endregion ------ Enemy Targeting -------------------------------------------

	#region --------- Spawn/Fire Projectile  -------------------------------------------
	/// <summary>
	/// Spawns and configures the default projectile without playing it; FireDefaultProjectile plays
	/// it later on the chosen trigger event. It is also re-run by OnChanneledStatusEffectChange
	/// after a rebind.
	/// </summary>
	void PrepareDefaultProjectile()
	{
		// projectile fx prep, but do not play() yet; this is used for scheduled events, e.g. fire when certain animation states are entered/exited
		if (projectileTriggerOption == FxProjectileTriggerOption.None)
		{
			return;
		}

		var projectile = defaultProjectileVisuals;
		if (projectile != null)
		{
			projectile.Spawn(false);
			
			// NOTE: do not use projectile.SetOrientation here, use the endpoint fields instead
			SetProjectileParams(projectile, defaultTargetedUnitInfo);
		}
	}

	// may be called from extensions
	public void SetProjectileParams(FxProjectile projectile, AbilityPlayedInfo.TargetUnitInfo targetedUnitData)
	{
		projectile.StartDelayTime = 0f;
		
		projectile.ProjectileVelocity = projectileVelocity;
		projectile.ProjectileTrajectory = projectileTrajectory;
		
		switch (projectileTrajectory)
		{
			case FxProjectile.Trajectory.Parabolic:
			{
				projectile.ProjectileMaxHeight = Random.Range(ProjectileTrajectoryValueMin, ProjectileTrajectoryValueMax);
				break;
			}
		}

		projectile.TargetedUnitData = defaultTargetedUnitInfo;
		
		// specifically for no Target scenario
		projectile.MissedTarget = false;
		// With no destination constraint, a shot is never treated as missed. Otherwise it counts
		// as missed when the target has no destination transform, for example when no unit is
		// targeted.
		if (projectileDestinationConstraint != FxConstraintLocationOption.None)
		{
			projectile.MissedTarget = targetedUnitData.targetingDestination == null;
		}
		
		GetTargetingEndpoints(out var originPoint, out var destinationPoint);
		if (projectile.MissedTarget)
		{
			// Keeps a missed shot level at the source height instead of diving to the targeted
			// ground point.
			destinationPoint.y = originPoint.y; // flatten to origin height
		}

		projectile.BindTargetingParams(originPoint, destinationPoint);
		
		projectile.TargetingTransformOrigin = TargetingTransformOrigin;
		projectile.TargetingTransformDestination = TargetingTransformDestination;
	}

	private void FireDefaultProjectile()
	{
		FxProjectile projectile = defaultProjectileVisuals;
		if (projectile != null)
		{
			projectile.Play();
		}
	}

	/// <summary>
	/// Always spawns at least the default target's impact, even when there are no targets. Extra
	/// targets are handled only when that impact is positioned at the ability's targeted position,
	/// which is also the reported style when the spawn bailed out early. Duplicate handles are
	/// skipped: targets A, B, A, C after the default A spawn B and C once each.
	/// </summary>
	void SpawnImpactFxAll()
	{
		// default / primary Target data & Targeted Units
		SpawnImpactFx(defaultTargetedUnitInfo, out var defaultTargetedUnitSpawnPosition);
		
		if (abilityPlayedInfo.targets.Count <= 1)
		{
			return; // have checked OnlyTarget; return early
		}
		
		// The pooled list goes back to the pool when the using block ends; it is cleared before
		// that.
		using (GenericPools.GetList<EntityHandle>(out var unitsChecked))
		{
			unitsChecked.Add(defaultTargetedUnitInfo.unitHandle);
			
			if (defaultTargetedUnitSpawnPosition == FxAbilityImpact.PositioningOption.AtAbilityTargetedPosition)
			{
				for (int i = 1; i < abilityPlayedInfo.targets.Count; i++)
				{
					var targetedUnitInfo = abilityPlayedInfo.targets[i];
					if (unitsChecked.Contains(targetedUnitInfo.unitHandle))
					{
						continue;
					}
					else
					{
						unitsChecked.Add(targetedUnitInfo.unitHandle);
					}
				
					SpawnImpactFx(targetedUnitInfo, out _);
				}
			}
			
			unitsChecked.Clear();
		}
	}
	
	/// <summary>
	/// Reports the spawned effect's positioning style and keeps AtAbilityTargetedPosition when any
	/// guard fails. The impact is bound to the caster's unit controller when one exists, and
	/// otherwise to its fx state controller.
	/// </summary>
	private void SpawnImpactFx(AbilityPlayedInfo.TargetUnitInfo targetedUnit, out FxAbilityImpact.PositioningOption positioningStyle)
	{
		// NOTE: FxAbilityImpact manages its own unbinding/despawning
		positioningStyle = FxAbilityImpact.PositioningOption.AtAbilityTargetedPosition;
		
		if (VfxRequest == null)
		{
			return;
		}

		if (!assetGuidHandleImpactFx.IsValid)
		{
			return;
		}

		if (BoundViewerFxStateController.IsNullOrDestroyed())
		{
			return;
		}
		
		if (VfxRequest.TrySpawnFx<FxAbilityImpact>(FxAssetCategory.UnitAbilities, assetGuidHandleImpactFx, FxDespawnMode.AutoRelease, PredictionId.Invalid, out var handle, out var fx))
		{
			positioningStyle = fx.PositioningStyle;
			
			if (BoundUnitController != null)
			{
				// NOTE: this is an external VFX, not a "self-Targeted Fx" that simply describes or highlights its Caster (e.g. Stunned TextBubble)
				// NOTE: so only the Controller is handled; do not Bind its FxStateController
				fx.BindEntityController(BoundUnitController, handle);
			}
			else
			{
				fx.BindEntityFxStateController(BoundViewerFxStateController, handle);
			}
			
			fx.BindCamera(vfxCamera);
			fx.BindAbilityTargetParams(TargetingPositionOrigin, TargetingPositionDestination, FxTargetingInfo, targetedUnit);
			
			fx.SetGenericFxSize(AbilityTargetingSize);
			fx.Play();
		}
	}

	/// <summary>
	/// Attaches to the victim's controller when there is one; otherwise it sits at the targeting
	/// end position with this component's rotation.
	/// </summary>
	void SpawnDamageVictimFx(AbilityPlayedInfo.TargetUnitInfo victim)
	{
		if (VfxRequest == null)
		{
			return;
		}

		if (!assetGuidHandleVictimFx.IsValid)
		{
			return;
		}
		
		if (VfxRequest.TrySpawnFx<FxDamageVictim>(FxAssetCategory.Damage, assetGuidHandleVictimFx, FxDespawnMode.AutoRelease, PredictionId.Invalid, out var handle, out var fx))
		{
			if (victim.controller != null)
			{
				// NOTE: this is an external VFX, not a "self-Targeted Fx" that simply describes or highlights its Caster (e.g. Stunned TextBubble)
				// NOTE: so only the Controller is handled; do not Bind its FxStateController
				fx.BindEntityController(victim.controller, handle);
			}
			else
			{
				// fallback to direct position in case there is no target Controller
				fx.SetFxPosition(GetTargetingEndPosition());
				fx.SetFxRotation(transform.rotation);
			}
			
			fx.BindCamera(vfxCamera);
			fx.Play();
		}
	}

	/// <summary>
	/// Plays a common miss effect at the projectile's current position with identity rotation.
	/// </summary>
	void SpawnProjectileMissedFx(FxProjectile projectile)
	{
		if (VfxRequest == null)
		{
			return;
		}

		VfxRequest.TryPlayFx(FxAssetCategory.Common, FxAssetTag.ProjectileMiss, projectile.GetFxPosition(), Quaternion.identity, PredictionId.Invalid);
	}
	#endregion ------ Spawn/Fire Projectile  -------------------------------------------

	#region --------- MonoBehaviour-like -------------------------------------------

	/// <summary>
	/// Set by BindCamera and handed to every impact and victim effect spawned here.
	/// </summary>
	private Cinemachine.CinemachineVirtualCamera vfxCamera;
	private FxElementLineRenderer nestedLineRenderer = default;
	/// <summary>
	/// One instance kept for the component's lifetime; BindAbilityPlayedInfo fills it and
	/// UnbindAbilityTargetingParams resets it.
	/// </summary>
	VisualEffectsSystem.AbilityPlayedInfo abilityPlayedInfo = new AbilityPlayedInfo();
	/// <summary>
	/// First target of abilityPlayedInfo, refreshed by BindAbilityTargetParams and
	/// RebindCurrentAbilityTargetParams; used for projectile params, the first impact and the
	/// targeting size.
	/// </summary>
	private AbilityPlayedInfo.TargetUnitInfo defaultTargetedUnitInfo;
	/// <summary>
	/// Zeroed in Play and written by SynchronizePlaybackSpeed through its out argument.
	/// </summary>
	private float animationImpactTime = 0f;
	private EventOrchestrationSystem.State.IScheduleRequest scheduling = null;
	/// <summary>
	/// Stored in BindEntityController so Play can re-register a Channeled effect; invalidated in
	/// UnbindEntityController.
	/// </summary>
	private FxHandle fxHandle;
	/// <summary>
	/// Lazily searches children, inactive ones included. While none is found, each access searches
	/// again.
	/// </summary>
	FxElementLineRenderer NestedLineRenderer
	{
		get
		{
			if (nestedLineRenderer == null)
			{
				nestedLineRenderer = GetComponentInChildren<FxElementLineRenderer>(true);
			}

			return nestedLineRenderer;
		}
	}

	public override PlayableDirector Director => timelineDefault;
	public override PlayableDirector OverrideDirector => timelineCustom;

	/// <summary>
	/// Stays true while the base timeline plays, while the default projectile is visible and has
	/// not arrived, or while any extension is playing.
	/// </summary>
	public override bool IsPlaying
	{
		get
		{
			if (base.IsPlaying)
			{
				return true;
			}

			if (defaultProjectileVisuals.IsVisible && !defaultProjectileVisuals.HasArrived)
			{
				return true;
			}

			foreach (var extension in fxAbilityCastExtensions)
			{
				if (extension.IsPlaying)
				{
					return true;
				}
			}

			return false;
		}
	}

	#region --------- FxController -------------------------------------------
	/// <summary>
	/// No-op when already spawned; the nested line renderer is spawned before the base spawn runs.
	/// </summary>
	public override void Spawn(bool isVisible = true)
	{
		if (IsSpawned) return;

		IsSynchronized = false;
		NestedLineRenderer?.Spawn(true);

		SpawnAbilityInternal(isVisible);
	}

	/// <summary>
	/// Restores the weapon when it might have been hidden. It then hides visuals, despawns the
	/// projectile and clears targeting and scheduling before the base despawn.
	/// </summary>
	public override void Despawn(bool isVisible = true)
	{
		if (!IsSpawned) return;

		if (hideWeaponOption != FxHideWeaponOptions.Never)
		{
			VfxRequest?.SetUnitWeaponVisible(VisualEffectsSystem.State.RequestContext.Ability, BoundViewerEntityHandle, true);	
		}
		
		// NOTE: in case Untracked; so not grabbed on next Abilities listing
		TrackedStatusEffectStackCount = 0;
		
		NestedLineRenderer?.Despawn();
		
		if (visualsRoot != null)
		{
			visualsRoot.gameObject.SetActive(false);	
		}
		
		defaultProjectileVisuals.Despawn(false);
		
		Clear();
		
		DespawnAbilityInternal(isVisible);
	}

	/// <summary>
	/// A Channeled cast with no targets returns before any visuals or tracking change. The impact
	/// time is reset before the base play so a stale value from a previous cast is not reused.
	/// </summary>
	public override void Play()
	{
		if (AbilityPlaybackMode == FxPlaybackMode.Channeled)
		{
			if (!abilityPlayedInfo.HasTargets)
			{
				return; // do not show Channeled FX if it has no Target yet
			}

			if (BoundUnitController != null)
			{
				BoundUnitController.RegisterChanneledVfx(fxHandle);
			}
		}

		if (visualsRoot != null)
		{
			visualsRoot.gameObject.SetActive(true);
		}

		animationImpactTime = 0f;
		PlayAbilityInternal();
		
		VfxRequest?.SetTrackedAbilityStartedFxPlaying(abilityPlayedInfo.trackerHandle);
	}

	public override void Kill(ParticleSystemStopBehavior behavior = ParticleSystemStopBehavior.StopEmitting)
	{
		// Dropping the destination transform first keeps anything still reading it from following
		// the old target.
		TargetingTransformDestination = null;
		NestedLineRenderer?.Despawn();

		if (AbilityPlaybackMode == FxPlaybackMode.Channeled)
		{
			UnbindEntityController(); // unbind before kill, so FxDamageVictim Bindings used for coroutines are still valid
		}

		KillInternal(behavior);
	}

	/// <summary>
	/// Runs once until deinit. Extensions are collected first, so HasExtensionProjectileVisuals is
	/// settled before the base init and later binding.
	/// </summary>
	public override void VfxSystemInitController(VisualEffectsSystem.State.IFxRequest fxRequest = null, Components comps = null)
	{
		if (IsVfxInitialized) return;

		InitializeAbilityCastExtensions();

		if (!string.IsNullOrEmpty(AssetAddressOptionalImpactFx))
		{
			assetGuidHandleImpactFx = new Guid128Handle(AssetAddressOptionalImpactFx);
		}

		if (!string.IsNullOrEmpty(AssetAddressOptionalVictimFx))
		{
			assetGuidHandleVictimFx = new Guid128Handle(AssetAddressOptionalVictimFx);
		}

		NestedLineRenderer?.VfxSystemInitController(null);

		// NOTE: children are cleaned up in VfxSystemDeinitController
		OnVfxSystemInitAbilityInternal(fxRequest, comps, OnCreateBehavior.TrackChildParticleSystems);
	}

	/// <summary>
	/// Unity's GetComponentsInChildren also includes this GameObject's own components, and the flag
	/// ends true if any one extension has custom visuals.
	/// </summary>
	void InitializeAbilityCastExtensions()
	{
		HasExtensionProjectileVisuals = false;

		fxAbilityCastExtensions.Clear();
		GetComponentsInChildren(true, fxAbilityCastExtensions);

		foreach (var extension in fxAbilityCastExtensions)
		{
			if (extension.HasCustomProjectileVisuals)
			{
				HasExtensionProjectileVisuals = true;
			}
		}
	}

	public void RefreshAbilityCastExtensions(bool forceUpdate = false)
	{
		if (ExtensionsChanged || forceUpdate)
		{
			ExtensionsChanged = false;
			InitializeAbilityCastExtensions();
		}
	}

	/// <summary>
	/// Clears targeting before invalidating the asset handles, so later spawn calls bail out on the
	/// invalid handles.
	/// </summary>
	public override void VfxSystemDeinitController()
	{
		if (!IsVfxInitialized) return;

		Clear();

		assetGuidHandleImpactFx.Invalidate();
		assetGuidHandleVictimFx.Invalidate();

		OnVfxSystemDeinitInternal();
	}

	/// <summary>
	/// After this, abilityPlayedInfo is reset, so a new cast must bind played info and targeting
	/// again.
	/// </summary>
	void Clear()
	{
		UnbindAbilityTargetingParams();

		scheduling = null;
	}

	/// <summary>
	/// A Channeled cast registers the handle with the unit right away; the handle is kept so Play
	/// can register it again.
	/// </summary>
	public override void BindEntityController(WorldUnitController unitController, FxHandle handle)
	{
		BindEntityControllerInternal(unitController, handle);
		
		if (AbilityPlaybackMode == FxPlaybackMode.Channeled)
		{
			unitController.RegisterChanneledVfx(handle);
		}
		
		fxHandle = handle;
	}

	/// <summary>
	/// The handle is invalidated before unregistering, and the base unbind runs last, after
	/// BoundUnitController has been used.
	/// </summary>
	public override void UnbindEntityController()
	{
		fxHandle.Invalidate();
		
		if (AbilityPlaybackMode == FxPlaybackMode.Channeled && BoundUnitController != null)
		{
			BoundUnitController.UnregisterChanneledVfx();
		}

		UnbindEntityControllerInternal();
	}

	public void BindAbilityPlayedInfo(AbilityPlayedInfo abilityPlayed)
	{
		abilityPlayed.CopyTo(abilityPlayedInfo);
	}

	public override void BindCamera(Cinemachine.CinemachineVirtualCamera setCamera, Cinemachine.CinemachineBrain worldCameraBrain = null)
	{
		this.vfxCamera = setCamera;
		BindCameraInternal(setCamera, worldCameraBrain);
	}

	public override void UnbindCamera()
	{
		UnbindCameraInternal();
		this.vfxCamera = null;
	}

	// NOTE: bind in response to the actual activation (e.g. combat/eventOro) to make sure the values are in sync with the
	// visual, or to override startup cached Ability settings post-prediction-desync
	// NOTE: this is one-time-binding and do not continually update
	public void BindAbilityTargetParams(Vector3 abilityOriginPosition, Vector3 abilityTargetPosition, TargetInfo.IReadonly targetInfo)
	{
		UnbindTargetingParamsInternal();
		
		Quaternion targetDirection;
		{
			var direction = (abilityTargetPosition - abilityOriginPosition);
			targetDirection = Quaternion.LookRotation(direction.normalized, Vector3.up);
		}
		
		BindAbilityTargetParamsInternal(abilityOriginPosition, abilityTargetPosition, targetDirection, targetInfo);
		
		if (projectileSourceConstraint != FxConstraintLocationOption.None && !BoundViewerFxStateController.IsNullOrDestroyed() && BoundViewerFxStateController.TryGetFxConstraintLocation(projectileSourceConstraint, out var locationSource))
		{
			TargetingTransformOrigin = locationSource;
		}
		
		if (projectileDestinationConstraint != FxConstraintLocationOption.None)
		{
			for (int i = 0; i < abilityPlayedInfo.targets.Count; i++)
			{
				var targetedUnitInfo = abilityPlayedInfo.targets[i];
				targetedUnitInfo.SetTargetingDestination(projectileDestinationConstraint);
				
				// The element is written back so the list holds the entry updated by
				// SetTargetingDestination.
				abilityPlayedInfo.targets[i] = targetedUnitInfo;
			}
		}

		abilityPlayedInfo.TryGetFirstTarget(out defaultTargetedUnitInfo);
		// The default target's locator becomes the destination transform; it stays null when that
		// target has none, which SetProjectileParams then treats as a miss.
		TargetingTransformDestination = defaultTargetedUnitInfo.targetingDestination;
		
		// optional extensions
		if (NestedLineRenderer != null)
		{
			NestedLineRenderer.TargetingPositionOrigin = abilityOriginPosition;
			NestedLineRenderer.TargetingPositionDestination = abilityTargetPosition;
			
			NestedLineRenderer.TargetingTransformOrigin = TargetingTransformOrigin;
			NestedLineRenderer.TargetingTransformDestination = TargetingTransformDestination;
		}
		
		// Extensions run last so they see the final origin and destination transforms and the
		// updated targets.
		foreach (var extension in FxAbilityCastExtensions)
		{
			extension.BindAbilityTargetParams(abilityOriginPosition, abilityTargetPosition, targetInfo, abilityPlayedInfo);
		}
	}

	/// <summary>
	/// Unlike BindAbilityTargetParams, this keeps the current origin and copies the destination
	/// transform's live position into the stored destination position. It returns early when the
	/// played info has no valid ability data.
	/// </summary>
	public void RebindCurrentAbilityTargetParams()
	{
		if (!abilityPlayedInfo.HasValidAbilityData)
		{
			return;
		}
		
		if (projectileDestinationConstraint != FxConstraintLocationOption.None)
		{
			for (int i = 0; i < abilityPlayedInfo.targets.Count; i++)
			{
				var targetedUnitInfo = abilityPlayedInfo.targets[i];
				targetedUnitInfo.SetTargetingDestination(projectileDestinationConstraint);
				
				abilityPlayedInfo.targets[i] = targetedUnitInfo;
			}
		}

		abilityPlayedInfo.TryGetFirstTarget(out defaultTargetedUnitInfo);
		
		TargetingTransformDestination = defaultTargetedUnitInfo.targetingDestination;
		if (TargetingTransformDestination != null)
		{
			TargetingPositionDestination = TargetingTransformDestination.position;
		}

		if (NestedLineRenderer != null)
		{
			if (TargetingTransformDestination != null)
			{
				NestedLineRenderer.TargetingPositionDestination = TargetingTransformDestination.position;
			}

			NestedLineRenderer.TargetingTransformOrigin = TargetingTransformOrigin;
			NestedLineRenderer.TargetingTransformDestination = TargetingTransformDestination;
		}
	}
	
	public void UnbindAbilityTargetingParams()
	{
		foreach (var extension in FxAbilityCastExtensions)
		{
			extension.UnbindAbilityTargetingParams();
		}
		
		// NOTE: top-level Unbind after child UnbindParam
		defaultTargetedUnitInfo.Clear();
		// Uses the tracker handle before Reset clears abilityPlayedInfo.
		VfxRequest?.ClearTrackedAbility(abilityPlayedInfo.trackerHandle);
		abilityPlayedInfo.Reset();
		
		UnbindTargetingParamsInternal();
	}

	/// <summary>
	/// On arrival with ReturnToCaster, the projectile swaps its endpoints: the arrived-at locator
	/// becomes its origin and this cast's origin transform its destination. It is marked as
	/// returning, so it cannot return a second time and a return trip never spawns a miss effect.
	/// </summary>
	private void UpdateDefaultProjectileVisuals(float deltaTime)
	{
		// default Projectile; Targeting is already calculated & bound
		FxProjectile projectile = defaultProjectileVisuals;
		if (projectile.IsVisible)
		{
			// NOTE: must update here before OnProjectileArrived
			projectile.UpdateFxPositionRotation(deltaTime);
			
			if (projectile.HasArrived)
			{
				OnProjectileArrived(projectile);
				if (projectileReturnOption == FxProjectileReturnOptions.ReturnToCaster &&
				    projectile.CanReturnHome &&
				    !projectile.IsReturningHome)
				{
					projectile.IsReturningHome = true;
					
					projectile.TargetingTransformOrigin = projectile.TargetingTransformDestination;
					projectile.TargetingTransformDestination = TargetingTransformOrigin;

					projectile.Play();
				}
			}

			// Checked after the arrival handling, so a projectile that finishes on the same frame
			// is despawned at once.
			if (projectile.IsDone)
			{
				projectile.Despawn(false);
			}
		}
	}

	/// <summary>
	/// The nested line renderer updates only in Channeled mode. The default projectile updates
	/// after the base update, and only when no extension owns projectile visuals.
	/// </summary>
	public override void VfxSystemUpdateController(Components comps, float deltaTime)
	{
		switch (AbilityPlaybackMode)
		{
			case FxPlaybackMode.Channeled:
			{
				// NOTE: only update the child while parent is visible; do not rely on its MonoBehaviour lifecycle to keep active
				if (NestedLineRenderer != null)
				{
					NestedLineRenderer.VfxSystemUpdateController(comps, deltaTime);
				}
				break;
			}
		}
		
		VfxSystemUpdateAbilityControllerInternal(comps, deltaTime);
		
		if (!HasExtensionProjectileVisuals)
		{
			UpdateDefaultProjectileVisuals(deltaTime);
		}
	}

	/// <summary>
	/// A positive stack count with a target unit adds that unit when it is missing, rebinds
	/// targeting, re-prepares the projectile for the new distance and direction, and plays. A zero
	/// count or a null unit kills the effect.
	/// </summary>
	public override void OnChanneledStatusEffectChange(int currentStackCount, WorldUnitController targetUnitController = null)
	{
		TrackedStatusEffectStackCount = currentStackCount;
		if (targetUnitController != null && TrackedStatusEffectStackCount > 0)
		{
			if (abilityPlayedInfo.HasValidAbilityData && !abilityPlayedInfo.HasTarget(targetUnitController))
			{
				abilityPlayedInfo.AddTargetUnit(targetUnitController, AbilityPlayedInfo.STATUS_EFFECT);
			}
			
			RebindCurrentAbilityTargetParams();
			PrepareDefaultProjectile(); // NOTE: handling projectile distance and direction
			Play();
		}
		else
		{
			Kill();
		}
	}

	#endregion ------ FxController -------------------------------------------
	#endregion ------ MonoBehaviour-like -------------------------------------------
}
#endregion ------ FxAbilityCast -------------------------------------------
}
