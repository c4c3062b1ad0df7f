using System;
using System.Threading;

namespace LansaLix
{
    public static class ThreadUtil
    {
        // The main thread is the one that first uses this class: the program's start does.
        private static readonly int mainThreadId = Thread.CurrentThread.ManagedThreadId;

        public static bool IsCurrentlyInMainThread()
        {
            return Thread.CurrentThread.ManagedThreadId == mainThreadId;
        }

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
