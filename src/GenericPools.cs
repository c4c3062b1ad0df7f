using System;
using System.Collections.Concurrent;
using System.Collections.Generic;

namespace LansaLix
{
    /// <summary>
    /// Lends an object from its pool; disposing it clears the object and hands it back.
    /// </summary>
    public readonly struct UsingGenericPoolObject<T> : IDisposable where T : class, new()
    {
        private readonly T pooled;
        private readonly Action<T> clear;

        internal UsingGenericPoolObject(T setPooled, Action<T> setClear)
        {
            pooled = setPooled;
            clear = setClear;
        }

        public void Dispose()
        {
            clear(pooled);
            GenericPools.Pool<T>.Items.Add(pooled);
        }
    }

    /// <summary>
    /// Pools of collections for short-lived use, so hot paths do not allocate. Safe across threads.
    /// </summary>
    public static partial class GenericPools
    {
        private static readonly ConcurrentDictionary<Type, object> pools = new ConcurrentDictionary<Type, object>();

        internal static class Pool<T> where T : class, new()
        {
            public static readonly ConcurrentBag<T> Items = new ConcurrentBag<T>();

            public static T Take() => Items.TryTake(out T item) ? item : new T();
        }

        public static UsingGenericPoolObject<T> Get<T>(out T value) where T : class, new()
        {
            value = Pool<T>.Take();
            return new UsingGenericPoolObject<T>(value, _ => { });
        }

        /// <summary>
        /// The pool of T, made by create the first time it is asked for.
        /// </summary>
        public static GenericPool<T> GetPool<T>(Func<GenericPool<T>> create) where T : new()
        {
            return (GenericPool<T>)pools.GetOrAdd(typeof(T), _ => create());
        }

        /// <summary>
        /// Hands an item back to the pool of its type (the one Get lends from), if there is one.
        /// </summary>
        public static void Release<T>(T item) where T : new()
        {
            System.Threading.Interlocked.Decrement(ref OutCount<T>.count);
            if (pools.TryGetValue(typeof(T), out object pool))
            {
                ((GenericPool<T>)pool).Release(item);
            }
        }

        public static UsingGenericPoolObject<List<T>> GetList<T>(out List<T> list)
        {
            list = Pool<List<T>>.Take();
            return new UsingGenericPoolObject<List<T>>(list, l => l.Clear());
        }

        /// <summary>
        /// A pooled list that starts with the given items.
        /// </summary>
        public static UsingGenericPoolObject<List<T>> GetList<T>(out List<T> list, IEnumerable<T> items)
        {
            UsingGenericPoolObject<List<T>> lent = GetList(out list);
            list.AddRange(items);
            return lent;
        }

        public static UsingGenericPoolObject<Dictionary<TKey, TValue>> GetDictionary<TKey, TValue>(out Dictionary<TKey, TValue> dictionary)
        {
            dictionary = Pool<Dictionary<TKey, TValue>>.Take();
            return new UsingGenericPoolObject<Dictionary<TKey, TValue>>(dictionary, d => d.Clear());
        }

        public static UsingGenericPoolObject<HashSet<T>> GetHashSet<T>(out HashSet<T> set)
        {
            set = Pool<HashSet<T>>.Take();
            return new UsingGenericPoolObject<HashSet<T>>(set, s => s.Clear());
        }

        public static UsingGenericPoolObject<HashSet<T>> GetHashSet<T>(out HashSet<T> set, IEnumerable<T> items)
        {
            UsingGenericPoolObject<HashSet<T>> lent = GetHashSet(out set);
            if (items != null)
            {
                set.UnionWith(items);
            }
            return lent;
        }
    }
}

namespace LansaLix
{
    /// <summary>
    /// Items of one type kept for reuse; Get makes a new one when none is kept. Safe across
    /// threads.
    /// </summary>
    public sealed class GenericPool<T> where T : new()
    {
        private readonly ConcurrentBag<T> items = new ConcurrentBag<T>();

        public T Get() => items.TryTake(out T item) ? item : new T();

        public void Release(T item) => items.Add(item);
    }
}
