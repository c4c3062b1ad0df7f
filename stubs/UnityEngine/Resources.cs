// Stand-in for UnityEngine.Resources (the engine is not rebuilt): Load returns the asset added under that path (the shipped content under data/Resources, or one the host adds), or null.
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
