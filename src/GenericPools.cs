using System;
using System.Collections.Generic;

namespace LansaLix
{
    /// <summary>
    /// Pools of reusable objects, one a type: Get hands one out, and disposing what Get returns puts
    /// it back.
    /// </summary>
    public static class GenericPools
    {
        public static Pooled<T> Get<T>(out T value) where T : class, new()
        {
            value = Pool<T>.Take();
            return new Pooled<T>(value);
        }

        public readonly struct Pooled<T> : IDisposable where T : class, new()
        {
            private readonly T value;

            public Pooled(T value)
            {
                this.value = value;
            }

            public void Dispose()
            {
                Pool<T>.Return(value);
            }
        }

        private static class Pool<T> where T : class, new()
        {
            private static readonly Stack<T> free = new Stack<T>();

            public static T Take()
            {
                lock (free)
                {
                    return free.Count > 0 ? free.Pop() : new T();
                }
            }

            public static void Return(T value)
            {
                lock (free)
                {
                    free.Push(value);
                }
            }
        }
    }
}
