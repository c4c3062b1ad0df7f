// Stand-in for UnityEngine.Time (the engine is not rebuilt): the length of the last frame and the time since start, set by the engine-loop stand-in.
namespace UnityEngine
{
    public static partial class Time
    {
        public static float deltaTime { get; internal set; }

        public static float realtimeSinceStartup => time;
    }
}
