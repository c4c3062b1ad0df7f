using System.Collections.Generic;
using UnityEngine;

namespace LansaLix
{
    /// <summary>
    /// Scene objects and assets other systems look up by name, registered when they load.
    /// </summary>
    public static partial class ResourceRegistrySystem
    {
        public sealed partial class State : State.IReadonly
        {
            private readonly Dictionary<string, UnityEngine.Object> resources = new Dictionary<string, UnityEngine.Object>();

            public void RegisterResource(string resourceName, UnityEngine.Object resource)
            {
                resources[resourceName] = resource;
            }

            /// <summary>
            /// Makes the scene object the shipped resource of that name holds, under parent, and
            /// registers its T under the name; null when nothing ships under the name.
            /// </summary>
            public T RegisterResourceInstance<T>(string resourceName, Transform parent = null) where T : Component
            {
                GameObject prefab = Resources.Load<GameObject>(resourceName);
                T instance = prefab != null ? Object.Instantiate(prefab, parent).GetComponent<T>() : null;
                if (instance != null)
                {
                    RegisterResource(resourceName, instance);
                }
                return instance;
            }

            /// <summary>
            /// Null when nothing of that type is registered under the name.
            /// </summary>
            public T GetResource<T>(string resourceName) where T : UnityEngine.Object
            {
                return resources.TryGetValue(resourceName, out UnityEngine.Object resource) ? resource as T : null;
            }

            /// <summary>
            /// The client's registered resources, read-only.
            /// </summary>
            public partial interface IReadonly
            {
                T GetResource<T>(string resourceName) where T : UnityEngine.Object;
            }
        }
    }
}
