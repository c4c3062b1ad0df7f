using System;
using System.Collections.Generic;
using LansaLix.Ares.Networking;
using LansaLix.Ares.SharedSOs;
using LansaLix.SharedDataLoader;

namespace LansaLix.Ares
{
    /// <summary>
    /// Sets a run up as a daily challenge, scores it, and gives players back the class and trinkets
    /// a daily challenge set aside.
    /// </summary>
    public static class DailyChallengeHelper
    {
        /// <summary>
        /// Makes the world about to be generated the daily challenge: its seed, mutators and villain,
        /// and the challenge as the current one.
        /// </summary>
        public static void SetupCurrentDailyChallengeForWorldGen(DailyChallenge dailyChallenge, WorldEngine worldEngine, WorldState worldState, AssetLibrary assetLibrary, WorldStateChanges worldStateChanges)
        {
            WorldGenerationDB worldGenerationDB = worldState.GetWorldGenerationDB();
            var stageMutatorGuids = new List<string>();
            foreach (DailyChallengeGuid stageMutator in dailyChallenge.stageMutators)
            {
                stageMutatorGuids.Add(stageMutator.guid);
                worldGenerationDB.AddDailyChallengeMutator(stageMutator.guid);
            }
            var characterClassGuids = new List<string>();
            var trinketGuids = new List<string>();
            foreach (DailyChallengeCharacterClass characterClass in dailyChallenge.characterClasses)
            {
                characterClassGuids.Add(characterClass.guid);
                trinketGuids.Add(characterClass.trinketGuid ?? string.Empty);
            }
            var books = new List<StageBookDaily>(dailyChallenge.stageBooks);
            books.Sort((a, b) => a.order.CompareTo(b.order));

            worldGenerationDB.SetIsDailyChallenge(true);
            worldGenerationDB.SetRNGSeed(dailyChallenge.seed);
            worldGenerationDB.SetVillainGuid(dailyChallenge.villain.guid);
            worldGenerationDB.SetCurrentDailyChallenge(new ActiveDailyChallenge(0, dailyChallenge.partySize,
                new DateTimeOffset(dailyChallenge.startDateUtc).ToUnixTimeSeconds(), new DateTimeOffset(dailyChallenge.endDateUtc).ToUnixTimeSeconds(),
                stageMutatorGuids, dailyChallenge.villain.guid, characterClassGuids, trinketGuids, books.ConvertAll(book => book.guid)));
        }

        /// <summary>
        /// The points for winning the run, or less the penalty for losing it, and the points for
        /// each currency the player has left. With no scoring data the score is 0.
        /// </summary>
        public static int CalculateDailyChallengeScore(EntityHandle playerHandle, WorldState worldState, AssetLibrary assetLibrary)
        {
            DailyChallengeScoringData scoringData = assetLibrary.GetOrLoadGlobalGameData().GetDailyChallengeScoringData();
            if (scoringData == null)
            {
                return 0;
            }

            StageRecordDB.IReadonly stageRecordDBRo = worldState.GetStageRecordDBRo();
            int score = 0;
            if (stageRecordDBRo.GetStageObjectivesRegisteredCompleted())
            {
                score += scoringData.PointsForRunVictory;
            }
            else if (stageRecordDBRo.GetStageLost())
            {
                score -= scoringData.PointPenaltyForRunLoss;
            }

            InventoryDB.IReadonly inventoryDBRo = worldState.GetInventoryDBRo();
            foreach (CurrencyType currencyType in new[] { CurrencyType.Gold, CurrencyType.Trinket })
            {
                if (scoringData.TryGetScoringDataForCurrency(currencyType, out DailyChallengeCurrencyScoringData currencyScoringData))
                {
                    score += (int)(currencyScoringData.PointsPerLeftoverCurrency * (FixedPointy.Fix)(int)inventoryDBRo.GetCurrencyAmount(playerHandle, currencyType));
                }
            }
            return score;
        }

        /// <summary>
        /// Outside a daily challenge, a player who still has the class they played before one gets
        /// it back.
        /// </summary>
        public static void RestoreCharacterClassAfterDailyChallengeIfNecessary(EntityHandle playerHandle, WorldEngine worldEngine, WorldState worldState, WorldStateChanges worldStateChanges)
        {
            CharacterClassDB characterClassDB = worldState.GetCharacterClassDB();
            if (!worldState.GetWorldGenerationDBRo().GetIsDailyChallenge()
                && characterClassDB.TryGetCharacterClassIdForDailyChallengeRestoration(playerHandle, out string characterClassDataId, noErrorIfMissing: true))
            {
                characterClassDB.SetCharacterClassDataId(playerHandle, characterClassDataId);
                characterClassDB.SetCharacterClassForDailyChallengeRestoration(playerHandle, string.Empty);
            }
        }

        /// <summary>
        /// Outside a daily challenge, a player who still has the trinkets they had before one gets
        /// them back.
        /// </summary>
        public static void RestoreTrinketsAfterDailyChallengeIfNecessary(EntityHandle playerHandle, WorldEngine worldEngine, WorldState worldState, AssetLibrary assetLibrary, WorldStateChanges worldStateChanges)
        {
            InventoryDB inventoryDB = worldState.GetInventoryDB();
            if (!worldState.GetWorldGenerationDBRo().GetIsDailyChallenge()
                && inventoryDB.TryGetCurrentTrinketsForDailyChallengeRestoration(playerHandle, out IReadOnlyList<TrinketState.IReadonly> trinkets, noErrorIfMissing: true))
            {
                inventoryDB.SetUnlockedTrinkets(playerHandle, trinkets);
                inventoryDB.SetTrinketsForDailyChallengeRestoration(playerHandle, null);
            }
        }
    }
}
