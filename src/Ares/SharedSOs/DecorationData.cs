/*
 * Holds a decoration's serialized name, tag, collision data and asset reference, exposed through
 * ICollidable and IAssetAddress. Reads return fields as stored, while every write goes through
 * EditorOnlySetter.Set instead of assigning directly.
 */
using LansaLix.SharedDataLoader.UnityEngine;

namespace LansaLix.Ares.SharedSOs
{
    public sealed class DecorationData : BaseData, ICollidable, IAssetAddress
    {
        public string Name
        {
            get => decorationName;
            set => EditorOnlySetter.Set(ref decorationName, value);
        }

        public DecorationTag DecorationTag => decorationTag;

        public CollisionData GetCollisionData()
        {
            return collisionData;
        }

        public string AssetAddress
        {
            // A missing reference gives an empty string, not null.
            get => assetAddress?.AssetGUID ?? string.Empty;
            // Each write wraps the string in a new AssetReference.
            set => EditorOnlySetter.Set(ref assetAddress, new AssetReference(value));
        }

        public void SetCollisionData(CollisionData setCollisionData)
        {
            EditorOnlySetter.Set(ref collisionData, setCollisionData);
        }

        [SerializeField]
        private string decorationName = "";

        [SerializeField]
        private CollisionData collisionData = new CollisionData(CollisionType.Solid, CollisionShape.Circle, 1, 1);

        [SerializeField]
        private AssetReference assetAddress;

        [SerializeField]
        private DecorationTag decorationTag;
    }
}
