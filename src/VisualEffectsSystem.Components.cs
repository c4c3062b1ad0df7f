/*
 * Gathers the effects system's references to world databases and other systems into Components,
 * subscribes its event handlers on Initialize and drops them on Deinitialize, and moves the system
 * through its modes as app and world states change. Handlers react to events and world changes by
 * triggering entity intros and outros, ending votes and stopping cosmetic effects. State keeps the
 * per-asset effect pools, the active instances and the release queue. Common effects are pooled
 * and loaded in dictionaries of their own, apart from the other categories, whose pools
 * ClearTemporaryFxPools destroys.
 */
using System.Collections.Generic;
using Cinemachine;
using FixedPointy;
using LansaLix.Ares;
using LansaLix.EcsEventSystem;
using LansaLix.ReplaySystem;
using LansaLix.SharedDataLoader;
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.Timeline;

namespace LansaLix
{
    /// <summary>
    /// The effects system: it turns the world's changes and events into effects on the world's
    /// scene objects, spawning them from pools, playing them and releasing them. This part holds
    /// its components, its start and stop, its event subscriptions and the handlers, modes, pools
    /// and release queue the other parts call.
    /// </summary>
    public partial class VisualEffectsSystem : EcsSystem<VisualEffectsSystem.Components>
    {
        /// <summary>
        /// Filters the trace log to effects whose name contains it; empty logs all.
        /// </summary>
        public static string DEBUG_TRACE_FILTER = string.Empty;

        /// <summary>
        /// Set from the accessibility settings; the camera-shake tracks do nothing while it is on.
        /// </summary>
        public static bool screenShakeDisabled;

        public sealed class Components : EcsComponents
        {
            /// <summary>
            /// The system's own state, shared with the app state, which holds its pools, active
            /// effects, handlers and modes.
            /// </summary>
            public State vfxState;
            public EventSystemState events;
            public AssetLibrary assetLibrary;
            public WorldClient worldClient;
            public WorldState.IReadonly worldStateRo;
            public UnitCombatDB.IReadonly unitCombatDbRo;
            public StatusEffectDB.IReadonly statusEffectDbRo;
            public EntityDB.IReadonly entityDbRo;
            public ScriptableObjectDB.IReadonly scriptableObjectDbRo;
            public WorldBoardDB.IReadonly worldBoardDbRo;
            /// <summary>
            /// The predicted world's board, read alongside the confirmed one in worldBoardDbRo.
            /// </summary>
            public WorldBoardDB.IReadonly worldBoardDbRoPredicted;
            public TotemDB.IReadonly totemDbRo;
            public InventoryDB.IReadonly inventoryDbRo;
            public CharacterClassDB.IReadonly characterClassDbRo;
            public WorldStateNavigation.IReadonly navigationRo;
            public NetworkSystem.State.IReadonly networkSystemRo;
            public PartySystem.State.IReadonly partySystemRo;
            public PreferencesSystem.State preferencesSystem;
            public ScreenSystem.State screenSystem;
            public SceneSystem.State sceneSystem;
            public AppViewersDB viewersDb;
            public CreateUnityEntitiesSystem.State entitiesSystem;
            /// <summary>
            /// The same entities state as entitiesSystem, held through its removal-request
            /// interface.
            /// </summary>
            public CreateUnityEntitiesSystem.State.IControllerRemovalRequest ctrlRequestRemoval;
            public RunSimSystem.State.IReadonly runSimSystemRo;
            public TargetingSystem.State.IReadonly targetingSystemRo;
            public ResourceRegistrySystem.State.IReadonly resourceSystemRo;
            /// <summary>
            /// Used to hold stage and world changes until this system's outros are done.
            /// </summary>
            public EventOrchestrationSystem.State.IScheduleRequest scheduling;

            /// <summary>
            /// Each reference is read once here. Most database views come from the world client's
            /// read-only state; the predicted board comes from the predicted state, the class
            /// database from the writable world state, and navigation from the world engine.
            /// </summary>
            public override void Init(ClientApplicationState appState, GameState gameState)
            {
                vfxState = appState.VisualEffects;
                events = appState.EventSystemState;
                assetLibrary = appState.AssetLibrary;
                worldClient = appState.WorldClient;
                // Must be set before the database lines below, which read from it.
                worldStateRo = worldClient.GetWorldStateRo();
                unitCombatDbRo = worldStateRo.GetUnitCombatDBRo();
                statusEffectDbRo = worldStateRo.GetStatusEffectDBRo();
                entityDbRo = worldStateRo.GetEntityDBRo();
                scriptableObjectDbRo = worldStateRo.GetScriptableObjectDBRo();
                worldBoardDbRo = worldStateRo.GetWorldBoardDBRo();
                worldBoardDbRoPredicted = worldClient.GetPredictedWorldStateRo().GetWorldBoardDBRo();
                totemDbRo = worldStateRo.GetTotemDBRo();
                inventoryDbRo = worldStateRo.GetInventoryDBRo();
                characterClassDbRo = worldClient.GetWorldState().GetCharacterClassDBRo();
                navigationRo = worldClient.GetWorldEngineRo().GetNavigationRo();
                networkSystemRo = appState.Network;
                partySystemRo = appState.GetPartyRo();
                preferencesSystem = appState.Preferences;
                screenSystem = appState.Screens;
                sceneSystem = appState.Scenes;
                viewersDb = appState.ViewersDb;
                entitiesSystem = appState.Entities;
                ctrlRequestRemoval = appState.Entities;
                runSimSystemRo = appState.RunSim;
                targetingSystemRo = appState.Targeting;
                resourceSystemRo = appState.ResourceRegistry;
                scheduling = appState.EventOrchestration;
            }
        }

        public override void Initialize(Components comps)
        {
            // Every handler goes through the state's handler set, which Deinitialize unsubscribes
            // in one call; the app begin step runs only after all are subscribed.
            EventHandlers<Components> handlers = comps.vfxState.eventHandlers;
            handlers.Subscribe<EventOnUnitAdded>(comps.events, HandleEventOnUnitAdded);
            handlers.Subscribe<EventOnAccessibilitySettingsChanged>(comps.events, HandleEventOnAccessibilitySettingsChanged);
            handlers.Subscribe<EventOnActionPlayVfx>(comps.events, HandleEventOnActionPlayVfx);
            handlers.Subscribe<EventOnResumeTurnSucceeded>(comps.events, HandleEventOnResumeTurnSucceeded);
            handlers.Subscribe<EventOnChunkPruned>(comps.events, HandleEventOnChunkPruned);
            handlers.Subscribe<EventOnUnitStatusEffectStacksRemoved>(comps.events, HandleEventOnUnitStatusEffectStacksRemoved);
            handlers.Subscribe<EventOnAbilityUnlocked>(comps.events, HandleEventOnAbilityUnlocked);
            handlers.Subscribe<EventOnAbilityAscended>(comps.events, HandleEventOnAbilityAscended);
            handlers.Subscribe<EventOnAbilityUpgraded>(comps.events, HandleEventOnAbilityUpgraded);
            handlers.Subscribe<EventAbilityActivate>(comps.events, HandleEventAbilityActivate);
            handlers.Subscribe<EventOnUnitPlayedAbility>(comps.events, HandleEventOnUnitPlayedAbility);
            handlers.Subscribe<EventAbilityAnimationOnImpact>(comps.events, HandleEventAbilityAnimationOnImpact);
            handlers.Subscribe<EventOnUnitTeleported>(comps.events, HandleEventOnUnitTeleported);
            handlers.Subscribe<EventOnRunEnd>(comps.events, HandleEventOnRunEnd);
            VfxSystemMode_OnInitializeAppBegin(comps);
        }

        public override void Deinitialize(Components comps)
        {
            // Handlers are dropped before the state is cleared.
            comps.vfxState.eventHandlers.UnsubscribeAll(comps.events);
            comps.vfxState.Clear();
        }

        /// <summary>
        /// The app's asset pools are built when the init state transitions out, whether or not its
        /// transition in failed; the flag is not passed on.
        /// </summary>
        public override void OnEnterState_InitTransitionOut(Components comps, bool transitionInFailed) => VfxSystemMode_OnInitializeAppAssetPools(comps);

        public override void OnEnterState_WorldTransitionIn(Components comps) => VfxSystemMode_OnInitializeWorldBegin(comps);

        #region Handlers

        /// <summary>
        /// A unit's visuals are set up and its intro played as it arrives, with the effects of the
        /// status effects it already holds.
        /// </summary>
        private void HandleEventOnUnitAdded(EventOnUnitAdded ev, bool wasQueued, Components comps)
        {
            EntityHandle unitHandle = ev.WorldStateChange.EntityHandle;
            // A unit with no viewer gets no intro, but its status effects are still attached.
            if (comps.viewersDb.TryGetViewer(unitHandle, out IDataViewerFxStateController viewer))
            {
                UpdateHandler_InitializeAndTriggerEntityIntroFxState(viewer, comps);
            }
            UpdateHandler_TryAttachStatusEffectFxFromDb(comps, comps.entitiesSystem.GetWorldUnitController(unitHandle));
        }

        private void HandleEventOnRunEnd(EventOnRunEnd ev, bool wasQueued, Components comps) => VfxSystemMode_OnEndRunOutroBegin(comps);

        private void HandleWscStageChanged(WorldStateChangeStageChanged wsc, Components comps)
        {
            // Asks the scheduler to hold the stage change for this system, then starts the stage
            // outro mode.
            comps.scheduling.RequestStageChangeWaitForSystem(SystemId.VisualEffects, true);
            VfxSystemMode_OnStageChangeOutroBegin(comps);
        }

        /// <summary>
        /// The vote for a new run ends the world: the portal outro plays before it changes.
        /// </summary>
        private void HandleWscNewRunVoteFinished(WorldStateChangeNewRunVoteFinished wsc, Components comps)
        {
            // Holds the world change for this system; the vote is marked finished on the target
            // already agreed, which is where the portal outro plays.
            comps.scheduling.RequestWorldChangeWaitForSystem(SystemId.VisualEffects, true);
            comps.vfxState.SetVotingSequence(State.VotingSequence.VotingFinished, comps.vfxState.agreedInteractableVotingTarget);
            VfxSystemMode_OnWorldChangeOutroBegin(comps);
        }

        /// <summary>
        /// A choice made at an interactable ends a vote that was under way.
        /// </summary>
        private void HandleWscGenericInteractableChoiceFinished(WorldStateChangeGenericInteractableChoiceFinished wsc, Components comps)
        {
            // Without a vote under way the choice leaves the voting sequence as it is.
            if (comps.vfxState.IsActiveVotingSequence())
            {
                comps.vfxState.SetVotingSequence(State.VotingSequence.VotingFinished, wsc.InteractableHandle);
            }
        }

        private void HandleWscSetNarrativeStageMode(WorldStateChangeSetNarrativeStageMode wsc, Components comps)
        {
            comps.vfxState.InNarrativeStageMode = wsc.IsNarrativeStageMode;
        }

        /// <summary>
        /// A unit that changes class drops the cosmetics of its old class.
        /// </summary>
        private void HandleWscPlayerClassSelected(WorldStateChangeClassSelected wsc, Components comps)
        {
            // A unit with no controller has no cosmetics to drop.
            WorldUnitController unitController = comps.entitiesSystem.GetWorldUnitController(wsc.UnitEntityHandle);
            if (unitController != null)
            {
                comps.vfxState.KillAllCosmeticFx(unitController);
            }
        }

        #endregion

        #region Update handlers

        private void UpdateHandler_InitializeAndTriggerEntityIntroFxState(IDataViewerFxStateController viewer, Components comps)
        {
            // The controller gets the state before its intro state is activated.
            viewer.VfxSystemInitController(comps.vfxState);
            UpdateHandler_TriggerEntityIntroFxState(viewer, comps);
        }

        private void UpdateHandler_TriggerEntityIntroFxState(IDataViewerFxStateController viewer, Components comps)
        {
            viewer.ActivateFxState(FxState.Intro, PredictionId.Invalid, FxStateOption.None);
        }

        /// <summary>
        /// The entity's scene object is let go of once its outro has played.
        /// </summary>
        private void UpdateHandler_ProcessWorldEntityOutroFxState(IDataViewerFxStateController viewer, Components comps)
        {
            // While the outro is active nothing is requested; the request is made on the first
            // call after it ends.
            if (!viewer.IsOutroStateActive)
            {
                comps.ctrlRequestRemoval.RequestEntityControllerRemovalDelay(SystemId.VisualEffects, viewer.EntityHandle, false);
            }
        }

        /// <summary>
        /// Ends the player's voting effects of the tag: at once, or letting them finish.
        /// </summary>
        private void UpdateHandler_EndVotingInteractionFx(EntityHandle playerHandle, FxAssetTag tag, Components comps, bool removeImmediately)
        {
            using (var fxEnumerator = comps.vfxState.GetActiveFxInstancesEnumerator<FxController>())
            {
                while (fxEnumerator.MoveNext(playerHandle))
                {
                    // Effects of other tags on the same player are left alone.
                    if (fxEnumerator.Current.AssetTag != tag)
                    {
                        continue;
                    }
                    if (removeImmediately)
                    {
                        // The instance is only queued here; the release itself happens later, from
                        // the queue.
                        comps.vfxState.QueueFxForRelease(fxEnumerator.Current);
                    }
                    else
                    {
                        fxEnumerator.Current.Kill();
                    }
                }
            }
        }

        private void UpdateHandler_SetPlayerCutsceneMode(bool isCutsceneMode, Components comps)
        {
            // Only the local player's viewer is switched; if it has none, nothing changes.
            if (comps.viewersDb.TryGetViewer(comps.networkSystemRo.LocalEntityHandleInWorld, out IDataViewerUnitPlayer playerViewer))
            {
                playerViewer.CutsceneMode = isCutsceneMode;
            }
        }

        /// <summary>
        /// The players' units show again, with their intros.
        /// </summary>
        private void UpdateHandler_RespawnAllPlayers(Components comps)
        {
            if (comps.viewersDb.TryGetViewers(out IList<IDataViewerUnitPlayer> players))
            {
                foreach (IDataViewerUnitPlayer player in players)
                {
                    // Only players that are unit controllers with an fx state controller get an
                    // intro; others are skipped.
                    if (player is WorldUnitController unitController && unitController.UnitFxStateController != null)
                    {
                        UpdateHandler_TriggerEntityIntroFxState(unitController.UnitFxStateController, comps);
                    }
                }
            }
        }

        /// <summary>
        /// World and stage changes play the same portal outro.
        /// </summary>
        private void UpdateHandler_TriggerWorldChangeOutro(Components comps) => UpdateHandler_TriggerPortalOutro(comps);

        private void UpdateHandler_TriggerStageChangeOutro(Components comps) => UpdateHandler_TriggerPortalOutro(comps);

        /// <summary>
        /// The portal outro plays on the interactable the party agreed on; without one there is
        /// nothing to play.
        /// </summary>
        private void UpdateHandler_TriggerPortalOutro(Components comps)
        {
            WorldInteractableController portal = comps.entitiesSystem.GetWorldInteractableController(comps.vfxState.agreedInteractableVotingTarget);
            if (portal != null &&
                comps.vfxState.TrySpawnFx(FxAssetCategory.Common, FxAssetTag.PortalOutro, FxDespawnMode.AutoRelease, PredictionId.Invalid, out FxHandle handle, out FxOutroWorldPortal outro))
            {
                // The outro is bound to the portal before it is positioned and played; AutoRelease
                // lets it despawn when it ends.
                outro.BindEntityController(portal, handle);
                outro.SetFxPositionPortalOpened(portal.transform.position);
                outro.Play();
            }
        }

        /// <summary>
        /// Completed once no portal outro is playing; the local player was in the portal when the
        /// portal is the one it voted for.
        /// </summary>
        private void UpdateHandler_ProcessPortalOutroCommon(Components comps, out bool isCompleted, out bool isLocalPlayerInASegmentPortal)
        {
            // Starts as completed and is cleared by any outro still playing, so with no portal
            // outros at all it reports completed.
            isCompleted = true;
            using (var outros = comps.vfxState.GetActiveFxInstancesEnumerator<FxOutroWorldPortal>())
            {
                while (outros.MoveNext())
                {
                    if (outros.Current.IsPlaying)
                    {
                        isCompleted = false;
                    }
                }
            }
            // An invalid agreed target gives false even when the local vote target equals it.
            isLocalPlayerInASegmentPortal = comps.vfxState.agreedInteractableVotingTarget.IsValid &&
                                            comps.vfxState.localPlayerVotingTargetEntity == comps.vfxState.agreedInteractableVotingTarget;
        }

        /// <summary>
        /// A player's outro, played after the delay; the effect despawns when it ends.
        /// </summary>
        public static void UpdateHandler_TriggerPlayerOutroFxState(WorldUnitController unitController, PredictionId predictionId, float delaySecs, Components comps, bool isDeathOutro)
        {
            // If no effect can be spawned the player gets no outro and nothing else happens.
            if (comps.vfxState.TrySpawnFx(FxAssetCategory.Common, FxAssetTag.PlayerOutro, FxDespawnMode.AutoRelease, predictionId, out FxHandle handle, out FxOutroUnitPlayer outro))
            {
                // The death flag is set before binding and the delayed play.
                outro.IsDeathOutro = isDeathOutro;
                outro.BindEntityController(unitController, handle);
                outro.PlayDelayed(delaySecs);
            }
        }

        private void UpdateHandler_StopCosmeticEmoteFxOnLocalPlayer(EntityHandle localPlayer, string cosmeticDataGuid, Components comps)
        {
            using (var emotes = comps.vfxState.GetActiveFxInstancesEnumerator<FxStateCosmeticEmote>())
            {
                while (emotes.MoveNext(localPlayer))
                {
                    // Only emotes of that cosmetic stop; the method below stops every emote of the
                    // player.
                    if (emotes.Current.CosmeticDataGuid == cosmeticDataGuid)
                    {
                        emotes.Current.Stop();
                    }
                }
            }
        }

        private void UpdateHandler_StopAllCosmeticEmoteFxOnLocalPlayer(EntityHandle localPlayer, Components comps)
        {
            using (var emotes = comps.vfxState.GetActiveFxInstancesEnumerator<FxStateCosmeticEmote>())
            {
                while (emotes.MoveNext(localPlayer))
                {
                    emotes.Current.Stop();
                }
            }
        }

        /// <summary>
        /// Loads the pool of the ability's cast effect ahead of its first use.
        /// </summary>
        private void TryLoadFxAsyncForPlayerAbility(Components comps, AbilityData abilityData)
        {
            // A null ability or one without effects loads nothing; the pool starts at one instance
            // and grows by one.
            if (abilityData != null && abilityData.HasVisualEffects)
            {
                comps.vfxState.TryLoadFxAsync(FxAssetCategory.UnitAbilities, abilityData.AssetAddressCastFx, 1, 1);
            }
        }

        private void TryLoadFxAsyncForPlayerAbilityDataId(Components comps, string abilityDataId)
        {
            // An id the asset library doesn't know is ignored.
            if (comps.assetLibrary.TryGetData(abilityDataId, out AbilityData abilityData))
            {
                TryLoadFxAsyncForPlayerAbility(comps, abilityData);
            }
        }

        /// <summary>
        /// The status effect's effect on the unit, for the unit's entity to release.
        /// </summary>
        private bool TrySpawnStatusEffectFx(Components comps, EntityHandle unitHandle, WorldUnitController unitController, Guid128Handle fxGuidHandle, StatusEffectData statusEffectData, PredictionId predictionId, out FxStatusEffect instance)
        {
            // InvalidEntityRelease ties the release to the unit's entity; the data is set before
            // binding, and binding comes before play.
            if (comps.vfxState.TrySpawnFx(FxAssetCategory.UnitStatusEffect, fxGuidHandle, FxDespawnMode.InvalidEntityRelease, predictionId, out FxHandle handle, out instance))
            {
                instance.StatusEffectData = statusEffectData;
                instance.BindEntityController(unitController, handle);
                instance.Play();
                return true;
            }
            return false;
        }

        /// <summary>
        /// Moves the vote along: the server's agreement starts the finishing beam, the beam's end
        /// finishes the vote, a failed vote ends. sequenceChanged tells whether the sequence or the
        /// update mode differs from the last call's: the first update in an outro mode is a change.
        /// </summary>
        private void VfxSystem_UpdateVotingSequence(Components comps, out bool sequenceChanged)
        {
            State vfxState = comps.vfxState;
            switch (vfxState.voteSequence)
            {
                // Waiting ends only once the agreed target is valid; until then the sequence stays
                // put.
                case State.VotingSequence.VotingAgreedWaitingForServer when vfxState.agreedInteractableVotingTarget.IsValid:
                    vfxState.SetVotingSequence(State.VotingSequence.VotingAgreedFinishing, vfxState.agreedInteractableVotingTarget);
                    break;
                // The finishing step lasts until the beam timer expires.
                case State.VotingSequence.VotingAgreedFinishing when vfxState.partyVoteBeamTimer.IsTimerExpired():
                    vfxState.SetVotingSequence(State.VotingSequence.VotingFinished, vfxState.agreedInteractableVotingTarget);
                    break;
                // A failed vote drops back to not voting, with no target passed.
                case State.VotingSequence.VotingFailed:
                    vfxState.SetVotingSequence(State.VotingSequence.NotVoting);
                    break;
            }
            // For example, a mode change from Initializing to Idle with the sequence unchanged
            // gives true on that call, then false while both stay the same.
            sequenceChanged = vfxState.voteSequence != vfxState.voteSequenceLastUpdate || vfxState.updateMode != vfxState.voteUpdateModeLastUpdate;
            // Both values are stored after the comparison, so the next call compares against this
            // one.
            vfxState.voteSequenceLastUpdate = vfxState.voteSequence;
            vfxState.voteUpdateModeLastUpdate = vfxState.updateMode;
        }

        /// <summary>
        /// The end-run outro is over once no outro effect plays; the system then idles.
        /// </summary>
        private void VfxSystem_ProcessEndRunOutro(Components comps)
        {
            using (var outros = comps.vfxState.GetActiveFxInstancesEnumerator<FxOutro>())
            {
                while (outros.MoveNext())
                {
                    // One outro still playing returns at once and leaves the mode as it is, until
                    // a call finds none playing.
                    if (outros.Current.IsPlaying)
                    {
                        return;
                    }
                }
            }
            Log.Info(LogGroups.Gameflow, "[VfxSystem] End Run OutroFx - END Sequence");
            // Reached also when no outro instances exist at all.
            comps.vfxState.updateMode = State.UpdateMode.Idle;
        }

        /// <summary>
        /// Leaving the world lets go of everything spawned and loaded for it; the app-long pools
        /// stay.
        /// </summary>
        private void VfxSystemMode_OnDeinitializeWorld(Components comps, bool transitionInFailed)
        {
            Log.Info(LogGroups.Gameflow, $"[VfxSystem] Deinitializing world (transition in failed: {transitionInFailed})");
            // Tracked abilities are cleared before the state itself.
            comps.vfxState.ClearAllTrackedAbilities();
            comps.vfxState.Clear();
            comps.vfxState.updateMode = State.UpdateMode.Initializing;
        }

        /// <summary>
        /// Common effects go to the persistent pools, whose prefabs are kept loaded across worlds;
        /// ability effects go to the world's pools.
        /// </summary>
        private void GenerateVfxStateCommonAssetPools(Components comps) => comps.vfxState.LoadPooledFxAssetLists(FxAssetCategory.Common);

        private void GenerateVfxStateAbilityAssetPools(Components comps) => comps.vfxState.LoadPooledFxAssetLists(FxAssetCategory.UnitAbilities);

        /// <summary>
        /// The world's ambient effect, spawned around the local player as they move.
        /// </summary>
        private void GenerateVfxStateEnvironmentalAssetPools(Components comps)
        {
            comps.vfxState.LoadPooledFxAssetLists(FxAssetCategory.Temporary);
            comps.vfxState.FindEnvironmentalFx();
        }

        #endregion

        #region Timeline bindings

        /// <summary>
        /// Binds the first unbound track of type T on the director's timeline.
        /// </summary>
        public static bool TryBindAvailableTrack<T>(PlayableDirector director, Object binding) where T : TrackAsset
        {
            // A director without a timeline asset binds nothing and returns false.
            if (director.playableAsset is TimelineAsset timeline)
            {
                foreach (TrackAsset track in timeline.GetOutputTracks())
                {
                    // A track already bound is left alone, so repeated calls fill the tracks of
                    // type T in order, one per call; once all are bound it returns false.
                    if (track is T && director.GetGenericBinding(track) == null)
                    {
                        director.SetGenericBinding(track, binding);
                        return true;
                    }
                }
            }
            return false;
        }

        public static void TryClearTrackBindings<T>(PlayableDirector director) where T : TrackAsset
        {
            if (director.playableAsset is TimelineAsset timeline)
            {
                foreach (TrackAsset track in timeline.GetOutputTracks())
                {
                    // Every track of type T is cleared, bound or not.
                    if (track is T)
                    {
                        director.ClearGenericBinding(track);
                    }
                }
            }
        }

        #endregion

        public partial class State
        {
            /// <summary>
            /// The upper size of each pool, passed with the start and grow sizes when a pool is
            /// made.
            /// </summary>
            public const uint DEFAULT_MAX_POOLSIZE = 32;

            /// <summary>
            /// Static, so spawn ids stay distinct across every state instance.
            /// </summary>
            private static int nextSpawnId;

            /// <summary>
            /// Starts at Initializing; the end-run check sets Idle, and leaving a world sets
            /// Initializing again.
            /// </summary>
            public UpdateMode updateMode = UpdateMode.Initializing;
            public VotingSequence voteSequence = VotingSequence.NotVoting;
            /// <summary>
            /// These two start equal to the initial sequence and mode, so a first voting update
            /// with nothing changed reports no change.
            /// </summary>
            public VotingSequence voteSequenceLastUpdate = VotingSequence.NotVoting;
            public UpdateMode voteUpdateModeLastUpdate = UpdateMode.Initializing;
            public int simFrameServer;
            public int simFrameLocalPlayerFirstSpawn;
            public int simFrameLastLootSpawn;
            public int simFrameLastCombatVote;
            public float lootSpawnDelay;

            /// <summary>
            /// Read by LoadPooledFxAssetLists; while it is null no pools load.
            /// </summary>
            public VisualEffectsSystemData assetDataResource;
            public Transform fxPersistantPrefabPoolRoot;
            /// <summary>
            /// Parent transform for the instances of every non-Common pool made here.
            /// </summary>
            public Transform fxTemporaryPrefabPoolRoot;
            public CinemachineBrain cameraBrain;
            public CinemachineVirtualCamera unitVirtualCamera;

            /// <summary>
            /// Set by FindEnvironmentalFx from the temporary category.
            /// </summary>
            public Guid128Handle envMoatAssetGuidHandle;
            public FixVec2 envSpawnOffset = FixVec2.Zero;
            public FixVec2 envPrevLocalPlayerPos = FixVec2.Zero;

            private IDataViewerCinematicDecoration registeredVillainCinematic;
            private int loadBalancingFrameCounter;
            private bool isFxEnabledAiDirectAttackTargeting;
            /// <summary>
            /// Effects waiting to be released; QueueFxForRelease adds each at most once.
            /// </summary>
            private readonly List<FxController> fxReleaseQueue = new List<FxController>();

            public TurnPhase CurrentTurnPhase { get; set; }

            public bool IsCinematicPlaying(AppViewersDB viewersDb) => TryGetCinematicPlaying(viewersDb, out _);

            /// <summary>
            /// The first playing cinematic found is given; with no viewers or none playing,
            /// cinematic is null and the result false.
            /// </summary>
            public bool TryGetCinematicPlaying(AppViewersDB viewersDb, out IDataViewerCinematicDecoration cinematic)
            {
                if (viewersDb.TryGetViewers(out IList<IDataViewerCinematicDecoration> cinematics))
                {
                    foreach (IDataViewerCinematicDecoration candidate in cinematics)
                    {
                        if (candidate.IsPlaying)
                        {
                            cinematic = candidate;
                            return true;
                        }
                    }
                }
                cinematic = null;
                return false;
            }

            #region Release queue

            /// <summary>
            /// Queued once, however many times it is asked.
            /// </summary>
            public void QueueFxForRelease(FxController instance)
            {
                // Contains scans the list, so each call costs the queue's length.
                if (!fxReleaseQueue.Contains(instance))
                {
                    fxReleaseQueue.Add(instance);
                }
            }

            /// <summary>
            /// The live list is returned, not a copy, so clearing the queue empties what callers
            /// hold.
            /// </summary>
            public IReadOnlyList<FxController> GetFxQueuedForRelease() => fxReleaseQueue;

            public void ClearFxReleaseQueue() => fxReleaseQueue.Clear();

            #endregion

            #region Environment Fx

            public bool HasEnviroFxSpawnDelayTimerExpired() => envFxSpawnDelayTimer.IsTimerExpired();

            /// <summary>
            /// On, the next spawn waits a random time between the check bounds; off, none is due.
            /// </summary>
            public void RefreshEnviroFxSpawnDelayTimer(bool isActive)
            {
                if (isActive)
                {
                    // For example, with bounds of 2 and 6 and a random fraction of 0.25, the delay
                    // is 2 + 0.25 × 4 = 3 seconds.
                    envFxSpawnDelayTimer.StartTimer(minCheckEnvFxSecs + rng.NextFix().ToFloat() * (maxCheckEnvFxSecs - minCheckEnvFxSecs));
                }
                else
                {
                    envFxSpawnDelayTimer.StopTimer();
                }
            }

            /// <summary>
            /// The upper bound is passed as max plus one, so with an exclusive upper end the count
            /// runs from min to max inclusive.
            /// </summary>
            public int GetEnviroFxSpawnCount() => rng.Range(minEnvFxSpawned, maxEnvFxSpawned + 1);

            /// <summary>
            /// A random position within the ambient radius of center.
            /// </summary>
            public FixVec2 GetEnviroFxSpawnPos(FixVec2 center) => center + rng.NextFixVec2() * maxEnvFxFixRadius;

            public void FindEnvironmentalFx()
            {
                TryFindFxAssetGuidHandle(FxAssetCategory.Temporary, FxAssetTag.EnvironmentMoat, out envMoatAssetGuidHandle);
            }

            #endregion

            #region Pooling

            /// <summary>
            /// Gives the instance its spawn id and starts tracking it as active.
            /// </summary>
            private void TrackFxInstance(FxController instance, FxAssetCategory category, FxDespawnMode mode, Guid128Handle assetGuidHandle, out FxHandle handle)
            {
                // Interlocked keeps ids distinct even across threads; starting from zero, the
                // first id handed out is 1.
                instance.SpawnId = System.Threading.Interlocked.Increment(ref nextSpawnId);
                instance.ReplayId = instance.SpawnId;
                instance.DespawnMode = mode;
                activeFxInstances.List.Add(instance);
                // The handle carries the spawn id, category and asset guid of the instance.
                handle = new FxHandle(instance.SpawnId, category, assetGuidHandle);
            }

            private bool TryReleasePooledFxInstance(FxController instance)
            {
                // This is the same lock that loading and pool destruction take, so a release does
                // not run while either is in progress.
                lock (prefabRequestLock)
                {
                    // The category picks the pool dictionary: Damage, Cosmetics and Temporary
                    // share the temporary pools; any category without a case releases nothing and
                    // gives false.
                    switch (instance.AssetType)
                    {
                        case FxAssetCategory.Common:
                            return Release(persistentFxPools, instance);
                        case FxAssetCategory.Damage:
                        case FxAssetCategory.Cosmetics:
                        case FxAssetCategory.Temporary:
                            return Release(tempFxPools, instance);
                        case FxAssetCategory.UnitAbilities:
                            return Release(abilityFxPools, instance);
                        case FxAssetCategory.UnitStatusEffect:
                            return Release(statusEffectFxPools, instance);
                        case FxAssetCategory.StatResourceChange:
                            return Release(statChangeFxPools, instance);
                    }
                }
                return false;
            }

            private static bool Release<T>(Dictionary<Guid128Handle, ObjectPoolPrefabs<T>> pools, FxController instance) where T : FxController
            {
                // False when the instance isn't of the pool's type or no pool exists for its asset
                // guid; nothing is released then.
                if (instance is T typed && pools.TryGetValue(instance.AssetGuidHandle, out ObjectPoolPrefabs<T> pool))
                {
                    pool.Release(typed);
                    return true;
                }
                return false;
            }

            /// <summary>
            /// The app-long effects still out are despawned and go back to their pools.
            /// </summary>
            private void ReleaseAllPersistentFxPoolInstances()
            {
                // The loop runs over a copy, so changes to the active list during it do not
                // disturb the loop.
                foreach (FxController instance in activeFxInstances.List.ToArray())
                {
                    // Null entries are skipped; only Common instances are touched, and the rest
                    // stay active.
                    if (instance != null && instance.AssetType == FxAssetCategory.Common)
                    {
                        instance.Despawn(true);
                        TryReleasePooledFxInstance(instance);
                    }
                }
            }

            private void ClearFxInstanceTracking()
            {
                // Only the tracking lists are emptied; instances and pools are left as they are.
                activeFxInstances.List.Clear();
                fxReleaseQueue.Clear();
                ClearAllTrackedAbilities();
            }

            /// <summary>
            /// The world's pools are destroyed with every instance they made.
            /// </summary>
            private void ClearTemporaryFxPools()
            {
                lock (prefabRequestLock)
                {
                    // The persistent pools are not in this list, so Common effects outlive this
                    // call.
                    DestroyPools(tempFxPools);
                    DestroyPools(enviroFxPools);
                    DestroyPools(abilityFxPools);
                    DestroyPools(statusEffectFxPools);
                    DestroyPools(statChangeFxPools);
                }
            }

            private void DestroyPools<T>(Dictionary<Guid128Handle, ObjectPoolPrefabs<T>> pools) where T : FxController
            {
                foreach (ObjectPoolPrefabs<T> pool in pools.Values)
                {
                    // Each pool destroys what it made, passing OnFxControllerDestroy, and the
                    // dictionary is emptied, so a later load makes a new pool.
                    pool.DestroyAll(OnFxControllerDestroy);
                }
                pools.Clear();
            }

            private void ReleaseTemporaryLoadedFxAddressables()
            {
                // Only the world's loaded prefabs are released; the persistent dictionary is
                // untouched.
                foreach (ReplayAsyncOperationHandle<GameObject> loaded in loadedFxPrefabs.Values)
                {
                    loaded.Release();
                }
                loadedFxPrefabs.Clear();
            }

            /// <summary>
            /// Loads the category's named effects from the effects data, each into its own pool.
            /// </summary>
            public void LoadPooledFxAssetLists(FxAssetCategory category)
            {
                // With no effects data nothing loads and nothing is logged.
                if (assetDataResource == null)
                {
                    return;
                }
                foreach (PooledFxAssetList assetList in assetDataResource.PooledFxAssetLists)
                {
                    if (assetList.Category != category)
                    {
                        continue;
                    }
                    foreach (PooledFxAsset asset in assetList.Assets)
                    {
                        // An asset with no reference passes null to the handle; only a valid
                        // handle without a pool in this category is loaded.
                        var assetGuidHandle = new Guid128Handle(asset.asset?.AssetGUID);
                        if (assetGuidHandle.IsValid && !HasFxPoolForAsset(category, assetGuidHandle))
                        {
                            TryLoadFxSynchronous(category, assetGuidHandle, asset.poolStartSize, asset.poolGrowSize);
                        }
                    }
                }
            }

            /// <summary>
            /// The loads complete at once here, so this is the synchronous load.
            /// </summary>
            public bool TryLoadFxAsync(FxAssetCategory category, string assetAddress, uint startSize, uint growSize)
            {
                var assetGuidHandle = new Guid128Handle(assetAddress);
                // A valid guid that is already pooled returns true without loading; otherwise the
                // load's result is returned, and an invalid address gives false.
                return assetGuidHandle.IsValid && (HasFxPoolForAsset(category, assetGuidHandle) || TryLoadFxSynchronous(category, assetGuidHandle, startSize, growSize));
            }

            /// <summary>
            /// Loads the effect's prefab by its asset guid and makes its pool; app-long effects are
            /// kept loaded, the others until the world is left.
            /// </summary>
            public bool TryLoadFxSynchronous(FxAssetCategory category, Guid128Handle assetGuidHandle, uint startSize, uint growSize)
            {
                // The guid's string form is the load key, and the same key finds the handle again
                // on later calls.
                string key = assetGuidHandle.ToString();
                // Common prefabs sit in their own dictionary, which
                // ReleaseTemporaryLoadedFxAddressables does not touch, so they stay loaded.
                Dictionary<string, ReplayAsyncOperationHandle<GameObject>> loaded = category == FxAssetCategory.Common ? loadedPersistentFxPrefabs : loadedFxPrefabs;
                lock (prefabRequestLock)
                {
                    // A handle made earlier is reused, so a second load of the same asset does not
                    // start another request.
                    if (!loaded.TryGetValue(key, out ReplayAsyncOperationHandle<GameObject> handle))
                    {
                        handle = new ReplayAsyncOperationHandle<GameObject>(key);
                        loaded.Add(key, handle);
                    }
                    // Blocks until the prefab has loaded, while still holding the lock.
                    GameObject prefab = handle.WaitForCompletion();
                    FxController controller = prefab != null ? prefab.GetComponent<FxController>() : null;
                    // A failed load or a prefab without an FxController logs a warning and gives
                    // false, and its handle stays in the loaded dictionary.
                    if (controller == null)
                    {
                        Log.Warning(LogGroups.AssetLoading, $"[VfxSystem] No Fx prefab loaded for: {category} (GUID: {assetGuidHandle})");
                        return false;
                    }
                    switch (category)
                    {
                        case FxAssetCategory.Common:
                            return TryCreateFxPoolForPersistentPrefab(controller, assetGuidHandle, startSize, growSize);
                        case FxAssetCategory.Damage:
                        case FxAssetCategory.Cosmetics:
                        case FxAssetCategory.Temporary:
                            return TryCreatePool(tempFxPools, controller, fxTemporaryPrefabPoolRoot, assetGuidHandle, startSize, growSize);
                        case FxAssetCategory.UnitAbilities:
                            return TryCreatePool(abilityFxPools, controller, fxTemporaryPrefabPoolRoot, assetGuidHandle, startSize, growSize);
                        case FxAssetCategory.UnitStatusEffect:
                            return TryCreatePool(statusEffectFxPools, controller, fxTemporaryPrefabPoolRoot, assetGuidHandle, startSize, growSize);
                        case FxAssetCategory.StatResourceChange:
                            return TryCreatePool(statChangeFxPools, controller, fxTemporaryPrefabPoolRoot, assetGuidHandle, startSize, growSize);
                    }
                    // A category with no case here gives false after the prefab has loaded.
                    return false;
                }
            }

            private bool TryCreatePool<T>(Dictionary<Guid128Handle, ObjectPoolPrefabs<T>> pools, FxController prefab, Transform root, Guid128Handle assetGuidHandle, uint startSize, uint growSize) where T : FxController
            {
                // The prefab's controller must be of the pool's type; otherwise a warning is
                // logged and false is returned without making a pool.
                if (!(prefab is T typedPrefab))
                {
                    Log.Warning(LogGroups.AssetLoading, $"[VfxSystem] Fx prefab is not a {typeof(T).Name} (GUID: {assetGuidHandle})");
                    return false;
                }
                // An existing pool for the guid is kept and still counts as success.
                if (!pools.ContainsKey(assetGuidHandle))
                {
                    pools.Add(assetGuidHandle, new ObjectPoolPrefabs<T>(typedPrefab, root, startSize, growSize, DEFAULT_MAX_POOLSIZE, OnFxControllerInstantiated));
                }
                return true;
            }

            #endregion
        }
    }
}
