// Stand-in for UnityEngine.Screen (the engine is not rebuilt): the window size, set only by SetResolution.
namespace UnityEngine
{
    public static partial class Screen
    {
        public static int width { get; private set; }
        public static int height { get; private set; }

        public static void SetResolution(int width, int height, bool fullscreen)
        {
            Screen.width = width;
            Screen.height = height;
        }
    }
}
