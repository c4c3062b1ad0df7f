// Stand-in for Unity Addressables' loading (the game's addressable assets are not in the tree): a load completes at once with the asset the host has added under that address, or fails.
using System;
using System.Collections.Generic;
using UnityEngine.ResourceManagement.AsyncOperations;

namespace UnityEngine.AddressableAssets
{
    public static partial class Addressables
    {
        private static readonly Dictionary<string, Object> assets = new Dictionary<string, Object>();

        public static void Add(string address, Object asset) => assets[address] = asset;

        public static AsyncOperationHandle<T> LoadAssetAsync<T>(object key) where T : Object
        {
            return assets.TryGetValue(key.ToString(), out Object asset) && asset is T result
                ? new AsyncOperationHandle<T>(AsyncOperationStatus.Succeeded, result)
                : new AsyncOperationHandle<T>(AsyncOperationStatus.Failed, null);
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
    public partial struct AsyncOperationHandle<TObject>
    {
        public AsyncOperationHandle(AsyncOperationStatus status, TObject result)
        {
            Status = status;
            Result = result;
        }

        public AsyncOperationStatus Status { get; }
        public TObject Result { get; }

        public event Action<AsyncOperationHandle<TObject>> Completed
        {
            add => value(this);
            remove { }
        }
    }
}
