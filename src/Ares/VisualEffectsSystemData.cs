using System;
using System.Collections.Generic;
using UnityEngine;

namespace LansaLix.Ares
{
    /// <summary>
    /// The effects system's authored data, kept in the scene it loads with: the named effects of
    /// each category and the pool sizes to load them with. Its transform holds the app-long pools.
    /// </summary>
    public class VisualEffectsSystemData : MonoBehaviour
    {
        [SerializeField] private List<PooledFxAssetList> pooledFxAssetLists = new List<PooledFxAssetList>();

        public IReadOnlyList<PooledFxAssetList> PooledFxAssetLists => pooledFxAssetLists;
    }

    [Serializable]
    public class PooledFxAsset
    {
        public FxAssetTag tag;
        public ComponentReferenceFxController asset;
        public uint poolStartSize = 1;
        public uint poolGrowSize = 1;
    }

    /// <summary>
    /// The named effects of one category.
    /// </summary>
    [Serializable]
    public class PooledFxAssetList
    {
        [SerializeField] private FxAssetCategory category;
        [SerializeField] private List<PooledFxAsset> assets = new List<PooledFxAsset>();

        public FxAssetCategory Category => category;
        public IReadOnlyList<PooledFxAsset> Assets => assets;

        public bool TryGetAssetGuid(FxAssetTag tag, out Guid128Handle assetGuidHandle)
        {
            PooledFxAsset found = assets.Find(asset => asset.tag == tag);
            assetGuidHandle = found?.asset != null ? new Guid128Handle(found.asset.AssetGUID) : Guid128Handle.Invalid;
            return assetGuidHandle.IsValid;
        }
    }
}
