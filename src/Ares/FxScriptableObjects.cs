using UnityEngine;
using UnityEngine.Timeline;

namespace LansaLix.Ares
{
    /// <summary>
    /// Empty marker component; its presence on a GameObject is the only thing it carries.
    /// </summary>
    public class FxCinematicPlayerMarker : MonoBehaviour {}

    /// <summary>
    /// Used to relate a spawned Fx instance to any associated world Controller for run-time VfxSystem management
    /// </summary>
    public struct FxHandle
    {
        public int spawnId;
        public FxAssetCategory fxAssetType;
        public Guid128Handle assetGuidHandle;

        /// <summary>
        /// Default struct has spawnId 0, so Invalid never passes IsValid.
        /// </summary>
        static public readonly FxHandle Invalid = new FxHandle();
        public bool IsValid()
        {
            // Both a nonzero spawn id and a valid asset handle are needed; clearing either
            // invalidates.
            return this.spawnId != 0 && assetGuidHandle.IsValid;
        }

        public FxHandle(int spawnId, FxAssetCategory type, Guid128Handle assetGuidHandle)
        {
            this.spawnId = spawnId;
            fxAssetType = type;
            this.assetGuidHandle = assetGuidHandle;
        }

        public void Invalidate()
        {
            this.spawnId = 0;
            assetGuidHandle.Invalidate();
        }

        public override string ToString()
        {
            if (!IsValid()) return "Invalid";
            return "Valid";
        }
    }

    /// <summary>
    /// Used for global Fx track markers on a fx pool item
    /// </summary>
    public struct FxGlobalMarker
    {
        public IMarker marker;
        public double time;
        public static FxGlobalMarker Empty = new FxGlobalMarker();
    }

    public class FxMarker : IMarker
    {
        public static readonly FxMarker Empty = new FxMarker();
        public double time { get { return 0; } set { } }
        public TrackAsset parent { get { return null; } }
        public void Initialize(TrackAsset parent){}
    }
}
