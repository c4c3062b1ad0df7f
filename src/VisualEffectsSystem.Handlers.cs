/*
 * Turns simulation events and per-frame updates into visual effects: it spawns, binds, plays,
 * refreshes and kills pooled fx instances for status effects, ability casts, emotes and ambient
 * environment effects. Event handlers read the world state change carried by each event, look up
 * live fx through the shared vfxState and its per-entity enumerators, and return HandlerResult
 * values where the event system expects one. Update helpers poll read-only databases for the local
 * player, while the mode methods move vfxState.updateMode through initializing, loading, gameplay
 * and outro phases. It also holds static range checks over targeting data and conditional debug
 * logging.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Text;
using FixedPointy;
using JetBrains.Annotations;
using LansaLix;
using LansaLix.Ares;
using LansaLix.Ares.SharedSOs;
using LansaLix.EcsEventSystem;
using LansaLix.ReplaySystem;
using UnityEngine;
using Transform = UnityEngine.Transform;

namespace LansaLix
{
    public partial class VisualEffectsSystem : EcsSystem<VisualEffectsSystem.Components>
    {
        // Private dependencies helper functions 
        #region Handle Events

        private EcsEventSystem.HandlerResult HandleEventOnUnitStatusEffectStacksRemoved(
            EcsEventSystem.EventOnUnitStatusEffectStacksRemoved ev, bool wasQueued, Components comps)
        {
            // Only the state change carried by the event is used; the target unit's fx are found
            // by entity handle, so an event for a unit with no spawned status fx walks nothing and
            // still succeeds.
            var wsc = ev.WorldStateChange;
            var statusEffectData = wsc.StatusEffectData;
            var targetUnitEntityHandle = wsc.TargetUnitEntityHandle;

            // A status effect whose data has no valid fx address has nothing to show, so the event
            // is consumed at once.
            var fxHandle = new Guid128Handle(statusEffectData.AssetAddressStatusEffectFx);
            if (fxHandle.IsValid == false)
            {
                return EcsEventSystem.HandlerResult.Success;
            }

            // While the intro cinematic is pending, the handler returns QueueEvent instead of
            // touching fx, so stack removals are not applied to visuals that the cinematic is
            // still holding back.
            if (comps.vfxState.IsWaitingForVillainCinematicToFinish(FxState.CinematicIntro))
            {
                return EcsEventSystem.HandlerResult.QueueEvent;
            }

            // The enumerator is disposed by the using declaration at method exit; MoveNext with an
            // entity handle steps only through FxStatusEffect instances spawned on that unit.
            using var fxControllerEnumerator = comps.vfxState.GetActiveFxInstancesEnumerator<FxStatusEffect>();
            while (fxControllerEnumerator.MoveNext(targetUnitEntityHandle))
            {
                // Both the fx asset and the status data must match, so two status effects that
                // share one fx asset do not deplete each other.
                if (fxControllerEnumerator.Current.AssetGuidHandle == fxHandle && fxControllerEnumerator.Current.Matches(statusEffectData))
                {
                    // A stacking status effect has multiple instances (sources). We would only want to deplete (reduce the intensity) when ALL of the sources have removed their stacks. 
                    // We also do not want to be hampered by having the ecs events arrive at different times. 
                    if (wsc.NewStacksValue == 0 && comps.statusEffectDbRo.GetHasEntity(targetUnitEntityHandle))
                    {
                        // The database is checked rather than the event stream because events from
                        // different sources can arrive in any order.
                        var statusEffects = comps.statusEffectDbRo.GetStatusEffects(targetUnitEntityHandle);
                        foreach (var v in statusEffects)
                        {
                            // Another source that still holds stacks of the same status keeps the
                            // fx at full strength. For example, if caster A drops to 0 while
                            // caster B still holds 2 stacks, the handler returns here.
                            if (v.Stacks > 0 && v.SourceUnitEntityHandle != wsc.CasterUnitEntityHandle && v.StatusDataId == statusEffectData.Guid)
                            {
                                // Returning from inside the loop also skips the refresh pass
                                // below, so the fx keep their current look.
                                return EcsEventSystem.HandlerResult.Success;
                            }
                        }
                    }

                    // Reached for a nonzero new stack count, or for zero when no other source
                    // holds stacks of this status.
                    fxControllerEnumerator.Current.OnStatusEffectStacksRemoved(wsc.NewStacksValue);
                }
            }

            // refresh the status
            fxControllerEnumerator.Reset();
            // The first loop exhausted the enumerator, so it is rewound before this pass. This
            // pass refreshes every status fx on the unit, not only the one whose stacks changed.
            while (fxControllerEnumerator.MoveNext(targetUnitEntityHandle))
            {
                fxControllerEnumerator.Current.OnRefreshStatusEffectVisuals();
            }

            return EcsEventSystem.HandlerResult.Success;
        }

        /// <summary>
        /// Create status effect fx on a world unit based on the status effect DB
        /// </summary>
        private void UpdateHandler_TryAttachStatusEffectFxFromDb(Components comps,
            WorldUnitController? unitController = null)
        {
            // The optional parameter defaults to null, and a call without a controller does
            // nothing.
            if (unitController == null)
            {
                return;
            }

            var statusEntityHandle = unitController.EntityHandle;

            // Units absent from the status database have no effects to show.
            if (comps.statusEffectDbRo.GetHasEntity(statusEntityHandle) == false)
            {
                return;
            }

            var statusEffectState = comps.statusEffectDbRo.GetStatusEffects(statusEntityHandle);
            foreach (var state in statusEffectState)
            {
                // Entries with zero or negative stacks are skipped, and so are status ids whose
                // StatusEffectData cannot be loaded from the asset library.
                if (state.Stacks <= 0 ||
                    comps.assetLibrary.TryGetData<StatusEffectData>(state.StatusDataId, out var statusEffectData, true) == false)
                {
                    continue;
                }

                var fxHandle = new Guid128Handle(statusEffectData.AssetAddressStatusEffectFx);
                // An fx already spawned on this unit for the same asset is not spawned again, so
                // repeated calls do not stack duplicate visuals.
                if (fxHandle.IsValid == false || comps.vfxState.TryGetSpawnedFxInstance<FxStatusEffect>(statusEntityHandle, fxHandle, out _))
                {
                    continue;
                }

                // The new instance gets the current stack count straight away, so its intensity
                // matches the database rather than starting from zero.
                if (TrySpawnStatusEffectFx(comps, statusEntityHandle, unitController, fxHandle, statusEffectData, PredictionId.Invalid, out var newFxInstance))
                {
                    newFxInstance.OnStatusEffectStacksAdded(state.Stacks);
                }
            }
        }

        /// <summary>
        /// Stops the local player's emote fx once its equipped emote is no longer wanted, and does
        /// nothing when there is no local player in the world.
        /// </summary>
        private void UpdateHandler_StopEndTurnEmoteIfNecessary(Components comps)
        {
            // Getting Local player's Emote Entity from DB
            var localPlayerEntity = comps.networkSystemRo.LocalEntityHandleInWorld;

            // If localPlayer does not exist, we might be going to the restore
            if (localPlayerEntity.IsInvalid)
            {
                return; // No need to update rest of the code
            }

            // Proceeds only when an emote cosmetic is equipped and that same cosmetic is the one
            // the inventory reports as playing; in every other case there is nothing to stop.
            if (!(CosmeticsHelper.TryGetCosmeticInSlot(comps.networkSystemRo.LocalEntityHandleInWorld, CosmeticSlotType.Emote, comps.inventoryDbRo, comps.characterClassDbRo, comps.assetLibrary, out CosmeticData cosmeticData) &&
                  comps.inventoryDbRo.GetCosmeticDataIdPlaying(localPlayerEntity) == cosmeticData.Guid))
            {
                return;
            }

            UpdateHandler_StopCosmeticEmoteFxOnLocalPlayer(localPlayerEntity, cosmeticData.Guid, comps);
        }

        // HandleEvent helper functions ==============================
        private void HandleEventOnAbilityUnlocked(
            EcsEventSystem.EventOnAbilityUnlocked ev, bool wasQueued, Components comps)
        {
            // Unlocking an ability only starts an asynchronous load of its fx, so later casts can
            // find them in memory.
            WorldStateChangeAbilityUnlocked wsc = ev.WorldStateChange;
            var abilityData = wsc.AbilityData;
            TryLoadFxAsyncForPlayerAbility(comps, abilityData);
        }

        private void HandleEventOnAbilityAscended(
            EcsEventSystem.EventOnAbilityAscended ev, bool wasQueued, Components comps)
        {
            WorldStateChangeAbilityAscended wsc = ev.WorldStateChange;
            // The fx for the new ability id are loaded, while the unit controller is told which
            // old ability id is being upgraded.
            var abilityData = wsc.ToAbilityDataId;
            TryLoadFxAsyncForPlayerAbilityDataId(comps, abilityData);

            WorldUnitController unitController = comps.entitiesSystem.GetWorldUnitController(ev.WorldStateChange.SourceEntityHandle);
            // A missing controller, for example a unit with no spawned view, leaves only the fx
            // load done.
            unitController?.UpgradeAbility(ev.WorldStateChange.FromAbilityDataId);
        }

        private void HandleEventOnAbilityUpgraded(EcsEventSystem.EventOnAbilityUpgraded ev, bool wasQueued, Components comps)
        {
            // Unlike ascension, an upgrade keeps the same ability data, so no new fx load is
            // started.
            WorldUnitController? unitController = comps.entitiesSystem.GetWorldUnitController(ev.WorldStateChange.SourceEntityHandle);
            unitController?.UpgradeAbility(ev.WorldStateChange.AbilityData.Guid);
        }

        private void HandleEventAbilityActivate(EcsEventSystem.EventAbilityActivate ev, bool wasQueued, Components comps)
        {
            // Any ability activation stops every cosmetic emote fx on the local player, so emotes
            // never overlap casts.
            UpdateHandler_StopAllCosmeticEmoteFxOnLocalPlayer(comps.networkSystemRo.LocalEntityHandleInWorld, comps);
        }

        private void HandleEventOnUnitPlayedAbility(EcsEventSystem.EventOnUnitPlayedAbility ev, bool wasQueued, Components comps)
        {
            WorldStateChangeUnitPlayAbility wsc = ev.WorldStateChange;
            EntityHandle unitEntityHandle = wsc.UnitEntityHandle;

            // Does track (has listener) & in the right status to play
            if (comps.vfxState.TryGetTrackedAbility(unitEntityHandle, wsc.AbilityData, AbilityPlayedInfo.Status.ReadyToPlay, out var abilityPlayed) == false)
            {
                return;
            }

            // HasCastFx?
            if (comps.viewersDb.TryGetViewer(unitEntityHandle, out IDataViewerFxStateController? viewer) == false || viewer.IsNullOrDestroyed())
            {
                return;
            }

            using var fxControllerEnumerator = comps.vfxState.GetActiveFxInstancesEnumerator<FxAbilityCast>();
            // kill channeling fx 
            while (fxControllerEnumerator.MoveNext(viewer.EntityHandle))
            {
                if (fxControllerEnumerator.Current.IsPlaying &&
                    fxControllerEnumerator.Current.AbilityPlaybackMode == FxAbilityCast.FxPlaybackMode.Channeled)
                {
                    fxControllerEnumerator.Current.Kill(ParticleSystemStopBehavior.StopEmitting);
                }
            }

            // tell IDataViewer that the ability was played
            viewer.NotifyEcsEvent(ev, comps.worldStateRo, comps.assetLibrary);

            // The enumerator is rewound and then looked up by the tracked fx handle instead of by
            // entity, which finds the one instance prepared for this cast.
            fxControllerEnumerator.Reset();
            if (fxControllerEnumerator.MoveNext(abilityPlayed.fxHandle))
            {
                FxAbilityCast instance = fxControllerEnumerator.Current;
                TargetInfo.IReadonly? targetInfo = AbilityDBHelper.GetTargetInfoDefaultOrMutation(abilityPlayed.abilityData, unitEntityHandle, comps.statusEffectDbRo, out _);
                // The instance may have been held with another despawn mode while waiting, so its
                // default is put back before playback.
                instance.DespawnMode = instance.DefaultDespawnMode;
                instance.BindCamera(comps.vfxState.unitVirtualCamera);
                instance.BindAbilityPlayedInfo(abilityPlayed);
                // Binding runs in a fixed order: camera, played info, then the caster's current
                // root position and the tracked target position, with any status mutation of the
                // targeting applied, before OnParamBindingComplete closes the binding and Play
                // starts the fx.
                instance.BindAbilityTargetParams(viewer.RootTransform.position, abilityPlayed.targetPosition, targetInfo);
                instance.OnParamBindingComplete(comps);
                instance.Play();
                wsc.AbilityData.TryGetAnimationTypeTag(out var animTag);
                // Playback speed is matched to the ability's animation tag after Play, using the
                // scheduling component.
                instance.SynchronizePlaybackSpeed(animTag.AnimationType, animTag.CustomAnimationTypeTag, comps.scheduling);
            }
        }

        // =====================================================

        private void HandleEventAbilityAnimationOnImpact(EcsEventSystem.EventAbilityAnimationOnImpact ev, bool wasQueued,
            Components comps)
        {
            var entHandle = ev.UnitEntityHandle;

            // Every active cast fx on the unit receives the impact marker, and the block disposes
            // the enumerator right after.
            using (var fxControllerEnumerator = comps.vfxState.GetActiveFxInstancesEnumerator<FxAbilityCast>())
            {
                while (fxControllerEnumerator.MoveNext(entHandle))
                {
                    fxControllerEnumerator.Current.OnAnimImpactMarker();
                }
            }
        }

        private void HandleEventOnUnitTeleported(EcsEventSystem.EventOnUnitTeleported ev, bool wasQueued, Components comps)
        {
            if (comps.viewersDb.TryGetViewer(ev.WorldStateChange.UnitHandle, out IDataViewerUnitPlayer viewer))
            {
                // A teleport switches the unit viewer out of cutscene mode; units without such a
                // viewer are ignored.
                viewer.CutsceneMode = false;
            }
        }


        /// <summary>
        /// Prepares a cast fx before the ability plays and records its handle on abilityPlayed for
        /// tracking. It returns false when ability data, a valid cast fx address or a live caster
        /// viewer is missing, or when the spawned fx is released again; it returns true otherwise,
        /// including when the spawn itself fails.
        /// </summary>
        private bool UpdateHandler_PrepareFxForAbilityPlayed(AbilityPlayedInfo abilityPlayed, Components comps)
        {
            if (!abilityPlayed.HasValidAbilityData)
            {
                return false;
            }

            var abilityFxGuidHandle = (Guid128Handle)abilityPlayed.abilityData.AssetAddressCastFx;
            if (!abilityFxGuidHandle.IsValid)
            {
                return false;
            }

            EntityHandle ownerEntHandle = abilityPlayed.caster;
            if (!comps.viewersDb.TryGetViewer(ownerEntHandle, out IDataViewerFxStateController? viewer) || viewer.IsNullOrDestroyed())
            {
                return false;
            }

            // Cast fx are spawned with an invalid prediction id, so they are not tied to any
            // predicted action.
            const PredictionId predictionId = PredictionId.Invalid; // ability fx may not have any traces of Prediction possibility

            if (comps.vfxState.TrySpawnAbilityFx(abilityFxGuidHandle, predictionId, out FxHandle fxHandle, out FxAbilityCast targetFxInstance))
            {
                // Some ability fx may be configured with triggers -- in such cases, there's no guarantee they will be played. Shouldn't setup tracking info for them. 
                if (abilityPlayed.wasPlayedFromActionNode && targetFxInstance.AbilityFxTriggerMode == FxAbilityCast.FxTriggerMode.PlayedByInstigatorUnitOnly)
                {
                    comps.vfxState.ReleaseFxInstance(targetFxInstance);
                    return false; // not playing this ability fx. 
                }

                // Fx set to play only on hits are released when the played ability has no targets.
                if (!abilityPlayed.HasTargets && targetFxInstance.AbilityFxTriggerFilter == FxAbilityCast.FxTriggerFilters.PlayOnlyIfHitsTargets)
                {
                    comps.vfxState.ReleaseFxInstance(targetFxInstance);
                    return false; // not playing fx as it was not enabled with any targets in ability data. 
                }

                // The result of binding is not checked, so the fx stays tracked even when no
                // controller was found for the caster.
                UpdateHandler_BindEntityController(ownerEntHandle, targetFxInstance, fxHandle, comps);

                using (var coordinatorFxEnum = comps.vfxState.GetActiveFxInstancesEnumerator<FxAbilityCoordinator>())
                {
                    // Only the first coordinator fx on the caster's viewer entity is bound.
                    if (coordinatorFxEnum.MoveNext(viewer.EntityHandle))
                    {
                        targetFxInstance.BindAbilityCoordinator(coordinatorFxEnum.Current);
                    }

                    // Prepared FX can be setup for AbilityPlayInfo tracking
                    abilityPlayed.SetFxHandle(fxHandle);
                    if (targetFxInstance.TryGetDamageFxAssetGuid(out Guid128Handle damageFxGuid))
                    {
                        // The damage fx guid and its trigger are copied onto abilityPlayed, so
                        // they can be spawned on victims without this cast instance.
                        abilityPlayed.SetDamageFx(damageFxGuid, targetFxInstance.DamageVictimFxTrigger);
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Bind fx to appropriate Entity controllers in the world. 
        /// </summary>
        private bool UpdateHandler_BindEntityController(EntityHandle entHandleOwner, IFxController targetFxInstance, FxHandle fxHandle, Components comps)
        {
            // The entity must exist in the entity database before its type can be read.
            if (!comps.entityDbRo.GetHasEntity(entHandleOwner))
            {
                return false;
            }

            EntityType entityType = comps.entityDbRo.GetEntityType(entHandleOwner);
            // Each supported type has its own controller getter; a null controller means no world
            // object exists for the entity, and the bind is skipped with false.
            switch (entityType)
            {
                case EntityType.Unit:
                {
                    WorldUnitController worldUnitController = comps.entitiesSystem.GetWorldUnitController(entHandleOwner);
                    if (worldUnitController == null)
                    {
                        return false;
                    }

                    targetFxInstance.BindEntityController(worldUnitController, fxHandle);
                    break;
                }
                case EntityType.Interactable:
                {
                    WorldInteractableController worldInteractableController = comps.entitiesSystem.GetWorldInteractableController(entHandleOwner);

                    if (worldInteractableController == null)
                    {
                        return false;
                    }

                    targetFxInstance.BindEntityController(worldInteractableController, fxHandle);
                    break;
                }
                case EntityType.Pickup:
                {
                    WorldPickupController worldPickupController = comps.entitiesSystem.GetWorldPickupController(entHandleOwner);
                    if (worldPickupController == null)
                    {
                        return false;
                    }

                    targetFxInstance.BindEntityController(worldPickupController, fxHandle);
                    break;
                }
                case EntityType.Loot:
                {
                    WorldLootController worldLootController = comps.entitiesSystem.GetWorldLootController(entHandleOwner);
                    if (worldLootController == null)
                    {
                        return false;
                    }

                    targetFxInstance.BindEntityController(worldLootController, fxHandle);
                    break;
                }
                case EntityType.Totem:
                {
                    WorldTotemController? worldTotemController = comps.entitiesSystem.GetWorldTotemController(entHandleOwner);
                    if (worldTotemController == null)
                    {
                        return false;
                    }

                    targetFxInstance.BindEntityController(worldTotemController, fxHandle);
                    break;
                }

                // Types without a case here return false, so callers cannot attach fx to them.
                default: // unsupported type
                    return false;
            }

            return true;
        }

        #endregion // Handle Events


        #region Handle UpdateFunctions
        
        // ====================
        // UPDATE FX ENVIRONMENTAL  ========================================================
        private void VfxSystem_UpdateFxEnvironmental(Components comps)
        {
            // When environmental fx are off, neither the offset nor spawning is updated, so the
            // stored offset and timer stay as they were.
            if (comps.vfxState.IsEnvironmentalFxEnabled == false)
            {
                return; // do not do any work if disabled. 
            }

            if (comps.vfxState.IsVfxSystemInitialized() == false)
            {
                return;
            }

            // Runs before the timer check because movement must also reset the offset and restart
            // the timer while a delay is still running.
            UpdateFxEnvironmental_UpdateSpawnOffset(comps); // excute this even if spawn delay is currently active

            // Spawning happens only once the delay expires; refreshing with false then leaves the
            // timer inactive until movement restarts it.
            if (comps.vfxState.HasEnviroFxSpawnDelayTimerExpired())
            {
                // spawn delay timer does not need to be active if not necessary. 
                comps.vfxState.RefreshEnviroFxSpawnDelayTimer(false);

                UpdateFxEnvironmental_SpawnWorldElement(comps);
            }
        }

        /// <summary>
        /// Keeps environmental fx ahead of the moving local player. While the player moves, each
        /// time they move at least the trigger distance from the last recorded position, the offset
        /// is set along the move direction and the old ambient fx are cleared.
        /// </summary>
        private void UpdateFxEnvironmental_UpdateSpawnOffset(Components comps)
        {
            if (comps.worldBoardDbRoPredicted.GetEntityIsMoving(comps.networkSystemRo.LocalEntityHandle))
            {
                FixVec2 posLocalplayer = comps.worldBoardDbRoPredicted.GetEntityPosition(comps.networkSystemRo.LocalEntityHandle);
                // The delta is measured from the position recorded at the last trigger, not from
                // the previous frame, so slow movement builds up until it passes the threshold.
                FixVec2 delta = posLocalplayer - comps.vfxState.envPrevLocalPlayerPos;

                if (delta.GetMagnitude() >= comps.vfxState.envSpawnOffsetTriggerDist)
                {
                    comps.vfxState.envPrevLocalPlayerPos = posLocalplayer;
                    delta = delta.Normalize();
                    // The offset points along the movement at full radius length. Example: delta
                    // (3,4) with magnitude 5 and trigger distance 4 triggers; normalized it is
                    // (0.6,0.8), and with radius 10 the offset becomes (6,8).
                    comps.vfxState.envSpawnOffset = new FixVec2(delta.X * comps.vfxState.maxEnvFxFixRadius, delta.Y * comps.vfxState.maxEnvFxFixRadius);

                    // begin cleaning instances where the position does not match. 
                    int envSpawnReleaseCount = 0;
                    // Scans all active fx and stops emitting on those using the environmental
                    // asset. The count is compared before increment, so with maxEnvFxSpawned 3 the
                    // loop breaks after the fourth kill.
                    for (int index = 0; index < comps.vfxState.activeFxInstances.List.Count; index++)
                    {
                        FxController fxController = comps.vfxState.activeFxInstances.List[index];
                        if (fxController.AssetGuidHandle == comps.vfxState.envMoatAssetGuidHandle)
                        {
                            fxController.Kill(ParticleSystemStopBehavior.StopEmitting);
                            if (envSpawnReleaseCount++ >= comps.vfxState.maxEnvFxSpawned)
                            {
                                break;
                            }
                        }
                    }
                    // Restarting the delay timer gives the killed fx time to fade before new ones
                    // spawn at the new offset.
                    comps.vfxState.RefreshEnviroFxSpawnDelayTimer(true);
                }
            }
            else
            {
                // A standing player gets no offset, so new fx spawn around their own position.
                comps.vfxState.envSpawnOffset = FixVec2.Zero;
            }
        }

        private void UpdateFxEnvironmental_SpawnWorldElement(Components comps)
        {
            if (comps.vfxState.envMoatAssetGuidHandle.IsValid == false)
            {
                return;
            }

            FixVec2 localPlayerPos = comps.worldBoardDbRoPredicted.GetEntityPosition(comps.networkSystemRo.LocalEntityHandle);
            // Spawning needs a nav mesh whose bounds contain the local player; otherwise nothing
            // spawns this update.
            if (comps.navigationRo.TryGetNavMeshInstanceWithPointInBounds(localPlayerPos, out EntityHandle navMeshEntHandle))
            {
                // Each pass asks vfxState how many fx to spawn and draws a candidate position from
                // the player position for each one.
                var toSpawnCount = comps.vfxState.GetEnviroFxSpawnCount();

                for (int iSpawn = 0; iSpawn < toSpawnCount; iSpawn++)
                {
                    FixVec2 spawnPosition = comps.vfxState.GetEnviroFxSpawnPos(localPlayerPos); // possible spawn position
                    // A candidate is first snapped to the nearest nav mesh point within half a
                    // unit; failing that, a raycast from the player toward it uses the hit
                    // position, and a candidate with neither result is skipped.
                    if (comps.navigationRo.GetClosestPointOnNavMesh(navMeshEntHandle, spawnPosition, Fix.Half, out FixVec2 successfulGuess) == false)
                    {
                        RaycastResult res = default;
                        if (comps.navigationRo.Raycast(navMeshEntHandle, localPlayerPos, spawnPosition, ref res) == false)
                        {
                            continue;
                        }

                        successfulGuess = res.Position;
                    }

                    // Environmental fx are temporary and auto-released, so no handle is kept after
                    // Play.
                    if (comps.vfxState.TrySpawnFx<FxController>(FxAssetCategory.Temporary, comps.vfxState.envMoatAssetGuidHandle, FxDespawnMode.AutoRelease,
                        PredictionId.Invalid, out FxHandle fxHandle, out FxController fxController))
                    {
                        // The movement offset is added after snapping, so the final position is
                        // not checked against the nav mesh again.
                        successfulGuess += comps.vfxState.envSpawnOffset;
                        fxController.SetFxPosition(FixedPointyUnityExtensions.FixVec2ToVector3(successfulGuess));
                        fxController.Play();
                    }
                }
            }
        }

        #endregion

        #region Public TargetRange Utility
        [PublicAPI]
        public static bool HasTargetInRange(Components comps, EntityHandle instigator, TargetInfo.IReadonly targetInfo, FixVec2 targetPosition, bool usePredicted = false)
        {
            // A null target description always means no target.
            if (targetInfo == null)
            {
                return false;
            }
            // Predicted positions are used only when asked for; combat data always comes from the
            // non-predicted database.
            WorldBoardDB.IReadonly worldBoardDb = usePredicted ? comps.worldBoardDbRoPredicted : comps.worldBoardDbRo;
            UnitCombatDB.IReadonly unitCombatDb = comps.unitCombatDbRo;
            TotemDB.IReadonly totemDB = comps.totemDbRo;

            // The instigator must have both a board position and combat data before its team can
            // be read.
            if (!worldBoardDb.GetHasEntity(instigator) || !unitCombatDb.GetHasEntity(instigator))
            {
                return false;
            }

            Team instigatorTeam = unitCombatDb.GetTeam(instigator);
            // Only units on the Friendly team are checked, skipping the instigator itself, and the
            // first one TargetSelector accepts ends the search with true.
            foreach (var target in unitCombatDb.GetUnitsOnTeam(Team.Friendly))
            {
                if (target != instigator && worldBoardDb.GetHasEntity(target))
                {
                    if (TargetSelector.ContainsTarget(instigator, instigatorTeam, target, targetInfo, false, targetPosition, out _, comps.worldStateRo))
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        [PublicAPI]
        public static bool HasTargetInRange(Components comps, EntityHandle instigatorUnit, EntityHandle targetUnit, TargetInfo.IReadonly targetInfo, FixVec2 targetPosition, bool usePredicted = false)
        {
            if (targetInfo == null)
            {
                return false;
            }

            // An instigator is never its own target here.
            if (instigatorUnit == targetUnit)
            {
                return false;
            }

            WorldBoardDB.IReadonly worldBoardDb = usePredicted ? comps.worldBoardDbRoPredicted : comps.worldBoardDbRo;
            UnitCombatDB.IReadonly unitCombatDb = comps.unitCombatDbRo;

            if (!worldBoardDb.GetHasEntity(instigatorUnit) || !unitCombatDb.GetHasEntity(instigatorUnit))
            {
                return false;
            }

            // Both units need board and combat entries; a missing entry gives false, not an error.
            if (!worldBoardDb.GetHasEntity(targetUnit) || !unitCombatDb.GetHasEntity(targetUnit))
            {
                return false;
            }

            Team instigatorTeam = unitCombatDb.GetTeam(instigatorUnit);
            if (TargetSelector.ContainsTarget(instigatorUnit, instigatorTeam, targetUnit, targetInfo, false, targetPosition, out _, comps.worldStateRo))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Plain distance check used only for the OnNextTurnDirectAttack timing; every other timing
        /// type returns false.
        /// </summary>
        [PublicAPI]
        public static bool HasTargetInRange(Components comps, EntityHandle instigatorUnit, EntityHandle targetUnit, AIActionTimingType actionTimingType, float maxAbilityDistance, bool usePredicted = false)
        {
            // utilize the abilityMaxRange to determine if the nodes should be disabled based on the abilityRang and timingType. 

            if (instigatorUnit == targetUnit)
            {
                return false;
            }

            if (actionTimingType == AIActionTimingType.OnNextTurnDirectAttack)
            {
                WorldBoardDB.IReadonly worldBoardDb = usePredicted ? comps.worldBoardDbRoPredicted : comps.worldBoardDbRo;
                UnitCombatDB.IReadonly unitCombatDb = comps.unitCombatDbRo;

                if (!worldBoardDb.GetHasEntity(instigatorUnit))
                {
                    return false;
                }

                if (!worldBoardDb.GetHasEntity(targetUnit))
                {
                    return false;
                }

                FixVec2 instigatorPosition = worldBoardDb.GetEntityPosition(instigatorUnit);
                FixVec2 targetPosition = worldBoardDb.GetEntityPosition(targetUnit);
                Fix distance = (instigatorPosition - targetPosition).GetMagnitude();

                // The target's radius widens the reach, and a target without combat data counts as
                // radius 0. Example: distance 5, max distance 4 and radius 1.5 give 5 <= 5.5, so
                // true.
                Fix targetingRadius = unitCombatDb.GetHasEntity(targetUnit) ? unitCombatDb.GetTargetingRadius(targetUnit) : 0;
                if (distance.ToFloat() <= maxAbilityDistance + targetingRadius.ToFloat())
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Scans every action of every evaluation block in every AI state and keeps the largest max
        /// range of any ability found. Actions without an ability, or whose ability is null, are
        /// skipped; empty input leaves maxRange at zero.
        /// </summary>
        public static bool TryGetMaxRangeForAiEvaluationBlocks(IReadOnlyList<AIState> aiStates, out Fix maxRange)
        {
            maxRange = Fix.Zero;
            foreach (var aiState in aiStates)
            {
                foreach (var evaluationBlock in aiState.EvaluationBlocks)
                {
                    foreach (var action in evaluationBlock.GetActions())
                    {
                        if (action.TryGetAbility(out var abilityWrapper))
                        {
                            var ability = abilityWrapper.GetAbility();
                            if (ability != null)
                            {
                                var abilityRange = ability.GetTargetInfo().GetRangeRo().GetMaxRange();
                                if (abilityRange > maxRange)
                                {
                                    maxRange = abilityRange;
                                }
                            }
                        }
                    }
                }
            }

            // True only when some ability has a range above zero, so all-zero ranges report false
            // even though maxRange is still set.
            return maxRange > Fix.Zero;
        }
        #endregion

        #region Debug

        private void Debug_ReportWorldStateChanges(Components comps, GameState gameState)
        {
            // Logs each world state change of the latest simulation step as a warning, tagged with
            // the given game state.
            WorldStateChangeCollection.IReadonly latestWSC = comps.runSimSystemRo.GetLatestWorldStateChanges();

            foreach (var wsc in latestWSC.WorldStateChangesListRo)
            {
                // Remote movement frames and action begin and end entries are left out of the
                // report.
                if (wsc is WorldStateChangeRemotePlayerMovementFrame || wsc is WorldStateChangeActionBegin || wsc is WorldStateChangeActionEnd)
                {
                    continue;
                }

                Log.Warning(LogGroups.Gameplay, $"[VfxSystem] (gameState: {gameState}) - WSC: {wsc}");
            }
        }

        /// <summary>
        /// Builds a one-line summary: the active fx count first, then, for each non-null instance,
        /// the separator, its debug name and seconds since spawn to two decimals, such as "2|FxA
        /// 1.25|FxB 0.40" with "|" as separator. Null entries are counted but not listed.
        /// </summary>
        public string Debug_ReportActiveFx(Components comps, string seperator)
        {
            var sb = new StringBuilder();
            sb.Append(comps.vfxState.activeFxInstances.List.Count);
            foreach (var fxController in comps.vfxState.activeFxInstances)
            {
                if (fxController != null)
                {
                    var fxElapsedTime = ReplaySystem.UnityTime.Time.realtimeSinceStartup - fxController.SpawnTime;
                    sb.Append(seperator +  $"{fxController.DebugName} {fxElapsedTime.ToString("f2")}");
                }
            }

            return sb.ToString();
        }

        #region Optional debug calls for this System
        /// <summary>
        /// With the Conditional attribute, calls compile away, arguments included, unless
        /// FX_TRACE_LOG is defined.
        /// </summary>
        [Conditional("FX_TRACE_LOG")]
        public static void TraceLog(string message)
        {
            Log.Warning(LogGroups.Engine, $"{message}  @Time:{Time.time:N3}", LogOptions.DontCollectWarning);
        }

        [Conditional("FX_TRACE_LOG")]
        public static void TraceLog(string message, Transform fxInstance, string fxNameFilter)
        {
            // Logs when no transform is given, when the filter is empty, or when the transform's
            // name contains the filter.
            if (fxInstance != null && !string.IsNullOrEmpty(fxNameFilter) && !fxInstance.name.Contains(fxNameFilter))
            {
                return;
            }
            Log.Warning(LogGroups.Engine, $"{message}  @Time:{Time.time:N3}", LogOptions.DontCollectWarning);
        }

        [Conditional("FX_TRACE_LOG")]
        public static void TraceLog(string message, string traceName)
        {
            // Filters on the trace name against DEBUG_TRACE_FILTER, and logs when either string is
            // empty.
            if (!string.IsNullOrEmpty(traceName) && !string.IsNullOrEmpty(DEBUG_TRACE_FILTER) && !traceName.Contains(DEBUG_TRACE_FILTER))
            {
                return;
            }
            Log.Warning(LogGroups.Engine, $"{message}  @Time:{Time.time:N3}", LogOptions.DontCollectWarning);
        }

        /// <summary>
        /// Logs in development builds without needing the FX_TRACE_LOG symbol.
        /// </summary>
        [Conditional("LANSALIX_DEVELOPMENT")]
        public static void TraceLogForced(string message)
        {
            Log.Warning(LogGroups.Engine, $"{message}  @Time:{Time.time:N3}", LogOptions.DontCollectWarning);
        }

        [Conditional("LANSALIX_DEVELOPMENT")]
        void Debug_UpdateTestFx(Components comps)
        {
        }

        #endregion

        #endregion // Debug

        /// <summary>
        /// First app-level step: marks the system Initializing and prepares its asset data from the
        /// resource system; the common pools are generated in the next step.
        /// </summary>
        private void VfxSystemMode_OnInitializeAppBegin(Components comps)
        {
            Log.Info(LogGroups.Gameflow, $"[VfxSystem] Initializing App(1/2): Preparing Common FxPoolData assets");
            comps.vfxState.updateMode = VisualEffectsSystem.State.UpdateMode.Initializing;
            comps.vfxState.InitializeVfxSystemAssetDataResource(comps.resourceSystemRo);
        }

        private void VfxSystemMode_OnInitializeAppAssetPools(Components comps)
        {
            Log.Info(LogGroups.Gameflow, $"[VfxSystem] Initializing App(2/2): Loading Common FxPoolData assets");
            // Second app-level step: marks Loading while the common fx pools are generated.
            comps.vfxState.updateMode = VisualEffectsSystem.State.UpdateMode.Loading;
            GenerateVfxStateCommonAssetPools(comps);
        }

        private void VfxSystemMode_OnInitializeWorldBegin(Components comps)
        {
            Log.Info(LogGroups.Gameflow, $"[VfxSystem] Initializing(1/3): Preparing for GameState.World");
            comps.vfxState.updateMode = VisualEffectsSystem.State.UpdateMode.Initializing;
            // Screen shake preference is read once per world setup, so a change during play takes
            // effect at the next world.
            screenShakeDisabled = comps.preferencesSystem.AccessibilitySettings.isScreenShakeDisabled;
        }
        
        private void VfxSystemMode_OnInitializeWorldGenerateAssetPools(Components comps)
        {
            Log.Info(LogGroups.Gameflow, $"[VfxSystem] Loading(2/3): Loading Temporary FxPoolData assets for GameState.World");
            comps.vfxState.updateMode = VisualEffectsSystem.State.UpdateMode.Loading;
            
            // When no WorldController resource exists, the pool root and camera fields keep their
            // previous values, but ability and environmental pools are still generated.
            WorldController worldController = comps.resourceSystemRo.GetResource<WorldController>("WorldController");
            if (worldController != null)
            {
                comps.vfxState.fxTemporaryPrefabPoolRoot = worldController.GetWorldContainerFx();
                comps.vfxState.cameraBrain = worldController.GetCameraBrain();
                comps.vfxState.unitVirtualCamera = worldController.GetLocalUnitCamera();
            }

            // Ability pools are generated before environmental pools in the same loading step.
            GenerateVfxStateAbilityAssetPools(comps);
            GenerateVfxStateEnvironmentalAssetPools(comps);
        }

        private void VfxSystemMode_OnReadyForWorldGameplay(Components comps)
        {
            Log.Info(LogGroups.Gameflow, $"[VfxSystem] Loading(3/3): Completed baseline asset loading, ready for GameState.World");
            // Gameplay mode is set only after both world loading steps have run.
            comps.vfxState.updateMode = VisualEffectsSystem.State.UpdateMode.Gameplay;
        }
        
        private void VfxSystemMode_OnWorldChangeOutroBegin(Components comps)
        {
            Log.Info(LogGroups.Gameflow, $"[VfxSystem] WorldChange OutroFx - BEGIN Sequence");
            comps.vfxState.updateMode = VisualEffectsSystem.State.UpdateMode.WaitingForWorldChangeOutro;
        }

        private void VfxSystemMode_OnWorldChangeOutroEnd(Components comps)
        {
            Log.Info(LogGroups.Gameflow, $"[VfxSystem] WorldChange OutroFx - END Sequence");
            // A finished world change outro leaves the system Idle until the next world setup,
            // while a stage change outro goes back to Gameplay.
            comps.vfxState.updateMode = VisualEffectsSystem.State.UpdateMode.Idle;
        }

        private void VfxSystemMode_OnStageChangeOutroBegin(Components comps)
        {
            Log.Info(LogGroups.Gameflow, $"[VfxSystem] StageChange OutroFx - BEGIN Sequence");
            comps.vfxState.updateMode = VisualEffectsSystem.State.UpdateMode.WaitingForStageChangeOutro;
        }
        
        private void VfxSystemMode_OnStageChangeOutroEnd(Components comps)
        {
            Log.Info(LogGroups.Gameflow, $"[VfxSystem] StageChange OutroFx - END Sequence");
            comps.vfxState.updateMode = VisualEffectsSystem.State.UpdateMode.Gameplay;
        }
        
        private void VfxSystemMode_OnEndRunOutroBegin(Components comps)
        {
            Log.Info(LogGroups.Gameflow, $"[VfxSystem] End Run OutroFx - BEGIN Sequence");
            // The end-run outro is only entered here; this method sets no matching end state.
            comps.vfxState.updateMode = VisualEffectsSystem.State.UpdateMode.WaitingForEndRunOutro;
        }
    }
}
