// Stand-in for UnityEngine.Time (the engine is not rebuilt): the seconds the current frame took, set by the engine-loop stand-in.
namespace UnityEngine
{
    public static partial class Time
    {
        public static float deltaTime { get; internal set; }
    }
}
