namespace LansaLix
{
    /// <summary>
    /// The screens: opened and closed through the screen events.
    /// </summary>
    public static partial class ScreenSystem
    {
        public sealed partial class State
        {
        }
    }
}
