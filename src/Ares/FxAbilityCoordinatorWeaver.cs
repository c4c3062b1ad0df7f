/*
 * Draws one pooled line from the bound unit to each unit that carries a stack of the configured
 * status effect applied by that unit. Each update first removes lines whose target died, is
 * pre-spawned, left the status-effect database, or no longer holds a stack sourced from the bound
 * unit. It then scans every entity in the status-effect database, adds lines for new matches, and
 * moves all remaining lines to follow their transforms. Lines sit in a dictionary keyed by target
 * entity and come from a pool created at init and destroyed at deinit, so updates and adds do
 * nothing outside that window.
 */
using FixedPointy;
using System.Collections.Generic;
using Unity.Mathematics;
using UnityEngine;

namespace LansaLix.Ares
{
    [AddComponentMenu("FxAbilityCoordinator Weaver")]
    public class FxAbilityCoordinatorWeaver : FxAbilityCoordinator
    {
        public StatusEffectData StatusEffectData => trackingStatusEffectData;

        public override void VfxSystemInitController(VisualEffectsSystem.State.IFxRequest fxRequest = null, VisualEffectsSystem.Components comps = null)
        {
            // The pool is given OnCreatedLinePrefab, so each line it creates is initialised
            // through that callback.
            OnVfxSystemInitInternal(fxRequest, comps, OnCreateBehavior.TrackChildParticleSystems);
            
            pool = new ObjectPoolPrefabs<FxElementLineRenderer>(lineElementPrefab, transform, 5, 1, 20, OnCreatedLinePrefab);
        
            
        }

        public override void VfxSystemDeinitController()
        {
            
            
            // The dictionary is cleared first; the pool is then released, destroyed with
            // OnDestroyedLinePrefab as the per-line callback, and set to null so the update and
            // add paths return early.
            trackedTargetElements.Clear();
            if (pool != null)
            {
                pool.ReleaseAll();
                pool.DestroyAll(OnDestroyedLinePrefab);
                pool = null;
            }

            OnVfxSystemDeinitInternal();
        }

        public override void Despawn(bool isVisible = true)
        {
            // Guarded by IsSpawned so a second despawn does nothing; unlike deinit, this despawns
            // the lines directly and keeps the pool for reuse.
            if (IsSpawned)
            {
                foreach (var target in trackedTargetElements)
                {
                    if (target.Value != null)
                    {
                        target.Value.Despawn();
                    }
                }
                trackedTargetElements.Clear();
                if (pool != null)
                {
                    pool.ReleaseAll();
                }
                DespawnAbilityCoordinatorInternal(isVisible);
            }
        }

        public override void VfxSystemUpdateController(VisualEffectsSystem.Components comps, float deltaTime)
        {
            if (pool == null)
            {
                return;
            }
            
            // While waiting for the cast's impact marker, existing lines still follow their
            // endpoints, but no targets are added or removed and the stack count is not refreshed.
            if (IsWaitingForImpactEvent && !ReceivedImpactEvent)
            {
                UpdateFxState_UpdateTrackedTargetElement(comps, deltaTime);
                return;
            }

            StatusEffectDB.IReadonly statusEffectDb = comps.statusEffectDbRo;
            UnitCombatDB.IReadonly unitCombatDb = comps.unitCombatDbRo;
            
            // A viewer missing from the combat database counts as alive.
            var viewerUnitIsDead = unitCombatDb.GetHasEntity(BoundViewerEntityHandle) && unitCombatDb.GetIsDead(BoundViewerEntityHandle);
            if (viewerUnitIsDead)
            {
                // Keys are copied to removeTargetElements first because removing from a Dictionary
                // while enumerating it throws.
                foreach (var target in trackedTargetElements)
                {
                    removeTargetElements.Add(target.Key);
                }
                foreach (var removeTarget in removeTargetElements)
                {
                    UpdateFxState_RemoveTrackedTargetElement(comps, removeTarget);
                }
                removeTargetElements.Clear();
            }
            else
            {
                // Remove Dead and PreSpawned units
                foreach (var target in trackedTargetElements)
                {
                    // Targets absent from the combat database skip this test and are judged only
                    // by their status effects.
                    if (unitCombatDb.GetHasEntity(target.Key) && ((unitCombatDb.GetIsDead(target.Key)) || (unitCombatDb.IsPreSpawned(target.Key))))
                    {
                        removeTargetElements.Add(target.Key);
                        continue;
                    }
                    
                    // A target with no status-effect record at all cannot hold the tracked effect,
                    // so its line goes.
                    if (!statusEffectDb.GetHasEntity(target.Key))
                    {
                        removeTargetElements.Add(target.Key);
                        continue;
                    }

                    // Remove Threads with no Stacks
                    if (statusEffectDb.GetNumStacks(target.Key, trackingStatusEffectData.Guid) > 0)
                    {
                        // If stacks remain, then only remove if we no longer have the threaded effect due to us
                        bool isAddedByUs = false;

                        foreach (var se in statusEffectDb.GetStatusEffects(target.Key))
                        {
                            // Example: a target holding 3 stacks of the tracked effect, all
                            // applied by another unit, passes the stack-count test but has no
                            // entry sourced from the bound unit, so it is removed.
                            if (se.SourceUnitEntityHandle == BoundViewerEntityHandle && se.Stacks > 0 && se.StatusDataId == trackingStatusEffectData.Guid)
                            {
                                isAddedByUs = true;
                            }
                        }
                        
                        if (!isAddedByUs)
                        {
                            removeTargetElements.Add(target.Key);
                        }
                    }
                    else
                    {
                        removeTargetElements.Add(target.Key);
                    }
                }

                // Every removal condition also fails the add test below, so a target pruned here
                // is not re-added in the same frame.
                foreach (var removeTarget in removeTargetElements)
                {
                    UpdateFxState_RemoveTrackedTargetElement(comps, removeTarget);
                }
                removeTargetElements.Clear();
                
                // Add target from targeted unit
                using var tempTargetList = GenericPools.GetList(out var targetList, statusEffectDb.GetEntityHandles());
                
                // The pooled list from the using declaration is disposed when the enclosing else
                // block ends.
                foreach(var targetEntity in targetList)
                {
                    if ((unitCombatDb.GetHasEntity(targetEntity) && (unitCombatDb.GetIsDead(targetEntity)|| unitCombatDb.IsPreSpawned(targetEntity))))
                    {
                        continue;
                    }
                    foreach (var se in statusEffectDb.GetStatusEffects(targetEntity))
                    {
                        // The break stops at the first matching effect, so a target with several
                        // qualifying entries still gets one line; ContainsKey keeps Dictionary.Add
                        // from throwing on a target that is already tracked.
                        if (se.SourceUnitEntityHandle == BoundViewerEntityHandle && se.Stacks > 0 && se.StatusDataId == trackingStatusEffectData.Guid && !trackedTargetElements.ContainsKey(targetEntity))
                        {
                            UpdateFxState_AddTrackedTargetElement(comps, BoundViewerEntityHandle, targetEntity);
                            break;
                        }
                    }
                }
            }
            
            UpdateFxState_UpdateTrackedTargetElement(comps, deltaTime);
            // Publishes the number of lines, one per tracked target, not the total number of
            // stacks.
            TrackedStatusEffectStackCount = trackedTargetElements.Count;
            VfxSystemUpdateControllerInternal(comps, deltaTime);
        }

        private void UpdateFxState_AddTrackedTargetElement(VisualEffectsSystem.Components comps, EntityHandle instigator, EntityHandle victim)
        {
            if (pool == null)
            {
                return;
            }

            // No line is made if either unit has no world controller, so such a target is tried
            // again on later updates.
            WorldUnitController instigatorController = comps.entitiesSystem.GetWorldUnitController(instigator);
            WorldUnitController victimController = comps.entitiesSystem.GetWorldUnitController(victim);

            if (instigatorController != null && victimController != null)
            {
                // The lookup results are not checked; if a transform comes back null, the line's
                // update falls back to its stored positions.
                victimController.TryGetFxConstraintLocation(FxConstraintLocationOption.Body, out Transform victimTargetLocation);
                instigatorController.TryGetFxConstraintLocation(threadOriginLocator, out Transform instigatorOriginLocation);

                FxElementLineRenderer threadLinePrefab = pool.Retrieve();
                
                threadLinePrefab.TargetingTransformOrigin = instigatorOriginLocation;
                threadLinePrefab.TargetingTransformDestination = victimTargetLocation;
                threadLinePrefab.Spawn();

                trackedTargetElements.Add(victim, threadLinePrefab);
            }
        }

        private void UpdateFxState_RemoveTrackedTargetElement(VisualEffectsSystem.Components comps, EntityHandle victim)
        {
            if (pool == null)
            {
                return;
            }
            
            // Removing a key with no entry is harmless, because Dictionary.Remove just returns
            // false.
            if (trackedTargetElements.TryGetValue(victim, out var threadLinePrefab))
            {
                threadLinePrefab.Despawn();
                pool.Release(threadLinePrefab);
            }
            
            trackedTargetElements.Remove(victim);
        }

        /// <summary>
        /// Both update paths call this, so lines keep following moving units even while the
        /// coordinator waits for impact.
        /// </summary>
        private void UpdateFxState_UpdateTrackedTargetElement(VisualEffectsSystem.Components comps, float deltaTime)
        {
            foreach (var target in trackedTargetElements)
            {
                if (target.Value != null)
                {
                    target.Value.VfxSystemUpdateController(comps, deltaTime);
                }
            }
        }

        /// <summary>
        /// Pool callbacks that tie each line's init and deinit to its creation and destruction by
        /// the pool.
        /// </summary>
        private void OnCreatedLinePrefab(FxElementLineRenderer linePrefab)
        {
            linePrefab.VfxSystemInitController();
        }

        private void OnDestroyedLinePrefab(FxElementLineRenderer linePrefab)
        {
            linePrefab.VfxSystemDeinitController();
        }

        [SerializeField, Tooltip(""), AssertNotNull]
        FxElementLineRenderer lineElementPrefab;
        
        /// <summary>
        /// Its Guid is compared with StatusDataId and passed to GetNumStacks to decide which
        /// effects count.
        /// </summary>
        [SerializeField, Tooltip(""), AssertNotNull]
        StatusEffectData trackingStatusEffectData;
        
        /// <summary>
        /// Locator on the bound unit where each line starts; the other end is always the target's
        /// Body locator.
        /// </summary>
        [SerializeField, Tooltip("")]
        FxConstraintLocationOption threadOriginLocator = FxConstraintLocationOption.LeftHand;

        ObjectPoolPrefabs<FxElementLineRenderer> pool;
        Dictionary<EntityHandle, FxElementLineRenderer> trackedTargetElements = new Dictionary<EntityHandle, FxElementLineRenderer>(8);
        /// <summary>
        /// Scratch list reused across updates to collect keys for removal; it is cleared after each
        /// use.
        /// </summary>
        List<EntityHandle> removeTargetElements = new List<EntityHandle>(8);
    }   
}
