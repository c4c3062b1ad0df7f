// Stand-in for UnityEngine.GameObject's component search (the engine is not rebuilt): searches walk the transform hierarchy, children in order, skipping inactive objects unless asked to include them.
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed partial class GameObject
    {
        public GameObject gameObject => this;

        public T GetComponentInChildren<T>(bool includeInactive = false) where T : class
        {
            var found = new List<T>();
            GetComponentsInChildren(includeInactive, found);
            return found.Count > 0 ? found[0] : null;
        }

        public void GetComponentsInChildren<T>(bool includeInactive, List<T> result) where T : class
        {
            result.Clear();
            CollectComponents(this, includeInactive, result);
        }

        public T GetComponentInParent<T>() where T : class
        {
            // Every ancestor is checked whatever its active state, so a component on an inactive
            // parent is returned, unlike Unity, whose GetComponentInParent skips inactive objects
            // unless asked to include them.
            for (Transform current = transform; current != null; current = current.parent)
            {
                T match = current.gameObject.GetComponent<T>();
                if (match != null)
                {
                    return match;
                }
            }
            return null;
        }

        private static void CollectComponents<T>(GameObject gameObject, bool includeInactive, List<T> result) where T : class
        {
            if (!includeInactive && !gameObject.activeInHierarchy)
            {
                return;
            }
            foreach (Component component in gameObject.components)
            {
                if (component is T match)
                {
                    result.Add(match);
                }
            }
            foreach (Transform child in gameObject.transform.children)
            {
                CollectComponents(child.gameObject, includeInactive, result);
            }
        }
    }

    public partial class Component
    {
        public T GetComponentInChildren<T>(bool includeInactive = false) where T : class => gameObject.GetComponentInChildren<T>(includeInactive);

        public void GetComponentsInChildren<T>(bool includeInactive, List<T> result) where T : class => gameObject.GetComponentsInChildren(includeInactive, result);

        public T GetComponentInParent<T>() where T : class => gameObject.GetComponentInParent<T>();
    }
}
