using UnityEngine.AddressableAssets;
using UnityEngine.ResourceManagement.AsyncOperations;

namespace LansaLix.ReplaySystem
{
    /// <summary>
    /// An Addressables load kept with the key it was made for, so it can be waited on and
    /// released.
    /// </summary>
    public readonly struct ReplayAsyncOperationHandle<T> where T : UnityEngine.Object
    {
        private readonly AsyncOperationHandle<T> handle;

        public ReplayAsyncOperationHandle(object key)
        {
            handle = Addressables.LoadAssetAsync<T>(key);
        }

        public T WaitForCompletion() => handle.WaitForCompletion();

        public void Release() => Addressables.Release(handle);
    }
}
