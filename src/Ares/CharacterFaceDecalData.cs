/*
 * Describes one face decal: its name key, decal type, primary and secondary addressable assets, an
 * icon sprite, a default placement offset and a default tint, each read straight from serialized
 * fields.
 */
using UnityEngine;
using FixedPointy;

using UnityEngine.AddressableAssets;

namespace LansaLix.Ares {

    public sealed class CharacterFaceDecalData : BaseData, INameable, IAssetAddress, IAssetAddressIcon {

        [UnityEngine.SerializeField, Localize(false)]
        private string faceDecalName = string.Empty;

        [UnityEngine.SerializeField]
        private AssetReference assetAddress;

        [UnityEngine.SerializeField]
        private AssetReference secondaryAssetAddress;

        [UnityEngine.SerializeField]
        private CharacterFaceDecalType decalType;

        [UnityEngine.SerializeField]
        private AssetReferenceSprite assetAddressIcon;

        /// <summary>
        /// New assets start at (0.5, 0.5), built in fixed-point from float values.
        /// </summary>
        [UnityEngine.SerializeField]
        private FixVec2 positionOffset = new (new Fix(0.5f), new Fix(0.5f));

        [UnityEngine.SerializeField]
        private FixColor3 defaultTint = FixColor3.White;

        public string NameKey => faceDecalName;

        public string DebugName => $"CharacterFaceDecalData-{base.name} ({NameKey} {Guid})";

        /// <summary>
        /// Both asset addresses use the reference's AssetGUID, while the icon uses RuntimeKey cast
        /// to string; an unassigned reference gives an empty string in each case.
        /// </summary>
        public string AssetAddress => assetAddress?.AssetGUID ?? string.Empty;

        public string SecondaryAssetAddress => secondaryAssetAddress?.AssetGUID ?? string.Empty;

        public string AssetAddressIcon => (assetAddressIcon?.RuntimeKey as string) ?? string.Empty;

        public CharacterFaceDecalType DecalType => decalType;

        public FixVec2 PositionOffset => positionOffset;

        public FixColor3 DefaultTint => defaultTint;

    }

}
