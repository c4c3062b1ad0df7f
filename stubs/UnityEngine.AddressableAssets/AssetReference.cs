// Stand-in for Unity's Addressables package: a serialized reference to an asset by its guid.
using System;

namespace UnityEngine.AddressableAssets
{
    [Serializable]
    public class AssetReference
    {
        [SerializeField] private string m_AssetGUID = string.Empty;

        public AssetReference()
        {
        }

        public AssetReference(string guid)
        {
            m_AssetGUID = guid;
        }

        public virtual string AssetGUID => m_AssetGUID;

        public virtual object RuntimeKey => m_AssetGUID;
    }

    [Serializable]
    public class AssetReferenceSprite : AssetReference
    {
    }
}
