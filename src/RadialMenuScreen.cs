/*
 * A controller runs the gamepad radial menu that lets the player jump to other screens. It
 * subscribes to open, close and input-schema events, and toggles the visual's input gate, intro
 * and outro video and the gamepad UI layer to match. Selections from the visual are deferred
 * through AddCallback. Each one queues a close event and then usually a layer-wait event plus the
 * open event for the chosen screen. Every update works out from world state, party size and
 * player-record conditions which entries are enabled, and pushes that to the visual.
 */
using LansaLix.Ares;
using LansaLix.EcsEventSystem;
using LansaLix.Ares.SharedSOs;
using LansaLix.SharedDataLoader;

// LOGICAL DEPENDENCIES
// none

namespace LansaLix
{
    [ScreenName(ScreenName.RadialMenu)]
    public sealed class RadialMenuScreen : BaseScreen<RadialMenuScreenVisual, RadialMenuScreen.Components>
    {
        public sealed class Components : BaseScreen<RadialMenuScreenVisual, RadialMenuScreen.Components>.Components
        {
            public WorldEngine.IReadonly worldEngineRo;
            public WorldState.IReadonly worldStateRo;
            public WorldGenerationDB.IReadonly worldGenerationDbRo;
            public AssetLibrary assetLibrary;
            public GlobalGameData globalGameData;
            public PartySystem.State.IReadonly partyRo;

            /// <summary>
            /// Each read-only view is fetched once per init, and the generation database is taken
            /// from the world state view fetched just before it.
            /// </summary>
            public override void InitInternal(ClientApplicationState appState, GameState gameState)
            {
                worldEngineRo = appState.WorldClient.GetWorldEngineRo();
                worldStateRo = appState.WorldClient.GetWorldStateRo();
                worldGenerationDbRo = worldStateRo.GetWorldGenerationDBRo();
                assetLibrary = appState.AssetLibrary;
                globalGameData = assetLibrary.GetOrLoadGlobalGameData();
                partyRo = appState.GetPartyRo();
            }

            /// <summary>
            /// Only the two world views are cleared here, and the remaining references stay set
            /// after deinit.
            /// </summary>
            public override void DeinitInternal()
            {
                worldStateRo = null;
                worldGenerationDbRo = null;
            }
        }

        /// <summary>
        /// These flags latch: once a condition is met they stay true, and the shown code never
        /// resets them, so the query stops running for the rest of this instance.
        /// </summary>
        private bool hasUnlockedLogbook = false;
        private bool hasCompletedPrologue = false;

        protected override SystemId EventSystemId => SystemId.RadialMenuScreen;
        public override ScreenName GetScreenName() => ScreenName.RadialMenu;
        public override string GetVisualResourceName() => RadialMenuScreenVisual.ResourceName;

        protected override void InitializeInternal(Components comps, IScreenOpenParams screenParams = null)
        {
            EventHandlers.Subscribe<EventOpenRadialMenuScreen>(comps.events, HandleEventOpenRadialMenuScreen);
            EventHandlers.Subscribe<EventCloseRadialMenuScreen>(comps.events, HandleEventCloseRadialMenuScreen);
            EventHandlers.Subscribe<EventOnInputSchemaChanged>(comps.events, HandleEventOnInputSchemaChanged);

            screenStateHelper.SetMustClose();
        }

        protected override void OnRegisterVisual(RadialMenuScreenVisual visual, Components comps)
        {
            // Closing is deferred through AddCallback, so the close event is raised with the
            // screen's components and not straight from the visual's input handling.
            visual.OnCloseScreen = () =>
            {
                AddCallback((comps) =>
                {
                    comps.events.AddEvent(EventCloseRadialMenuScreen.Create(doFadeOut: false));
                });
            };
            visual.OnScreenSelected = (screenName) =>
            {
                AddCallback((comps) =>
                {
                    // In the hub the party entry leads to the invite screen instead, because the
                    // party details screen is never opened from there.
                    if (screenName == ScreenName.PartyDetails &&
                        WorldGenerationHelper.IsCurrentWorldHub(comps.worldGenerationDbRo))
                    {
                        screenName = ScreenName.PartyInvite;
                    }

                    // The menu always closes first. It fades out only when heading to Pause, so
                    // other targets open straight over it.
                    comps.events.AddEvent(EventCloseRadialMenuScreen.Create(doFadeOut: screenName == ScreenName.Pause));

                    // Every case that opens a screen queues a gamepad layer wait ahead of its open
                    // event.
                    switch (screenName)
                    {
                        case ScreenName.StatDetails:
                            comps.events.AddEvent(EventGamepadUILayerWaitForTransition.Create());
                            comps.events.AddEvent(EventOpenStatDetailsScreen.Create());
                            break;
                        case ScreenName.Logbook:
                            comps.events.AddEvent(EventGamepadUILayerWaitForTransition.Create());
                            comps.events.AddEvent(EventOpenLogbookScreen.Create());
                            break;
                        case ScreenName.Cosmetics:
                            comps.events.AddEvent(EventGamepadUILayerWaitForTransition.Create());
                            comps.events.AddEvent(EventOpenCosmeticsScreen.Create());
                            break;
                        case ScreenName.LevelPassStore:
                            comps.events.AddEvent(EventGamepadUILayerWaitForTransition.Create());
                            comps.events.AddEvent(EventOpenLevelPassStoreScreen.Create());
                            break;
                        case ScreenName.PartyDetails:
                            comps.events.AddEvent(EventGamepadUILayerWaitForTransition.Create());
                            comps.events.AddEvent(EventOpenPartyDetailsScreen.Create());
                            break;
                        case ScreenName.EmotePlay:
                            comps.events.AddEvent(EventGamepadUILayerWaitForTransition.Create());
                            comps.events.AddEvent(EventOpenEmotePlayScreen.Create());
                            break;
                        case ScreenName.Pause:
                            comps.events.AddEvent(EventGamepadUILayerWaitForTransition.Create());
                            comps.events.AddEvent(EventOpenPauseScreen.Create());
                            break;
                        case ScreenName.Chat:
                            // Chat opens no screen. It only focuses the chat input field, and only
                            // when chat is already open and not already taking inputs. Otherwise
                            // choosing chat just closes the menu.
                            ChatScreen chatScreen = comps.screens.FindScreen(ScreenName.Chat) as ChatScreen;
                            if (chatScreen != null && chatScreen.IsOpen() && !chatScreen.IsConsumingInputs())
                            {
                                chatScreen.ManuallyActivateInputFieldFromRadialMenu(comps.input);
                            }
                            break;
                        case ScreenName.PartyInvite:
                            comps.events.AddEvent(EventGamepadUILayerWaitForTransition.Create());
                            comps.events.AddEvent(EventOpenPartyInviteScreen.Create());
                            break;
                        // These targets, and any unlisted one, only close the menu.
                        case ScreenName.DragDrop:
                        case ScreenName.NpcDialogue:
                        default:
                            break;
                    }
                });
            };

            // The visual is initialized after both callbacks are assigned, which also resets its
            // entry selection.
            visual.Initialize();
        }

        protected override void UpdateInternalWithVisual(RadialMenuScreenVisual visual, Components comps)
        {
            // When the standard update reports that it should not go on, the entry states are left
            // unchanged this frame.
            if (!StandardUpdateWithVisual(visual, comps))
            {
                return;
            }

            var localEntityHandle = comps.networkRo.LocalEntityHandleInWorld;

            if (!hasUnlockedLogbook)
            {
                var logbookUnlockCondition = comps.globalGameData.GetLogbookUnlockCondition();
                // A missing unlock condition counts as met, so the logbook is enabled from the
                // start.
                if (logbookUnlockCondition == null ||
                    PlayerRecordQuerySystem.MakeConditionQuery(localEntityHandle, logbookUnlockCondition, comps.worldEngineRo, comps.worldStateRo, comps.assetLibrary))
                {
                    hasUnlockedLogbook = true;
                }
            }

            if (!hasCompletedPrologue)
            {
                var prologueCompleteCondition = comps.globalGameData.GetPrologueCompleteCondition();
                // In the same way, a missing prologue condition counts as completed, which enables
                // cosmetics, level pass store and chat in the visual.
                if (prologueCompleteCondition == null ||
                    PlayerRecordQuerySystem.MakeConditionQuery(localEntityHandle, prologueCompleteCondition, comps.worldEngineRo, comps.worldStateRo, comps.assetLibrary))
                {
                    hasCompletedPrologue = true;
                }
            }

            var inHub = WorldGenerationHelper.IsCurrentWorldHub(comps.worldGenerationDbRo);
            var numPartyMembers = comps.partyRo.GetNumPartyMembers();
            // A party size of 1 means the player is alone, so it counts as not in a party. With 2
            // or more members inParty is true, and the visual enables the party entry when either
            // this or inHub holds.
            var inParty = numPartyMembers > 1;
            visual.SetState(hasUnlockedLogbook, hasCompletedPrologue, inParty, inHub);
        }

        /// <summary>
        /// Opening re-enables inputs that a previous selection or close turned off, plays the intro
        /// and pushes a gamepad UI layer for this screen. Nothing happens if no visual is
        /// registered.
        /// </summary>
        private void HandleEventOpenRadialMenuScreen(EventOpenRadialMenuScreen ev, bool wasQueued, Components comps)
        {
            var visual = GetVisualSpecific();
            if (visual != null)
            {
                visual.SetAllowInputs(true);
                visual.PlayVideo();
                comps.events.AddEvent(EventGamepadUILayerAdded.Create(GetScreenName()));
            }
        }

        /// <summary>
        /// Closing mirrors opening: it blocks inputs, plays the outro and pops the gamepad UI
        /// layer.
        /// </summary>
        private void HandleEventCloseRadialMenuScreen(EventCloseRadialMenuScreen ev, bool wasQueued, Components comps)
        {
            var visual = GetVisualSpecific();
            if (visual != null)
            {
                visual.SetAllowInputs(false);
                visual.StopVideo();
                comps.events.AddEvent(EventGamepadUILayerRemoved.Create());
            }
        }

        private void HandleEventOnInputSchemaChanged(EventOnInputSchemaChanged ev, bool wasQueued, Components comps)
        {
            var visual = GetVisualSpecific();
            if (visual != null && visual.IsVisible())
            {
                // Leaving gamepad input while the menu is visible closes it without a fade,
                // because the menu is driven by the left stick.
                if (!comps.input.IsUsingGamepad)
                {
                    comps.events.AddEvent(EventCloseRadialMenuScreen.Create(doFadeOut: false));
                }
            }
        }
    }
}
