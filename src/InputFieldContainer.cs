using LansaLix.EcsEventSystem;
using TMPro;
using UnityEngine;

namespace LansaLix
{
    /// <summary>
    /// A text field behind a game button: triggering the button starts typing, back ends it.
    /// While typing the field takes every input.
    /// </summary>
    public sealed class InputFieldContainer : MonoBehaviour
    {
        [SerializeField] private GameUIButton button;
        [SerializeField] private TMP_InputField inputField;

        public GameUIButton Button => button;
        public string Text => inputField.text;

        public bool IsConsumingInputs()
        {
            return inputField.isFocused;
        }

        public void Activate()
        {
            inputField.ActivateInputField();
        }

        public bool ApplyScreenInput(InputSignal inputSignal, EcsComponents comps)
        {
            if (inputField.isFocused)
            {
                if (inputSignal.InputName == GameInputName.BGeneric || inputSignal.InputName == GameInputName.EscapeScreen)
                {
                    inputField.DeactivateInputField();
                }
                return true;
            }
            if (button.TryTrigger(inputSignal))
            {
                Activate();
                return true;
            }
            return false;
        }
    }
}
