// Stand-in for UnityEngine.GameObject (the engine is not rebuilt): holds components, a transform
// first; adding a script component calls its Awake and OnEnable, as Unity does for an active
// object; destroying the object ends them.
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed partial class GameObject : Object
    {
        private readonly List<Component> components = new List<Component>();

        public GameObject(string name)
        {
            this.name = name;
            transform = AddComponent<Transform>();
        }

        public Transform transform { get; }

        public T AddComponent<T>() where T : Component, new()
        {
            var component = new T { gameObject = this };
            components.Add(component);
            if (component is MonoBehaviour behaviour)
                EngineLoop.Add(behaviour);
            return component;
        }

        public T GetComponent<T>() where T : class
        {
            foreach (Component component in components)
            {
                if (component is T match)
                    return match;
            }
            return null;
        }

        public Component GetComponent(System.Type type) => components.Find(type.IsInstanceOfType);

        /// <summary>
        /// wasActive: the object was active in the hierarchy, so its enabled components are
        /// disabled before they are destroyed.
        /// </summary>
        internal void DestroyComponents(bool wasActive)
        {
            isDestroyed = true;
            foreach (Component component in components.ToArray())
            {
                component.isDestroyed = true;
                if (component is MonoBehaviour behaviour)
                    EngineLoop.Remove(behaviour, wasActive && behaviour.enabled);
            }
            components.Clear();
        }
    }
}
