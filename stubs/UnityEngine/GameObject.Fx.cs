// Stand-in for UnityEngine.GameObject's activation and component search (the engine is not rebuilt): an object is active in the hierarchy when it and all its parents are active; searches walk the transform hierarchy, children in order.
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed partial class GameObject
    {
        public bool activeSelf { get; private set; } = true;

        public GameObject gameObject => this;

        public bool activeInHierarchy => activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public void SetActive(bool value)
        {
            activeSelf = value;
        }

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

        internal IEnumerable<Component> Components => components;

        internal void AddClonedComponent(Component component)
        {
            component.gameObject = this;
            components.Add(component);
        }
    }

    public partial class Component
    {
        public T GetComponent<T>() where T : class => gameObject.GetComponent<T>();

        public bool TryGetComponent<T>(out T component) where T : class
        {
            component = gameObject.GetComponent<T>();
            return component != null;
        }

        public T GetComponentInChildren<T>(bool includeInactive = false) where T : class => gameObject.GetComponentInChildren<T>(includeInactive);

        public void GetComponentsInChildren<T>(bool includeInactive, List<T> result) where T : class => gameObject.GetComponentsInChildren(includeInactive, result);

        public T GetComponentInParent<T>() where T : class => gameObject.GetComponentInParent<T>();
    }
}
