// Stand-in for UnityEngine.GameObject (the engine is not rebuilt): holds script components; adding one calls its Awake, as Unity does for an active object; destroying the object ends them.
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        private readonly List<MonoBehaviour> components = new List<MonoBehaviour>();

        public GameObject(string name)
        {
            this.name = name;
        }

        public T AddComponent<T>() where T : MonoBehaviour, new()
        {
            var component = new T();
            components.Add(component);
            EngineLoop.Add(component);
            return component;
        }

        internal void DestroyComponents()
        {
            foreach (MonoBehaviour component in components)
            {
                EngineLoop.Remove(component);
            }
            components.Clear();
        }
    }
}
