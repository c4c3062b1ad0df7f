/*
 * Ties a season together: its localized name, UTC start and end, a list of time slices with a
 * default slice, a player record marking the season active, reward lists for levels and for
 * achievements, a premium pass, and three sprite addresses for icons and a banner. Most members
 * hand out the serialized references as they are, and SeasonSlices returns the live list.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AddressableAssets;

namespace LansaLix.Ares
{
    public sealed class SeasonData : BaseData, INameable
    {
        [Space]
        [SerializeField, Localize(true)] 
        private string seasonName = string.Empty;
        [SerializeField]
        private DateTimeUtcWrapper startDateTimeUtc;
        [SerializeField]
        private DateTimeUtcWrapper endDateTimeUtc;

        [SerializeField]
        private List<SeasonSliceData> seasonSlices = new List<SeasonSliceData>();
        [SerializeField, AssertNotNull]
        private SeasonSliceData defaultSeasonSlice;
        
        [Space]
        [SerializeField, AssertNotNull] 
        private PlayerRecordVariableData seasonActivePlayerRecord;

        [Space]
        [SerializeField, AssertNotNull] 
        private SeasonRewardListData seasonRewardListData;
        [SerializeField, AssertNotNull] 
        private SeasonPremiumPassData seasonPremiumPassData;

        [Space]
        [SerializeField, AssertNotNull] 
        private SeasonAchievementRewardListData seasonAchievementRewardListData;

        [Header("Season Icons - First is 128px, second is 166px")]
        [SerializeField] private AssetReferenceSprite assetAddressSeasonPassSelectionIcon = null;
        [SerializeField] private AssetReferenceSprite assetAddressSeasonScreenIcon = null;
        [SerializeField] private AssetReferenceSprite assetAddressSeasonBanner = null;

        /// <summary>
        /// NameKey and SeasonName return the same field, once for the INameable interface and once
        /// by name.
        /// </summary>
        public string NameKey => seasonName;
        public string SeasonName => seasonName;
        
        public DateTimeUtcWrapper StartDateTimeUtc => startDateTimeUtc;
        public DateTimeUtcWrapper EndDateTimeUtc => endDateTimeUtc;
        public PlayerRecordVariableData SeasonActivePlayerRecord => seasonActivePlayerRecord;
        public List<SeasonSliceData> SeasonSlices => seasonSlices;
        public SeasonSliceData DefaultSeasonSlice => defaultSeasonSlice;
        
        public SeasonRewardListData SeasonRewardListData => seasonRewardListData;
        public SeasonAchievementRewardListData SeasonAchievementRewardListData => seasonAchievementRewardListData;
        /// <summary>
        /// Reads the Guid of the assigned premium pass asset, so that reference must be set before
        /// this is read.
        /// </summary>
        public string PremiumPassId => seasonPremiumPassData.Guid;

        /// <summary>
        /// Each address property gives an empty string when the reference is unset or its runtime
        /// key is not a string.
        /// </summary>
        public string AssetAddressSeasonPassSelectionIcon => assetAddressSeasonPassSelectionIcon?.RuntimeKey as string ?? string.Empty;
        public string AssetAddressSeasonScreenIcon => assetAddressSeasonScreenIcon?.RuntimeKey as string ?? string.Empty;
        public string AssetAddressSeasonBanner => assetAddressSeasonBanner?.RuntimeKey as string ?? string.Empty;
    }
}
