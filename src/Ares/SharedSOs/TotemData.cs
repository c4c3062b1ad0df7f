/*
 * Describes a totem: its name and description keys, collision settings, an asset address, a
 * fixed-point aura range and the list of TotemAuraData it applies.
 */
using System.Collections.Generic;
using FixedPointy;
using LansaLix.Ares;
using LansaLix.SharedDataLoader;
using UnityEngine;
using UnityEngine.AddressableAssets;

namespace LansaLix.Ares.SharedSOs
{
   public sealed class TotemData : BaseData, INameable, IDescribeable, IAssetAddress, ICollidable
    {
        [SerializeField] string totemName = string.Empty;

        [SerializeField, Description]
        string description = string.Empty;

        /// <summary>
        /// New assets start with a box-shaped player-ability-target collision; GetCollisionData
        /// returns this field.
        /// </summary>
        [SerializeField] CollisionData collisionData = new CollisionData(CollisionType.PLAYER_ABILITY_TARGET, CollisionShape.BOX, 0.5f, 1f);
        [SerializeField] AssetReference assetAddress;
        /// <summary>
        /// Fixed-point type, starting at Fix.One.
        /// </summary>
        [SerializeField] Fix auraRange = Fix.One;
        [SerializeField] List<TotemAuraData> auras = new List<TotemAuraData>();

        public string NameKey => totemName;
        public string DescriptionKey => description;
        public string DebugName => "TotemData-" + name + " (" + NameKey + " " + Guid+")";
        public string AssetAddress => assetAddress?.AssetGUID ?? string.Empty;

        public CollisionData GetCollisionData()
        {
            return collisionData;
        }

        public Fix AuraRange => auraRange;
        public IReadOnlyList<TotemAuraData> Auras => auras;
    }
}
