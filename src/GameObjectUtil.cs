using UnityEngine;

namespace LansaLix
{
    public static class GameObjectUtil
    {
        /// <summary>
        /// The object's place in its hierarchy: its ancestors' names and its own, joined by '/'.
        /// </summary>
        public static string GetPath(GameObject gameObject)
        {
            string path = gameObject.name;
            for (Transform parent = gameObject.transform.parent; parent != null; parent = parent.parent)
            {
                path = parent.gameObject.name + "/" + path;
            }
            return path;
        }
    }
}
