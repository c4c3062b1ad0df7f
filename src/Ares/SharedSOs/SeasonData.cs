/*
 * Season configuration asset. It gathers the season's localized name, its UTC start and end, a
 * player-record variable, its slices with a default slice, the level reward list, the premium pass
 * and the achievement reward list, plus addressable keys for three icons. The class only exposes
 * these values; it does not compare dates or choose a slice.
 */
using System.Collections.Generic;
using LansaLix.SharedDataLoader.UnityEngine;

namespace LansaLix.Ares.SharedSOs
{
    public sealed class SeasonData :  BaseData, INameable
    {
        /// <summary>
        /// NameKey and SeasonName both return the same seasonName field.
        /// </summary>
        public string NameKey => seasonName;

        [Localize(true)] 
        [Space]
        [SerializeField] 
        private string seasonName = string.Empty;
        public string SeasonName => seasonName;
        
        [SerializeField] 
        private DateTimeUtcWrapper startDateTimeUtc;
        public DateTimeUtcWrapper StartDateTimeUtc => startDateTimeUtc;
        
        [SerializeField] 
        private DateTimeUtcWrapper endDateTimeUtc;
        public DateTimeUtcWrapper EndDateTimeUtc => endDateTimeUtc;
        
        
        [Space]
        [AssertNotNull]
        [SerializeField]
        private PlayerRecordVariableData seasonActivePlayerRecord;
        public PlayerRecordVariableData SeasonActivePlayerRecord => seasonActivePlayerRecord;

        [SerializeField] 
        private List<SeasonSliceData> seasonSlices = new List<SeasonSliceData>();
        /// <summary>
        /// Returns the mutable backing list, so changes made through it alter this asset's slices.
        /// </summary>
        public List<SeasonSliceData> SeasonSlices => seasonSlices;
        
        [AssertNotNull]
        [SerializeField]
        private SeasonSliceData defaultSeasonSlice;
        public SeasonSliceData DefaultSeasonSlice => defaultSeasonSlice;
        
        [Space]
        
        [AssertNotNull] 
        [SerializeField]
        private SeasonRewardListData seasonRewardListData;
        public SeasonRewardListData SeasonRewardListData => seasonRewardListData;
        
        [AssertNotNull]
        [SerializeField]
        private SeasonPremiumPassData seasonPremiumPassData;

        /// <summary>
        /// The pass identifier is not stored here; it is read from the linked pass asset's Guid
        /// each time it is requested.
        /// </summary>
        public string PremiumPassId => seasonPremiumPassData.Guid;
        
        [AssertNotNull]
        [Space]
        [SerializeField]
        private SeasonAchievementRewardListData seasonAchievementRewardListData;
        public SeasonAchievementRewardListData SeasonAchievementRewardListData => seasonAchievementRewardListData;

        [Header("Season Icons - First is 128px, second is 166px")]
        [SerializeField]
        private AssetReferenceSprite assetAddressSeasonPassSelectionIcon;

        /// <summary>
        /// Each icon address falls back to an empty string when the reference is unassigned or its
        /// RuntimeKey is not a string.
        /// </summary>
        public string AssetAddressSeasonPassSelectionIcon => assetAddressSeasonPassSelectionIcon?.RuntimeKey as string ?? string.Empty;
        
        [SerializeField]
        private AssetReferenceSprite assetAddressSeasonScreenIcon;
        
        public string AssetAddressSeasonScreenIcon => assetAddressSeasonScreenIcon?.RuntimeKey as string ?? string.Empty;
        
        [SerializeField]
        private AssetReferenceSprite assetAddressSeasonBanner;
        
        public string AssetAddressSeasonBanner => assetAddressSeasonBanner?.RuntimeKey as string ?? string.Empty;
    }
}
