using System;

namespace LansaLix
{
    public static class ProfilingUtils
    {
        /// <summary>
        /// Marks a named span of work in the trace, from construction to dispose.
        /// </summary>
        public readonly struct Sample : IDisposable
        {
            private readonly string name;

            public Sample(string setName)
            {
                name = setName;
                Trace.AddProfileBeg(name, null);
            }

            public void Dispose()
            {
                Trace.AddProfileEnd(name, null);
            }
        }
    }
}
