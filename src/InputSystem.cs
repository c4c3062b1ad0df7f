namespace LansaLix
{
    public static class InputSystem
    {
        /// <summary>
        /// How the player is playing: with a gamepad, or with keyboard and mouse.
        /// </summary>
        public sealed class State
        {
            public bool IsUsingGamepad { get; set; }
        }
    }
}
