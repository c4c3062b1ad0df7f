using System;
using System.Collections.Generic;

namespace LansaLix.EcsEventSystem
{
    /// <summary>
    /// Work handed back to a system's update, for example from a backend reply that may arrive on
    /// another thread. InvokeAll runs the callbacks added before it was called, in order, with the
    /// system's components; callbacks they add run at the next InvokeAll.
    /// </summary>
    public sealed class DeferredCallbacks<TComps>
    {
        private readonly object callbacksLock = new object();
        private List<Action<TComps>> callbacks = new List<Action<TComps>>();

        public void AddCallback(Action<TComps> callback)
        {
            lock (callbacksLock)
            {
                callbacks.Add(callback);
            }
        }

        public void Clear()
        {
            lock (callbacksLock)
            {
                callbacks.Clear();
            }
        }

        public void InvokeAll(TComps comps)
        {
            List<Action<TComps>> toInvoke;
            lock (callbacksLock)
            {
                toInvoke = callbacks;
                callbacks = new List<Action<TComps>>();
            }
            foreach (Action<TComps> callback in toInvoke)
            {
                callback(comps);
            }
        }
    }
}
