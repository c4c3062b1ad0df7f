using FMODUnity;
using UnityEngine;
using UnityEngine.UI;

namespace LansaLix
{
    /// <summary>
    /// A button of the game's UI: a Unity button with the game's states. It is triggered by a
    /// click on it, or by the gamepad's A while it is selected, when it is shown, interactable and
    /// not disabled.
    /// </summary>
    public class GameUIButton : MonoBehaviour
    {
        public enum StateType
        {
            Default,
            Enabled,
            Active,
            Disabled,
        }

        [SerializeField] private Button button;
        [SerializeField] private EventReference buttonSelectedAudioEvent;

        public Button Button => button;
        public StateType State { get; private set; }

        public Selectable GetSelectable()
        {
            return button;
        }

        /// <summary>
        /// playTransition: the change is animated rather than shown at once.
        /// </summary>
        public void SetState(StateType state, bool playTransition = true)
        {
            State = state;
        }

        public EventReference GetButtonSelectedAudioEvent()
        {
            return buttonSelectedAudioEvent;
        }

        public bool IsGameUIComponent(Component gameUI)
        {
            return gameUI != null && (gameUI == this || gameUI == button);
        }

        public bool TryTrigger(InputSignal inputSignal)
        {
            bool isTriggerInput = inputSignal.InputName == GameInputName.PointerClick || inputSignal.GetDidPressThisFrame(GameInputName.AGeneric);
            return isTriggerInput && IsGameUIComponent(inputSignal.GameUI) && gameObject.activeInHierarchy
                && (button == null || button.interactable) && State != StateType.Disabled;
        }

        /// <summary>
        /// Explicit navigation from this button; a null direction leaves that way as it was.
        /// </summary>
        public void SetOverrideNavigation(Selectable up = null, Selectable down = null, Selectable left = null, Selectable right = null)
        {
            Navigation navigation = button.navigation;
            navigation.mode = Navigation.Mode.Explicit;
            navigation.selectOnUp = up ?? navigation.selectOnUp;
            navigation.selectOnDown = down ?? navigation.selectOnDown;
            navigation.selectOnLeft = left ?? navigation.selectOnLeft;
            navigation.selectOnRight = right ?? navigation.selectOnRight;
            button.navigation = navigation;
        }
    }
}
