namespace LansaLix
{
    /// <summary>
    /// The screens: opened and closed through the screen events.
    /// </summary>
    public static class ScreenSystem
    {
        public sealed class State
        {
        }
    }
}
