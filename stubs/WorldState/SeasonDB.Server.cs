// Stand-in for the simulation's SeasonDB (continued; not rebuilt here): each player unit's current
// season and slice, its pending and claimed season rewards, progress per season, item-unlock
// progress and level history, as the project's code writes them.
using System.Collections.Generic;

namespace LansaLix.Ares
{
    public sealed partial class SeasonDB
    {
        private sealed class UnitSeasons
        {
            public string currentSeasonGuid = string.Empty;
            public string currentSeasonSliceGuid = string.Empty;
            public readonly List<PendingSeasonReward> pendingRewards = new List<PendingSeasonReward>();
            public readonly List<ClaimedSeasonReward> claimedRewards = new List<ClaimedSeasonReward>();
            public string selectedRewardsSeasonGuid = string.Empty;
            public readonly List<SeasonProgress> progress = new List<SeasonProgress>();
            public int seasonItemUnlockProgressLevel;
            public readonly List<SeasonLevelHistoryEntry> levelHistory = new List<SeasonLevelHistoryEntry>();
        }

        private readonly Dictionary<EntityHandle, UnitSeasons> units = new Dictionary<EntityHandle, UnitSeasons>();

        private UnitSeasons For(EntityHandle unit)
        {
            if (!units.TryGetValue(unit, out UnitSeasons seasons))
                units.Add(unit, seasons = new UnitSeasons());
            return seasons;
        }

        private UnitSeasons Read(EntityHandle unit) => units.TryGetValue(unit, out UnitSeasons seasons) ? seasons : new UnitSeasons();

        public void RegisterEntity(EntityHandle unit) => For(unit);
        public bool GetHasEntity(EntityHandle unit) => units.ContainsKey(unit);

        public void SetCurrentSeason(EntityHandle unit, string seasonGuid, string seasonSliceGuid)
        {
            For(unit).currentSeasonGuid = seasonGuid;
            For(unit).currentSeasonSliceGuid = seasonSliceGuid;
        }

        public string GetCurrentSeasonGuid(EntityHandle unit) => Read(unit).currentSeasonGuid;
        public string GetCurrentSeasonSliceGuid(EntityHandle unit) => Read(unit).currentSeasonSliceGuid;

        public void AddPendingSeasonReward(EntityHandle unit, PendingSeasonReward reward) => For(unit).pendingRewards.Add(reward);
        public void RemovePendingSeasonReward(EntityHandle unit, string transactionGuid) => For(unit).pendingRewards.RemoveAll(reward => reward.GetTransactionGuid() == transactionGuid);
        public IEnumerable<PendingSeasonReward.IReadonly> GetPendingSeasonRewards(EntityHandle unit) => Read(unit).pendingRewards;

        public void AddClaimedSeasonReward(EntityHandle unit, ClaimedSeasonReward reward) => For(unit).claimedRewards.Add(reward);
        public IEnumerable<ClaimedSeasonReward.IReadonly> GetClaimedSeasonRewards(EntityHandle unit) => Read(unit).claimedRewards;
        public void GetClaimedSeasonRewards(EntityHandle unit, List<ClaimedSeasonReward.IReadonly> result) => result.AddRange(Read(unit).claimedRewards);

        public void SetSeasonsProgress(EntityHandle unit, string selectedRewardsSeasonGuid, IEnumerable<SeasonProgress> progress, int seasonItemUnlockProgressLevel)
        {
            UnitSeasons seasons = For(unit);
            seasons.selectedRewardsSeasonGuid = selectedRewardsSeasonGuid;
            seasons.progress.Clear();
            seasons.progress.AddRange(progress);
            seasons.seasonItemUnlockProgressLevel = seasonItemUnlockProgressLevel;
        }

        public string GetSelectedRewardsSeasonGuid(EntityHandle unit) => Read(unit).selectedRewardsSeasonGuid;
        public IEnumerable<SeasonProgress.IReadonly> GetAllRewardSeasonsProgress(EntityHandle unit) => Read(unit).progress;
        public int GetSeasonItemUnlockProgressLevel(EntityHandle unit) => Read(unit).seasonItemUnlockProgressLevel;

        public void SetSeasonLevelHistory(EntityHandle unit, IEnumerable<SeasonLevelHistoryEntry> levelHistory)
        {
            For(unit).levelHistory.Clear();
            For(unit).levelHistory.AddRange(levelHistory);
        }

        public IEnumerable<SeasonLevelHistoryEntry.IReadonly> GetSeasonLevelHistory(EntityHandle unit) => Read(unit).levelHistory;

        public void SetPremiumPassesOwned(EntityHandle unit, IEnumerable<string> premiumPassGuids) => premiumPassesOwned[unit] = new List<string>(premiumPassGuids);

        public partial interface IReadonly
        {
            bool GetHasEntity(EntityHandle unit);
            string GetCurrentSeasonGuid(EntityHandle unit);
            string GetCurrentSeasonSliceGuid(EntityHandle unit);
            IEnumerable<PendingSeasonReward.IReadonly> GetPendingSeasonRewards(EntityHandle unit);
            IEnumerable<ClaimedSeasonReward.IReadonly> GetClaimedSeasonRewards(EntityHandle unit);
            void GetClaimedSeasonRewards(EntityHandle unit, List<ClaimedSeasonReward.IReadonly> result);
            string GetSelectedRewardsSeasonGuid(EntityHandle unit);
            IEnumerable<SeasonProgress.IReadonly> GetAllRewardSeasonsProgress(EntityHandle unit);
            int GetSeasonItemUnlockProgressLevel(EntityHandle unit);
            IEnumerable<SeasonLevelHistoryEntry.IReadonly> GetSeasonLevelHistory(EntityHandle unit);
        }
    }
}
