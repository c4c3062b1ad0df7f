// Stand-in for UnityEngine.PlayerPrefs (the engine is not rebuilt): the player's preferences, kept in memory for the process.
using System.Collections.Generic;

namespace UnityEngine
{
    public static partial class PlayerPrefs
    {
        private static readonly Dictionary<string, int> ints = new Dictionary<string, int>();

        public static bool HasKey(string key) => ints.ContainsKey(key);

        public static int GetInt(string key) => ints.TryGetValue(key, out int value) ? value : 0;

        public static void SetInt(string key, int value) => ints[key] = value;
    }
}
