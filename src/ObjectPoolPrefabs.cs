/*
 * Pools clones of a prefab component through ObjectPool, handing it a factory delegate along with
 * the min, growsize and max counts. Each clone is created inactive. Retrieve switches it on, and
 * Release switches it off and puts it back under the container transform.
 */
using UnityEngine;
using System;

namespace LansaLix
{
    public class ObjectPoolPrefabs<T> : ObjectPool<T> where T : Component
    {
        private Transform parentContainer = null;

        public ObjectPoolPrefabs(
            T prefab,
            Transform parent,
            uint min,
            uint growsize,
            uint max = 0,
            Action<T> instantiateCallback = null)
            : base(() => InstantiatePrefab(prefab, parent, instantiateCallback), min, growsize, max)
        {
            parentContainer = parent;
        }

        private static T InstantiatePrefab(T prefab, Transform parent, Action<T> instantiateCallback)
        {
            // Unity's overloaded == is also true for a destroyed prefab. In either case the
            // factory logs and hands null to the pool.
            if (prefab == null)
            {
                Log.Error(LogGroups.Engine, string.Format("Null references found in object pool allocation. PREFAB: {0} PARENT: {1}", prefab, parent));
                return null;
            }

            // With no parent, the clone is placed at the scene root.
            T instance = parent == null ? UnityEngine.Object.Instantiate(prefab) : UnityEngine.Object.Instantiate(prefab, parent);
            if (instance != null && instance.gameObject != null)
            {
                if (instantiateCallback != null){
                    // The callback runs before the clone is deactivated.
                    instantiateCallback(instance);
                }
                instance.gameObject.SetActive(false);
            }

            return instance;
        }

        public override void Release(T item)
        {
            if (item != null && item.gameObject != null)
            {
                item.gameObject.SetActive(false);
                if (parentContainer != null)
                {
                    // Reparenting returns items moved elsewhere while in use to the container.
                    item.transform.SetParent(parentContainer);
                }
            }

            base.Release(item);
        }

        public override T Retrieve()
        {
            T item = base.Retrieve();
            if (item != null && item.gameObject != null)
            {
                item.gameObject.SetActive(true);
            }

            return item;
        }

        public T Retrieve(bool isVisible)
        {
            // This calls the base Retrieve directly, so with isVisible false the item keeps the
            // inactive state it had in the pool.
            T item = base.Retrieve();
            if (item != null && item.gameObject != null)
            {
                if (isVisible && !item.gameObject.activeSelf)
                {
                    item.gameObject.SetActive(true);
                }
            }

            return item;
        }

        public void DestroyAll()
        {
            // Object.Destroy is deferred by Unity until the end of the current frame.
            DestroyAll((T item) => { UnityEngine.Object.Destroy(item.gameObject); });
        }
    }
}
