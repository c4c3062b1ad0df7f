/*
 * Runs the visual-effects state's request side: it spawns, finds, plays, stops, binds, despawns
 * and rolls back FX instances that are drawn from per-category object pools keyed by asset GUID.
 * Spawn helpers resolve an asset (by explicit GUID or by category and tag), take an instance from
 * the matching pool, track it in activeFxInstances under an FxHandle, then bind it to a unit or
 * totem. The handle-based methods all find their target by enumerating activeFxInstances, so an
 * instance counts as live only while it stays in that list. Pool lookups and pool creation share
 * prefabRequestLock. Targeting and environment toggles are plain state that other code reads.
 */
using System;
using LansaLix.Ares;
using LansaLix.Ares.SharedSOs;
using LansaLix.EcsEventSystem;
using UnityEngine;
using Object = UnityEngine.Object;

namespace LansaLix
{
    public partial class VisualEffectsSystem : EcsSystem<VisualEffectsSystem.Components>
    {
        public partial class State : State.IReadonly, State.IFxRequest
        {
            /// <summary>
            /// Tries the totem's own custom targeting asset first and falls back to the shared
            /// PlayerAbilityTargeting tag only if no custom GUID is set or that spawn fails. Both
            /// paths use ManualRelease, so the caller owns the handle and must pass it to
            /// DespawnFx. The fallback spawns with PredictionId.Invalid rather than the caller's
            /// id.
            /// </summary>
            public bool TrySpawnTargetingFx(WorldTotemController totemController, PredictionId predictionId,
                out FxHandle handle)
            {
                // Preset so the out value is defined on the path where the totem has no FX state
                // controller and the fallback also fails.
                handle = FxHandle.Invalid;

                WorldTotemFxStateController fxStateController = totemController.TotemFxStateController;
                if (fxStateController != null)
                {
                    // The wrapper's IsValid decides between custom and default, so an unset asset
                    // reference goes straight to the tag-based fallback.
                    Guid128Handle customTargetingFxGuid = new Guid128Handle(fxStateController.AssetCustomTargetingFx);
                    if (customTargetingFxGuid.IsValid &&
                        TrySpawnFx<FxTargetingController>(FxAssetCategory.Common, customTargetingFxGuid,
                            FxDespawnMode.ManualRelease, predictionId, out handle, out FxTargetingController fxTargetingController))
                    {
                        // Binding is done only after a successful spawn, and it receives the
                        // handle so the instance knows the id it is tracked under.
                        fxTargetingController.BindEntityController(totemController,handle);
                        return true;
                    }
                }

                // This second TrySpawnFx call overwrites handle, so a failed custom attempt leaves
                // no stale value behind.
                if (TrySpawnFx<FxTargetingController>(FxAssetCategory.Common, FxAssetTag.PlayerAbilityTargeting,
                        FxDespawnMode.ManualRelease, PredictionId.Invalid, out handle, out FxTargetingController fxTargetingUnitController))
                {
                    fxTargetingUnitController.BindEntityController(totemController, handle);
                    return true;
                }

                return false;
            }

            /// <summary>
            /// Only the local player's unit gets a move indicator; every other controller type
            /// returns false without touching the pools.
            /// </summary>
            public bool TrySpawnMovementIndicatorFx(WorldUnitController unitController, out FxHandle handle, out FxIndicatorMovement instanceFxMoveIndicator)
            {
                if (unitController is WorldLocalPlayerUnitController && TrySpawnFx<FxIndicatorMovement>(FxAssetCategory.Common, FxAssetTag.PlayerMoveIndicator, FxDespawnMode.ManualRelease, PredictionId.Invalid, out handle, out instanceFxMoveIndicator))
                {
                    instanceFxMoveIndicator.BindEntityController(unitController, handle);
                    // The indicator also needs the system's unit virtual camera and camera brain.
                    // Those fields must already be set before this spawn happens.
                    instanceFxMoveIndicator.BindCamera(unitVirtualCamera, cameraBrain);
                    return true;
                }

                // Both outs are reset here because the combined condition may have assigned them
                // before the spawn failed.
                instanceFxMoveIndicator = null;
                handle = FxHandle.Invalid;
                return false;
            }

            /// <summary>
            /// Spawns a cosmetic from the Cosmetics category using the asset address stored in the
            /// cosmetic data, binds it to the unit, and stores the data on the instance. The
            /// KillAll methods later use that stored data to unregister the cosmetic from the unit.
            /// </summary>
            public bool TrySpawnCosmeticFx(WorldUnitController unitController, CosmeticData cosmeticData,
                PredictionId predictionId, out FxHandle handle, out FxStateCosmetic fxCosmeticInstance)
            {
                handle = FxHandle.Invalid;
                fxCosmeticInstance = null;

                // Null data is rejected before any pool access, since the address and the debug
                // name both come from it.
                if (cosmeticData == null)
                {
                    Log.Warning(LogGroups.AssetLoading,
                        $"[VfxSystem] Failed to spawn cosmetic prefab on player {unitController.EntityHandle}, invalid cosmetic data was passed");
                    return false;
                }

                if (TrySpawnFx<FxStateCosmetic>(FxAssetCategory.Cosmetics, cosmeticData.AssetAddress,
                        FxDespawnMode.ManualRelease, predictionId, out handle, out fxCosmeticInstance, false))
                {
                    fxCosmeticInstance.BindEntityController(unitController, handle);
                    // This is stored after binding because KillAllCosmeticFx and
                    // KillAllUnitControllerCosmeticFx read it back for UnregisterCosmeticFx.
                    fxCosmeticInstance.CosmeticData = cosmeticData;

                    // A cosmetic prefab can name a second spawnable FX. It is preloaded
                    // asynchronously into Cosmetics pools with sizes configured on the spawned
                    // instance, so the cosmetic can draw from it later without a synchronous load.
                    if (!string.IsNullOrEmpty(fxCosmeticInstance.AssetAddressOptionalSpawnableFx))
                    {
                        // Convert.ToUInt32 throws OverflowException if a configured pool size is
                        // negative.
                        var startSize = System.Convert.ToUInt32(fxCosmeticInstance.SpawnablePoolStartSize);
                        var growSize = System.Convert.ToUInt32(fxCosmeticInstance.SpawnablePoolGrowSize);
                        TryLoadFxAsync(FxAssetCategory.Cosmetics, fxCosmeticInstance.AssetAddressOptionalSpawnableFx,
                            startSize, growSize);
                    }

                    return true;
                }

                Log.Warning(LogGroups.AssetLoading,
                    $"[VfxSystem] Failed to spawn cosmetic prefab for {cosmeticData.DebugName} on player {unitController.EntityHandle}");

                return false;
            }

            /// <summary>
            /// Release goes purely through the handle, and DespawnFx invalidates the caller's
            /// handle through the ref parameter.
            /// </summary>
            public void KillCosmeticFx(CosmeticData cosmeticData, ref FxHandle handle)
            {
                DespawnFx(ref handle);
            }

            /// <summary>
            /// The enumerator's MoveNext(unitController) yields only cosmetic instances bound to
            /// that unit. Each one is unregistered from the unit before it is despawned, so the
            /// unit's bookkeeping and the live FX stay in step.
            /// </summary>
            public void KillAllCosmeticFx(WorldUnitController unitController)
            {
                using var fxEnum = GetActiveFxInstancesEnumerator<FxStateCosmetic>();

                while (fxEnum.MoveNext(unitController))
                {
                    unitController.UnregisterCosmeticFx(fxEnum.Current.CosmeticData);
                    fxEnum.Current.Despawn(true);
                }
            }

            /// <summary>
            /// This works like KillAllCosmeticFx but targets emote cosmetics. It uses the same
            /// unit-filtered enumeration and the same unregister-then-despawn order.
            /// </summary>
            public void KillAllCosmeticEmoteFx(WorldUnitController unitController)
            {
                using var fxEnum = GetActiveFxInstancesEnumerator<FxStateCosmeticEmote>();

                while (fxEnum.MoveNext(unitController))
                {
                    unitController.UnregisterCosmeticFx(fxEnum.Current.CosmeticData);
                    fxEnum.Current.Despawn(true);
                }
            }

            /// <summary>
            /// Walks every active cosmetic instance regardless of unit. Instances without a bound
            /// unit controller are skipped, because there is no unit to unregister them from.
            /// </summary>
            public void KillAllUnitControllerCosmeticFx()
            {
                using var fxEnum = GetActiveFxInstancesEnumerator<FxStateCosmetic>();

                while (fxEnum.MoveNext())
                {
                    if (fxEnum.Current.BoundUnitController != null)
                    {
                        fxEnum.Current.BoundUnitController.UnregisterCosmeticFx(fxEnum.Current.CosmeticData);
                        fxEnum.Current.Despawn(true);
                    }
                }
            }


            /// <summary>
            /// Spawns an ability FX of type T from the UnitAbilities pools. If no pool exists yet,
            /// one is loaded synchronously on demand, so the first use of an asset can stall the
            /// frame. The instance is tracked as ManualRelease and spawned inactive, so the caller
            /// must place and start it with PlayFx and later release the handle.
            /// </summary>
            public bool TrySpawnAbilityFx<T>(Guid128Handle assetGuidHandle, PredictionId predictionId,
                out FxHandle handle, out T instance) where T : FxAbility
            {
                handle = FxHandle.Invalid;
                instance = default;

                if (assetGuidHandle.IsValid == false)
                {
                    return false;
                }

                if (HasFxPoolForAsset(FxAssetCategory.UnitAbilities, assetGuidHandle) == false)
                {
                    // An on-demand pool starts with one instance and grows one at a time. For
                    // example, two overlapping uses of the same ability grow the pool from 1 to 2.
                    if (TryLoadFxSynchronous(FxAssetCategory.UnitAbilities, assetGuidHandle, 1, 1) == false)
                    {
                        return false;
                    }
                }

                // Get and initialize instance from pool:
                if (TryGetFxInstanceFromPool<T>(FxAssetCategory.UnitAbilities, assetGuidHandle, out instance, false))
                {
                    TrackFxInstance(instance, FxAssetCategory.UnitAbilities, FxDespawnMode.ManualRelease,
                        assetGuidHandle, out handle);
                    // activate is false because position and rotation are only known to the
                    // caller. PlayFx sets them right after calling Play.
                    instance.Spawn(activate: false);

                    // The spawn frame and prediction id are what RollBackFxToSimFrame and
                    // RollBackFxWithPredictionId match against, so they must be set on every spawn
                    // that can be rolled back.
                    instance.SpawnSimFrame = simFrameServer;
                    instance.PredictionId = predictionId;

                    return true;
                }

                return false;
            }

            /// <summary>
            /// Chooses a stat-change FX by matching the requested stat, resource and filters
            /// against pooled instances instead of by tag. It is AutoRelease and activated at once,
            /// so the caller only keeps the handle for optional control.
            /// </summary>
            public bool TrySpawnStatResourceFx(string statDataGuid, ResourceType resourceType,
                FxStatResourceChange.AmountFilter amountFilter, GameplayChangeContext gameplayFilter,
                EntityType sourceEntityFilter, FxStatResourceChange.ContextFilter contextFilter,
                PredictionId predictionId, out FxHandle handle, out FxStatResourceChange instance)
            {
                if (TryGetFxStatResourceInstanceFromPool(statDataGuid, resourceType, amountFilter, gameplayFilter,
                        sourceEntityFilter, contextFilter, out instance))
                {
                    TrackFxInstance(instance, FxAssetCategory.StatResourceChange, FxDespawnMode.AutoRelease,
                        instance.AssetGuidHandle, out handle);
                    instance.Spawn(activate: true);

                    instance.SpawnSimFrame = simFrameServer;
                    instance.PredictionId = predictionId;

                    return true;
                }

                handle = FxHandle.Invalid;
                return false;
            }

            /// <summary>
            /// Releases the instance back to its pool if the handle still resolves. The caller's
            /// handle is invalidated either way, so a stale or unknown handle becomes invalid
            /// without any error.
            /// </summary>
            public void DespawnFx(ref FxHandle handle)
            {
                if (TryGetSpawnedFxInstance(handle, out FxController fxController))
                {
                    ReleaseFxInstance(fxController);
                }

                handle.Invalidate();
            }

            /// <summary>
            /// Unlike DespawnFx, this only stops emission, so particles already emitted play out.
            /// It neither removes the instance from the active list nor returns it to its pool
            /// here. The caller's handle is still invalidated.
            /// </summary>
            public void KillFx(ref FxHandle handle)
            {
                if (TryGetSpawnedFxInstance(handle, out FxController fxController))
                {
                    fxController.Kill(ParticleSystemStopBehavior.StopEmitting);
                }

                handle.Invalidate();
            }

            public void BindFxToUnit(FxHandle handle, WorldUnitController unitController)
            {
                if (TryGetSpawnedFxInstance(handle, out FxController fxController))
                {
                    fxController.BindEntityController(unitController, handle);
                }
            }

            /// <summary>
            /// The order matters. Despawn runs first, then the instance is removed from the active
            /// list so handle lookups stop finding it, and only then is it handed back to its pool
            /// for reuse.
            /// </summary>
            public void ReleaseFxInstance(FxController instance)
            {
                if (instance == null)
                {
                    return;
                }

                instance.Despawn(true);
                activeFxInstances.List.Remove(instance);

                TryReleasePooledFxInstance(instance);
            }

            /// <summary>
            /// Play runs before the transform is set. Both happen in the same call, so the FX is
            /// placed before the frame renders.
            /// </summary>
            public bool PlayFx(FxHandle handle, Vector3 position, Quaternion rotation)
            {
                if (TryGetSpawnedFxInstance(handle, out FxController fxController))
                {
                    fxController.Play();
                    fxController.SetFxPosition(position);
                    fxController.SetFxRotation(rotation);
                    return true;
                }

                return false;
            }

            public bool StopFx(FxHandle handle)
            {
                if (TryGetSpawnedFxInstance(handle, out FxController fxController))
                {
                    fxController.Stop();
                    return true;
                }

                return false;
            }

            /// <summary>
            /// Uses the first active instance of type T whose handle matches. If the handle is live
            /// but the instance is of another type, the result is false.
            /// </summary>
            public bool TryGetSpawnedFxInstance<T>(FxHandle handle, out T instance) where T : FxController
            {
                using var fxEnum = GetActiveFxInstancesEnumerator<T>();

                if (fxEnum.MoveNext(handle))
                {
                    instance = fxEnum.Current;
                    return true;
                }

                instance = default;
                return false;
            }

            /// <summary>
            /// Resolves the tag to an asset GUID through the loaded asset lists and then searches
            /// by entity and GUID. While the system is initializing, the tag lookup fails and so
            /// does this method.
            /// </summary>
            public bool TryGetSpawnedFxInstance<T>(EntityHandle boundToEntityHandle, FxAssetCategory type,
                FxAssetTag tag, out T instance) where T : FxController
            {
                if (TryFindFxAssetGuidHandle(type, tag, out Guid128Handle assetGuidHandle))
                {
                    return TryGetSpawnedFxInstance(boundToEntityHandle, assetGuidHandle, out instance);
                }

                instance = default;
                return false;
            }

            public bool TryGetSpawnedFxInstance<T>(EntityHandle boundToEntityHandle, Guid128Handle assetGuidHandle,
                out T typedInstance) where T : FxController
            {
                using var fxEnum = GetActiveFxInstancesEnumerator<T>();

                while (fxEnum.MoveNext(boundToEntityHandle))
                {
                    // An invalid GUID acts as a wildcard. In that case the first instance of type
                    // T bound to the entity is returned, whatever asset it came from.
                    if (assetGuidHandle.IsValid == false || fxEnum.Current.AssetGuidHandle == assetGuidHandle)
                    {
                        typedInstance = fxEnum.Current;
                        return true;
                    }
                }

                typedInstance = default;
                return false;
            }

            /// <summary>
            /// Searches linearly over all active instances. The assert fires only when the caller
            /// expected a match, so passing false makes a miss a silent null.
            /// </summary>
            public FxController GetSpawnedFxInstanceWithReplayId(int replayId, bool expectToFind = true)
            {
                foreach (FxController fxController in activeFxInstances)
                {
                    if (fxController.ReplayId == replayId)
                    {
                        return fxController;
                    }
                }

                Log.Assert(LogGroups.Gameplay, !expectToFind, $"{replayId}");

                return null;
            }

            /// <summary>
            /// Silently does nothing for a handle that no longer resolves, so switching to
            /// AutoRelease after release has no effect.
            /// </summary>
            public void SetDespawnMode(FxHandle handle, FxDespawnMode mode)
            {
                if (TryGetSpawnedFxInstance(handle, out FxController FxController))
                {
                    FxController.DespawnMode = mode;
                }
            }

            // player models own FX spawns for constraining so not yet used, but useful if we need to generically apply constraint bindings 
            public void BindFxConstraintHelpers(GameObject gobjTarget, GameObject gobjToBind)
            {
                // The target's FX state controller is searched among inactive children too (the
                // true argument), so a model that is currently hidden can still be bound.
                var targetStateController = gobjTarget.GetComponentInChildren<WorldUnitFxStateController>(true);
                if (targetStateController != null)
                {
                    // The shared constraintHelperList buffer is filled by Unity's list overload,
                    // which replaces the list's contents. It is cleared afterwards so it holds no
                    // component references between calls.
                    gobjToBind.GetComponentsInChildren(true, constraintHelperList);
                    foreach (FxConstraintHelper constraintHelper in constraintHelperList)
                    {
                        constraintHelper.BindEntityFxStateController(targetStateController,
                            FxHandle.Invalid /* use target's handle*/);
                    }

                    constraintHelperList.Clear();
                }
            }

            // pair with BindFxConstraintHelpers to remove constraints when we re-spawn model - will rubber band to trying to follow despawned bone otherwise 
            public void UnbindFxConstraintHelpers(GameObject gobjToUnbind)
            {
                if (gobjToUnbind == null)
                {
                    return;
                }

                // Includes inactive children so that helpers on disabled parts of the model are
                // unbound too, matching how they were bound.
                gobjToUnbind.GetComponentsInChildren(true, constraintHelperList);
                foreach (FxConstraintHelper constraintHelper in constraintHelperList)
                {
                    constraintHelper.UnbindEntityFxStateController();
                }

                constraintHelperList.Clear();
            }

            /// <summary>
            /// Despawns every active FX spawned after the given simulation frame. An FX spawned on
            /// frame 10 is removed when rolling back to 9 and kept when rolling back to 10.
            /// </summary>
            public void RollBackFxToSimFrame(int simFrame)
            {
                foreach (FxController fxController in activeFxInstances)
                {
                    if (fxController.SpawnSimFrame > simFrame)
                    {
                        fxController.Despawn(true);
                        // Queued rather than passed to ReleaseFxInstance, which removes from
                        // activeFxInstances.List, because this loop is still enumerating
                        // activeFxInstances.
                        QueueFxForRelease(fxController);
                    }
                }
            }

            /// <summary>
            /// Despawns and queues for release every active instance of type T with the given
            /// prediction id. Instances spawned with PredictionId.Invalid are matched only when
            /// that is the id being rolled back.
            /// </summary>
            public void RollBackFxWithPredictionId<T>(PredictionId rollbackId) where T : FxController
            {
                using var fxEnum = GetActiveFxInstancesEnumerator<T>();

                while (fxEnum.MoveNext())
                {
                    if (fxEnum.Current.PredictionId == rollbackId)
                    {
                        fxEnum.Current.Despawn(true);
                        QueueFxForRelease(fxEnum.Current);
                    }
                }
            }

            #region Targeting Fx

            /// <summary>
            /// Writes the same flag into each player range mode listed here. A mode that is neither
            /// listed nor set individually stays absent and reads as disabled.
            /// </summary>
            public void SetAllPlayerTargetingFxEnabled(bool isEnabled = true)
            {
                isEnabledPlayerTargeting[RangeMode.AttackTarget] = isEnabled;
                isEnabledPlayerTargeting[RangeMode.Drag] = isEnabled;
                isEnabledPlayerTargeting[RangeMode.MultipleTargetsDrag] = isEnabled;
                isEnabledPlayerTargeting[RangeMode.HealTarget] = isEnabled;
                isEnabledPlayerTargeting[RangeMode.ClickAOE] = isEnabled;
                isEnabledPlayerTargeting[RangeMode.MultipleTargetsNear] = isEnabled;
                isEnabledPlayerTargeting[RangeMode.MultipleTargetsFar] = isEnabled;
                isEnabledPlayerTargeting[RangeMode.Passive] = isEnabled;
                isEnabledPlayerTargeting[RangeMode.Movement] = isEnabled;
                isEnabledPlayerTargeting[RangeMode.Radius] = isEnabled;
                isEnabledPlayerTargeting[RangeMode.Proximity] = isEnabled;
                isEnabledPlayerTargeting[RangeMode.MultipleTargetsAreaAttack] = isEnabled;
            }

            public void SetPlayerTargetingFxEnabled(RangeMode rangeMode, bool isEnabled)
            {
                isEnabledPlayerTargeting[rangeMode] = isEnabled;
            }

            public bool IsPlayerTargetingFxEnabled(RangeMode rangeMode)
            {
                // A range mode that has never been set counts as disabled, not enabled.
                if (isEnabledPlayerTargeting.TryGetValue(rangeMode, out bool isEnabled))
                {
                    return isEnabled;
                }

                return false;
            }

            /// <summary>
            /// The AI set of range modes differs from the player set. This method also sets the
            /// separate direct-attack flag, so one call turns all AI targeting FX on or off
            /// together.
            /// </summary>
            public void SetAllAiTargetingFxEnabled(bool isEnabled = true)
            {
                isFxEnabledAiTargeting[RangeMode.AttackTarget] = isEnabled;
                isFxEnabledAiTargeting[RangeMode.OffensiveTarget] = isEnabled;
                isFxEnabledAiTargeting[RangeMode.Self] = isEnabled;
                isFxEnabledAiTargeting[RangeMode.ClickAOE] = isEnabled;
                isFxEnabledAiTargeting[RangeMode.MultipleTargetsNear] = isEnabled;
                isFxEnabledAiTargeting[RangeMode.MultipleTargetsFar] = isEnabled;
                isFxEnabledAiTargeting[RangeMode.Passive] = isEnabled;
                isFxEnabledAiTargeting[RangeMode.Proximity] = isEnabled;
                isFxEnabledAiTargeting[RangeMode.Totem] = isEnabled;
                isFxEnabledAiTargeting[RangeMode.IndestructibleTotem] = isEnabled;
                isFxEnabledAiTargeting[RangeMode.Movement] = isEnabled;
                isFxEnabledAiTargeting[RangeMode.MultipleTargetsEnemiesOnly] = isEnabled;
                isFxEnabledAiTargeting[RangeMode.MultipleTargetsFriendliesOnly] = isEnabled;
                isFxEnabledAiTargeting[RangeMode.MultipleTargetsMeleeOnly] = isEnabled;
                isFxEnabledAiTargeting[RangeMode.MultipleTargetsAreaAttack] = isEnabled;
                isFxEnabledAiDirectAttackTargeting = isEnabled;
            }

            public void SetAiDirectAttackTargetingEnabled(bool isEnabled = true)
            {
                isFxEnabledAiDirectAttackTargeting = isEnabled;
            }

            public bool IsAiUnitTargetingFxEnabled(AIActionTimingType actionTiming, RangeMode rangeMode)
            {
                // Next-turn direct attacks are decided only by the dedicated flag. In that case
                // the range mode is not consulted at all.
                if (actionTiming == AIActionTimingType.OnNextTurnDirectAttack)
                {
                    return isFxEnabledAiDirectAttackTargeting;
                }

                if (isFxEnabledAiTargeting.TryGetValue(rangeMode, out bool isEnabled))
                {
                    return isEnabled;
                }

                return false;
            }

            #endregion

            #region Environment Fx

            public bool IsUnitMovementFxEnabled { get; set; } = true;
            public bool IsEnvironmentalFxEnabled { get; set; } = true;

            // distribute frame updates for Left and Kwill:
            public int GetKwillLoadBalancingFrameCounter()
            {
                // Cycles through 1, 2, 3, 0 and then back to 1 on successive calls, starting from
                // 0. A caller can compare the result with its own slot to run every fourth frame.
                loadBalancingFrameCounter = (loadBalancingFrameCounter + 1) % 4;
                return loadBalancingFrameCounter;
            }

            #endregion

            #region Forced Fx Control

            public bool InNarrativeStageMode { get; set; } = false;

            #endregion

            #region Pooling

            /// <summary>
            /// Must run before tag lookups and before persistent pools are created. Tag lookups
            /// read the asset lists from this resource, and persistent pools are parented under its
            /// transform.
            /// </summary>
            public void InitializeVfxSystemAssetDataResource(ResourceRegistrySystem.State.IReadonly resourceSystemRo)
            {
                assetDataResource =
                    resourceSystemRo.GetResource<VisualEffectsSystemData>("VisualEffectsSystemData");
                // If the resource is missing, the pool root is left unchanged and every tag lookup
                // fails.
                if (assetDataResource != null)
                {
                    fxPersistantPrefabPoolRoot = assetDataResource.transform;
                }
            }

            
            public void OnFxControllerInstantiated(FxController instance)
            {
                // This is the pool's creation callback, passed to ObjectPoolPrefabs when a pool is
                // made, so every new instance is initialized with this state before first use.
                instance.VfxSystemInitController(this, null);
            }

            public void OnFxControllerDestroy(FxController instance)
            {
                // The instance check uses Unity's overloaded null test, so an object that is
                // already destroyed is skipped too. The controller is deinitialized before its
                // GameObject is destroyed.
                if (instance != null && instance.gameObject != null)
                {
                    instance.VfxSystemDeinitController();
                    Object.Destroy(instance.gameObject);
                }
            }

            /// <summary>
            /// Scans the configured asset lists in order and stops at the first list of the right
            /// category that knows the tag. Success is judged by whether the last GUID written is
            /// valid, so a list that matches neither category nor tag leaves the result invalid.
            /// </summary>
            private bool TryFindFxAssetGuidHandle(FxAssetCategory category, FxAssetTag tag,
                out Guid128Handle assetGuidHandle)
            {
                assetGuidHandle = Guid128Handle.Invalid;

                if (IsVfxSystemInitializing())
                {
                    return false;
                }

                if (assetDataResource != null)
                {
                    foreach (PooledFxAssetList assetList in assetDataResource.PooledFxAssetLists)
                    {
                        if (assetList.Category == category && assetList.TryGetAssetGuid(tag, out assetGuidHandle))
                        {
                            break;
                        }
                    }
                }

                return assetGuidHandle.IsValid;
            }

            /// <summary>
            /// Tag-based variant: resolves the GUID first and stamps the tag on the instance so
            /// later lookups by tag can match it.
            /// </summary>
            private bool TryGetFxInstanceFromPool<T>(FxAssetCategory category, FxAssetTag tag,
                out Guid128Handle assetGuidHandle, out T typedInstance, bool isVisible = true) where T : FxController
            {
                if (TryFindFxAssetGuidHandle(category, tag, out assetGuidHandle))
                {
                    if (TryGetFxInstanceFromPool(category, assetGuidHandle, out typedInstance, isVisible))
                    {
                        typedInstance.AssetTag = tag;
                        return true;
                    }
                }

                typedInstance = default;
                return false;
            }

            /// <summary>
            /// Maps each category to its pool dictionary under prefabRequestLock: Common to
            /// persistent pools, Damage, Cosmetics and Temporary to temp pools, and the
            /// status-effect, stat-change and ability categories to their own pools. Any other
            /// category retrieves nothing and ends with a warning and false. This mapping must stay
            /// in step with HasFxPoolForAsset.
            /// </summary>
            private bool TryGetFxInstanceFromPool<T>(FxAssetCategory category, Guid128Handle assetGuidHandle,
                out T typedInstance, bool isVisible = true) where T : FxController
            {
                typedInstance = default;

                if (!assetGuidHandle.IsValid)
                {
                    Log.Warning(LogGroups.AssetLoading,
                        $"[VfxSystem] Request to retreive Fx prefab with an invalid assetGuidHandle: {category} (type: {typeof(T).Name})");
                    return false;
                }

                lock (prefabRequestLock)
                {
                    FxController instance = null;

                    switch (category)
                    {
                        case FxAssetCategory.Common:
                            if (persistentFxPools.TryGetValue(assetGuidHandle, out var pools) == false)
                            {
                                Log.Warning(LogGroups.AssetLoading,
                                    $"[VfxSystem] Unable to retrieve pool for: {category} (type: {typeof(T).Name}) (GUID: {assetGuidHandle})");
                                return false;
                            }

                            // The isVisible argument is forwarded to the pool, which decides
                            // whether the instance comes out shown.
                            instance = pools.Retrieve(isVisible);
                            break;

                        case FxAssetCategory.Damage:
                        case FxAssetCategory.Cosmetics:
                        case FxAssetCategory.Temporary:
                            if (tempFxPools.TryGetValue(assetGuidHandle, out var tempPools) == false)
                            {
                                Log.Warning(LogGroups.AssetLoading,
                                    $"[VfxSystem] Unable to retrieve pool for: {category} (type: {typeof(T).Name}) (GUID: {assetGuidHandle})");
                                return false;
                            }

                            instance = tempPools.Retrieve(isVisible);
                            break;

                        case FxAssetCategory.UnitStatusEffect:
                            if (statusEffectFxPools.TryGetValue(assetGuidHandle,
                                    out var statusEffectPool) == false)
                            {
                                Log.Warning(LogGroups.AssetLoading,
                                    $"[VfxSystem] Unable to retrieve pool for: {category} (type: {typeof(T).Name}) (GUID: {assetGuidHandle})");
                                return false;
                            }

                            instance = statusEffectPool.Retrieve(isVisible);
                            break;

                        case FxAssetCategory.StatResourceChange:
                            if (statChangeFxPools.TryGetValue(assetGuidHandle, out var statChangePool) == false)
                            {
                                Log.Warning(LogGroups.AssetLoading,
                                    $"[VfxSystem] Unable to retrieve pool for: {category} (type: {typeof(T).Name}) (GUID: {assetGuidHandle})");
                                return false;
                            }

                            instance = statChangePool.Retrieve(isVisible);
                            break;

                        case FxAssetCategory.UnitAbilities:
                            if (abilityFxPools.TryGetValue(assetGuidHandle, out var abilityPool) == false)
                            {
                                Log.Warning(LogGroups.AssetLoading,
                                    $"[VfxSystem] Unable to retrieve pool for: {category} (type: {typeof(T).Name}) (GUID: {assetGuidHandle})");
                                return false;
                            }

                            instance = abilityPool.Retrieve(isVisible);
                            break;

                        default:
                            break;
                    }

                    if (instance != null)
                    {
                        // Category and GUID are stamped on the instance here so release and tag or
                        // GUID searches can identify it later.
                        instance.AssetType = category;
                        instance.AssetGuidHandle = assetGuidHandle;

                        if (instance is T fxInstance)
                        {
                            typedInstance = fxInstance;
                        }
                        else
                        {
                            Log.Warning(LogGroups.AssetLoading,
                                $"[VfxSystem] Retrieved Fx prefab is not of the requested type: {typeof(T).Name} (GUID: {assetGuidHandle})");
                            // If the pooled object is of another type, it goes straight back to
                            // its pool and typedInstance stays default, so the method returns
                            // false.
                            TryReleasePooledFxInstance(instance);
                        }
                    }
                    else
                    {
                        Log.Warning(LogGroups.AssetLoading,
                            $"[VfxSystem] Unable to retrieve Fx prefab from pool: {category} (type: {typeof(T).Name}) (GUID: {assetGuidHandle})");
                    }
                }

                return typedInstance != null;
            }

            // Regular Pool FxPrefabPool methods have fixed asset catagory, 
            // so unable to stream out prefabs with multiple asset types in 
            // StatResourceChange catagory without also handling all instances :/
            public bool TryGetFxStatResourceInstanceFromPool(string statDataGuid, ResourceType resourceType,
                FxStatResourceChange.AmountFilter amountFilter, GameplayChangeContext gameplayFilter,
                EntityType sourceEntityFilter, FxStatResourceChange.ContextFilter contextFilter,
                out FxStatResourceChange instance)
            {
                // Every filter must match exactly, except the gameplay context. A None context on
                // the instance is a wildcard; otherwise at least one flag must be shared. For
                // example, an instance with flags A and B matches a request for B but not a
                // request for only C.
                Predicate<FxStatResourceChange> pred = (fxInstance) =>
                {
                    if (fxInstance.ResourceChangedType != resourceType)
                    {
                        return false;
                    }

                    if (fxInstance.AmountChangedFilter != amountFilter)
                    {
                        return false;
                    }

                    if (fxInstance.GameplayContextFilter != GameplayChangeContext.None &&
                        ((fxInstance.GameplayContextFilter & gameplayFilter) == GameplayChangeContext.None))
                    {
                        return false;
                    }

                    if (fxInstance.SourceEntityFilter != sourceEntityFilter)
                    {
                        return false;
                    }

                    if (fxInstance.CustomContextFilter != contextFilter)
                    {
                        return false;
                    }

                    if (fxInstance.StatGuid != statDataGuid)
                    {
                        return false;
                    }

                    return true;
                };

                foreach (var pair in statChangeFxPools)
                {
                    // The first pool whose Find accepts the predicate and then yields an instance
                    // wins. Its key is written into AssetGuidHandle so the caller can track the
                    // instance under the right asset.
                    if (pair.Value.Find(pred))
                    {
                        instance = pair.Value.Retrieve();
                        if (instance != null)
                        {
                            instance.AssetType = FxAssetCategory.StatResourceChange;
                            instance.AssetGuidHandle = pair.Key;
                            return true;
                        }
                    }
                }

                instance = null;
                return false;
            }

            /// <summary>
            /// A cheap check used before a synchronous load. An invalid GUID and any unmapped
            /// category both report no pool.
            /// </summary>
            private bool HasFxPoolForAsset(FxAssetCategory type, Guid128Handle assetGuidHandle)
            {
                if (assetGuidHandle.IsValid == false)
                {
                    return false;
                }

                lock (prefabRequestLock)
                {
                    switch (type)
                    {
                        case FxAssetCategory.Common:
                            return persistentFxPools.ContainsKey(assetGuidHandle);

                        case FxAssetCategory.Damage:
                        case FxAssetCategory.Cosmetics:
                        case FxAssetCategory.Temporary:
                            return tempFxPools.ContainsKey(assetGuidHandle);

                        case FxAssetCategory.UnitStatusEffect:
                            return statusEffectFxPools.ContainsKey(assetGuidHandle);

                        case FxAssetCategory.StatResourceChange:
                            return statChangeFxPools.ContainsKey(assetGuidHandle);

                        case FxAssetCategory.UnitAbilities:
                            return abilityFxPools.ContainsKey(assetGuidHandle);

                        default:
                            break;
                    }
                }

                return false;
            }

            /// <summary>
            /// Creates a persistent pool for a GUID only once; later calls for the same GUID keep
            /// the existing pool. New pools are capped at DEFAULT_MAX_POOLSIZE, are parented under
            /// the asset resource's transform, and initialize each instance through
            /// OnFxControllerInstantiated.
            /// </summary>
            private bool TryCreateFxPoolForPersistentPrefab(FxController prefab, Guid128Handle assetGuidHandle,
                uint startsize = 1, uint growsize = 0)
            {
                lock (prefabRequestLock)
                {
                    if (prefab != null)
                    {
                        if (persistentFxPools.TryGetValue(assetGuidHandle,
                                out ObjectPoolPrefabs<FxController> pool) ==
                            false)
                        {
                            pool = new ObjectPoolPrefabs<FxController>(prefab, fxPersistantPrefabPoolRoot, startsize,
                                growsize, DEFAULT_MAX_POOLSIZE, OnFxControllerInstantiated);

                            persistentFxPools.Add(assetGuidHandle, pool);
                        }
                    }
                }

                return true;
            }
            
            #endregion
        }
    }
}
