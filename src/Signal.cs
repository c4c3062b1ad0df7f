using System;
using System.Collections.Generic;

namespace LansaLix
{
    /// <summary>
    /// An event with a value, handed to its listeners in the order they came.
    /// </summary>
    public sealed class Signal<T>
    {
        private readonly List<Action<T>> listeners = new List<Action<T>>();

        public int Count => listeners.Count;

        public void Dispatch(T value)
        {
            foreach (Action<T> listener in listeners.ToArray())
            {
                listener(value);
            }
        }

        public void RemoveAllListeners()
        {
            listeners.Clear();
        }
    }
}
