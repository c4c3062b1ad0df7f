// Stand-in for UnityEngine.Debug (the engine is not rebuilt): Break does nothing outside the Editor.
namespace UnityEngine
{
    public static partial class Debug
    {
        public static void Break()
        {
        }
    }
}
