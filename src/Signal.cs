using System;
using System.Collections.Generic;

namespace LansaLix
{
    /// <summary>
    /// Listeners called with a value when the signal is dispatched, in the order they were added.
    /// </summary>
    public sealed class Signal<T>
    {
        private readonly List<Action<T>> listeners = new List<Action<T>>();

        public int Count => listeners.Count;

        public void RemoveAllListeners() => listeners.Clear();

        public void Dispatch(T value)
        {
            foreach (Action<T> listener in listeners.ToArray())
            {
                listener(value);
            }
        }
    }
}
