/*
 * Static front end that forwards trace calls to one lazily created Tracer. Init and most entry
 * points are marked Conditional, so builds that define neither trace symbol drop those calls;
 * tracer then stays null and Start only logs that tracing could not begin. Frame values need
 * LANSALIX_TRACE_FRAME_ENABLED, while complete and end profile records need
 * LANSALIX_TRACE_PROFILING_ENABLED.
 */
using System.Diagnostics;

namespace LansaLix
{
    public static class Trace
    {
        public const string TraceCmdLineArg = "-trace";

        private static Tracer tracer;

        public static bool Enabled { get => tracer?.Enabled ?? false; }

        [Conditional("LANSALIX_TRACE_FRAME_ENABLED")]
        [Conditional("LANSALIX_TRACE_PROFILING_ENABLED")]
        private static void Init() => tracer = new Tracer();

        public static void Start()
        {
            if (tracer == null)
                Init();
            // Starts with replay recording requested and no file consumer. A Tracer that has
            // already started ignores the call.
            tracer?.Start(true, false, false);
            if(tracer == null)
                Log.Info(LogGroups.Engine, "Tracing failed to start because LANSALIX_TRACE_FRAME_ENABLED or LANSALIX_TRACE_PROFILING_ENABLED isn't defined for this build");
        }

        [Conditional("LANSALIX_TRACE_FRAME_ENABLED")]
        [Conditional("LANSALIX_TRACE_PROFILING_ENABLED")]
        public static void Flush() => tracer?.Flush();

        [Conditional("LANSALIX_TRACE_FRAME_ENABLED")]
        public static void IncrementFrame() => tracer?.IncrementFrame();

        [Conditional("LANSALIX_TRACE_FRAME_ENABLED")]
        public static void Add(string name, float value) => tracer?.AddFrameValue(name, value);

        [Conditional("LANSALIX_TRACE_PROFILING_ENABLED")]
        public static void AddProfileComplete(string name, long timeBegUs, long timeDurationUs, string data) =>
            tracer?.AddProfileComplete(name, timeBegUs, timeDurationUs, data);

        [Conditional("LANSALIX_TRACE_FRAME_ENABLED")] // need to use this with the deterministic clock
        [Conditional("LANSALIX_TRACE_PROFILING_ENABLED")]
        public static void AddProfileBeg(string name, string data)
        {
            // Reads the Tracer's stopwatch; with no tracer the time is 0.
            long timeUs = tracer?.GetCurrentTimeMicroseconds() ?? 0;
            tracer?.AddProfileBeg(name, timeUs, data);
        }

        [Conditional("LANSALIX_TRACE_PROFILING_ENABLED")]
        public static void AddProfileEnd(string name, string data)
        {
            long timeUs = tracer?.GetCurrentTimeMicroseconds() ?? 0;
            tracer?.AddProfileEnd(name, timeUs, data);
        }
    }
}
