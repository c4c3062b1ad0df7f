/*
 * Grants experience to an entity. The base reward is scaled by a difficulty and player-count
 * multiplier, and an extra daily-challenge share is added when the entity is flagged for it and
 * the engine is online. A positive total is reported to analytics and then passed, with the base
 * amount, to StatHelper, which sets the boosted bonus.
 */
using FixedPointy;
using LansaLix.Ares;
using LansaLix.Ares.SharedSOs;
using LansaLix.SharedDataLoader;

namespace LansaLix.Ares
{
    public static class LevelingHelper
    {
        /// <summary>
        /// Both outputs start at zero and stay zero when xpReward is zero or the multiplied total
        /// is not positive.
        /// </summary>
        public static void GrantXPWithBoostedDeduction(
            EntityHandle grantToEntHandle, int xpReward, GrantXpReason grantXpReason,
            GameplayChangeContext context, out int multipliedXpReward, out int boostedXpBonus,
            WorldEngine worldEngine, WorldState worldState, AssetLibrary assetLibrary, WorldStateChanges worldStateChanges)
        {
            var worldGenerationDBRo = worldState.GetWorldGenerationDBRo();
            var boostedXpDBRo = worldState.GetBoostedXpDBRo();
            multipliedXpReward = 0;
            boostedXpBonus = 0;
            if (xpReward == 0) { return; }

            var globalGameData = assetLibrary.GetOrLoadGlobalGameData();
            int playerCount = worldState.GetWorldGenerationDBRo().GetMaxPlayerCount();
            int runDifficulty = worldGenerationDBRo.GetRunDifficultyLevel();
            worldGenerationDBRo.GetIsRankedRun();

            // The int cast truncates toward zero, so a reward of 10 with a multiplier of 1.55
            // gives 15.
            multipliedXpReward += (int)(xpReward * DifficultyHelper.GetEnemyXPMultiplier(globalGameData, runDifficulty, playerCount));

            //daily challenge xp boost
            Fix dailyChallengeXpMultiplier = Fix.One;
            // The daily share is based on the raw reward, not the scaled one: a reward of 10 with
            // multipliers 1.5 and 2 gives 15 + 20 = 35.
            if (boostedXpDBRo.TryGetBoostXpForDailyChallenge(grantToEntHandle, out bool isDailyChallengeBoosting) && isDailyChallengeBoosting && !worldEngine.IsOfflineMode) {
                dailyChallengeXpMultiplier = globalGameData.GetDailyChallengeXpMultiplier();
                multipliedXpReward += (int)(xpReward * dailyChallengeXpMultiplier);
            }

            // A non-positive total skips both the analytics event and the grant.
            if (multipliedXpReward > 0)
            {
                worldState.GetCharacterClassDBRo().TryGetCharacterClassDataId(grantToEntHandle, out string characterClassGuid, true);
                Analytics.Track(new AnalyticsTracking.AnalyticsEvent.XpGainEvent
                {
                    isRanked = worldGenerationDBRo.GetIsRankedRun(),
                    difficultyTier = DifficultyHelper.GetTierLevel(assetLibrary.GetOrLoadGlobalGameData(), worldGenerationDBRo.GetRunDifficultyLevel()),
                    runType = WorldGenerationHelper.GetRunType(worldGenerationDBRo).ToString(),
                    characterClassGuid = characterClassGuid,
                    amount = multipliedXpReward,
                    selectedOption = grantXpReason.ToString()
                }, worldEngine.AnalyticsIdentity, AnalyticsTracking.AnalyticsEvent.ProducerType.Server);

                // Both the raw and multiplied amounts are passed; boostedXpBonus is set only by
                // this call.
                StatHelper.AddXpWithBoostedDeduction(grantToEntHandle, xpReward, multipliedXpReward, grantXpReason, context, worldEngine, worldState, assetLibrary, worldStateChanges, out boostedXpBonus, false);
            }
        }

        /// <summary>
        /// The reason's name string goes to analytics, so renaming a member changes the tracked
        /// values.
        /// </summary>
        public enum GrantXpReason
        {
            BattleVictory,
            EnemyKilled,
            DailyQuestComplete,  //recieved xp from a daily challenge quest
            RunQuestComplete,    //recieved xp from a run quest
            Other
        }
    }
}
