using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;

using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.ResourceManagement.AsyncOperations;


using FixedPointy;

using FMODUnity;

using LansaLix;
using LansaLix.Ares;
using LansaLix.EcsEventSystem;
using LansaLix.ReplaySystem;
using LansaLix.SharedDataLoader;


namespace LansaLix
{
	public partial class VisualEffectsSystem : EcsSystem<VisualEffectsSystem.Components>
	{

		public partial class State : State.IReadonly, State.IFxRequest
        {

			#region Systems Interfaces

			public interface IReadonly
            {
				TurnPhase CurrentTurnPhase { get; }
			}


			// normally it would be correct to have State(IReadonly) inherit from this interface
			// but recursion is an error in C#
			// so this class has to define it all itself
			// or if it's implementing something else with the same function signature inherit from that interface and that will count
			// NOTE: this is mostly for our system designed interfaces. Framework interfaces, like AI are exempted from this rule
			public interface IFxRequest
			{
				#region State Checks

				bool IsVfxSystemInitializing();

				bool IsVfxSystemLoading();

				bool IsVfxSystemInitialized();


				bool IsActiveVotingSequence();


				bool IsCinematicPlaying(AppViewersDB viewersDb);

				bool TryGetCinematicPlaying(AppViewersDB viewersDb, out IDataViewerCinematicDecoration cinematic);

				void CancelPlayingCinematic(
					WorldClient worldClient, 
					EventSystemState events, 
					AppViewersDB viewersDb,
					WorldBoardDB.IReadonly worldBoardDbRo,
					AudioSystem.State.IAudioRequest audioRequest);


				bool IsWaitingForVillainCinematicToFinish(FxState type);

                bool HasRegisteredCinematicForVillain(WorldUnitController unitController, FxState type);

				bool HasRegisteredCinematicForVillain(
					EntityHandle unitHandle, 
					FxState type, 
					ScriptableObjectDB.IReadonly scriptableObjectDbRo,
					AssetLibrary assetLibrary);

				bool HasCinematicForNpcDialogue(
					Ink.Runtime.Story inkStory, 
					NpcDialogueSystem.State.IReadonly npcDialogueSystemRo,
					AppViewersDB viewersDb);

				bool TryGetCinematicForNpcDialogue(
					Ink.Runtime.Story inkStory, 
					NpcDialogueSystem.State.IReadonly npcDialogueSystemRo,
					AppViewersDB viewersDb,
					out IDataViewerCinematicDecoration cinematic);

				void DeactivateAllNpcCinematics(
					WorldClient worldClient,
                    EventSystemState events,
					AppViewersDB viewersDb, 
					WorldBoardDB.IReadonly worldBoardDbRo,
					AudioSystem.State.IAudioRequest audioRequest,
					IFxRequest vfxRequest);

				bool TryGetVillainCinematicPlayerMarkerTransform(int index, out Transform marker);


				void NotifyLevelStartCinematicLoaded(
					IDataViewerCinematicDecoration cinematicController, 
					Cinemachine.CinemachineBrain worldCameraBrain,
					EntityHandle localPlayerHandle,
					WorldEngine.IReadonly worldEngineRo,
					WorldState.IReadonly worldStateRo,
					AssetLibrary	assetLibrary);


				bool IsUnitMovementFxEnabled { get; set; }
				bool IsEnvironmentalFxEnabled { get; set; }

				void SetAllPlayerTargetingFxEnabled(bool isEnabled = true);
				void SetPlayerTargetingFxEnabled(RangeMode rangeMode, bool isEnabled);
				bool IsPlayerTargetingFxEnabled(RangeMode rangeMode);
				void SetAllAiTargetingFxEnabled(bool isEnabled);
				void SetAiDirectAttackTargetingEnabled(bool isEnabled);
				bool IsAiUnitTargetingFxEnabled(AIActionTimingType actionTiming, RangeMode rangeMode);

				void SetTrackedAbilityStartedFxPlaying(int trackerHandle);

				void ClearTrackedAbility(int trackerHandle);


				bool TryPlayFx(
					FxAssetCategory type,
					FxAssetTag tag,
					Vector3 position,
					Quaternion rotation,
                    PredictionId predictionId);

				bool TryPlayFx(
					WorldUnitController unitController,
					FxAssetCategory type,
					Guid128Handle assetGuidHandle,
					FxDespawnMode mode,
					PredictionId predictionId,
					out FxHandle handle);

				bool TrySpawnFx(
					FxAssetCategory type,
					FxAssetTag tag,
					FxDespawnMode mode,
					PredictionId predictionId,
					out FxHandle handle);
				
				bool TrySpawnFx<T>(
					FxAssetCategory type,
					FxAssetTag tag,
					FxDespawnMode mode,
					PredictionId predictionId,
					out FxHandle handle,
					out T instance,
					bool isVisible = true) where T : FxController;

				bool TrySpawnFx(
					FxAssetCategory type,
					Guid128Handle assetGuidHandle,
					FxDespawnMode mode,
					PredictionId predictionId,
					out FxHandle handle);

				bool TrySpawnFx<T>(
					FxAssetCategory type,
					Guid128Handle assetGuidHandle,
					FxDespawnMode mode,
					PredictionId predictionId,
					out FxHandle handle,
					out T typedInstance,
					bool isVisible = true) where T : FxController;


				bool TrySpawnAbilityFx<T>(
					Guid128Handle assetGuidHandle,
					PredictionId predictionId,
					out FxHandle handle,
					out T typedInstance) where T : FxAbility;


				bool TrySpawnTargetingFx(WorldUnitController unitController, PredictionId predictionId, out FxHandle handle);

				bool TrySpawnTargetingFx(WorldTotemController totemController, PredictionId predictionId, out FxHandle handle);


				bool TrySpawnMovementIndicatorFx(WorldUnitController unitController, out FxHandle handle, out FxIndicatorMovement instanceFxMoveIndicator);


				bool TrySpawnCosmeticFx(WorldUnitController unitController,
					Ares.SharedSOs.CosmeticData cosmeticData,
					PredictionId predictionId,
					out FxHandle handle,
					out FxStateCosmetic fxCosmeticInstance);


				void KillCosmeticFx(Ares.SharedSOs.CosmeticData cosmeticData, ref FxHandle handle);


				void KillAllCosmeticFx(WorldUnitController unitController);

				void KillAllCosmeticEmoteFx(WorldUnitController unitController);

				/// <summary>
				/// Specifically used when we want fx to despawn between state changes (which the state controllers will not do on their own)
				/// </summary>
				void DespawnFx(ref FxHandle handle);

				/// <summary>
				/// Specifically used when Fx will track a lifespan and will despawn itself after complete
				/// </summary>
				/// <param name="handle"></param>
				void KillFx(ref FxHandle handle);

				/// <summary>
				/// Used when you need the Fx instance to begin tracking and following a particular UnitController
				/// </summary>
				/// <param name="handle.spawnId"></param>
				/// <param name="unitController"></param>
				void BindFxToUnit(FxHandle handle, WorldUnitController unitController);

				bool PlayFx(FxHandle handle, Vector3 position, Quaternion rotation); // @@ handle == spawnId

				/// <summary>
				/// Used when we need the Fx instance to start spawn behavior IMMEDIATELY
				/// Typical useages here is for instances which were previously "Despawned", but would still loop
				/// because we did not want a "Kill" in that case
				/// </summary>
				/// <param name="handle.spawnId"></param>
				bool StopFx(FxHandle handle); // @@ handle == spawnId

				/// <summary>
				/// Returns a pointer to an fx instance
				/// </summary>
				/// <remarks>
				/// This should really only be used in 2 scenarios:
				/// 
				/// 1) If we absolutely need to change fields on a spawned instance
				/// 2) If a state can have multiple fx linked to it, and it is critical we can
				///     differentiate them upon cleanup (i.e. its possible they expire at different times)
				/// 3) Getting progress lerp values from fx that are bound during travel
				///
				/// Note - stops being valid connection when spawned Fx despawns or is killed
				///        if unable to get instance, the only reason would be if either the fx wasn't spawned from requesting state
				///        or the fx despawned before having state request the instance. This last one with emitter prefabs
				///        with variable lifespans is a very real problem
				///        
				/// Can also be used when we need an fx instance to start spawn behavior IMMEDIATELY
				/// Typical usages here is for instances which were previously "Despawned", but would still loop
				/// because we did not want a "Kill" in that case
				/// </remarks>
				bool TryGetSpawnedFxInstance<T>(FxHandle handle, out T instance) where T : FxController;

				bool TryGetSpawnedFxInstance<T>(
					EntityHandle boundToEntityHandle,
					FxAssetCategory type,
					FxAssetTag tag,
					out T instance) where T : FxController;

				void SetDespawnMode(FxHandle handle, FxDespawnMode mode); // @@ handle == spawnId


				void BindFxConstraintHelpers(GameObject gobjTarget, GameObject gobjToBind);

				void UnbindFxConstraintHelpers(GameObject gobjToUnbind);

				/// @@ Open/Close ->
				/// A way for different contextual sources to "open" and "close" visibility of
				/// a unit's weapon; since the previously existed mooshy logic to toggle the weapon
				/// would be stomped by whatever called it LAST, could RESULT in the weapon being enabled
				/// when it should be disabled, etc.
				/// 
				/// This allows for each individual context to request the visibility state, and we will calculate
				/// whether it should actually be enabled/disabled
				/// 
				/// * * * 
				/// 
				/// Each Fx is capable of "Open/Close" logic, but these Fxs must be manually instantiated since
				/// they don't exist in the prefab
				/// 
				/// In order to do this, we need to have a tag on the Fx representing the game object which were "closing"
				/// 
				/// Since the tags are not guaranteed to exist, we need a backup
				/// 
				/// The backup is that all newly instantiated Fxs have a tag, and we can log these instantiated Fxs we "opened" + use
				/// that same reference to "close" them
				/// 
				/// OR
				/// 
				/// Skip all of this, and do everything in code
				void SetUnitWeaponVisible(RequestContext context, EntityHandle unitEntity, bool isVisible);


				bool TryGetTrackedAbilityScheduledWaitDuration(
					EntityHandle unitHandle, 
					AbilityData abilityData, 
					float animImpactTime, 
					out float waitTime);


				bool TryGetUnitThematicColors(WorldUnitController unitController, out Color primary, out Color secondary, out Color tertiary);



				VisualEffectsSystem.State.FxControllerEnumerator<T> GetActiveFxInstancesEnumerator<T>() where T : FxController;

				int GetKwillLoadBalancingFrameCounter();

				bool InNarrativeStageMode { get; set; }

				#endregion State Checks



			}

			#endregion Systems Interfaces

			#region Custom Enums and Types

			/// <summary>
			/// NOTE: classes are explicitly ordered by priority
			/// </summary>
			public enum RequestContext
            {
                /// <summary>
                /// A request to set a unit's weapon visible or invisible during animation playback
                /// currently, keeping the weapon visible during ANY animation playback
                /// </summary>
                Animation,

				/// <summary>
				/// A request to set a unit's weapon visible or invisible during ability preparation and cast
				/// </summary>
				Ability,

				/// <summary>
				/// A request to set a unit's weapon visible or invisible during behavior time
				/// </summary>
				ClassBehavior,
            }


            /// <summary>
            /// Replaces the previous switch statement in Tick()
            /// </summary>
            public enum UpdateMode
			{
				Initializing,
				Loading,
				Gameplay,
				WaitingForWorldChangeOutro,
				WaitingForStageChangeOutro,
				WaitingForEndRunOutro,
                Idle,
			}

            public enum VotingSequence
			{
				NotVoting,
				VotingFailed,
				VotingStarted,
                VotingAgreedWaitingForServer,
				VotingAgreedFinishing,
				VotingFinished,
			}

			#endregion Custom Enums and Types

			#region Local Timers and Indicator Vars

			#region Targeting Fx Indicators

			public Dictionary<RangeMode, bool> isEnabledPlayerTargeting = new Dictionary<RangeMode, bool>(12);
			public Dictionary<RangeMode, bool> isFxEnabledAiTargeting = new Dictionary<RangeMode, bool>(12);

			#endregion Targeting Fx Indicators

			public EcsEventSystem.EventHandlers<Components> eventHandlers =
				new EcsEventSystem.EventHandlers<Components>(
					SystemId.VisualEffects,
					true,
					LogGroups.Engine,
					nameof(VisualEffectsSystem));


			public DeferredCallbacks<VisualEffectsSystem.Components> DeferredCallbacks { get; } = new DeferredCallbacks<VisualEffectsSystem.Components>();

			#region Turn Result Indicators

			public List<AbilityPlayedInfo> abilityPlayedTrackingList = new List<AbilityPlayedInfo>(16);

			public HashSet<EntityHandle> abilityTargetUnitHandles { get; set; } = new HashSet<EntityHandle>();

			public List<WorldUnitController> abilityTargetUnitControllers { get; set; } = new List<WorldUnitController>();

			#endregion Turn Result Indicators


			#region Party Voting Indicators

			/// <summary>
			/// InvalidEntity marks that no voting target has been chosen yet.
			/// </summary>
			public EntityHandle agreedInteractableVotingTarget = EntityHandle.InvalidEntity;
			public EntityHandle localPlayerVotingTargetEntity = EntityHandle.InvalidEntity;

			public ExpirationTimer partyVoteBeamTimer = new ExpirationTimer(false);

			#endregion

			#region Narrative Mode Indicators

			public ExpirationTimer gameStateChangeOutroTimer = new ExpirationTimer(false);

            #endregion

            #region Movement Indicator Contexts

            // context 'overlay' lists from least to most priority
            //  apply the least-priority context only if we're qualified
            //  ex: ClassBehavior only if => !Animation
            public Dictionary<EntityHandle, HashSet<RequestContext>> UnitWeaponHiddenContextMap =
                new Dictionary<EntityHandle, HashSet<RequestContext>>(16);

            #endregion Movement Indicator Contexts

			#region Environment Fx

			List<FxConstraintHelper> constraintHelperList = new List<FxConstraintHelper>(32);

            public Fix envSpawnOffsetTriggerDist = new Fix(6.0f); /// @@ CONSTANT - keep the spawned scenery elements at least x units away from attacks

            public ExpirationTimer envFxSpawnDelayTimer = new ExpirationTimer(false); /// @@ used after W/S/E win

            public RNG rng = new RNG(RNG.GetRandomSeed());

			/// <summary>
			/// The float and Fix radii hold the same value, 8. Changing one without the other makes
			/// float and fixed-point code disagree about the radius.
			/// </summary>
			public float maxEnvFxRadius = 8.0f;
			public Fix maxEnvFxFixRadius = new Fix(8.0f);

			/// <summary>
			/// Paired with maxCheckEnvFxSecs as the lower and upper bound, in seconds; the defaults
			/// are 2 and 4.
			/// </summary>
			public float minCheckEnvFxSecs = 2.0f;
			public float maxCheckEnvFxSecs = 4.0f;

			/// <summary>
			/// Paired with maxEnvFxSpawned as the lower and upper bound of a spawn count; the
			/// defaults are 2 and 5.
			/// </summary>
			public int minEnvFxSpawned = 2;
			public int maxEnvFxSpawned = 5;

			#endregion Environment Fx

			#endregion Local Timers and Indicator Vars

			#region Pool + Request + Handle Containers

            // only used for playing back multiple instances of same prefab at the same time
            public readonly Guid128Handle PlaceholderAssetGuid = new Guid128Handle(1, 0, 0, 0);

            // static assets
            public Dictionary<string, ReplayAsyncOperationHandle<GameObject>> loadedPersistentFxPrefabs = new Dictionary<string, ReplayAsyncOperationHandle<GameObject>>(64);

            // prefabs which are loaded JIT
            public Dictionary<string, ReplayAsyncOperationHandle<GameObject>> loadedFxPrefabs = new Dictionary<string, ReplayAsyncOperationHandle<GameObject>>(64);

            // instance containers
            public Dictionary<Guid128Handle, ObjectPoolPrefabs<FxController>>           persistentFxPools = new Dictionary<Guid128Handle, ObjectPoolPrefabs<FxController>>(64);

            public Dictionary<Guid128Handle, ObjectPoolPrefabs<FxController>> tempFxPools = new Dictionary<Guid128Handle, ObjectPoolPrefabs<FxController>>(32); 
            public Dictionary<Guid128Handle, ObjectPoolPrefabs<FxController>> enviroFxPools = new Dictionary<Guid128Handle, ObjectPoolPrefabs<FxController>>(4);

            public Dictionary<Guid128Handle, ObjectPoolPrefabs<FxAbility>>              abilityFxPools = new Dictionary<Guid128Handle, ObjectPoolPrefabs<FxAbility>>(64);
			public Dictionary<Guid128Handle, ObjectPoolPrefabs<FxStatusEffect>>         statusEffectFxPools = new Dictionary<Guid128Handle, ObjectPoolPrefabs<FxStatusEffect>>(64);
			public Dictionary<Guid128Handle, ObjectPoolPrefabs<FxStatResourceChange>>   statChangeFxPools = new Dictionary<Guid128Handle, ObjectPoolPrefabs<FxStatResourceChange>>(64);

			// multithreading
			public object prefabRequestLock = new object();


            // enforce vfx budget
            public List<FxController> inactiveFxControlInstances = new List<FxController>(128);
            public ActiveFxControllerList activeFxInstances = new ActiveFxControllerList();


            public class ActiveFxControllerList : System.Collections.Generic.IEnumerable<FxController>
            {
                /// <summary>
                /// Returns the internal list itself, so changes made through it are seen by any
                /// enumerator in progress.
                /// </summary>
                public List<FxController> List
                {
                    get { return m_list; }
                }

                public FxControllerEnumerator<T> GetEnumerator<T>() where T : FxController
                {
                    // Enumerators come from a per-T pool and are bound to the live list, not a
                    // copy. Each call should be paired with Dispose.
                    var enumerator = GenericPools.GetPool<FxControllerEnumerator<T>>(CreateEnumeratorPool<T>).Get();
                    enumerator.List = m_list;
                    return enumerator;
                }

                public IEnumerator<FxController> GetEnumerator()
                {
                    // The non-generic path is the same enumerator with T = FxController, so it
                    // also skips null or destroyed entries.
                    return GetEnumerator<FxController>();
                }
                System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
                {
                    return GetEnumerator();
                }

                GenericPool<FxControllerEnumerator<T>> CreateEnumeratorPool<T>() where T : FxController
                {
                    return new GenericPool<FxControllerEnumerator<T>>();
                }



                List<FxController> m_list = new List<FxController>(128);

            }

            public struct FxControllerEnumerator<T> : IEnumerator<T> where T : FxController
            {
                // IEnumerator
                int index;
                T current;

                /// New skinny enumerator
                IList<FxController> m_list;
                public IList<FxController> List
                {
                    get { return m_list; }
                    // Assigning a list resets the position, so an enumerator reused for another
                    // list starts at index 0.
                    set { Reset(); m_list = value; }
                }

                /// <summary>
                /// An enumerator built with this constructor does not come from the pool, yet its
                /// Dispose still releases it to GenericPools.
                /// </summary>
                public FxControllerEnumerator(IList<FxController> list) : this()
                {
                    index = 0;
                    current = default(T);
                    m_list = list;
                }

                public T Current
                {
                    get { return current; }
                }

                object System.Collections.IEnumerator.Current
                {
                    get { return current; }
                }

                /// <summary>
                /// Clears the list reference and hands the enumerator back to GenericPools. foreach
                /// calls this automatically, but a caller driving MoveNext by hand must call
                /// Dispose itself.
                /// </summary>
                public void Dispose()
                {
                    Reset();
                    m_list = null;
                    GenericPools.Release(this);
                }

                public bool MoveNext()
                {
                    // A null list yields nothing and leaves the enumerator reset.
                    if (m_list != null)
                    {
                        // Iteration is by index with no change check. Removing an entry before the
                        // current position while enumerating skips one element, and adding one
                        // makes it visible in the same pass.
                        while (index >= 0 && index < m_list.Count)
                        {
                            FxController val = m_list[index++];
                            // Null or destroyed controllers, and controllers that are not a T, are
                            // passed over without stopping. Current only ever holds a T that
                            // passed IsNullOrDestroyed.
                            if (!val.IsNullOrDestroyed())
                            {
                                T t = val as T;
                                if (t != null)
                                {
                                    current = t;
                                    return true;
                                }
                            }
                        }
                    }

                    // Running off the end resets index to 0. Calling MoveNext again after it
                    // returned false therefore starts over from the first element instead of
                    // staying finished.
                    Reset();
                    return false;
                }

                public bool MoveNext(FxHandle handle)
                {
                    // Continues from the current position rather than from the start, so a second
                    // call finds the next match after the previous one. An invalid handle resets
                    // and returns false without scanning.
                    if (handle.IsValid())
                    {
                        while (MoveNext())
                        {
                            if (current.SpawnId == handle.spawnId)
                            {
                                return true;
                            }
                        }
                    }

                    Reset();
                    return false;
                }

                /// <summary>
                /// Resumes from the current position, like the handle overload. An invalid entity
                /// resets and returns false without scanning.
                /// </summary>
                public bool MoveNext(EntityHandle boundToEntity)
                {
                    if (boundToEntity.IsValid)
                    {
                        while (MoveNext())
                        {
                            if (current.BoundViewerEntityHandle == boundToEntity)
                            {
                                return true;
                            }
                        }
                    }

                    Reset();
                    return false;
                }

                /// <summary>
                /// There is no validity guard here. With a null argument this matches entries whose
                /// BoundUnitController compares equal to null.
                /// </summary>
                public bool MoveNext(WorldUnitController boundToEntity)
                {
                    while (MoveNext())
                    {
                        if (current.BoundUnitController == boundToEntity)
                        {
                            return true;
                        }
                    }

                    Reset();
                    return false;
                }

                public void Reset()
                {
                    index = 0;
                    current = default(T);
                }
            }

			#endregion Pool + Request + Handle Containers

		}


		/// <summary>
		/// Used to convert the ability state into a struct we can pass around for cast-prep Fx usage
		/// Also need a "Is Valid" state for TryGet for the contained ability state (we are really only using this for the data - NOT any of the runtime state)
		/// </summary>
		public class AbilityPlayedInfo
		{
			public int trackerHandle;

			public enum Status { Unused, StartedPrep, ReadyToPlay, Played, ANY };
			public Status status;

			public EntityHandle caster;
			public AbilityData abilityData;
			public StatusEffectData statusEffectData;

			public Guid128Handle assetGuidDamageFx;
			public Guid128Handle assetGuidStatusEffectFx;
			public Vector3 targetPosition; 
			public FxAbilityCast.FxVictimTriggerOptions damageVictimFxTrigger;
			public bool wasPlayedFromActionNode;

			public FxHandle fxHandle;

			public struct TargetUnitInfo
            {
                public EntityHandle unitHandle;
                public WorldUnitController controller;
                public FixVec2 worldPosition;
                public Transform targetingDestination;
                public int context;

                /// <summary>
                /// Validity rests only on context. default(TargetUnitInfo) has context 0, which
                /// equals DAMAGE, so a default-constructed entry counts as valid. Null and cleared
                /// entries (context -1) do not.
                /// </summary>
                public bool IsValid { get { return context != INVALID; } } // implemented this way to avoid bugs during serialization
                /// <summary>
                /// Built with INVALID as context, so IsValid is false for it.
                /// </summary>
                public static readonly TargetUnitInfo Null = new TargetUnitInfo(INVALID);
                public TargetUnitInfo(int context)
                {
                    this.controller = null;
                    this.unitHandle = EntityHandle.InvalidEntity;
                    this.worldPosition = FixVec2.Zero;
                    this.context = context;
                    this.targetingDestination = null;
                }
                public TargetUnitInfo(WorldUnitController controller, int context)
                {
                    this.controller = controller;
                    // controller must be non-null, because the handle and position are read from
                    // it immediately.
                    this.unitHandle = controller.EntityHandle;
                    this.worldPosition = controller.transform.position.ToFixVec2();
                    this.context = context;
                    this.targetingDestination = null;
                }
                public TargetUnitInfo(EntityHandle handle, FixVec2 pos, int context)
                {
                    this.controller = null;
                    this.unitHandle = handle;
                    this.worldPosition = pos;
                    this.context = context;
                    this.targetingDestination = null;
                }

                public void Clear()
                {
                    this.controller = null;
                    this.unitHandle = EntityHandle.InvalidEntity;
                    this.worldPosition = FixVec2.Zero;
                    context = INVALID;
                    this.targetingDestination = null;
                }

                public void SetTargetingDestination(FxConstraintLocationOption location)
                {
                    // Cleared first, so Self, a missing controller, or a failed lookup leaves no
                    // destination.
                    this.targetingDestination = null;
                    if ((this.controller != null) && (location != FxConstraintLocationOption.Self))
                    {
                        this.controller.TryGetFxConstraintLocation(location, out this.targetingDestination);
                    }
                }

                public bool TryGetTargetWorldPosition(out UnityEngine.Vector3 position)
                {
                    // A live controller wins over the stored worldPosition, which is only a
                    // snapshot taken at construction. The stored value is used only when no
                    // controller is set but the handle is valid.
                    if (this.controller != null)
                    {
                        position = this.controller.transform.position;
                        return true;
                    }
                    else if (this.unitHandle.IsValid)
                    {
                        position = this.worldPosition.FixVec2ToVector3();
                        return true;
                    }
                    position = Vector3.zero;
                    return false;
                }
            }
			/// <summary>
			/// Allocated in both constructors with capacity 12. Clear and CopyTo empty and refill
			/// this list rather than replacing it.
			/// </summary>
			public List<TargetUnitInfo> targets;
            
			public const int INVALID = -1;
            public const int DAMAGE = 0;
            public const int STATUS_EFFECT = 1;
            public const int SPAWN = 2;
            private int currentTargetIndex;
			
			/// <summary>
			/// Neither constructor sets trackerHandle, so it starts at 0 rather than INVALID until
			/// it is assigned or Reset is called.
			/// </summary>
			public AbilityPlayedInfo()
			{
				status = Status.Unused;
				abilityData = null;
				statusEffectData = null;
				currentTargetIndex = 0;
				targets = new List<TargetUnitInfo>(12);
			}
			
			public AbilityPlayedInfo(AbilityData ability, bool wasPlayedFromActionNode)
			{
				// Starts in StartedPrep, while the parameterless form starts Unused. caster is
				// left at its default here.
				status = Status.StartedPrep;
				abilityData = ability;
				this.wasPlayedFromActionNode = wasPlayedFromActionNode;
				statusEffectData = null;
				currentTargetIndex = 0;
				targets = new List<TargetUnitInfo>(12);
			}
			
			public bool HasValidAbilityData { get { return abilityData != null; } }
			public bool HasValidStatusEffectData { get { return statusEffectData != null; } }
			public bool HasTargets { get { return targets.Count > 0; } }

			public bool HasTarget(WorldUnitController targetUnitController)
            {
                foreach (TargetUnitInfo target in targets)
                {
                    // Entries whose context is INVALID are ignored even if their controller
                    // matches.
                    if ((target.IsValid) && (target.controller == targetUnitController))
                    {
                        return true;
                    }
                }
                return false;
            }
			public bool HasTarget(EntityHandle handle)
            {
                foreach (TargetUnitInfo target in targets)
                {
                    // Entries whose context is INVALID are ignored even if their handle matches.
                    if ((target.IsValid) && (target.unitHandle == handle))
                    {
                        return true;
                    }
                }

                return false;
            }


            public void SetStatus(Status setStatus)
            {
                status = setStatus;
            }

			public void SetAbilityInfo(EntityHandle unitHandle, AbilityData ability, bool wasPlayedFromActionNode, Vector3 targetPosition)
			{
				caster = unitHandle;
				abilityData = ability;
				this.wasPlayedFromActionNode = wasPlayedFromActionNode;
				this.targetPosition = targetPosition;
			}
			public void SetStatusEffectInfo(EntityHandle unitHandle, StatusEffectData statusEffect)
			{
				caster = unitHandle;
				statusEffectData = statusEffect;
			}
			public void SetDamageFx(Guid128Handle assetGuidDamageFx, FxAbilityCast.FxVictimTriggerOptions damageVictimFxTrigger)
			{
				this.assetGuidDamageFx = assetGuidDamageFx;
				this.damageVictimFxTrigger = damageVictimFxTrigger;
			}

			public void SetFxHandle(FxHandle handle)
            {
				this.fxHandle = handle;
			}

			/// <summary>
			/// Copies targets element by element into copyTo's own list, so the destination keeps
			/// its list instance. Entries are struct copies but share the same controller and
			/// Transform references. currentTargetIndex is not copied, so the copy's cursor stays
			/// where it was.
			/// </summary>
			public void CopyTo(AbilityPlayedInfo copyTo)
			{
				copyTo.trackerHandle = trackerHandle;
				copyTo.status = status;
				copyTo.caster = caster;
				copyTo.abilityData = abilityData;
				copyTo.statusEffectData = statusEffectData;
				copyTo.assetGuidDamageFx = assetGuidDamageFx;
				copyTo.assetGuidStatusEffectFx = assetGuidStatusEffectFx;
				copyTo.targetPosition = targetPosition;
				copyTo.damageVictimFxTrigger = damageVictimFxTrigger;
				copyTo.wasPlayedFromActionNode = wasPlayedFromActionNode;

				copyTo.fxHandle = fxHandle;

				copyTo.targets.Clear();
				foreach (var target in targets)
				{
					copyTo.targets.Add(target);
				}
			}
			
			/// <summary>
			/// Keeps trackerHandle, so a cleared entry still belongs to its tracker; Reset is the
			/// variant that also sets it to INVALID. The victim trigger goes back to OnDamagedEvent
			/// rather than to the enum's default value.
			/// </summary>
			public void Clear()
			{
				this.status = Status.Unused; 
				this.caster = EntityHandle.InvalidEntity;
				this.abilityData = null;
				this.statusEffectData = null;
				this.assetGuidDamageFx = Guid128Handle.Invalid;
				this.assetGuidStatusEffectFx = Guid128Handle.Invalid;
				this.targetPosition = Vector3.zero;
				this.damageVictimFxTrigger = FxAbilityCast.FxVictimTriggerOptions.OnDamagedEvent;
				this.wasPlayedFromActionNode = false;

				this.fxHandle = FxHandle.Invalid;

				currentTargetIndex = 0;
				targets.Clear();
			}
			
			
            public void Reset()
            { 
				// Detaches the entry from its tracker by setting INVALID, then clears everything
				// else.
				this.trackerHandle = INVALID; 
				Clear(); 
			}

            /// <summary>
            /// Always appends and returns true. Duplicates are not checked, so HasTarget and the
            /// target walk may see the same unit twice.
            /// </summary>
            public bool AddTargetUnit(WorldUnitController victim, int context)
            {
                targets.Add(new TargetUnitInfo(victim, context));
                return true;
            }
			public bool AddTargetUnit(EntityHandle handle, FixVec2 pos, int context)
			{
				targets.Add(new TargetUnitInfo(handle, pos, context));
				return true;
			}

			public bool Matches(Status statusQuery)
			{
				// ANY acts as a wildcard here: it matches every status, including Unused.
				if (statusQuery == Status.ANY || this.status == statusQuery)
				{
					return true;
				}
				return false;
			}
			
			public bool Matches(AbilityData abilityDataQuery)
            {
                // Matching is by Guid, not by reference, so two data objects with the same Guid
                // match. A null on either side never matches.
                if ((this.abilityData != null) && (abilityDataQuery != null) && this.abilityData.Guid == abilityDataQuery.Guid)
                {
                    return true;
                }
                return false;
            }	
			
			public bool Matches(StatusEffectData statusEffectDataQuery)
            {
                // Same rule as the ability overload: Guid equality, and null on either side never
                // matches.
                if ((this.statusEffectData != null) && (statusEffectDataQuery != null) && this.statusEffectData.Guid == statusEffectDataQuery.Guid)
                {
                    return true;
                }
                return false;
            }	
			
			public bool TryGetFirstTarget(out TargetUnitInfo victim)
			{
				currentTargetIndex = 0;
				// Every call resets the cursor to 0, so this restarts iteration. The first target
				// is accepted if it has either a controller or a valid handle. IsValid is not
				// checked.
				if ((targets.Count > 0) && (targets[currentTargetIndex].controller != null || targets[currentTargetIndex].unitHandle.IsValid))
				{
					victim = targets[currentTargetIndex];
					return true;
				}
				victim = TargetUnitInfo.Null;
				return false; // starts null !Valid ...
			}
			public bool TryGetNextTarget(out TargetUnitInfo victim)
			{
				var tempIndex = currentTargetIndex + 1;
				// Like TryGetFirstTarget, a target with a controller or a valid handle is accepted.
				// On failure currentTargetIndex is left unchanged.
				if (tempIndex < targets.Count && (targets[tempIndex].controller != null || targets[tempIndex].unitHandle.IsValid))
				{
					currentTargetIndex = tempIndex;
					victim = targets[currentTargetIndex];
					return true;
				}
				// will return a NULL unit when range [0..n-2]
				victim = TargetUnitInfo.Null;
				return false;
			}

            public override string ToString()
            {
                // Having either data set makes the entry print as in use, regardless of its
                // status.
                if (abilityData != null || statusEffectData != null)
                    return $"[{trackerHandle}] [ability: {abilityData?.DebugName ?? "(none)"}]  [status effect: {statusEffectData?.DebugName ?? "(none)"}]";
                
				return $"[{trackerHandle}] Unused-AbilityPlayedInfo";
            }
        }
		
    }
}
