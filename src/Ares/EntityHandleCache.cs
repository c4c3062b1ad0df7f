using System;
using System.Collections.Generic;

namespace LansaLix.Ares
{
    /// <summary>
    /// A lookup by entity handle over a list a system keeps. Clear drops it; the next Get rebuilds
    /// it through the owner's init callback, which Adds every entry. Add and Remove before that
    /// rebuild are left to it.
    /// </summary>
    public sealed class EntityHandleCache<T> where T : class
    {
        private readonly Dictionary<EntityHandle, T> entries = new Dictionary<EntityHandle, T>();
        private readonly Action init;
        private bool isBuilt;

        public EntityHandleCache(Action setInit)
        {
            init = setInit;
        }

        public void Add(EntityHandle entityHandle, T value)
        {
            if (isBuilt)
                entries[entityHandle] = value;
        }

        public void Remove(EntityHandle entityHandle)
        {
            entries.Remove(entityHandle);
        }

        public void Clear()
        {
            entries.Clear();
            isBuilt = false;
        }

        /// <summary>
        /// The entry for entityHandle, or null when there is none.
        /// </summary>
        public T Get(EntityHandle entityHandle)
        {
            if (!isBuilt)
            {
                isBuilt = true;
                init();
            }

            return entries.TryGetValue(entityHandle, out T value) ? value : null;
        }
    }
}
