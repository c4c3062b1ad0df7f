// Stand-in for the simulation's BoostedXpDB (continued; not rebuilt here): the boosted XP a player
// has earned, the day it was last awarded with the part-day deduction, and when a daily challenge
// last boosted their XP, as loaded from the save.
using System.Collections.Generic;

namespace LansaLix.Ares
{
    public sealed partial class BoostedXpDB
    {
        private readonly Dictionary<EntityHandle, (int lastAwardDay, int partialDayDeduction)> lastAwards = new Dictionary<EntityHandle, (int, int)>();
        private readonly Dictionary<EntityHandle, long> lastDailyChallengeXpBoostStartTimes = new Dictionary<EntityHandle, long>();

        /// <summary>
        /// The XP earned is the unit's pool of boosted XP.
        /// </summary>
        public void Init(EntityHandle unit, int boostedXpEarned, int lastAwardDayOfYear, int partialDayDeduction, long startTimeSecondsForLastDailyChallengeXpBoost)
        {
            SetBoostedXp(unit, boostedXpEarned);
            lastAwards[unit] = (lastAwardDayOfYear, partialDayDeduction);
            lastDailyChallengeXpBoostStartTimes[unit] = startTimeSecondsForLastDailyChallengeXpBoost;
        }

        public bool TryGetBoostedXpEarned(EntityHandle unit, out int xp) => boostedXp.TryGetValue(unit, out xp);

        public bool TryGetBoostedXpLastAwardDayAndPartialDayDeduction(EntityHandle unit, out int lastAwardDay, out int partialDayDeduction)
        {
            bool found = lastAwards.TryGetValue(unit, out var lastAward);
            (lastAwardDay, partialDayDeduction) = lastAward;
            return found;
        }

        public bool TryGetStartTimeSecondsForLastDailyChallengeXpBoost(EntityHandle unit, out long startTimeSeconds) => lastDailyChallengeXpBoostStartTimes.TryGetValue(unit, out startTimeSeconds);

        public partial interface IReadonly
        {
            bool TryGetBoostedXpEarned(EntityHandle unit, out int xp);
            bool TryGetBoostedXpLastAwardDayAndPartialDayDeduction(EntityHandle unit, out int lastAwardDay, out int partialDayDeduction);
            bool TryGetStartTimeSecondsForLastDailyChallengeXpBoost(EntityHandle unit, out long startTimeSeconds);
        }
    }
}
