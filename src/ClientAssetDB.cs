using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.ResourceManagement.AsyncOperations;

namespace LansaLix
{
    /// <summary>
    /// The client's assets loaded by address, kept once loaded.
    /// </summary>
    public sealed class ClientAssetDB
    {
        private readonly Dictionary<string, Sprite> sprites = new Dictionary<string, Sprite>();

        /// <summary>
        /// onLoaded gets the sprite, or null when there is none at the address.
        /// </summary>
        public void LoadSprite(string address, Action<Sprite> onLoaded)
        {
            if (sprites.TryGetValue(address, out Sprite sprite))
            {
                onLoaded(sprite);
                return;
            }
            Addressables.LoadAssetAsync<Sprite>(address).Completed += handle =>
            {
                if (handle.Status == AsyncOperationStatus.Succeeded)
                {
                    sprites[address] = handle.Result;
                }
                onLoaded(handle.Result);
            };
        }
    }
}
