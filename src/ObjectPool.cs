using System;
using System.Collections.Generic;

namespace LansaLix
{
    /// <summary>
    /// Objects made once and reused: the pool starts with min items, makes growsize more when it
    /// runs out, never more than max in all (0 for no limit), and takes released items back.
    /// </summary>
    public class ObjectPool<T> where T : class
    {
        private readonly Func<T> create;
        private readonly uint growsize;
        private readonly uint max;
        private readonly List<T> items = new List<T>();
        private readonly Stack<T> available = new Stack<T>();

        public ObjectPool(Func<T> create, uint min, uint growsize, uint max = 0)
        {
            this.create = create;
            this.growsize = growsize;
            this.max = max;
            Grow(min);
        }

        /// <summary>
        /// Null when the pool is empty and may not grow.
        /// </summary>
        public virtual T Retrieve()
        {
            if (available.Count == 0)
            {
                Grow(growsize);
            }
            return available.Count > 0 ? available.Pop() : null;
        }

        /// <summary>
        /// Only the pool's own items that are out are taken back.
        /// </summary>
        public virtual void Release(T item)
        {
            if (item != null && items.Contains(item) && !available.Contains(item))
            {
                available.Push(item);
            }
        }

        public void ReleaseAll()
        {
            foreach (T item in items)
            {
                Release(item);
            }
        }

        /// <summary>
        /// True when one of the pool's items, out or not, matches.
        /// </summary>
        public bool Find(Predicate<T> match) => items.Exists(match);

        /// <summary>
        /// Hands every item the pool made to destroy and empties the pool.
        /// </summary>
        public void DestroyAll(Action<T> destroy)
        {
            foreach (T item in items)
            {
                destroy(item);
            }
            items.Clear();
            available.Clear();
        }

        private void Grow(uint count)
        {
            for (uint i = 0; i < count && (max == 0 || items.Count < max); i++)
            {
                T item = create();
                if (item == null)
                {
                    return;
                }
                items.Add(item);
                available.Push(item);
            }
        }
    }
}
