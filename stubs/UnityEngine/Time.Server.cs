// Stand-in for UnityEngine.Time (continued; the engine is not rebuilt): the number of frames run, counted by the engine-loop stand-in.
namespace UnityEngine
{
    public static partial class Time
    {
        public static int frameCount { get; internal set; }
    }
}
