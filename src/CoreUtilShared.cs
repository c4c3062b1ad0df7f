using System;
using System.IO;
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
    }
}
