/*
 * Controls the run-start screen. It gathers world-generation, asset, party and world-state readers
 * into Components, wires the visual's callbacks, and fills the visual once per opening, with
 * either the ranked tier or the current daily challenge. Closing starts as an
 * EventCloseRunStartScreen posted by the visual's close button. The handler for that event runs a
 * fade, then unloads the scene, destroys the screen and removes the gamepad UI layer. hasBeenShown
 * limits the fill to one time and starts true when a run is being resumed.
 */
using DG.Tweening;
using LansaLix.Ares;
using LansaLix.Ares.SharedSOs;
using static LansaLix.Ares.WorldState;
using LansaLix.EcsEventSystem;

namespace LansaLix
{
    [ScreenName(ScreenName.RunStart)]
    public sealed class RunStartScreen : BaseScreen<RunStartScreenVisual, RunStartScreen.Components>
    {
        public sealed class Components : BaseScreen<RunStartScreenVisual, Components>.Components
        {
            public LansaLix.Ares.WorldGenerationDB.IReadonly worldGenerationDbRo;
            public LansaLix.SharedDataLoader.AssetLibrary assetLibrary;
            public ClientAssetDB clientAssetDb;
            public LansaLix.Ares.WorldClient worldClient;
            public PartySystem.State.IReadonly partySystemStateRo;
            public LansaLix.Ares.WorldState.IReadonly worldStateRo;

            /// <summary>
            /// Caches readers from the application state, so the per-frame update does not look
            /// them up again.
            /// </summary>
            public override void InitInternal(ClientApplicationState appState, GameState gameState)
            {
                worldGenerationDbRo = appState.WorldClient.GetWorldStateRo().GetWorldGenerationDBRo();
                assetLibrary = appState.AssetLibrary;
                clientAssetDb = appState.ClientAssetDB;
                worldClient = appState.WorldClient;
                partySystemStateRo = appState.GetPartyRo();
                worldStateRo = worldClient.GetWorldStateRo();
            }

            /// <summary>
            /// Only the world-generation and world-state readers are nulled here. The other fields
            /// keep their references.
            /// </summary>
            public override void DeinitInternal()
            {
                worldGenerationDbRo = null;
                worldStateRo = null;
            }
        }

        /// <summary>
        /// Guards the one-time fill in UpdateInternalWithVisual. It is reset each time the screen
        /// initializes.
        /// </summary>
        private bool hasBeenShown;

        protected override SystemId EventSystemId => SystemId.RunStartScreen;
        
        public override ScreenName GetScreenName()
        {
            return ScreenName.RunStart;
        }
        
        public override string GetVisualSceneToLoad()
        {
            return RunStartScreenVisual.SceneName;
        }

        public override string GetVisualResourceName()
        {
            return RunStartScreenVisual.ResourceName;
        }
        /// <summary>
        /// The screen blocks interactions for exactly as long as it reports itself open.
        /// </summary>
        public override bool DoesBlockInteractions()
        {
            return IsOpen();
        }

        protected override void InitializeInternal(Components comps, IScreenOpenParams screenParams = null)
        {
            // Close requests are handled through the event system, not directly from the visual,
            // so the close path is the same no matter who posts the event.
            EventHandlers.Subscribe<EventCloseRunStartScreen>(
                comps.events,
                HandleEventCloseRunStartScreen,
                queueAllowed: true,
                dropAllowed: false);

            screenStateHelper.SetMustClose();
            // True on a resumed run, which makes the update below skip the fill entirely.
            hasBeenShown = comps.worldClient.GetIsResumingRun();
        }

        protected override void OnRegisterVisual(RunStartScreenVisual visual, Components comps)
        {
            // The close button only posts an event. The real work happens in
            // HandleEventCloseRunStartScreen.
            visual.OnCloseSelected = () =>
            {
                comps.events.AddEvent(EventCloseRunStartScreen.Create());
            };
            visual.Initialize(
                comps.networkRo.LocalEntityHandleInWorld, 
                comps.clientAssetDb,
                comps.events.GetEventDB(),
                comps.localizationRo);
            // The gamepad layer is added only after the fade-in finishes. It is deferred through
            // AddCallback so the event is raised with the screen's components.
            visual.OnIntroAnimationCompleted = () =>
            {
                AddCallback(a =>
                {
                    a.events.AddEvent(EventGamepadUILayerAdded.Create(GetScreenName()));
                });
            };
        }

        protected override void UpdateInternalWithVisual(RunStartScreenVisual visual, Components comps)
        {
            // Nothing is filled until the standard update reports that the visual can be used.
            if (!StandardUpdateWithVisual(visual, comps))
            {
                return;
            }

            // The hasBeenShown bool is important while resuming a run while this screen is open.
            // In this case we want to avoid waiting for EventClientInitialWorldDataSynchronized to
            // reopen this screen, because a new transition effect will play.
            if (!hasBeenShown)
            {
                var worldGenerationDbRo = comps.worldGenerationDbRo;
                // Ranked is checked before the daily challenge, so a world flagged as both is
                // shown as ranked.
                if (worldGenerationDbRo.GetIsRankedRun())
                {
                    var difficultyTierGuid = worldGenerationDbRo.GetRunDifficultyLevel();
                    var difficultyTierData = DifficultyHelper.GetDifficultyTierData(comps.assetLibrary.GetOrLoadGlobalGameData(), difficultyTierGuid, out _);
                    visual.SetRankedRun(difficultyTierData, comps.worldStateRo, comps.assetLibrary);
                }
                else if (worldGenerationDbRo.GetIsDailyChallenge())
                {
                    // If no current daily challenge is found, nothing is shown. hasBeenShown is
                    // still set below, so this opening does not try again.
                    if (worldGenerationDbRo.TryGetCurrentDailyChallenge(out var currentDailyChallengeRo))
                    {
                        var dailyChallengeWrapper = new ActiveDailyChallengeWrapper(
                            comps.networkRo.LocalEntityHandleInWorld, currentDailyChallengeRo, 
                            comps.worldStateRo, 
                            comps.partySystemStateRo,
                            comps.assetLibrary);
                        visual.SetDailyChallenge(dailyChallengeWrapper, comps.worldStateRo, comps.assetLibrary);
                    }
                }
                else
                {
                    // Neither run type applies. The visual stays hidden, as Initialize left it.
                    Log.Error(
                        LogGroups.UI,
                        "Trying to show the RunStartScreen, but cannot because it's not a ranked run or a daily challenge.");
                }

                // Set on every branch, including the error one, so the fill runs at most once per
                // initialization.
                hasBeenShown = true;
            }
        }

        private void HandleEventCloseRunStartScreen(EventCloseRunStartScreen ev, bool wasQueued, Components comps)
        {
            // The three events are posted only after the fade completes, so the scene is not
            // unloaded while the transition is still playing.
            DoFadeTransitionToCloseScreen(comps, a =>
            {
                a.events.AddEvent(EventUnloadScene.Create(GetVisualSceneToLoad()));
                a.events.AddEvent(EventScreenDestroy.Create(GetScreenName()));
                a.events.AddEvent(EventGamepadUILayerRemoved.Create());
            });
        }
    }
}
