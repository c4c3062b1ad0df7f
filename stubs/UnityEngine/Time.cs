// Stand-in for UnityEngine.Time (the engine is not rebuilt): the time at the start of the frame, in seconds, advanced by the engine-loop stand-in.
namespace UnityEngine
{
    public static partial class Time
    {
        public static float time { get; internal set; }
    }
}
