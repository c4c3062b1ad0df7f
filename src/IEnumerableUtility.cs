using System;
using System.Collections.Generic;

namespace LansaLix
{
    public static class IEnumerableUtility
    {
        /// <summary>
        /// True when any item matches.
        /// </summary>
        public static bool Contains<T>(this IEnumerable<T> items, Func<T, bool> match)
        {
            foreach (T item in items)
            {
                if (match(item))
                    return true;
            }

            return false;
        }

        /// <summary>
        /// The index of the first item that matches, or -1.
        /// </summary>
        public static int IndexOf<T>(IEnumerable<T> items, Func<T, bool> match)
        {
            int index = 0;
            foreach (T item in items)
            {
                if (match(item))
                    return index;
                index++;
            }

            return -1;
        }

        /// <summary>
        /// True when an item equals value.
        /// </summary>
        public static bool Contains<T>(this IEnumerable<T> items, T value)
        {
            return Contains(items, item => EqualityComparer<T>.Default.Equals(item, value));
        }

        public static bool IsNullOrEmpty<T>(this IReadOnlyCollection<T> items)
        {
            return items == null || items.Count == 0;
        }
    }
}
