using System;
using System.Collections.Generic;

namespace LansaLix
{
    /// <summary>
    /// A pool of objects made by a factory: min are made at once, more growSize at a time when the
    /// pool runs dry, up to max in all (0 for no limit).
    /// </summary>
    public partial class ObjectPool<T> where T : class
    {
        private readonly Func<T> create;
        private readonly uint growSize;
        private readonly uint max;
        private readonly Stack<T> free = new Stack<T>();
        private readonly List<T> all = new List<T>();

        public ObjectPool(Func<T> create, uint min, uint growSize, uint max = 0)
        {
            this.create = create;
            this.growSize = Math.Max(1u, growSize);
            this.max = max;
            Grow(min);
        }

        /// <summary>
        /// Null when the pool is at its limit and every object is out.
        /// </summary>
        public virtual T Retrieve()
        {
            if (free.Count == 0)
            {
                Grow(growSize);
            }
            return free.Count > 0 ? free.Pop() : null;
        }

        public virtual void Release(T item)
        {
            free.Push(item);
        }

        /// <summary>
        /// Every object the pool made, out or not, is handed to destroy and the pool is emptied.
        /// </summary>
        public void DestroyAll(Action<T> destroy)
        {
            foreach (T item in all)
            {
                destroy(item);
            }
            all.Clear();
            free.Clear();
        }

        private void Grow(uint count)
        {
            for (uint i = 0; i < count && (max == 0 || all.Count < max); i++)
            {
                T item = create();
                all.Add(item);
                free.Push(item);
            }
        }
    }
}
