/*
 * Drives the per-frame work of the visual effects system and picks it by game state and, inside
 * the world state, by the system's own update mode. Events addressed to this system are discarded
 * in menu, credits and other states. During initialization and loading they are queued, and once
 * the world is ready they are handled. Each frame's simulation world state changes are turned into
 * tracked abilities, voting targets and outro mode changes. Active fx controllers and per-entity
 * fx state controllers are then updated and released, hidden unit weapons are shown again, and the
 * voting sequence decides when a world-change or stage-change outro is complete and scheduling may
 * continue.
 */
#define LANSALIX_LOGGING_ENABLED
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using LansaLix;
using LansaLix.Ares;
using LansaLix.EcsEventSystem;
using UnityEngine;

namespace LansaLix
{
    public partial class VisualEffectsSystem : EcsSystem<VisualEffectsSystem.Components>
    {
        /// <summary>
        /// Sole per-frame entry. Deferred callbacks run first in the menu, credits,
        /// world-transition-in and world states, but never in EndRun or the default branch. In the
        /// world state the inner switch on vfxState.updateMode picks which updates run, so a mode
        /// with no case here does nothing that frame.
        /// </summary>
        public override void Update(Components comps, GameState gameState)
        {
            switch (gameState)
            {
                case GameState.MainMenu:
                case GameState.MainMenuTransitionIn:
                case GameState.MainMenuTransitionOut:
                case GameState.CreditsTransitionIn:
                case GameState.Credits:
                case GameState.CreditsTransitionOut:
                {
                    // Callbacks queued on vfxState still run while no events are processed, so
                    // work deferred before reaching the menu is not lost.
                    comps.vfxState.DeferredCallbacks.InvokeAll(comps);

                    // Discard everything until vfx is ready for the RunSim
                    comps.vfxState.eventHandlers.DiscardEvents(comps.events);
                    break;
                }
                case GameState.WorldTransitionIn:
                {
                    // Unlike the menu states, events are kept here:
                    // UpdateEventHandler_WhileInitializing queues them so that a later
                    // HandleEvents call in Loading or Gameplay mode can process them.
                    comps.vfxState.DeferredCallbacks.InvokeAll(comps);

                    UpdateEventHandler_WhileInitializing(comps);
                    break;
                }
                case GameState.World:
                {
                    comps.vfxState.DeferredCallbacks.InvokeAll(comps);
                    switch (comps.vfxState.updateMode)
                    {
                        case VisualEffectsSystem.State.UpdateMode.Initializing:
                        {
                            // Process Initializing
                            UpdateEventHandler_WhileInitializing(comps);

                            // Asset pools are generated only when all three hold: the local entity
                            // has a valid world handle, networking is fully synced and the "World"
                            // scene is loaded. Until then each frame only queues events. This
                            // check runs again every frame the mode stays Initializing.
                            if (comps.networkSystemRo.LocalEntityHandleInWorld.IsValid &&
                                comps.networkSystemRo.FullySynced &&
                                comps.sceneSystem.IsSceneLoaded("World"))
                            {
                                VfxSystemMode_OnInitializeWorldGenerateAssetPools(comps);
                            }

                            break;
                        }
                        case VisualEffectsSystem.State.UpdateMode.Loading:
                        {
                            // Queue all events until Loading Screen closes - then begin gameplay

                            //>>IsScreenOpenAndVisible<< - explicitly doing this check to account for the LOADING Screen's CloseSecsFadeTimeout
                            if (comps.screenSystem.IsScreenOpenAndVisible(ScreenName.Loading, out _))
                            {
                                // While the loading screen is still visible, events keep being
                                // queued instead of handled, so nothing plays behind the screen.
                                UpdateEventHandler_WhileInitializing(comps);
                            }
                            else
                            {
                                // Handle this first and queue any actions until gameplay begins as well
                                VfxSystem_HandleWorldStateChanges(comps, out var wasTransitionReady);

                                // Process any queued Actions
                                comps.vfxState.eventHandlers.HandleEvents(comps.events, comps);

                                // Reached on every Loading-mode frame once the screen is gone,
                                // after this frame's world state changes and the queued events
                                // have been processed. The wasTransitionReady result of the call
                                // above is not read in this branch.
                                VfxSystemMode_OnReadyForWorldGameplay(comps);
                            }
                            break;
                        }
                        case VisualEffectsSystem.State.UpdateMode.Gameplay:
                        {
                            // This may move the mode into a stage-change or world-change outro. In
                            // that case wasTransitionReady is true.
                            VfxSystem_HandleWorldStateChanges(comps, out var wasTransitionReady);
                            // When a stage change or a finished new-run vote moved the mode into
                            // an outro this frame, events are still handled, but environmental,
                            // controller, weapon and voting updates are skipped. The next frame
                            // then dispatches to the matching outro case.
                            if (wasTransitionReady)
                            {
                                // process all actions before starting outros
                                comps.vfxState.eventHandlers.HandleEvents(comps.events, comps);

                                return;
                            }
                            // Events are handled before the controller updates, so fx spawned by
                            // an event handler this frame also get their first update in the same
                            // frame.
                            comps.vfxState.eventHandlers.HandleEvents(comps.events, comps);
                            VfxSystem_UpdateFxEnvironmental(comps);
                            VfxSystem_UpdateFxControllerInstances(comps);
                            VfxSystem_UpdateWorldEntityFxControllerInstances(comps);
                            VfxSystem_UpdateUnitWeaponVisibility(comps);
                            VfxSystem_UpdateVoting(comps);

                            break;
                        }
                        // World-change outro: there is no environmental update, and the voting
                        // update decides when the outro ends. Completion first resets the sequence
                        // to NotVoting and then ends the outro mode.
                        case VisualEffectsSystem.State.UpdateMode.WaitingForWorldChangeOutro:
                        {
                            comps.vfxState.eventHandlers.HandleEvents(comps.events, comps);
                            VfxSystem_UpdateFxControllerInstances(comps);
                            VfxSystem_UpdateWorldEntityFxControllerInstances(comps);
                            VfxSystem_UpdateUnitWeaponVisibility(comps);

                            VfxSystem_UpdateVoting_WorldChangeOutro(comps, out var isCompleted);
                            if (isCompleted)
                            {
                                comps.vfxState.SetVotingSequence(VisualEffectsSystem.State.VotingSequence.NotVoting);
                                VfxSystemMode_OnWorldChangeOutroEnd(comps);
                            }

                            break;
                        }
                        // Same flow as the world-change outro, but completion is judged by the
                        // stage-change voting update, which also accepts the NotVoting sequence.
                        case VisualEffectsSystem.State.UpdateMode.WaitingForStageChangeOutro:
                        {
                            comps.vfxState.eventHandlers.HandleEvents(comps.events, comps);
                            VfxSystem_UpdateFxControllerInstances(comps);
                            VfxSystem_UpdateWorldEntityFxControllerInstances(comps);
                            VfxSystem_UpdateUnitWeaponVisibility(comps);

                            VfxSystem_UpdateVoting_StageChangeOutro(comps, out var isCompleted);
                            if (isCompleted)
                            {
                                comps.vfxState.SetVotingSequence(VisualEffectsSystem.State.VotingSequence.NotVoting);
                                VfxSystemMode_OnStageChangeOutroEnd(comps);
                            }

                            break;
                        }
                        // End-run outro keeps environmental fx running but drops weapon visibility
                        // and voting. VfxSystem_ProcessEndRunOutro drives the outro itself.
                        case VisualEffectsSystem.State.UpdateMode.WaitingForEndRunOutro:
                        {
                            comps.vfxState.eventHandlers.HandleEvents(comps.events, comps);
                            VfxSystem_UpdateFxEnvironmental(comps);
                            VfxSystem_UpdateFxControllerInstances(comps);
                            VfxSystem_UpdateWorldEntityFxControllerInstances(comps);
                            VfxSystem_ProcessEndRunOutro(comps);

                            break;
                        }
                        // Idle still handles events and keeps existing fx controllers ticking, but
                        // it runs no world state changes, weapon visibility or voting.
                        case VisualEffectsSystem.State.UpdateMode.Idle:
                        {
                            comps.vfxState.eventHandlers.HandleEvents(comps.events, comps);
                            VfxSystem_UpdateFxEnvironmental(comps);
                            VfxSystem_UpdateFxControllerInstances(comps);
                            VfxSystem_UpdateWorldEntityFxControllerInstances(comps);

                            break;
                        }
                    }

                    break;
                }
                // Events are thrown away in EndRun, yet both controller updates still run, so fx
                // already playing can finish and be released.
                case GameState.EndRun:
                {
                    // Hook cant guarantee update can access all EntityHandleFxControllers
                    // There is a lagging fx event:OnVictory (requires data to be available)
                    comps.vfxState.eventHandlers.DiscardEvents(comps.events);
                    VfxSystem_UpdateFxControllerInstances(comps);
                    VfxSystem_UpdateWorldEntityFxControllerInstances(comps);

                    break;
                }
                // Any other game state, including transitions not listed above, only discards
                // events.
                default:
                {
                    // Discard everything until vfx is ready for the RunSim
                    comps.vfxState.eventHandlers.DiscardEvents(comps.events);
                    break;
                }
            }
        }

        /// <summary>
        /// Leaving the world and leaving end-run share the same deinitialization and pass on
        /// whether the transition in failed.
        /// </summary>
        public override void OnEnterState_WorldTransitionOut(Components comps, bool transitionInFailed) => VfxSystemMode_OnDeinitializeWorld(comps, transitionInFailed);

        public override void OnEnterState_EndRunTransitionOut(Components comps, bool transitionInFailed) => VfxSystemMode_OnDeinitializeWorld(comps, transitionInFailed);

        /// <summary>
        /// Walks vfxState.activeFxInstances by index and decides per despawn mode whether to queue
        /// each controller for release. It then updates the controller, releases everything queued
        /// after the walk and clears the queue. Destroyed entries are skipped entirely. Any
        /// exception is logged under the Gameplay group instead of escaping Update.
        /// </summary>
        private void VfxSystem_UpdateFxControllerInstances(Components comps)
        {
            try
            {
                for (var i = 0; i < comps.vfxState.activeFxInstances.List.Count; i++)
                {
                    var fxController = comps.vfxState.activeFxInstances.List[i];
                    if (fxController.IsNullOrDestroyed())
                    {
                        continue;
                    }
                    switch (fxController.DespawnMode)
                    {
                        case FxDespawnMode.AutoRelease:
                        {
                            // AutoRelease releases a controller that is not spawned, or that is
                            // spawned but neither playing nor waiting to play. Example: spawned,
                            // IsPlaying false and IsWaitingToPlay true means it is kept.
                            if (!fxController.IsSpawned || (!fxController.IsPlaying && !fxController.IsWaitingToPlay))
                            {
                                comps.vfxState.QueueFxForRelease(fxController);
                            }

                            break;
                        }
                        case FxDespawnMode.InvalidEntityRelease:
                        {
                            // The bound entity is checked against the world state only when the
                            // controller is spawned. An unspawned controller is queued without
                            // consulting the world state.
                            var hasInvalidBoundEntity = fxController.IsSpawned && fxController.IsBoundEntityInvalid(comps.worldClient.GetWorldStateRo());
                            if (!fxController.IsSpawned || hasInvalidBoundEntity)
                            {
                                comps.vfxState.QueueFxForRelease(fxController);
                            }

                            break;
                        }
                    }
                    // Each non-destroyed controller is updated with the replay system's Unity
                    // delta time, even one just queued for release this frame. Despawn modes other
                    // than the two above are never queued here.
                    fxController.VfxSystemUpdateController(comps, ReplaySystem.UnityTime.Time.deltaTime);
                }

                // Releases are applied only after the indexed walk has finished, not during it.
                foreach (var fxController in comps.vfxState.GetFxQueuedForRelease())
                {
                    comps.vfxState.ReleaseFxInstance(fxController);
                }

                comps.vfxState.ClearFxReleaseQueue();
            }
            catch (Exception ex)
            {
                Log.Error(LogGroups.Gameplay, CoreUtil.FormatExceptionString("VfxSystem", "Update FxControllers Error", ex));
            }
        }

        /// <summary>
        /// Walks every fx state controller registered with viewersDb and skips destroyed ones and
        /// ones whose entity handle is invalid. A controller not yet vfx-initialized is initialized
        /// and given its intro. One that is initialized but despawned gets its intro again only
        /// when it can spawn and no outro is active. After the update, an entity whose controller
        /// removal is being delayed by this system has its outro processed. Exceptions are logged,
        /// not rethrown.
        /// </summary>
        private void VfxSystem_UpdateWorldEntityFxControllerInstances(Components comps)
        {
            try
            {
                if (comps.viewersDb.TryGetViewers(out IList<IDataViewerFxStateController> allWorldEntityFxControllers))
                {
                    foreach (var fxStateController in allWorldEntityFxControllers)
                    {
                        if (fxStateController.IsNullOrDestroyed() || !fxStateController.EntityHandle.IsValid)
                        {
                            continue;
                        }

                        if (!fxStateController.IsVfxInitialized)
                        {
                            Log.Info(LogGroups.Gameflow, $"[VfxSystem] Initializing IDataViewerFxStateController on Update() Tick: {fxStateController.EntityHandle} {fxStateController.DebugName}");
                            // Initialization happens lazily on the first update that sees the
                            // controller, so controllers registered at any time are picked up.
                            UpdateHandler_InitializeAndTriggerEntityIntroFxState(fxStateController, comps);
                        }
                        else if (!fxStateController.IsSpawned && fxStateController.CanSpawn && !fxStateController.IsOutroStateActive)
                        {
                            // Wait: activating the byDataViewer instance and also check CanSpawn because the outro can stick around for a little bit.
                            UpdateHandler_TriggerEntityIntroFxState(fxStateController, comps);
                        }

                        // Updated every frame, including the frame on which an intro was just
                        // triggered.
                        fxStateController.VfxSystemUpdateController(comps, ReplaySystem.UnityTime.Time.deltaTime);
                        // The removal delay is queried after the update, so the controller's state
                        // for this frame is current when the outro is processed.
                        if (comps.ctrlRequestRemoval.IsEntityControllerRemovalDelayedBySystem(SystemId.VisualEffects, fxStateController.EntityHandle))
                        {
                            UpdateHandler_ProcessWorldEntityOutroFxState(fxStateController, comps);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Error(LogGroups.Gameplay, CoreUtil.FormatExceptionString("VfxSystem", "Update FxStateControllers Error", ex));
            }
        }

        /// <summary>
        /// Keeps unit weapons hidden while their entry in UnitWeaponHiddenContextMap still holds
        /// contexts. Once none are left it shows the weapon again and removes the entry.
        /// </summary>
        private void VfxSystem_UpdateUnitWeaponVisibility(Components comps)
        {
            if (comps.vfxState.UnitWeaponHiddenContextMap.Count > 0)
            {
                // Handles to remove are gathered in a pooled list and removed after the foreach,
                // so the map is not changed while it is being enumerated.
                using (GenericPools.GetList<EntityHandle>(out var toRemove))
                {
                    foreach (var kvp in comps.vfxState.UnitWeaponHiddenContextMap)
                    {
                        var unitEntityHandle = kvp.Key;
                        if (comps.viewersDb.TryGetViewer<IDataViewerEntityEquipment>(unitEntityHandle, out var viewer))
                        {
                            if (!viewer.IsNullOrDestroyed())
                            {
                                // A count above zero means at least one context still hides the
                                // weapon. The weapon is hidden only if it is currently visible,
                                // which avoids a redundant call every frame.
                                var isHidden = kvp.Value.Count > 0;
                                var isWeaponVisible = viewer.IsEquipmentVisible(EquipmentType.Weapon);
                                if (isHidden)
                                {
                                    if (isWeaponVisible)
                                    {
                                        viewer.SetEquipmentVisible(EquipmentType.Weapon, false);
                                    }
                                }
                                else
                                {
                                    // An entry with no contexts left is shown and dropped. Entries
                                    // whose equipment viewer is missing or destroyed stay in the
                                    // map and are tried again next frame.
                                    viewer.SetEquipmentVisible(EquipmentType.Weapon, true);
                                    toRemove.Add(unitEntityHandle);
                                }
                            }
                        }
                    }

                    foreach (var handle in toRemove)
                    {
                        comps.vfxState.UnitWeaponHiddenContextMap.Remove(handle);
                    }
                }
            }
        }

        /// <summary>
        /// Used while the system is initializing or loading. Every unhandled event for this system
        /// is marked as handled by VisualEffects. Unit-added events are processed at once with
        /// wasQueued false, and every other event is queued for a later HandleEvents call.
        /// </summary>
        private void UpdateEventHandler_WhileInitializing(Components comps)
        {
            foreach (var @event in comps.events.GetEventDB().GetUnhandledEventsForSystem(SystemId.VisualEffects, comps.events))
            {
                @event.SetHandledBy(SystemId.VisualEffects);
                if (@event is EventOnUnitAdded ea)
                {
                    // Unit-added events are not deferred like the rest, so units that arrive
                    // during initialization are processed as they come in.
                    HandleEventOnUnitAdded(ea, false, comps);
                }
                else
                {
                    comps.vfxState.eventHandlers.QueueSingleEvent(@event);
                }
            }
        }

        /// <summary>
        /// Reads this frame's simulation world state changes in order and turns them into ability
        /// tracking and voting state. Order matters: ActionBegin records latestParentIndex, which
        /// later UnitPlayAbility and ActionEnd entries in the same list use. didChangeUpdateMode is
        /// true only when a stage change or the vote for a new run moved the mode into its outro.
        /// </summary>
        private void VfxSystem_HandleWorldStateChanges(Components comps, out bool didChangeUpdateMode)
        {
            // Stays false unless a branch below sets it. Callers read it to decide whether this
            // frame started an outro.
            didChangeUpdateMode = false;
            // -1 means no ActionBegin has been recorded in this list yet. ActionEnd and
            // UnitPlayAbility test for a value above -1.
            var latestParentIndex = -1;

            foreach (var wsc in comps.runSimSystemRo.GetLatestWorldStateChanges().WorldStateChangesListRo)
            {
                if (wsc is WorldStateChangeChannelingStarted wscChannelingStarted)
                {
                    HandleWscChannelingStarted(wscChannelingStarted, comps);
                }
                else if (wsc is WorldStateChangeChannelingStopped wscChannelingStopped)
                {
                    HandleWscChannelingStopped(wscChannelingStopped, comps);
                }
                else if (wsc is WorldStateChangePartyVoteAgreedOnInteractable wscPartyVoteAgreed)
                {
                    HandleWscPartyVoteAgreedOnInteractable(wscPartyVoteAgreed, comps);
                }
                else if (wsc is WorldStateChangeGenericInteractableChoiceFinished wscGenericInteractableChoiceFinished)
                {
                    HandleWscGenericInteractableChoiceFinished(wscGenericInteractableChoiceFinished, comps);
                }
                else if (wsc is WorldStateChangeNewRunVoteFinished wscNewRunVoteFinished)
                {
                    HandleWscNewRunVoteFinished(wscNewRunVoteFinished, comps);
                    // The flag is set for every finished new-run vote, whatever the mode becomes.
                    didChangeUpdateMode = true;
                }
                else if (wsc is WorldStateChangeStageChanged wscStageChanged)
                {
                    HandleWscStageChanged(wscStageChanged, comps);
                    // A stage change sets the flag only when the handler actually moved the mode
                    // into WaitingForStageChangeOutro.
                    if (comps.vfxState.updateMode == VisualEffectsSystem.State.UpdateMode.WaitingForStageChangeOutro)
                    {
                        didChangeUpdateMode = true;
                        continue;
                    }
                }
                else if (wsc is WorldStateChangeActionStackBegin || wsc is WorldStateChangeActionStackEnd)
                {
                    // Intentionally left blank as all currently active fx will continue playing
                }
                else if (wsc is WorldStateChangeActionBegin wscActionBegin)
                {
                    // Only actions with status effect data are tracked here.
                    var abilityData = wscActionBegin.ActionState.GetStatusEffectData();
                    if (abilityData == null)
                    {
                        // if no ability data should be related to an attack action, we are just going to ignore it
                        continue;
                    }

                    var caster = wscActionBegin.ActionState.GetCasterEntHandle();
                    // When the same caster and data are already tracked in StartedPrep, nothing
                    // new is tracked and latestParentIndex keeps its earlier value.
                    if (comps.vfxState.TryGetTrackedAbility(caster, abilityData, VisualEffectsSystem.AbilityPlayedInfo.Status.StartedPrep, out _))
                    {
                        continue;
                    }

                    // The returned index becomes the parent that the following UnitPlayAbility and
                    // ActionEnd entries refer to.
                    comps.vfxState.TrackStatusEffect(caster, abilityData, out latestParentIndex);
                }
                else if (wsc is WorldStateChangeActionEnd)
                {
                    // An entry still in StartedPrep that has status effect data but never received
                    // ability data is cleared. The parent index is reset whether or not a match
                    // was found.
                    if (latestParentIndex > -1 && comps.vfxState.TryGetTrackedAbility(latestParentIndex, VisualEffectsSystem.AbilityPlayedInfo.Status.StartedPrep, out var aStatusEffect))
                    {
                        // NOTE: In cases where we don't get a UnitPlayAbility, like with Thunder Peal, we should want to play those.
                        if (aStatusEffect.HasValidStatusEffectData && !aStatusEffect.HasValidAbilityData)
                        {
                            aStatusEffect.Clear();
                        }
                    }
                    latestParentIndex = -1;
                }
                else if (wsc is WorldStateChangeUnitPlayAbility wscUnitPlayAbility)
                {
                    // When the open parent entry has status effect data and the same caster, this
                    // UnitPlayAbility fills in its ability info and nothing new is tracked. Any
                    // other case falls through to separate tracking below.
                    if (latestParentIndex > -1 && comps.vfxState.TryGetTrackedAbility(latestParentIndex, VisualEffectsSystem.AbilityPlayedInfo.Status.StartedPrep, out var aOngoingAbility))
                    {
                        // NOTE: By convention for latest Effects tha are still active, when there actions that call UnitPlayAbility right away (NOT necessarily nested WSCEffectAction)
                        if (aOngoingAbility.HasValidStatusEffectData && aOngoingAbility.caster == wscUnitPlayAbility.UnitEntityHandle)
                        {
                            aOngoingAbility.SetAbilityInfo(wscUnitPlayAbility.UnitEntityHandle, wscUnitPlayAbility.AbilityData, wscUnitPlayAbility.WasPlayedFromActionNode, wscUnitPlayAbility.ModifiedTargetWorldPosition.FixVec2ToVector3());
                            continue;
                        }
                    }

                    if (comps.vfxState.TryGetTrackedAbility(wscUnitPlayAbility.UnitEntityHandle, wscUnitPlayAbility.AbilityData, VisualEffectsSystem.AbilityPlayedInfo.Status.StartedPrep, out _))
                    {
                        // NOTE: We should not have duplicate abilities being tracked. This can happen if there is a new WSCPlayAbility before the other one ends
                        continue;
                    }

                    // An ability is tracked only when its cast fx asset address converts to a
                    // valid handle. Otherwise the play is ignored for vfx.
                    var castFxGuid = (Guid128Handle)wscUnitPlayAbility.AbilityData.AssetAddressCastFx;
                    if (!castFxGuid.IsValid)
                    {
                        continue;
                    }

                    comps.vfxState.TrackAbility(wscUnitPlayAbility, out var lastTrackedIndex);
                }
                else if (wsc is WorldStateChangeUnitFinishPlayAbility wscUnitFinishPlayAbility)
                {
                    // The tracked ability becomes ReadyToPlay if preparing its fx succeeds.
                    // Otherwise it is cleared, for example when there are no targets.
                    if (!comps.vfxState.TryGetTrackedAbility(wscUnitFinishPlayAbility.UnitEntityHandle, wscUnitFinishPlayAbility.AbilityData, VisualEffectsSystem.AbilityPlayedInfo.Status.StartedPrep, out var aTrackedAbility))
                    {
                        // Some effects, like Trap Mark or ExplosionRange, don't have a WSCUnitPlayAbility since they are under a WSCEffectAction
                        continue;
                    }
                    if (UpdateHandler_PrepareFxForAbilityPlayed(aTrackedAbility, comps))
                    {
                        aTrackedAbility.SetStatus(VisualEffectsSystem.AbilityPlayedInfo.Status.ReadyToPlay);
                    }
                    else
                    {
                        // No targets, so clear it
                        aTrackedAbility.Clear();
                    }
                }
                else if (wsc is WorldStateChangeDamageUnit wscUnitDamageNotification)
                {
                    // NOTE: We receive a WLD_StateChange for each target, especially with AoEs effects like Thief Warp Transportation.
                    VisualEffectsSystem.AbilityPlayedInfo abilityToAddTarget = null;

                    // NOTE: we get no abilityData info for: Statuses from (0 dmg) DOT/HOTs on "UnitPlayAbility"  Time
                    if (wscUnitDamageNotification.AbilityData != null)
                    {
                        // Lookup prefers a StartedPrep entry and falls back to an entry in any
                        // status for the same source and ability data.
                        var getStatus = comps.vfxState.TryGetTrackedAbility(wscUnitDamageNotification.SourceEntityHandle, wscUnitDamageNotification.AbilityData, VisualEffectsSystem.AbilityPlayedInfo.Status.StartedPrep, out abilityToAddTarget) ||
                                        comps.vfxState.TryGetTrackedAbility(wscUnitDamageNotification.SourceEntityHandle, wscUnitDamageNotification.AbilityData, VisualEffectsSystem.AbilityPlayedInfo.Status.ANY, out abilityToAddTarget);
                        if (!getStatus)
                        {
                            continue;
                        }
                    }

                    // When status effect data is present, a StartedPrep entry for it is required
                    // and replaces any ability found above.
                    if (wscUnitDamageNotification.StatusEffectData != null &&
                        !comps.vfxState.TryGetTrackedAbility(wscUnitDamageNotification.SourceEntityHandle, wscUnitDamageNotification.StatusEffectData, VisualEffectsSystem.AbilityPlayedInfo.Status.StartedPrep, out abilityToAddTarget))
                    {
                        continue;
                    }

                    // Reached with null when both AbilityData and StatusEffectData are null, so no
                    // target is added.
                    if (abilityToAddTarget == null)
                    {
                        continue;
                    }
                    // A target is added only when a world unit controller exists for the damaged
                    // unit.
                    var unitController = comps.entitiesSystem.GetWorldUnitController(wscUnitDamageNotification.UnitEntityHandle);
                    if (unitController != null)
                    {
                        abilityToAddTarget.AddTargetUnit(unitController, VisualEffectsSystem.AbilityPlayedInfo.DAMAGE);
                    }
                }
                else if (wsc is WorldStateChangeUnitAdded wscUnitAdded)
                {
                    // NOTE: This is the use-case for Revive
                    if (comps.vfxState.TryGetLastTrackedAbility(VisualEffectsSystem.AbilityPlayedInfo.Status.StartedPrep, out var lastTrackedAbility) && lastTrackedAbility.HasValidAbilityData)
                    {
                        // Spawned units are attached as targets to the most recent ability still
                        // in StartedPrep, provided it has ability data.
                        lastTrackedAbility.AddTargetUnit(wscUnitAdded.EntityHandle, wscUnitAdded.WorldPosition, VisualEffectsSystem.AbilityPlayedInfo.SPAWN);
                    }
                }
                else if (wsc is WorldStateChangeTeleportUnit wscUnitTeleported)
                {
                    // A teleported player is put into cutscene mode only while such an ability is
                    // in prep and an IDataViewerUnitPlayer viewer exists for the unit.
                    if (comps.vfxState.TryGetLastTrackedAbility(VisualEffectsSystem.AbilityPlayedInfo.Status.StartedPrep, out var lastTrackedAbility) && lastTrackedAbility.HasValidAbilityData)
                    {
                        if (comps.viewersDb.TryGetViewer<IDataViewerUnitPlayer>(wscUnitTeleported.UnitHandle, out var playerViewer))
                        {
                            playerViewer.CutsceneMode = true;
                        }
                    }
                }
                else if (wsc is WorldStateChangeSetNarrativeStageMode wscSetNarrativeStageMode)
                {
                    HandleWscSetNarrativeStageMode(wscSetNarrativeStageMode, comps);
                }
                else if (wsc is WorldStateChangeClassSelected wscClassSelected)
                {
                    HandleWscPlayerClassSelected(wscClassSelected, comps);
                }

                // NOTE: There are other WSCs, but will either be handled elsewhere or are not currently required for VFX
            }

            // Runs once after the whole list, so entries cleared above during this pass are purged
            // here.
            comps.vfxState.ClearInvalidTrackedAbilities();
        }

        private void HandleEventOnAccessibilitySettingsChanged(EventOnAccessibilitySettingsChanged ev, bool wasQueued, Components comps)
        {
            // Copies the accessibility screen shake setting into the system's screenShakeDisabled
            // field.
            screenShakeDisabled = ev.AccessibilitySettings.isScreenShakeDisabled;
        }

        private void HandleEventOnActionPlayVfx(EventOnActionPlayVfx ev, bool wasQueued, Components comps)
        {
            // The generic fx address on the action data decides the asset. An invalid handle ends
            // the handler before any entity lookup.
            var fxGuid = new Guid128Handle(ev.WorldStateChange.ActionData.AssetAddressGenericFx);
            // Adding null check here - however this event can run in the editor where the app manager has null content at times due to
            // switching to a client mode that doesn't actually run the game
            if (!fxGuid.IsValid)
            {
                return;
            }

            var targetHandle = ev.WorldStateChange.TargetEntityHandle;
            // An entity missing from the database is treated as EntityType.None, which matches no
            // case below.
            var type         = comps.entityDbRo.GetHasEntity(targetHandle) ? comps.entityDbRo.GetEntityType(targetHandle) : EntityType.None;
            switch (type)
            {
                case EntityType.Unit:
                {
                    // Only units get fx. The instance is temporary and AutoRelease, so the
                    // controller update releases it once it is no longer playing or waiting to
                    // play. Binding happens before Play.
                    if (comps.entitiesSystem.WorldUnitControllers.TryGetValue(targetHandle, out var unitController) &&
                        comps.vfxState.TrySpawnFx<FxController>(FxAssetCategory.Temporary, fxGuid, FxDespawnMode.AutoRelease, PredictionId.Invalid, out var fxHandle, out var fxController))
                    {
                        fxController.BindEntityController(unitController, fxHandle);
                        fxController.Play();
                    }

                    break;
                }
                case EntityType.Interactable:
                    break;
                case EntityType.Obstacle:
                    break;
            }
        }

        /// <summary>
        /// A successful turn resume stops the end-turn emote if one is showing.
        /// </summary>
        private void HandleEventOnResumeTurnSucceeded(EventOnResumeTurnSucceeded ev, bool wasQueued, Components comps) => UpdateHandler_StopEndTurnEmoteIfNecessary(comps);

        private void HandleEventOnChunkPruned(EventOnChunkPruned ev, bool wasQueued, Components comps)
        {
            // Despawns each active FxOutroUnitEnemy whose position no longer lies inside any nav
            // mesh instance once a chunk has been pruned. The using block disposes the enumerator.
            using (var fxEnumerator = comps.vfxState.GetActiveFxInstancesEnumerator<FxOutroUnitEnemy>())
            {
                while (fxEnumerator.MoveNext())
                {
                    var fxController = fxEnumerator.Current;
                    if (!comps.navigationRo.TryGetNavMeshInstanceWithPointInBounds(fxController.GetFxPosition().ToFixVec2(), out var chunkEntityHandle))
                    {
                        fxController.Despawn();
                    }
                }
            }
        }

        private void HandleWscChannelingStarted(WorldStateChangeChannelingStarted wsc, Components comps)
        {
            // Only party members are logged. This handler has no other effect.
            if (comps.partySystemRo.IsPartyMember(wsc.PlayerHandle, comps.unitCombatDbRo))
            {
                Log.Info(LogGroups.Voting, $"[VfxSystem] WorldStateChangeChannelingStarted - Player: {wsc.PlayerHandle} Target: {wsc.InteractableHandle}");
            }
        }

        private void HandleWscChannelingStopped(WorldStateChangeChannelingStopped wsc, Components comps)
        {
            //NOTE: Can receive a WSC for any player, we really have to find out who is local player and if we request here or not.
            if (comps.partySystemRo.IsPartyMember(wsc.PlayerHandle, comps.unitCombatDbRo))
            {
                Log.Info(LogGroups.Voting, $"[VfxSystem] WorldStateChangeChannelingStopped - Player: {wsc.PlayerHandle} Reason: {wsc.Reason}");

                // NOTE: if we waiting to be transitioned, and our server decided to party change, then we could basically cancel whatever Vote we were doing earlier
                if (wsc.Reason == PlayerVotingHelper.EndVoteReason.PlayerPartyChanged &&
                    comps.vfxState.IsCurrentVotingSequence(VisualEffectsSystem.State.VotingSequence.VotingAgreedWaitingForServer))
                {
                    // NOTE: This could be happening before WSCPartyVoteAgreedOnInteractable from the server and in this case we must make this sequence invalid.
                    comps.vfxState.SetVotingSequence(VisualEffectsSystem.State.VotingSequence.VotingFailed);
                    return;
                }
            }
            else
            {
                UpdateHandler_EndVotingInteractionFx(wsc.PlayerHandle, FxAssetTag.PlayerVoting, comps, false);
            }
        }

        private void HandleWscPartyVoteAgreedOnInteractable(WorldStateChangePartyVoteAgreedOnInteractable wsc, Components comps)
        {
            // NOTE: This workflow is only from the host
            if(wsc.PartyId != null && comps.unitCombatDbRo.GetPartyId(comps.networkSystemRo.LocalEntityHandleInWorld) != wsc.PartyId)
            {
                return;
            }

            Log.Info(LogGroups.Voting, $"[VfxSystem] WorldStateChangePartyVoteAgreedOnInteractable: {wsc.InteractableHandle}");
            // Stores the agreed interactable on vfxState for later voting steps.
            comps.vfxState.agreedInteractableVotingTarget = wsc.InteractableHandle;
        }

        /// <summary>
        /// Gameplay-mode voting update. When the sequence changes to VotingAgreedWaitingForServer
        /// the player enters cutscene mode. When it changes to VotingFinished it is reset to
        /// NotVoting, because no outro plays in this mode.
        /// </summary>
        private void VfxSystem_UpdateVoting(Components comps)
        {
            VfxSystem_UpdateVotingSequence(comps, out var sequenceChanged);
            if (sequenceChanged)
            {
                switch (comps.vfxState.voteSequence)
                {
                    case VisualEffectsSystem.State.VotingSequence.VotingAgreedWaitingForServer:
                    {
                        UpdateHandler_SetPlayerCutsceneMode(true, comps);
                        break;
                    }
                    case VisualEffectsSystem.State.VotingSequence.VotingFinished:
                    {
                        comps.vfxState.SetVotingSequence(VisualEffectsSystem.State.VotingSequence.NotVoting);
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// World-change outro voting. Entering VotingFinished turns on cutscene mode and triggers
        /// the outro once, on the frame of the change. Each frame in VotingFinished advances the
        /// portal outro. On completion, cutscene mode is released only for a local player in a
        /// segment portal, and VisualEffects stops holding the world change. The caller then resets
        /// the sequence.
        /// </summary>
        private void VfxSystem_UpdateVoting_WorldChangeOutro(Components comps, out bool isCompleted)
        {
            isCompleted = false;

            VfxSystem_UpdateVotingSequence(comps, out var sequenceChanged);
            if (sequenceChanged)
            {
                switch (comps.vfxState.voteSequence)
                {
                    case VisualEffectsSystem.State.VotingSequence.VotingAgreedWaitingForServer:
                    {
                        UpdateHandler_SetPlayerCutsceneMode(true, comps);
                        break;
                    }
                    case VisualEffectsSystem.State.VotingSequence.VotingFinished:
                    {
                        UpdateHandler_SetPlayerCutsceneMode(true, comps);
                        UpdateHandler_TriggerWorldChangeOutro(comps);
                        break;
                    }
                }
            }

            // Runs every frame in VotingFinished, not only on the frame of the change, so the
            // outro keeps advancing until it completes.
            if (comps.vfxState.voteSequence == VisualEffectsSystem.State.VotingSequence.VotingFinished)
            {
                UpdateHandler_ProcessPortalOutroCommon(comps, out isCompleted, out var isLocalPlayerInASegmentPortal);
                if (isCompleted)
                {
                    if (isLocalPlayerInASegmentPortal)
                    {
                        UpdateHandler_SetPlayerCutsceneMode(false, comps);
                    }
                    Log.Info(LogGroups.Gameflow, "[VfxSystem] WorldChange OutroFx - Done Waiting for playback");
                    comps.scheduling.RequestWorldChangeWaitForSystem(SystemId.VisualEffects, false);
                }
            }
        }

        /// <summary>
        /// Stage-change outro voting. Unlike the world change, NotVoting counts as well as
        /// VotingFinished, so a stage change without a vote still plays and finishes its outro. The
        /// outro is triggered only on a frame where the sequence changed into one of these two.
        /// </summary>
        private void VfxSystem_UpdateVoting_StageChangeOutro(Components comps, out bool isCompleted)
        {
            isCompleted = false;

            VfxSystem_UpdateVotingSequence(comps, out var sequenceChanged);
            if (sequenceChanged)
            {
                if (comps.vfxState.voteSequence == VisualEffectsSystem.State.VotingSequence.NotVoting ||
                    comps.vfxState.voteSequence == VisualEffectsSystem.State.VotingSequence.VotingFinished)
                {
                    UpdateHandler_TriggerStageChangeOutro(comps);
                }
            }
            if (comps.vfxState.voteSequence == VisualEffectsSystem.State.VotingSequence.NotVoting ||
                comps.vfxState.voteSequence == VisualEffectsSystem.State.VotingSequence.VotingFinished)
            {
                // Advanced every frame in either sequence until it reports completion.
                UpdateHandler_ProcessPortalOutroCommon(comps, out isCompleted, out var isLocalPlayerInASegmentPortal);
                if (isCompleted)
                {
                    if (isLocalPlayerInASegmentPortal)
                    {
                        // A local player in a segment portal leaves cutscene mode and all players
                        // are respawned before VisualEffects stops holding the stage change.
                        UpdateHandler_SetPlayerCutsceneMode(false, comps);
                        UpdateHandler_RespawnAllPlayers(comps);
                    }
                    Log.Info(LogGroups.Gameflow, "[VfxSystem] SegmentPortal OutroFx - Done Waiting for playback");
                    comps.scheduling.RequestStageChangeWaitForSystem(SystemId.VisualEffects, false);
                }
            }
        }
    }
}
