// Stand-in for Unity's Addressables package (not served by a registry): assets loaded by their key (an address or asset guid) from the content catalog the build made; here the shipped content (the data loader) and the host put assets in the catalog. A load completes at once, and fails for a key the catalog lacks.
using System;
using System.Collections.Generic;
using UnityEngine.ResourceManagement.AsyncOperations;

namespace UnityEngine.AddressableAssets
{
    public static partial class Addressables
    {
        private static readonly Dictionary<string, Object> catalog = new Dictionary<string, Object>();

        public static void AddToCatalog(string key, Object asset)
        {
            lock (catalog)
            {
                catalog[key] = asset;
            }
        }

        /// <summary>
        /// The catalog is in memory, so the load completes at once.
        /// </summary>
        public static AsyncOperationHandle<T> LoadAssetAsync<T>(object key) where T : Object
        {
            lock (catalog)
            {
                catalog.TryGetValue(key as string ?? string.Empty, out Object asset);
                return new AsyncOperationHandle<T>(asset as T);
            }
        }

        public static void Release<T>(AsyncOperationHandle<T> handle)
        {
        }
    }
}

namespace UnityEngine.ResourceManagement.AsyncOperations
{
    public enum AsyncOperationStatus
    {
        Succeeded,
        Failed,
    }

    /// <summary>
    /// A finished load: Completed calls a handler at once.
    /// </summary>
    public partial struct AsyncOperationHandle<T>
    {
        public AsyncOperationHandle(T result)
        {
            Result = result;
            Status = result != null ? AsyncOperationStatus.Succeeded : AsyncOperationStatus.Failed;
        }

        public T Result { get; }
        public AsyncOperationStatus Status { get; }

        public T WaitForCompletion() => Result;

        public event Action<AsyncOperationHandle<T>> Completed
        {
            add => value(this);
            remove { }
        }
    }
}
