/*
 * Serialized totem definition: name and description keys, an Addressables asset address, collision
 * settings, and the auras the totem projects within auraRange. The range is a FixedPointy Fix that
 * defaults to Fix.One.
 */
using System.Collections.Generic;
using FixedPointy;
using UnityEngine;
using UnityEngine.AddressableAssets;

namespace LansaLix.Ares {
    public sealed class TotemData : BaseData, INameable, IDescribeable, IAssetAddress, ICollidable {
        [SerializeField]
        private string totemName = string.Empty;

        [SerializeField]
        [Description]
        private string description = string.Empty;

        [SerializeField]
        private AssetReference assetAddress;

        /// <summary>
        /// Defaults to Aggregate with no shape, plus the two numbers 0.5 and 1.0, whose meaning is
        /// defined by CollisionData.
        /// </summary>
        [SerializeField]
        private CollisionData collisionData = new CollisionData(CollisionType.Aggregate, CollisionShape.None, 0.5f, 1.0f);

        /// <summary>
        /// Stored as a FixedPointy Fix rather than a float.
        /// </summary>
        [SerializeField]
        private Fix auraRange = Fix.One;

        [SerializeField]
        private List<TotemAuraData> auras = new List<TotemAuraData>();

        public string NameKey {
            get { return totemName; }
        }
        
        public string DescriptionKey {
            get { return description; }
        }
        
        public string DebugName {
            get { return $"{typeof(TotemData).Name}-{name} ({NameKey} {Guid})"; }
        }

        /// <summary>
        /// AssetGUID of the reference, or an empty string when none is set.
        /// </summary>
        public string AssetAddress {
            get { return assetAddress?.AssetGUID ?? string.Empty; }
        }

        public CollisionData GetCollisionData() {
            return collisionData;
        }

        public Fix AuraRange {
            get { return auraRange; }
        }
        
        public IReadOnlyList<TotemAuraData> Auras {
            get { return auras; }
        }
    }
}
