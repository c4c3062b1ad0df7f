// Stand-in for UnityEngine.Application (the engine is not rebuilt): the player is always playing.
namespace UnityEngine
{
    public static partial class Application
    {
        public static bool isPlaying => true;
    }
}
