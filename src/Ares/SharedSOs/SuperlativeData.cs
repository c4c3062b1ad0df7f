/*
 * Defines one superlative as a Unity asset made from the Artemis menu: a localized name, a
 * 64-pixel icon address, the required player record it tracks, and how it is tracked.
 */
namespace LansaLix.Ares.SharedSOs
{
    using LansaLix.Ares;
    using LansaLix.SharedDataLoader;
    using UnityEngine;
    using UnityEngine.AddressableAssets;

    [CreateAssetMenu(fileName = "SuperlativeData", menuName = "Artemis/SuperlativeData")]
    public sealed class SuperlativeData: BaseData, INameable
    {
        [SerializeField] AssetReferenceSprite assetAddressIcon64;
        [SerializeField,Localize] string displayName = string.Empty;
        [AssertNotNull]
        [SerializeField] PlayerRecordVariableData playerRecord;
        [SerializeField] SuperlativeType superlativeType;
        /// <summary>
        /// Shown in the inspector only when the type is Highest, yet TimeWindow returns the stored
        /// value for every type, so callers check CanHaveTimeWindow themselves.
        /// </summary>
        [SerializeField,DisplayIfTrue(nameof(CanHaveTimeWindow))] SuperlativeTimeWindowType timeWindow;
        
        [SerializeField, DisplayIfTrue(nameof(IsManaged))] FilteredPlayerRecordUpdateReason updateReason;
        [SerializeField, DisplayIfTrue(nameof(IsManaged))] FilteredPlayerRecordUpdateFilterParameters filterParameters;
         
        public string NameKey => displayName;
        public PlayerRecordVariableData PlayerRecord => playerRecord;

        public SuperlativeType SuperlativeType => superlativeType;
        public string AssetAddressIcon64 => assetAddressIcon64?.RuntimeKey as string ?? string.Empty;
        
        /// <summary>
        /// True for every type except None; this also decides whether updateReason and
        /// filterParameters appear in the inspector.
        /// </summary>
        public bool IsManaged => superlativeType != SuperlativeType.None;
        public SuperlativeTimeWindowType TimeWindow => timeWindow;
        
        public FilteredPlayerRecordUpdateReason UpdateReason => updateReason;

        public FilteredPlayerRecordUpdateFilterParameters FilterParameters => filterParameters;

        public bool CanHaveTimeWindow => superlativeType == SuperlativeType.Highest;
    }
}
