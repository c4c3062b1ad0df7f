/*
 * Serialized asset describing a helper entry: localization keys for title and description, an
 * optional small sprite, a linked player record and flags for counter backing and stat helpers.
 * The numerator and denominator stats carry DisplayIfTrue tied to useCounterBacking, but their
 * getters return them whatever that flag holds.
 */
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.Serialization;

namespace LansaLix.Ares.SharedSOs
{
    [LocTable("SoHelperDataStringTable")]
    public sealed class HelperData : BaseData
    {
        [FormerlySerializedAs("assetAddressArt")]
        [SerializeField]
        private AssetReferenceSprite assetAddressSmall;
        [DescriptionAttribute]
        [Localize(false)]
        [SerializeField]
        private string titleKey = string.Empty;
        [Localize(false)]
        [Description]
        [SerializeField]
        private string descriptionKey = string.Empty;
        [SerializeField]
        private PlayerRecordVariableData playerRecord;
        [SerializeField]
        private bool useCounterBacking;
        [SerializeField, DisplayIfTrue(nameof(useCounterBacking))]
        private StatData numeratorStatData;
        [SerializeField, DisplayIfTrue(nameof(useCounterBacking))]
        private StatData denominatorStatData;
        [SerializeField]
        private bool isStatHelper;

        public string NameKey => titleKey;

        public string DescriptionKey => descriptionKey;

        /// <summary>
        /// RuntimeKey is an object; when it is not a string or no sprite is set, the icon address
        /// falls back to an empty string.
        /// </summary>
        public string AssetAddressIcon => assetAddressSmall?.RuntimeKey as string ?? string.Empty;

        public PlayerRecordVariableData PlayerRecord => playerRecord;
        public bool UseCounterBacking => useCounterBacking;
        public StatData NumeratorStatData => numeratorStatData;
        public StatData DenominatorStatData => denominatorStatData;
        public bool IsStatHelper => isStatHelper;
    }
}
