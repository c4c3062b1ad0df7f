/*
 * Each button on the visual is wired to a callback queued through AddCallback. That callback adds
 * one event to the components' event queue and then runs the shared fade-out close. Components
 * holds the world generation data from InitInternal to DeinitInternal, and OnRegisterVisual reads
 * it to tell the visual whether the current world is the hub. The gamepad UI layer event added on
 * register is paired with the removal event added when closing.
 */
using LansaLix.Ares;
using LansaLix.EcsEventSystem;

namespace LansaLix
{
    /// <summary>
    /// The panel for one player, opened with the player it is for: invite (in the hub), block or
    /// unblock, report, or close. Each choice raises its event and closes the panel.
    /// </summary>
    [ScreenName(ScreenName.PlayerInteract)]
    public sealed class PlayerInteractScreen : BaseScreen<PlayerInteractScreenVisual, PlayerInteractScreen.Components>
    {
        public sealed class OpenParams : IScreenOpenParams
        {
            public string playerDisplayName = string.Empty;
            public string playerId = string.Empty;
            public bool isBlockedPlayer;
        }

        public new sealed class Components : BaseScreen<PlayerInteractScreenVisual, Components>.Components
        {
            /// <summary>
            /// Set in InitInternal and cleared in DeinitInternal, so it is only valid while the
            /// components are initialized.
            /// </summary>
            public WorldGenerationDB.IReadonly worldGenerationDbRo;

            public override void InitInternal(ClientApplicationState appState, GameState gameState)
            {
                worldGenerationDbRo = appState.WorldClient.GetWorldStateRo().GetWorldGenerationDBRo();
            }

            public override void DeinitInternal()
            {
                worldGenerationDbRo = null;
            }
        }

        private OpenParams openParams;

        protected override SystemId EventSystemId => SystemId.PlayerInteractScreen;

        protected override bool UseStandardUpdateWithVisual => true;

        public override ScreenName GetScreenName() => ScreenName.PlayerInteract;

        public override string GetVisualResourceName() => PlayerInteractScreenVisual.ResourceName;

        protected override void InitializeInternal(Components comps, IScreenOpenParams screenParams = null)
        {
            // Missing parameters, or parameters of another type, fall back to an empty name and id
            // and an unblocked player, so later reads of openParams never hit null.
            openParams = screenParams as OpenParams ?? new OpenParams();
            screenStateHelper.CheckCloseScreen();
        }

        protected override void OnRegisterVisual(PlayerInteractScreenVisual visual, Components comps)
        {
            visual.OnXButtonSelected = () => AddCallback(Close);
            // The id comes back from the visual, which received it from openParams through Set
            // below.
            visual.OnInviteButtonSelected = playerId => AddCallback(c =>
            {
                c.events.AddEvent(EventPartyInviteSend.Create(playerId, PartySystem.State.PartyFormedMethod.ChatDisplayNameInvite));
                Close(c);
            });
            visual.OnBlockButtonSelected = (displayName, playerId, isBlockedPlayer) => AddCallback(c =>
            {
                // The command carries the display name, not the id, and the blocked flag picks
                // Unblock over Block.
                c.events.AddEvent(EventSlashCommand.Create(isBlockedPlayer ? EventSlashCommand.SlashCommand.Unblock : EventSlashCommand.SlashCommand.Block, displayName));
                Close(c);
            });
            visual.OnReportButtonSelected = (displayName, playerId) => AddCallback(c =>
            {
                c.events.AddEvent(EventSlashCommand.Create(EventSlashCommand.SlashCommand.Report, displayName));
                Close(c);
            });
            // The hub flag is what lets the visual offer the invite choice.
            visual.Set(WorldGenerationHelper.IsCurrentWorldHub(comps.worldGenerationDbRo), openParams.playerDisplayName, openParams.playerId, openParams.isBlockedPlayer);
            visual.SetVisible(true);
            // Matched by EventGamepadUILayerRemoved in Close, so each opened panel adds and
            // removes one layer.
            comps.events.AddEvent(EventGamepadUILayerAdded.Create(GetScreenName()));
        }

        private void Close(Components comps)
        {
            // The destroy and layer-removal events are added only from inside the callback given
            // to the fade transition, not right away.
            DoFadeTransitionToCloseScreen(comps, c =>
            {
                c.events.AddEvent(EventScreenDestroy.Create(GetScreenName()));
                c.events.AddEvent(EventGamepadUILayerRemoved.Create());
            });
        }
    }
}
