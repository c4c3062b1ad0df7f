using LansaLix.EcsEventSystem;

namespace LansaLix
{
    /// <summary>
    /// The chat: its input field can be given the keyboard from other screens.
    /// </summary>
    [ScreenName(ScreenName.Chat)]
    public sealed class ChatScreen : BaseScreen<ChatScreenVisual, ChatScreen.Components>
    {
        public new sealed class Components : BaseScreen<ChatScreenVisual, Components>.Components
        {
            public override void InitInternal(ClientApplicationState appState, GameState gameState)
            {
            }
        }

        protected override SystemId EventSystemId => SystemId.ChatScreen;

        public override ScreenName GetScreenName() => ScreenName.Chat;

        public override string GetVisualResourceName() => ChatScreenVisual.ResourceName;

        protected override void InitializeInternal(Components comps, IScreenOpenParams screenParams = null)
        {
        }

        protected override void OnRegisterVisual(ChatScreenVisual visual, Components comps)
        {
            visual.SetVisible(true);
        }

        public bool IsConsumingInputs()
        {
            return GetVisualSpecific() != null && GetVisualSpecific().IsConsumingInputs();
        }

        /// <summary>
        /// From the radial menu the player is on a gamepad: typing starts in the chat's field.
        /// </summary>
        public void ManuallyActivateInputFieldFromRadialMenu(InputSystem.State input)
        {
            GetVisualSpecific()?.ActivateInputField();
        }
    }
}
