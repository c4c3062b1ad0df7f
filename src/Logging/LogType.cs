/*
 * Log severity levels, plus option flags that can be combined bitwise.
 */
using System;

namespace LansaLix.Logging
{
    public enum LogType
    {
        Log,
        Warning,
        Assert,
        Error,
    }
}

namespace LansaLix
{
    [Flags]
    public enum LogOptions
    {
        None = 0,
        DontCollectWarning = 1 << 0,
    }
}
