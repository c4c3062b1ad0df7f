/*
 * Defines a localizable helper asset tied to a player record variable, with an optional small
 * sprite icon and an optional numerator/denominator stat pair. The inspector shows the stat pair
 * only while useCounterBacking is set. IsStatHelper is a separate flag that does not depend on
 * that setting.
 */
using FixedPointy;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.Serialization;
using LansaLix.Ares.SharedSOs;

namespace LansaLix.Ares
{
    [LocTable("SoHelperDataStringTable")]
    public sealed class HelperData : BaseData, INameable, IDescribeable, IAssetAddressIcon
    {
        public string NameKey           => titleKey;
        public string DescriptionKey    => descriptionKey;
        
        /// <summary>
        /// Yields an empty string when no sprite is assigned or when its RuntimeKey is not a
        /// string.
        /// </summary>
        public string AssetAddressIcon  => assetAddressSmall?.RuntimeKey as string ?? string.Empty;
        
        public PlayerRecordVariableData PlayerRecord    => playerRecord;
        public bool UseCounterBacking                   => useCounterBacking;
        public StatData NumeratorStatData               => numeratorStatData;
        public StatData DenominatorStatData             => denominatorStatData;
        public bool IsStatHelper                        => isStatHelper;
        
        /// <summary>
        /// FormerlySerializedAs carries over values stored under assetAddressArt.
        /// </summary>
        [FormerlySerializedAs("assetAddressArt")]
        [SerializeField]
        private AssetReferenceSprite assetAddressSmall;

        [Description]
        [Localize]
        [SerializeField]
        private string titleKey = string.Empty;

        [Description]
        [Localize]
        [SerializeField]
        private string descriptionKey = string.Empty;

        [SerializeField]
        private PlayerRecordVariableData playerRecord;

        [SerializeField]
        private bool useCounterBacking = false;

        /// <summary>
        /// Hidden in the inspector unless useCounterBacking is true, but the getter returns it
        /// either way.
        /// </summary>
        [DisplayIfTrue(nameof(useCounterBacking))]
        [SerializeField]
        private StatData numeratorStatData;
                
        [DisplayIfTrue(nameof(useCounterBacking))]
        [SerializeField]
        private StatData denominatorStatData;

        [SerializeField]
        private bool isStatHelper = false;
    }
}
