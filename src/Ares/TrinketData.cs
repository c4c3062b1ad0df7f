/*
 * Serialized trinket definition with localized name, description and flavor text keys, a currency
 * cost, icon addresses at three sizes, vestige sets and extra helper data. Its required status
 * effect is stored as a string id and resolved only on demand, through the AssetLibrary passed to
 * TryGetStatusEffectData. A second status effect id, used as a numeral reference, is handed out
 * raw.
 */
using System.Collections.Generic;
using LansaLix.SharedDataLoader;
using UnityEngine;
using UnityEngine.AddressableAssets;

namespace LansaLix.Ares {
    public sealed class TrinketData : BaseData, IGuid, INameable, IDescribeable, IFlavorText {
        [SerializeField]
        [Tooltip("If set to True, this trinket will not show up in game at all")]
        private bool isWorkInProgress;

        [SerializeField]
        [Localize(isNew: false)]
        private string trinketName = string.Empty;

        [SerializeField]
        [Description]
        [Localize(isNew: false)]
        private string description = string.Empty;

        [SerializeField]
        [Description]
        [Localize(isNew: false)]
        private string flavorText = string.Empty;
        
        /// <summary>
        /// Kept as a string id rather than a reference, so reading it needs an AssetLibrary. The
        /// empty default makes TryGetStatusEffectData return false without a lookup.
        /// </summary>
        [SerializeField]
        [ScriptableObjectToGuid("Status Effect Data", typeof(StatusEffectData))]
        [AssertNotNull]
        private string statusEffectDataId = string.Empty;

        /// <summary>
        /// Returned raw through TrinketStatusEffectNumeralReferenceGuid. No helper here resolves
        /// it.
        /// </summary>
        [SerializeField]
        [ScriptableObjectToGuid("Class Passive Status Effect Numeral Reference", typeof(StatusEffectData))]
        private string trinketStatusEffectNumeralReferenceGuid = string.Empty;

        [SerializeField]
        private List<VestigeSetData> vestigeSetDatas = new List<VestigeSetData>();

        [SerializeField]
        private List<HelperData> additionalHelperDatas = new List<HelperData>();

        [SerializeField]
        private int trinketCurrencyCost = 0;

        [SerializeField]
        private AssetReferenceSprite assetAddressIcon64;

        [SerializeField]
        private AssetReferenceSprite assetAddressIcon128;

        [SerializeField]
        private AssetReferenceSprite assetAddressIcon256;

        public string NameKey {
            get { return trinketName; }
        }

        public string DebugName {
            get { return $"{typeof(TrinketData).Name}-{name} ({NameKey} {Guid})"; }
        }

        public string DescriptionKey {
            get { return description; }
        }

        public string FlavorTextKey {
            get { return flavorText; }
        }

        public bool IsWorkInProgress {
            get { return isWorkInProgress; }
        }

        public IReadOnlyList<VestigeSetData> VestigeSetDatas {
            get { return vestigeSetDatas; }
        }

        public IReadOnlyList<HelperData> AdditionalHelperDatas {
            get { return additionalHelperDatas; }
        }

        public int TrinketCurrencyCost {
            get { return trinketCurrencyCost; }
        }

        /// <summary>
        /// The three icon getters share one rule: an unset sprite or a non-string key gives an
        /// empty string.
        /// </summary>
        public string AssetAddressIcon64 {
            get { return assetAddressIcon64?.RuntimeKey as string ?? string.Empty; }
        }

        public string AssetAddressIcon128 {
            get { return assetAddressIcon128?.RuntimeKey as string ?? string.Empty; }
        }

        public string AssetAddressIcon256 {
            get { return assetAddressIcon256?.RuntimeKey as string ?? string.Empty; }
        }

        /// <summary>
        /// value is set to null first so it is defined when an empty id short-circuits the lookup.
        /// Otherwise both the result and value come from assetLibrary.TryGetData.
        /// </summary>
        public bool TryGetStatusEffectData(out StatusEffectData value, AssetLibrary assetLibrary) {
            value = null;
            return !string.IsNullOrEmpty(statusEffectDataId) && assetLibrary.TryGetData(statusEffectDataId, out value);
        }
        
        public string TrinketStatusEffectNumeralReferenceGuid {
            get { return trinketStatusEffectNumeralReferenceGuid; }
        }
    }
}
