// Stand-in for the simulation's SeasonDB (continued; not rebuilt here): each player unit's season
// state, held in the project's SeasonContext, whose rules (a pending or claimed reward and a
// season's level history kept once) apply as the project's code writes it.
using System.Collections.Generic;

namespace LansaLix.Ares
{
    public sealed partial class SeasonDB
    {
        private SeasonContext For(EntityHandle unit)
        {
            if (!contexts.TryGetValue(unit, out SeasonContext context))
            {
                contexts.Add(unit, context = new SeasonContext());
                context.SetOwnerEntityHandle(unit);
            }
            return context;
        }

        public void RegisterEntity(EntityHandle unit) => For(unit);
        public bool GetHasEntity(EntityHandle unit) => contexts.ContainsKey(unit);

        public void SetCurrentSeason(EntityHandle unit, string seasonGuid, string seasonSliceGuid)
        {
            For(unit).SetCurrentSeasonGuid(seasonGuid);
            For(unit).SetCurrentSeasonSliceGuid(seasonSliceGuid);
        }

        public string GetCurrentSeasonGuid(EntityHandle unit) => Read(unit).GetCurrentSeasonGuid();
        public string GetCurrentSeasonSliceGuid(EntityHandle unit) => Read(unit).GetCurrentSeasonSliceGuid();

        public void AddPendingSeasonReward(EntityHandle unit, string seasonDataGuid, string seasonRewardDataGuid) => For(unit).AddPendingSeasonReward(seasonDataGuid, seasonRewardDataGuid);
        public void RemovePendingSeasonReward(EntityHandle unit, string seasonRewardDataGuid) => For(unit).RemovePendingSeasonReward(seasonRewardDataGuid);
        public IEnumerable<PendingSeasonReward.IReadonly> GetPendingSeasonRewards(EntityHandle unit) => Read(unit).GetPendingSeasonRewards();

        public void AddClaimedSeasonReward(EntityHandle unit, string seasonRewardDataGuid) => For(unit).AddClaimedSeasonReward(seasonRewardDataGuid);
        public IEnumerable<ClaimedSeasonReward.IReadonly> GetClaimedSeasonRewards(EntityHandle unit) => Read(unit).GetClaimedSeasonRewards();
        public void GetClaimedSeasonRewards(EntityHandle unit, List<ClaimedSeasonReward.IReadonly> result) => Read(unit).GetClaimedSeasonRewards(result);

        public void SetSeasonsProgress(EntityHandle unit, string selectedRewardsSeasonGuid, IEnumerable<SeasonProgress> progress, int seasonItemUnlockProgressLevel)
        {
            SeasonContext context = For(unit);
            context.SetSelectedRewardsSeasonGuid(selectedRewardsSeasonGuid);
            foreach (SeasonProgress seasonProgress in progress)
                context.SetSeasonProgressLevel(seasonProgress.GetSeasonDataGuid(), seasonProgress.GetSeasonProgressLevel());
            context.SetSeasonItemUnlockProgressLevel(seasonItemUnlockProgressLevel);
        }

        public string GetSelectedRewardsSeasonGuid(EntityHandle unit) => Read(unit).GetSelectedRewardsSeasonGuid();
        public IEnumerable<SeasonProgress.IReadonly> GetAllRewardSeasonsProgress(EntityHandle unit) => Read(unit).GetAllRewardSeasonsProgress();
        public int GetSeasonItemUnlockProgressLevel(EntityHandle unit) => Read(unit).GetSeasonItemUnlockProgressLevel();

        public void SetSeasonLevelHistory(EntityHandle unit, IEnumerable<SeasonLevelHistoryEntry> levelHistory)
        {
            foreach (SeasonLevelHistoryEntry entry in levelHistory)
                For(unit).AddSeasonLevelHistoryEntry(entry.GetSeasonDataGuid(), entry.GetSeasonLevel());
        }

        public IEnumerable<SeasonLevelHistoryEntry.IReadonly> GetSeasonLevelHistory(EntityHandle unit) => Read(unit).GetSeasonLevelHistory();

        public void SetPremiumPassesOwned(EntityHandle unit, IEnumerable<string> premiumPassGuids)
        {
            foreach (string premiumPassGuid in premiumPassGuids)
                For(unit).AddPremiumPassOwnedGuid(premiumPassGuid);
        }

        /// <summary>
        /// The season state of every unit, in the order the units were added.
        /// </summary>
        public int GetVerifyHash(VerifyHash hash)
        {
            foreach (SeasonContext context in contexts.Values)
                context.GetVerifyHash(hash);
            return hash.hash;
        }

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
