// Stand-in for UnityEngine.Resources (the game's resource assets are not in the tree): Load returns the asset the host has added under that path, or null.
using System.Collections.Generic;

namespace UnityEngine
{
    public static partial class Resources
    {
        private static readonly Dictionary<string, Object> assets = new Dictionary<string, Object>();

        public static void Add(string path, Object asset) => assets[path] = asset;

        public static T Load<T>(string path) where T : Object => assets.TryGetValue(path, out Object asset) ? asset as T : null;
    }
}
