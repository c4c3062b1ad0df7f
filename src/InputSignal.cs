using UnityEngine;

namespace LansaLix
{
    /// <summary>
    /// One input as the screens receive it: its name, the UI element it is aimed at (the one under
    /// the pointer or selected by navigation), a stick's value, and whether the button went down
    /// this frame.
    /// </summary>
    public sealed class InputSignal
    {
        public GameInputName InputName { get; }
        public Component GameUI { get; }
        public Vector2 ValueVector2 { get; }
        private readonly bool didPressThisFrame;

        public InputSignal(GameInputName inputName, Component gameUI = null, Vector2 valueVector2 = default, bool didPressThisFrame = true)
        {
            InputName = inputName;
            GameUI = gameUI;
            ValueVector2 = valueVector2;
            this.didPressThisFrame = didPressThisFrame;
        }

        public bool GetDidPressThisFrame(GameInputName inputName)
        {
            return InputName == inputName && didPressThisFrame;
        }
    }
}
