/*
 * Forwards the chat's input checks, activation and screen inputs to its input field container,
 * which decides whether the keyboard is taken and whether an input is used.
 */
using LansaLix.EcsEventSystem;
using UnityEngine;

namespace LansaLix
{
    /// <summary>
    /// The chat's visual: its input field.
    /// </summary>
    public sealed class ChatScreenVisual : BaseScreenVisual
    {
        /// <summary>
        /// The class name; ChatScreen asks for this visual by the same constant.
        /// </summary>
        public const string ResourceName = nameof(ChatScreenVisual);

        [SerializeField] private InputFieldContainer inputFieldContainer;

        public override string GetResourceName() => ResourceName;

        public bool IsConsumingInputs()
        {
            return inputFieldContainer.IsConsumingInputs();
        }

        public void ActivateInputField()
        {
            inputFieldContainer.Activate();
        }

        public override bool ApplyScreenInput(InputSignal inputSignal, EcsComponents comps)
        {
            return inputFieldContainer.ApplyScreenInput(inputSignal, comps);
        }
    }
}
