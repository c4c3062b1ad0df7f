/*
 * Defines one tracked superlative. It ties a localized display name and a 64-pixel icon to a
 * required player record variable. superlativeType decides whether the entry is managed, and
 * through DisplayIfTrue, IsManaged is tied to updateReason and filterParameters while
 * CanHaveTimeWindow is tied to timeWindow.
 */
using UnityEngine;
using UnityEngine.AddressableAssets;

namespace LansaLix.Ares {
    [CreateAssetMenu(fileName = "SuperlativeData", menuName = "Artemis/SuperlativeData")]
    public sealed class SuperlativeData : BaseData, INameable {
        [SerializeField]
        [Localize(isNew: false)]
        private string displayName = string.Empty;

        [SerializeField]
        private AssetReferenceSprite assetAddressIcon64;

        [SerializeField]
        [AssertNotNull]
        private PlayerRecordVariableData playerRecord;

        /// <summary>
        /// Defaults to None, which makes IsManaged false.
        /// </summary>
        [SerializeField]
        private SuperlativeType superlativeType = SuperlativeType.None;

        [SerializeField]
        [DisplayIfTrue("CanHaveTimeWindow")]
        private SuperlativeTimeWindowType timeWindow;

        [SerializeField]
        [DisplayIfTrue("IsManaged")]
        private FilteredPlayerRecordUpdateReason updateReason;

        [SerializeField]
        [DisplayIfTrue("IsManaged")]
        private FilteredPlayerRecordUpdateFilterParameters filterParameters;

        public string NameKey {
            get { return displayName; }
        }
        
        public PlayerRecordVariableData PlayerRecord {
            get { return playerRecord; }
        }

        public SuperlativeType SuperlativeType {
            get { return superlativeType; }
        }

        /// <summary>
        /// An unset sprite reference or a non-string runtime key yields an empty string.
        /// </summary>
        public string AssetAddressIcon64 {
            get { return assetAddressIcon64?.RuntimeKey as string ?? string.Empty; }
        }

        /// <summary>
        /// Any type other than None counts as managed. For example, Highest makes this true.
        /// </summary>
        public bool IsManaged {
            get { return SuperlativeType != SuperlativeType.None; }
        }
        
        public SuperlativeTimeWindowType TimeWindow {
            get { return timeWindow; }
        }
        
        public FilteredPlayerRecordUpdateReason UpdateReason {
            get { return updateReason; }
        }
        
        public FilteredPlayerRecordUpdateFilterParameters FilterParameters {
            get { return filterParameters; }
        }

        /// <summary>
        /// True only for Highest. Every other type, None included, reports no time window.
        /// </summary>
        public bool CanHaveTimeWindow {
            get { return superlativeType == SuperlativeType.Highest; }
        }
    }
}
