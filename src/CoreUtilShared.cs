using System;
using System.Collections.Generic;
using System.IO;
using LansaLix.Ares;
using UnityEngine;

namespace LansaLix
{
    public static partial class CoreUtilShared
    {
        /// <summary>
        /// True when min &lt;= value &lt; max, the range of an index into a list of max items.
        /// </summary>
        public static bool INRANGE(int value, int min, int max)
        {
            return value >= min && value < max;
        }

        /// <summary>
        /// Marks a value as used.
        /// </summary>
        public static void NoOp<T>(T value)
        {
        }

        /// <summary>
        /// The game client runs with graphics; a server or tool runs in batch mode.
        /// </summary>
        public static bool IsClient()
        {
            return !Application.isBatchMode;
        }

        /// <summary>
        /// Cheats are left out of this build: the server's cheat handler does nothing.
        /// </summary>
        public static bool AreCheatsEnabled()
        {
            return false;
        }

        public static bool IsEditor()
        {
            return Application.isEditor;
        }

        /// <summary>
        /// Expands %VAR% environment variables and makes the path absolute.
        /// </summary>
        public static string NormalizePath(string path)
        {
            return Path.GetFullPath(Environment.ExpandEnvironmentVariables(path));
        }

        /// <summary>
        /// As NormalizePath, for a Windows-style path used on Linux: the backslashes become
        /// slashes first, so "%AppData%\..\LocalLow" resolves next to the AppData folder.
        /// </summary>
        public static string NormalizePathForWSL(string path)
        {
            return Path.GetFullPath(Environment.ExpandEnvironmentVariables(path).Replace('\\', '/'));
        }

        /// <summary>
        /// Makes to hold copies of from's items, copying into the items to already holds and
        /// making new ones only for the rest, so a repeated copy does not allocate.
        /// </summary>
        public static void CopyTo<T>(this List<T> from, List<T> to) where T : class, ICopyTo<T>, new()
        {
            if (to.Count > from.Count)
                to.RemoveRange(from.Count, to.Count - from.Count);
            for (int i = 0; i < from.Count; i++)
            {
                if (i == to.Count)
                    to.Add(from[i].CopyTo(new T()));
                else
                    to[i] = from[i].CopyTo(to[i] ?? new T());
            }
        }

        /// <summary>
        /// True when index names an item of list.
        /// </summary>
        public static bool HasIndex<T>(this IReadOnlyList<T> list, int index)
        {
            return index >= 0 && index < list.Count;
        }

        /// <summary>
        /// Makes to hold the same items as from (the items themselves are shared).
        /// </summary>
        public static void ShallowCopyTo<T>(this IReadOnlyCollection<T> from, List<T> to)
        {
            to.Clear();
            to.AddRange(from);
        }
    }
}
