using System;

namespace LansaLix.SharedDataLoader.UnityEngine
{
    /// <summary>
    /// A reference to an asset by its guid, for the data files shared with the server.
    /// </summary>
    [Serializable]
    public class AssetReference : global::UnityEngine.AddressableAssets.AssetReference
    {
        public AssetReference()
        {
        }

        public AssetReference(string guid) : base(guid)
        {
        }
    }

    [Serializable]
    public class AssetReferenceSprite : AssetReference
    {
    }
}
