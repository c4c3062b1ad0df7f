using System;

namespace LansaLix
{
    /// <summary>
    /// The client's small helpers.
    /// </summary>
    public static partial class CoreUtil
    {
        /// <summary>
        /// One line naming where and what failed, then the exception with its stack.
        /// </summary>
        public static string FormatExceptionString(string source, string message, Exception exception)
        {
            return $"[{source}] {message}: {exception}";
        }
    }
}
