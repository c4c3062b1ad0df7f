/*
 * Names how a loading screen is displayed: not at all, or full screen.
 */
namespace LansaLix.Loading
{
    public static class LoadingScreen
    {
        public enum DisplayStyle
        {
            None,
            FullScreen,
        }
    }
}
