/*
 * Describes a trinket as a Unity asset: localized name, description and flavour text, three icon
 * sizes, vestige sets, extra helper data and a currency cost. Its status effect is kept as a GUID
 * and resolved on demand through TryGetStatusEffectData using a caller-supplied AssetLibrary. A
 * work-in-progress flag marks trinkets to hide.
 */
using System.Collections.Generic;
using LansaLix.Ares;
using LansaLix.SharedDataLoader;
using UnityEngine;
using UnityEngine.AddressableAssets;

namespace LansaLix.Ares.SharedSOs
{
    using Utilities;

    public sealed class TrinketData : BaseData, IGuid, INameable, IDescribeable, IFlavorText
    {
        [SerializeField]
        [Tooltip("If set to True, this trinket will not show up in game at all")]
        bool isWorkInProgress;

        [SerializeField, Localize] string trinketName = string.Empty;

        [SerializeField, Localize, Description]
        string description = string.Empty;

        [SerializeField, Localize, Description]
        string flavorText = string.Empty;

        /// <summary>
        /// GUID of the trinket's StatusEffectData, resolved only inside TryGetStatusEffectData.
        /// </summary>
        [SerializeField, AssertNotNull, ScriptableObjectToGuid("Status Effect Data", typeof(StatusEffectData))]
        string statusEffectDataId = string.Empty;
        
        /// <summary>
        /// Returned unresolved by TrinketStatusEffectNumeralReferenceGuid.
        /// </summary>
        [SerializeField, ScriptableObjectToGuid("Class Passive Status Effect Numeral Reference", typeof(StatusEffectData))]
        string trinketStatusEffectNumeralReferenceGuid = string.Empty;

        [SerializeField] List<VestigeSetData> vestigeSetDatas = new List<VestigeSetData>();
        [SerializeField] AssetReferenceSprite assetAddressIcon64;
        [SerializeField] AssetReferenceSprite assetAddressIcon128;
        [SerializeField] AssetReferenceSprite assetAddressIcon256;
        
        [SerializeField] List<HelperData> additionalHelperDatas = new List<HelperData>();
        [SerializeField] int trinketCurrencyCost = 0;

        public string NameKey => trinketName;

        public string DebugName => "TrinketData-" + name + " (" + NameKey + " " + Guid+")";
        public string DescriptionKey => description;
        public string FlavorTextKey => flavorText;

        public bool IsWorkInProgress => isWorkInProgress;

        public IReadOnlyList<VestigeSetData> VestigeSetDatas => vestigeSetDatas;
        public IReadOnlyList<HelperData> AdditionalHelperDatas => additionalHelperDatas;

        public int TrinketCurrencyCost => trinketCurrencyCost;
        /// <summary>
        /// A null reference or a non-string RuntimeKey both yield string.Empty; the 128 and 256
        /// variants work the same way.
        /// </summary>
        public string AssetAddressIcon64 => assetAddressIcon64?.RuntimeKey as string ?? string.Empty;
        public string AssetAddressIcon128 => assetAddressIcon128?.RuntimeKey as string ?? string.Empty;
        public string AssetAddressIcon256 => assetAddressIcon256?.RuntimeKey as string ?? string.Empty;

        public bool TryGetStatusEffectData(out StatusEffectData value, AssetLibrary assetLibrary)
        {
            value = null;
            // value is set to null first so the out parameter is assigned even when the empty-ID
            // check short-circuits and skips the lookup; an empty ID returns false without
            // querying the library.
            return !string.IsNullOrEmpty(statusEffectDataId) && assetLibrary.TryGetData<StatusEffectData>(statusEffectDataId, out value);
        }
        
        public string TrinketStatusEffectNumeralReferenceGuid => trinketStatusEffectNumeralReferenceGuid;
    }
}
