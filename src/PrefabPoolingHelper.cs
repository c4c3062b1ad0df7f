using System.Collections.Generic;
using UnityEngine;

namespace LansaLix
{
    /// <summary>
    /// Instances of one prefab, made on demand and kept for reuse.
    /// </summary>
    public sealed class PrefabPoolingHelper<T> where T : Component
    {
        private readonly T prefab;
        private readonly List<T> instances = new List<T>();

        public PrefabPoolingHelper(T setPrefab)
        {
            prefab = setPrefab;
        }

        public IReadOnlyList<T> GetInstances()
        {
            return instances;
        }

        public int GetNumInstances()
        {
            return instances.Count;
        }

        /// <summary>
        /// Null for an index past the instances made.
        /// </summary>
        public T GetAtIndex(int index)
        {
            return index >= 0 && index < instances.Count ? instances[index] : null;
        }

        public T InstantiateNew(Transform parent)
        {
            T instance = Object.Instantiate(prefab, parent);
            instances.Add(instance);
            return instance;
        }
    }
}
