using System;

namespace LansaLix
{
    public static class ThreadUtil
    {
        /// <summary>
        /// Calls into an outside library; an exception it throws is logged and gives
        /// valueOnException instead.
        /// </summary>
        public static T CallExternalLibFunc<T>(Func<T> func, T valueOnException)
        {
            try
            {
                return func();
            }
            catch (Exception e)
            {
                Log.Error(LogGroups.Engine, $"External library call failed: {e}");
                return valueOnException;
            }
        }
    }
}
