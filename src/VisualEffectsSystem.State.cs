/*
 * Holds the client-side visual-effects state and answers queries about it. It finds cinematic
 * viewers in the viewers database and keeps one registered villain cinematic, which the
 * combat-wait checks read together with simFrameLastCombatVote. It also tracks the voting
 * sequence, which contexts hide each unit's weapon, and a reusable list of tracked ability slots
 * whose integer handles equal their list index. Pooled effects go through one path: take an
 * instance from a pool, loading the pool synchronously if needed when addressed by GUID, then
 * track it, spawn it and stamp it with the server sim frame and prediction id. Clear resets all of
 * this state.
 */
using Cinemachine;
using Ink.Runtime;
using LansaLix;
using LansaLix.Ares;
using LansaLix.Ares.SharedSOs;
using LansaLix.EcsEventSystem;
using LansaLix.SharedDataLoader;
using System;
using System.Collections.Generic;
using UnityEngine;


namespace LansaLix
{
	public partial class VisualEffectsSystem : EcsSystem<VisualEffectsSystem.Components>
	{
		public partial class State :
			VisualEffectsSystem.State.IReadonly,
			VisualEffectsSystem.State.IFxRequest
		{
			/// <summary>
			/// Stops the cinematic currently playing, but only if it is a villain, level-start or
			/// local-player cinematic. The switch has no default, so an NPC cinematic or any other
			/// type keeps playing. This state is passed in as the effects request the cinematic
			/// uses while stopping.
			/// </summary>
			public void CancelPlayingCinematic(
				WorldClient worldClient,
				EventSystemState events,
				AppViewersDB viewersDb,
				WorldBoardDB.IReadonly worldBoardDbRo,
				AudioSystem.State.IAudioRequest audioRequest)
			{
				IDataViewerCinematicDecoration playingCinematic;
				if (TryGetCinematicPlaying(viewersDb, out playingCinematic))
				{
					switch (playingCinematic.CinematicType)
					{
						case FxCinematicType.Villain:
						case FxCinematicType.LevelStart:
						case FxCinematicType.LocalPlayer:
							playingCinematic.StopCinematic(
								worldClient, events, viewersDb, worldBoardDbRo, audioRequest, this);
							break;
					}
				}
			}

			/// <summary>
			/// Only one villain cinematic is held at a time, so registering a new one replaces the
			/// previous one.
			/// </summary>
			public void RegisterVillainCinematicController(IDataViewerCinematicDecoration controller)
			{
				registeredVillainCinematic = controller;
			}

			public void ClearRegisteredVillainCinematicController()
			{
				registeredVillainCinematic = default;
			}

			/// <summary>
			/// Checks the unit's own cinematic first and then its minion cinematic, and matches if
			/// either exists. A null or destroyed registration gives false.
			/// </summary>
			public bool HasRegisteredCinematicForVillain(WorldUnitController unitController, FxState type)
			{
				if (!registeredVillainCinematic.IsNullOrDestroyed())
				{
					if (registeredVillainCinematic.HasCinematicForUnit(unitController, type))
						return true;
					if (registeredVillainCinematic.HasCinematicForMinionUnit(unitController, type))
						return true;
				}
				return false;
			}

			/// <summary>
			/// Resolves the unit's base data in two lookups, first the asset GUID from the
			/// scriptable-object database and then the UnitData from the asset library. It then
			/// matches by unit type. A failed lookup at any step gives false without an error.
			/// </summary>
			public bool HasRegisteredCinematicForVillain(EntityHandle unitHandle, FxState type, ScriptableObjectDB.IReadonly scriptableObjectDbRo, AssetLibrary assetLibrary)
			{
				if (!registeredVillainCinematic.IsNullOrDestroyed()
					&& scriptableObjectDbRo.TryGetGuid(unitHandle, out var baseDataAssetGuid)
					&& assetLibrary.TryGetData<UnitData>(baseDataAssetGuid, out var unitData)
					&& registeredVillainCinematic.HasCinematicForUnitType(unitData, type))
				{
					return true;
				}
				return false;
			}

			/// <summary>
			/// A zero simFrameLastCombatVote, the value Clear sets, short-circuits to false
			/// whatever the registered cinematic is doing.
			/// </summary>
			public bool IsWaitingForVillainCinematicToFinish(FxState type)
			{
				if (simFrameLastCombatVote == 0) return false;
				return !registeredVillainCinematic.IsNullOrDestroyed()
					&& registeredVillainCinematic.HasCinematic(type)
					&& !registeredVillainCinematic.IsDonePlaying;
			}

			/// <summary>
			/// Reports a style only while the villain cinematic is still being waited on and its
			/// management style is not None. In every other case, style is set to None.
			/// </summary>
			public bool IsVillainCinematicManagingPlayers(FxState type, out FxCinematicPlayerManagement style)
			{
				if (IsWaitingForVillainCinematicToFinish(type)
					&& !registeredVillainCinematic.IsNullOrDestroyed()
					&& registeredVillainCinematic.PlayerManagement != FxCinematicPlayerManagement.None)
				{
					style = registeredVillainCinematic.PlayerManagement;
					return true;
				}

				style = FxCinematicPlayerManagement.None;
				return false;
			}

			/// <summary>
			/// On failure the marker is set to default, so callers must check the return value
			/// before using it.
			/// </summary>
			public bool TryGetVillainCinematicPlayerMarkerTransform(int index, out Transform marker)
			{
				if (!registeredVillainCinematic.IsNullOrDestroyed()
					&& registeredVillainCinematic.TryGetPlayerMarkerTransform(index, out marker))
				{
					return true;
				}
				marker = default;
				return false;
			}

			/// <summary>
			/// A null or destroyed controller is ignored, and then no level-start cinematic plays.
			/// </summary>
			public void NotifyLevelStartCinematicLoaded(
				IDataViewerCinematicDecoration cinematicController,
				CinemachineBrain worldCameraBrain,
				EntityHandle localPlayerHandle,
				WorldEngine.IReadonly worldEngineRo,
				WorldState.IReadonly worldStateRo,
				AssetLibrary assetLibrary)
			{
				if (!cinematicController.IsNullOrDestroyed())
				{
					cinematicController.PlayCinematicForLevelStart(
						worldCameraBrain, localPlayerHandle, worldEngineRo, worldStateRo, assetLibrary);
				}
			}
			
			/// <summary>
			/// Discards the found cinematic and only reports whether TryGetCinematicForNpcDialogue
			/// found one.
			/// </summary>
			public bool HasCinematicForNpcDialogue(
				Story inkStory,
				NpcDialogueSystem.State.IReadonly npcDialogueSystemRo,
				AppViewersDB viewersDb)
			{
				return TryGetCinematicForNpcDialogue(inkStory, npcDialogueSystemRo, viewersDb, out var cinematic);
			}

			/// <summary>
			/// Maps the Ink story to its asset GUID through the NPC dialogue state and returns the
			/// first cinematic viewer that claims that GUID. A null story or an unknown GUID
			/// returns false before any viewer is checked. When several viewers match, the viewer
			/// database's order decides which one is returned.
			/// </summary>
			public bool TryGetCinematicForNpcDialogue(
				Story inkStory,
				NpcDialogueSystem.State.IReadonly npcDialogueSystemRo,
				AppViewersDB viewersDb,
				out IDataViewerCinematicDecoration cinematic)
			{
				cinematic = default;
				if (inkStory == null || !npcDialogueSystemRo.TryGetInkAssetGuid(inkStory, out var inkAssetGuid))
				{
					return false;
				}
				if (viewersDb.TryGetViewers<IDataViewerCinematicDecoration>(out var cinematics))
				{
					foreach (var viewer in cinematics)
					{
						if (viewer.HasCinematicForNpcDialogue(inkAssetGuid))
						{
							cinematic = viewer;
							return true;
						}
					}
				}
				return false;
			}

			/// <summary>
			/// Deactivates every viewer of NPC type, not just the first one. Cinematics of other
			/// types are left alone.
			/// </summary>
			public void DeactivateAllNpcCinematics(
				WorldClient worldClient,
				EventSystemState events,
				AppViewersDB viewersDb,
				WorldBoardDB.IReadonly worldBoardDbRo,
				AudioSystem.State.IAudioRequest audioRequest,
				VisualEffectsSystem.State.IFxRequest vfxRequest)
			{
				if (viewersDb.TryGetViewers<IDataViewerCinematicDecoration>(out var cinematics))
				{
					foreach (var viewer in cinematics)
					{
						if (viewer.CinematicType == FxCinematicType.NPC)
						{
							viewer.DeactivateNpcCinematic(worldClient, events, viewersDb, worldBoardDbRo, audioRequest, vfxRequest);
						}
					}
				}
			}
			
			/// <summary>
			/// Returns the first local-player cinematic that has the trigger, checked in viewer
			/// database order.
			/// </summary>
			public bool TryGetCinematicForLocalPlayer(
				FxState cineTrigger,
				AppViewersDB viewersDb,
				out IDataViewerCinematicDecoration cinematic)
			{
				cinematic = default;
				if (viewersDb.TryGetViewers<IDataViewerCinematicDecoration>(out var cinematics))
				{
					foreach (var viewer in cinematics)
					{
						if (viewer.CinematicType == FxCinematicType.LocalPlayer
							&& viewer.HasCinematic(cineTrigger))
						{
							cinematic = viewer;
							return true;
						}
					}
				}
				return false;
			}

			public bool IsVfxSystemInitializing()
			{
				return updateMode == UpdateMode.Initializing;
			}

			public bool IsVfxSystemLoading()
			{
				// Relies on UpdateMode's ordering: every value from Initializing through
				// Loading counts as loading, and Gameplay or anything after it counts
				// as initialized.
				return updateMode >= UpdateMode.Initializing
					&& updateMode <= UpdateMode.Loading;
			}

			/// <summary>
			/// Any mode from Gameplay onward counts as initialized, so the tag-based spawn and play
			/// calls below do nothing during initializing or loading.
			/// </summary>
			public bool IsVfxSystemInitialized()
			{
				return updateMode >= UpdateMode.Gameplay;
			}

			/// <summary>
			/// An invalid entity is ignored. Hiding adds the context to the entity's set, and
			/// because the set is a HashSet, hiding twice with the same context needs only one show
			/// to undo it. Showing removes only the given context, and it leaves the entity's set
			/// in the map even when it becomes empty.
			/// </summary>
			public void SetUnitWeaponVisible(
				RequestContext context,
				EntityHandle unitEntity,
				bool isVisible)
			{
				if (!unitEntity.IsValid)
					return;

				if (!isVisible)
				{
					if (!UnitWeaponHiddenContextMap.ContainsKey(unitEntity))
					{
						UnitWeaponHiddenContextMap.Add(unitEntity, new HashSet<RequestContext>());
					}
					UnitWeaponHiddenContextMap[unitEntity].Add(context);
				}
				else
				{
					if (UnitWeaponHiddenContextMap.TryGetValue(unitEntity, out var contextSet))
					{
						contextSet.Remove(context);
					}
				}
			}

			/// <summary>
			/// Walks the active cosmetic effects bound to the unit. The first one with a
			/// FxExtensionCosmeticKwill component supplies all three colors, and the using block
			/// disposes the enumerator even on the early return. If none is found, all three colors
			/// are set to white and the method returns false.
			/// </summary>
			public bool TryGetUnitThematicColors(WorldUnitController unitController,
				out Color primary,
				out Color secondary,
				out Color tertiary)
			{
				using (var fxEnumerator = this.GetActiveFxInstancesEnumerator<FxStateCosmetic>())
				{
					while (fxEnumerator.MoveNext(unitController))
					{
						var currentCosmetic = fxEnumerator.Current.GetComponent<FxExtensionCosmeticKwill>();
						if (currentCosmetic != null)
						{
							primary = currentCosmetic.PrimaryColor;
							secondary = currentCosmetic.SecondaryColor;
							tertiary = currentCosmetic.TertiaryColor;
							return true;
						}
					}
				}
				primary = Color.white;
				secondary = Color.white;
				tertiary = Color.white;
				return false;
			}

			/// <summary>
			/// Resets cameras, the villain registration, ability targets, timers, voting targets,
			/// weapon-hidden contexts and deferred callbacks. Resetting simFrameLastCombatVote to
			/// zero makes IsWaitingForVillainCinematicToFinish return false until that frame is set
			/// again.
			/// </summary>
			public void Clear()
			{
				Log.Info(LogGroups.GameData, "[VfxSystem] Clearing VisualEffectsSystem.State");

				fxTemporaryPrefabPoolRoot = null;
				unitVirtualCamera = null;

				cameraBrain = default;
				ClearRegisteredVillainCinematicController();
				envMoatAssetGuidHandle.Invalidate();

				abilityTargetUnitHandles.Clear();
				abilityTargetUnitControllers.Clear();

				simFrameLocalPlayerFirstSpawn = 0;
				simFrameLastLootSpawn = 0;
				simFrameLastCombatVote = 0;

				lootSpawnDelay = 0f;
				agreedInteractableVotingTarget = EntityHandle.InvalidEntity;
				localPlayerVotingTargetEntity = EntityHandle.InvalidEntity;

				partyVoteBeamTimer.StopTimer();
				gameStateChangeOutroTimer.StopTimer();

				this.UnitWeaponHiddenContextMap.Clear();
				this.DeferredCallbacks.Clear();

				// Persistent pool instances are released before instance tracking is cleared.
				// Temporary pools are cleared before their loaded addressables are released.
				ReleaseAllPersistentFxPoolInstances();
				ClearFxInstanceTracking();
				ClearTemporaryFxPools();
				ReleaseTemporaryLoadedFxAddressables();
			}

			/// <summary>
			/// Uses the invalid entity as the target. That suits the sequences that ignore or reset
			/// the target.
			/// </summary>
			public void SetVotingSequence(VotingSequence sequence)
			{
				SetVotingSequence(sequence, EntityHandle.InvalidEntity);
			}

			/// <summary>
			/// NotVoting and VotingStarted drop the agreed target and stop the party vote beam
			/// timer. Both agreed states record the target, and VotingAgreedFinishing also starts
			/// the beam timer for 0.75 seconds. VotingFinished changes nothing except the stored
			/// sequence, so the agreed target from the previous step stays in place.
			/// </summary>
			public void SetVotingSequence(VotingSequence sequence, EntityHandle votingTarget)
			{
				this.voteSequence = sequence;
				switch (sequence)
				{
					case VotingSequence.NotVoting:
					case VotingSequence.VotingStarted:
						this.agreedInteractableVotingTarget = EntityHandle.InvalidEntity;
						this.partyVoteBeamTimer.StopTimer();
						break;
					case VotingSequence.VotingAgreedWaitingForServer:
						this.agreedInteractableVotingTarget = votingTarget;
						break;
					case VotingSequence.VotingAgreedFinishing:
						this.agreedInteractableVotingTarget = votingTarget;
						this.partyVoteBeamTimer.StartTimer(0.75f);
						break;
					case VotingSequence.VotingFinished:
						break;
				}

				// An invalid target is logged as an empty string instead of its handle.
				Log.Info(LogGroups.Voting, $"[VfxSystem] Set {this.voteSequence} {(votingTarget.IsValid ? (object)votingTarget : "")}");
			}

			public bool IsCurrentVotingSequence(VotingSequence query)
			{
				return this.voteSequence == query;
			}

			/// <summary>
			/// Relies on the declaration order of VotingSequence: only values strictly between
			/// NotVoting and VotingFinished count as active.
			/// </summary>
			public bool IsActiveVotingSequence()
			{
				return this.voteSequence > VotingSequence.NotVoting && this.voteSequence < VotingSequence.VotingFinished;
			}

			/// <summary>
			/// The handle stays -1 when the caster is invalid or the data is null, and then no slot
			/// is taken. Otherwise the slot starts in StartedPrep with the caster and status-effect
			/// data.
			/// </summary>
			public void TrackStatusEffect(
				EntityHandle casterHandle,
				StatusEffectData statusEffectData,
				out int trackerHandle)
			{
				trackerHandle = -1;
				if (casterHandle.IsValid && statusEffectData != null)
				{
					trackerHandle = GetUnusedTrackedAbilitySlot(out var abilityPlayed);
					abilityPlayed.SetStatus(AbilityPlayedInfo.Status.StartedPrep);
					abilityPlayed.SetStatusEffectInfo(casterHandle, statusEffectData);
				}
			}

			/// <summary>
			/// Unlike TrackStatusEffect, this always takes a slot, with no validity check. The
			/// target world position is converted from the fixed-point 2D value to a Vector3.
			/// </summary>
			public void TrackAbility(
				WorldStateChangeUnitPlayAbility wscPlayAbility,
				out int trackerHandle)
			{
				trackerHandle = GetUnusedTrackedAbilitySlot(out var abilityPlayed);
				abilityPlayed.SetStatus(AbilityPlayedInfo.Status.StartedPrep);
				abilityPlayed.SetAbilityInfo(
					wscPlayAbility.UnitEntityHandle,
					wscPlayAbility.AbilityData,
					wscPlayAbility.WasPlayedFromActionNode,
					wscPlayAbility.ModifiedTargetWorldPosition.FixVec2ToVector3());
			}

			/// <summary>
			/// Moves a tracked entry from StartedPrep to ReadyToPlay. An unknown handle is ignored.
			/// </summary>
			public void SetTrackedAbilityFinishedPrep(int trackerHandle)
			{
				if (TryGetTrackedAbility(trackerHandle, out var abilityPlayed))
				{
					abilityPlayed.SetStatus(AbilityPlayedInfo.Status.ReadyToPlay);
				}
			}

			/// <summary>
			/// Marks the entry Played and invalidates its effect handle. After that,
			/// TryGetTrackedAbilityScheduledWaitDuration can no longer find an effect instance
			/// through this entry.
			/// </summary>
			public void SetTrackedAbilityStartedFxPlaying(int trackerHandle)
			{
				if (TryGetTrackedAbility(trackerHandle, out var abilityPlayed))
				{
					abilityPlayed.SetStatus(AbilityPlayedInfo.Status.Played);
					abilityPlayed.fxHandle.Invalidate();
				}
			}

			public void ClearTrackedAbility(int trackerHandle)
			{
				if (TryGetTrackedAbility(trackerHandle, out var abilityPlayed))
				{
					abilityPlayed.Clear();
				}
			}

			/// <summary>
			/// Only in-use entries whose ability data is no longer valid are cleared. Unused
			/// entries are skipped.
			/// </summary>
			public void ClearInvalidTrackedAbilities()
			{
				foreach (var trackedAbility in this.abilityPlayedTrackingList)
				{
					if (trackedAbility.status != AbilityPlayedInfo.Status.Unused
						&& !trackedAbility.HasValidAbilityData)
					{
						trackedAbility.Clear();
					}
				}
			}

			public void ClearAllTrackedAbilities()
			{
				foreach (var trackedAbility in this.abilityPlayedTrackingList)
				{
					trackedAbility.Clear();
				}
			}

			/// <summary>
			/// Handles are assigned as the list count at the time of appending, so a handle outside
			/// 0 to Count-1 is rejected without scanning. For example, with three entries only
			/// handles 0, 1 and 2 are searched for.
			/// </summary>
			public bool TryGetTrackedAbility(
				int trackerHandle,
				out AbilityPlayedInfo trackedAbilityPlayed)
			{
				if (trackerHandle > -1 && trackerHandle < abilityPlayedTrackingList.Count)
				{
					foreach (var trackedAbility in this.abilityPlayedTrackingList)
					{
						if (trackedAbility.trackerHandle == trackerHandle)
						{
							trackedAbilityPlayed = trackedAbility;
							return true;
						}
					}
				}
				trackedAbilityPlayed = default;
				return false;
			}

			public bool TryGetTrackedAbility(
				int trackerHandle,
				AbilityPlayedInfo.Status status,
				out AbilityPlayedInfo trackedAbilityPlayed)
			{
				if (trackerHandle > -1 && trackerHandle < abilityPlayedTrackingList.Count)
				{
					foreach (var trackedAbility in this.abilityPlayedTrackingList)
					{
						if (trackedAbility.trackerHandle == trackerHandle
							&& trackedAbility.Matches(status))
						{
							trackedAbilityPlayed = trackedAbility;
							return true;
						}
					}
				}
				trackedAbilityPlayed = default;
				return false;
			}

			/// <summary>
			/// Both caster and target must be valid. An entry matches when it has the same caster,
			/// the same source status effect and the given target, and the first such entry in list
			/// order is returned.
			/// </summary>
			public bool TryGetTrackedAbility(
				EntityHandle casterHandle,
				EntityHandle targetHandle,
				StatusEffectData sourceStatusEffectData,
				out AbilityPlayedInfo trackedAbilityPlayed)
			{
				if (casterHandle.IsValid && targetHandle.IsValid)
				{
					foreach (var trackedAbility in this.abilityPlayedTrackingList)
					{
						if (trackedAbility.caster == casterHandle
							&& trackedAbility.Matches(sourceStatusEffectData))
						{
							if (targetHandle.IsInvalid || trackedAbility.HasTarget(targetHandle))
							{
								trackedAbilityPlayed = trackedAbility;
								return true;
							}
						}
					}
				}
				trackedAbilityPlayed = default;
				return false;
			}

			/// <summary>
			/// Returns the first entry in list order that matches the caster, the status-effect
			/// data and the status.
			/// </summary>
			public bool TryGetTrackedAbility(
				EntityHandle casterHandle,
				StatusEffectData statusEffectData,
				AbilityPlayedInfo.Status status,
				out AbilityPlayedInfo trackedAbilityPlayed)
			{
				if (casterHandle.IsValid)
				{
					foreach (var trackedAbility in this.abilityPlayedTrackingList)
					{
						if (trackedAbility.caster == casterHandle
							&& trackedAbility.Matches(statusEffectData)
							&& trackedAbility.Matches(status))
						{
							trackedAbilityPlayed = trackedAbility;
							return true;
						}
					}
				}
				trackedAbilityPlayed = default;
				return false;
			}

			/// <summary>
			/// An invalid target handle matches an entry whatever its targets are, so a
			/// caster-and-ability lookup can ignore targets. This is how
			/// TryGetTrackedAbilityScheduledWaitDuration calls it.
			/// </summary>
			public bool TryGetTrackedAbility(
				EntityHandle casterHandle,
				EntityHandle targetHandle,
				AbilityData abilityData,
				out AbilityPlayedInfo trackedAbilityPlayed)
			{
				if (casterHandle.IsValid)
				{
					foreach (var trackedAbility in this.abilityPlayedTrackingList)
					{
						if (trackedAbility.caster == casterHandle
							&& trackedAbility.Matches(abilityData))
						{
							if (targetHandle.IsInvalid || trackedAbility.HasTarget(targetHandle))
							{
								trackedAbilityPlayed = trackedAbility;
								return true;
							}
						}
					}
				}
				trackedAbilityPlayed = default;
				return false;
			}

			public bool TryGetTrackedAbility(
				EntityHandle casterHandle,
				AbilityData abilityData,
				AbilityPlayedInfo.Status status,
				out AbilityPlayedInfo trackedAbilityPlayed)
			{
				if (casterHandle.IsValid)
				{
					foreach (var trackedAbility in this.abilityPlayedTrackingList)
					{
						if (trackedAbility.caster == casterHandle
							&& trackedAbility.Matches(abilityData)
							&& trackedAbility.Matches(status))
						{
							trackedAbilityPlayed = trackedAbility;
							return true;
						}
					}
				}
				trackedAbilityPlayed = default;
				return false;
			}

			/// <summary>
			/// Scans from the highest index down. Slots are reused in place, so this finds the
			/// matching entry at the highest position, which need not be the one tracked most
			/// recently.
			/// </summary>
			public bool TryGetLastTrackedAbility(
				AbilityPlayedInfo.Status status,
				out AbilityPlayedInfo trackedAbilityPlayed)
			{
				for (var i = abilityPlayedTrackingList.Count - 1; i >= 0; i--)
				{
					var trackedAbility = abilityPlayedTrackingList[i];
					if (trackedAbility.Matches(status))
					{
						trackedAbilityPlayed = trackedAbility;
						return true;
					}
				}
				trackedAbilityPlayed = default;
				return false;
			}

			/// <summary>
			/// The first Unused entry is reused with its existing handle. If none is free, a new
			/// entry is appended with handle equal to its index. For example, with two busy entries
			/// the new handle is 2.
			/// </summary>
			public int GetUnusedTrackedAbilitySlot(out AbilityPlayedInfo abilityPlayed)
			{
				foreach (var trackedAbility in this.abilityPlayedTrackingList)
				{
					if (trackedAbility.status == AbilityPlayedInfo.Status.Unused)
					{
						abilityPlayed = trackedAbility;
						return trackedAbility.trackerHandle;
					}
				}
				abilityPlayed = new AbilityPlayedInfo
				{
					trackerHandle = abilityPlayedTrackingList.Count
				};
				this.abilityPlayedTrackingList.Add(abilityPlayed);
				return abilityPlayed.trackerHandle;
			}

			/// <summary>
			/// Finds the caster's entry for this ability with any target, then asks that entry's
			/// FxAbilityCast instance for its wait after the animation impact time. waitTime stays
			/// 0 when either lookup fails.
			/// </summary>
			public bool TryGetTrackedAbilityScheduledWaitDuration(
				EntityHandle unitHandle,
				AbilityData abilityData,
				float animImpactTime,
				out float waitTime)
			{
				waitTime = 0;
				if (TryGetTrackedAbility(
					unitHandle,
					EntityHandle.InvalidEntity,
					abilityData,
					out var trackedAbility)
					&& trackedAbility.Matches(abilityData))
				{
					if (TryGetSpawnedFxInstance(trackedAbility.fxHandle, out FxAbilityCast abilityCast)
						&& abilityCast.TryGetScheduledWaitDurationOnPlayed(animImpactTime, out waitTime))
					{
						return true;
					}
				}
				return false;
			}

			public FxControllerEnumerator<T> GetActiveFxInstancesEnumerator<T>() where T : FxController
			{
				return this.activeFxInstances.GetEnumerator<T>();
			}

			/// <summary>
			/// Releases every active instance of type T, using the mode chosen by
			/// removeImmediately.
			/// </summary>
			public void ReleaseAllActiveFx<T>(bool removeImmediately = true) where T : FxController
			{
				using (var fxEnumerator = this.GetActiveFxInstancesEnumerator<T>())
				{
					while (fxEnumerator.MoveNext())
					{
						this.ReleaseActiveFxInstance(fxEnumerator.Current, removeImmediately);
					}
				}
			}

			/// <summary>
			/// Same as the overload above, but limited to instances bound to the given entity.
			/// </summary>
			public void ReleaseAllActiveFx<T>(EntityHandle boundToEntity, bool removeImmediately = true) where T : FxController
			{
				using (var fxEnumerator = this.GetActiveFxInstancesEnumerator<T>())
				{
					while (fxEnumerator.MoveNext(boundToEntity))
					{
						this.ReleaseActiveFxInstance(fxEnumerator.Current, removeImmediately);
					}
				}
			}

			/// <summary>
			/// Immediate removal despawns the instance and disables its renderers. Otherwise the
			/// particle systems only stop emitting, so particles already alive can finish.
			/// </summary>
			void ReleaseActiveFxInstance(FxController instance, bool removeImmediately)
			{
				if (removeImmediately)
				{
					instance.Despawn(alsoDisableAllRenderers: true);
				}
				else
				{
					instance.Kill(ParticleSystemStopBehavior.StopEmitting);
				}
			}

			/// <summary>
			/// Only runs once the system is initialized. The pooled instance is tracked with
			/// AutoRelease, spawned visible and stamped with the server sim frame and prediction
			/// id, and it is positioned and rotated after Play is called.
			/// </summary>
			public bool TryPlayFx(
				FxAssetCategory type,
				FxAssetTag tag,
				Vector3 position,
				Quaternion rotation,
				PredictionId predictionId)
			{
				if (IsVfxSystemInitialized())
				{
					if (TryGetFxInstanceFromPool<FxController>(type, tag, out var assetGuidHandle, out var svc, true))
					{
						TrackFxInstance(svc, type, FxDespawnMode.AutoRelease, assetGuidHandle, out var handle);
						svc.Spawn(true);
						svc.SpawnSimFrame = this.simFrameServer;
						svc.PredictionId = predictionId;
						svc.Play();
						svc.SetFxPosition(position);
						svc.SetFxRotation(rotation);
						return true;
					}
				}
				return false;
			}

			/// <summary>
			/// An invalid asset GUID returns false at once. This overload does not check
			/// IsVfxSystemInitialized.
			/// </summary>
			public bool TryPlayFx(
				WorldUnitController unitController,
				FxAssetCategory type,
				Guid128Handle assetGuidHandle,
				FxDespawnMode mode,
				PredictionId predictionId,
				out FxHandle handle)
			{
				handle = FxHandle.Invalid;
				if(assetGuidHandle.IsValid)
				{
					using (var enumerator = this.GetActiveFxInstancesEnumerator<FxController>())
					{
						// If the enumerator yields an active instance here, a handle for that
						// instance's SpawnId is returned and no new instance is spawned.
						if (enumerator.MoveNext(handle))
						{
							handle = new FxHandle(enumerator.Current.SpawnId, type, assetGuidHandle);
							return true;
						}
						// When no pool exists for the asset, one is loaded synchronously. If that
						// load fails, the method returns false.
						if ((!HasFxPoolForAsset(type, assetGuidHandle)
							&& !TryLoadFxSynchronous(type, assetGuidHandle, 1, 1)))
						{
							return false;
						}
						if (TryGetFxInstanceFromPool(type, assetGuidHandle, out FxController svc, true))
						{
							TrackFxInstance(svc, type, mode, assetGuidHandle, out handle);
							svc.Spawn(true);
							svc.SpawnSimFrame = this.simFrameServer;
							svc.PredictionId = predictionId;
							// The instance is bound to the unit under the new handle before Play,
							// so it starts attached to the unit.
							svc.BindEntityController(unitController, handle);
							svc.Play();
							return true;
						}
					}
				}
				return false;
			}

			/// <summary>
			/// Spawns and tracks the instance but does not play it, so the caller decides when to
			/// call Play. On failure the handle is Invalid.
			/// </summary>
			public bool TrySpawnFx(
				FxAssetCategory type,
				FxAssetTag tag,
				FxDespawnMode mode,
				PredictionId predictionId,
				out FxHandle handle)
			{
				if (IsVfxSystemInitialized())
				{
					if (TryGetFxInstanceFromPool<FxController>(type, tag, out var assetGuidHandle, out var svc, true))
					{
						TrackFxInstance(svc, type, mode, assetGuidHandle, out handle);
						svc.Spawn(true);
						svc.SpawnSimFrame = this.simFrameServer;
						svc.PredictionId = predictionId;
						return true;
					}
				}
				handle = FxHandle.Invalid;
				return false;
			}

			/// <summary>
			/// isVisible goes both to the pool lookup and to Spawn. On failure the instance is set
			/// to default and the handle to Invalid.
			/// </summary>
			public bool TrySpawnFx<T>(
				FxAssetCategory type,
				FxAssetTag tag,
				FxDespawnMode mode,
				PredictionId predictionId,
				out FxHandle handle,
				out T instance,
				bool isVisible = true) where T : FxController
			{
				if (IsVfxSystemInitialized())
				{
					if (TryGetFxInstanceFromPool<T>(
							type,
							tag,
							out var assetGuidHandle,
							out instance,
							isVisible))
					{
						TrackFxInstance(instance, type, mode, assetGuidHandle, out handle);
						instance.Spawn(isVisible);
						instance.SpawnSimFrame = this.simFrameServer;
						instance.PredictionId = predictionId;

						return true;
					}
				}
				instance = default;
				handle = FxHandle.Invalid;
				return false;
			}

			/// <summary>
			/// Uses the same load-if-missing path as the unit overload of TryPlayFx, and spawns the
			/// instance visible without playing it.
			/// </summary>
			public bool TrySpawnFx(
				FxAssetCategory type,
				Guid128Handle assetGuidHandle,
				FxDespawnMode mode,
				PredictionId predictionId,
				out FxHandle handle)
			{
				handle = FxHandle.Invalid;
				if (!assetGuidHandle.IsValid)
				{
					return false;
				}
				if ((!HasFxPoolForAsset(type, assetGuidHandle)
					&& !TryLoadFxSynchronous(type, assetGuidHandle, 1, 1)))
				{
					return false;
				}
				if (TryGetFxInstanceFromPool(type, assetGuidHandle, out FxController svc, true))
				{
					TrackFxInstance(svc, type, mode, assetGuidHandle, out handle);
					svc.Spawn(true);
					svc.SpawnSimFrame = this.simFrameServer;
					svc.PredictionId = predictionId;
					return true;
				}
				return false;
			}

			/// <summary>
			/// Pulls an instance as FxController and then checks that it is a T. A mismatched
			/// instance is passed back to ReleaseFxInstance before it is tracked, and the method
			/// returns false.
			/// </summary>
			public bool TrySpawnFx<T>(
					FxAssetCategory type,
					Guid128Handle assetGuidHandle,
					FxDespawnMode mode,
					PredictionId predictionId,
					out FxHandle handle,
					out T typedInstance,
					bool isVisible = true) where T : FxController
			{
				handle = FxHandle.Invalid;
				typedInstance = default;
				if (!assetGuidHandle.IsValid)
				{
					return false;
				}
				if ((!HasFxPoolForAsset(type, assetGuidHandle)
					&& !TryLoadFxSynchronous(type, assetGuidHandle, 1, 1)))
				{
					return false;
				}
				if (TryGetFxInstanceFromPool(type, assetGuidHandle, out FxController fxInstance, isVisible))
				{
					if (fxInstance is T typedFXInstance)
					{
						typedInstance = typedFXInstance;
						TrackFxInstance(fxInstance, type, mode, assetGuidHandle, out handle);
						typedInstance.Spawn(isVisible);
						typedInstance.SpawnSimFrame = this.simFrameServer;
						fxInstance.PredictionId = predictionId;
						return true;
					}
					else
					{
						ReleaseFxInstance(fxInstance);
					}
				}
				return false;
			}

			/// <summary>
			/// Tries three sources in order. First is the unit's own targeting asset, which uses
			/// the caller's prediction id. Next is the generic enemy targeting tag for AI units,
			/// then the player targeting tag for the local player, and both of those use
			/// PredictionId.Invalid. Each instance uses ManualRelease and is bound to the unit. Any
			/// other unit type whose own asset is missing gets false.
			/// </summary>
			public bool TrySpawnTargetingFx(WorldUnitController unitController, PredictionId predictionId, out FxHandle handle)
			{
				handle = FxHandle.Invalid;
				WorldUnitFxStateController unitFxStateController = unitController.UnitFxStateController;
				if (unitFxStateController != null)
				{
					var targetFxGuid = new Guid128Handle(unitFxStateController.AssetTargetingFx);
					if (targetFxGuid.IsValid
						&& TrySpawnFx<FxTargetingController>(
							FxAssetCategory.Common,
							targetFxGuid,
							FxDespawnMode.ManualRelease,
							predictionId,
							out handle,
							out var fxTargeting,
							true))
					{
						fxTargeting.BindEntityController(unitController, handle);
						return true;
					}
				}
				if (unitController is WorldAIUnitController
					&& TrySpawnFx<FxTargetingController>(
						FxAssetCategory.Common,
						FxAssetTag.EnemyAbilityTargeting,
						FxDespawnMode.ManualRelease,
						PredictionId.Invalid,
						out handle,
						out var enemyFxTargeting,
						true))
				{
					enemyFxTargeting.BindEntityController(unitController, handle);
					return true;
				}
				if (unitController is WorldLocalPlayerUnitController
					&& TrySpawnFx<FxTargetingController>(
						FxAssetCategory.Common,
						FxAssetTag.PlayerAbilityTargeting,
						FxDespawnMode.ManualRelease,
						PredictionId.Invalid,
						out handle,
						out var playerFxTargeting,
						true))
				{
					playerFxTargeting.BindEntityController(unitController, handle);
					return true;
				}
				return false;
			}
		}

	}
}
