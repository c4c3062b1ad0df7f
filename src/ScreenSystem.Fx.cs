namespace LansaLix
{
    public static partial class ScreenSystem
    {
        public sealed partial class State
        {
            /// <summary>
            /// No screen opens yet (the screens are brought in by their own issue), so none is
            /// open and visible.
            /// </summary>
            public bool IsScreenOpenAndVisible(ScreenName screenName, out object screen)
            {
                screen = null;
                return false;
            }
        }
    }
}
