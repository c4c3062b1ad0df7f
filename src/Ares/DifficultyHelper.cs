using System;
using System.Collections.Generic;
using LansaLix.Ares.Networking;
using LansaLix.Ares.SharedSOs;
using LansaLix.Ares.WorldGenRuntime;
using LansaLix.SharedDataLoader;

namespace LansaLix.Ares
{
    /// <summary>
    /// Ranked difficulty works on a list of tiers, each with a StartingThreshold. A difficulty
    /// level maps to the tier with the highest threshold it reaches.
    /// </summary>
    public static partial class  DifficultyHelper
    {
        public const int DefaultRankedDifficultyLevel = 0;
        public const int MaxUnrankedDifficultyLevel = 1000;
        public const int DefaultUnrankedDifficultyLevel = 1000;

        private const int tiersPerBadgeLevel = 3;
        
        private const int numBadgeLevels = 6;
        
        
        /// <summary>
        /// Applies the enemy status effects for the run's difficulty. Effects whose scaling-model
        /// filter does not match this enemy's scaling model are not applied.
        /// </summary>
        public static void AddEnemyDifficultyStatusEffects(EntityHandle entityHandle, WorldEngine worldEngine, WorldState worldState, AssetLibrary assetLibrary, WorldStateChanges worldStateChanges)
        {
            GlobalGameData globalGameData = assetLibrary.GetOrLoadGlobalGameData();
            
            UnitCombatDB.IReadonly unitCombatDbRo = worldState.GetUnitCombatDBRo();
      
            
            EntityHandle combatZoneEntityHandle = unitCombatDbRo.GetCombatZoneEntityHandle(entityHandle);

            int difficultyLevel = worldState.GetWorldGenerationDBRo().GetRunDifficultyLevel();
            using UsingGenericPoolObject<List<EnemyLevelStatusEffectData>> _ = GenericPools.GetList(out List<EnemyLevelStatusEffectData> statusEffects);
            if (TryGetEnemyStatusEffectDataForDifficultyLevel(globalGameData, difficultyLevel, statusEffects))
            {
                foreach (var statusEffect in statusEffects)
                {
                    if (StageMutatorHelper.ShouldApplyToEnemyScale(unitCombatDbRo.GetScalingModel(entityHandle), statusEffect.StageMutatorEnemyScalingModelFilter))
                    {
                        StatusEffectHelper.AddStatusEffect(entityHandle,
                            entityHandle,
                            1,
                            0,
                            combatZoneEntityHandle,
                            statusEffect.StatusEffectData,
                            null,
                            worldEngine,
                            worldState,
                            assetLibrary,
                            worldStateChanges,
                            true);
                    }
                }
            }
        }

        /// <summary>
        /// Applies the team status effects for the run's difficulty to the entity, using the
        /// entity's current combat zone.
        /// </summary>
        public static void UpdateTeamDifficultyLevelScaling(EntityHandle entityHandle, WorldEngine worldEngine, WorldState worldState, AssetLibrary assetLibrary, WorldStateChanges worldStateChanges)
        {
            UnitCombatDB.IReadonly unitCombatDbRo = worldState.GetUnitCombatDBRo();
            GlobalGameData globalGameData = assetLibrary.GetOrLoadGlobalGameData();
            WorldGenerationDB worldGenerationDb = worldState.GetWorldGenerationDB();
            
            using UsingGenericPoolObject<List<StatusEffectData>> _1 = GenericPools.GetList(out List<StatusEffectData> statusEffects);
            if (TryGetTeamStatusEffectsForDifficultyLevel(globalGameData, worldGenerationDb.GetRunDifficultyLevel(), statusEffects))
            {
                foreach (var statusEffect in statusEffects)
                {
                    EntityHandle combatZoneEntityHandle = unitCombatDbRo.GetCombatZoneEntityHandle(entityHandle);
                    StatusEffectHelper.AddStatusEffect(entityHandle,
                        entityHandle,
                        1,
                        0,
                        combatZoneEntityHandle,
                        statusEffect,
                        null,
                        worldEngine,
                        worldState,
                        assetLibrary,
                        worldStateChanges, false);
                }
            }
        }
        
        /// <summary>
        /// Returns the largest StartingThreshold, whatever the list order. An empty list gives 0.
        /// </summary>
        public static int GetMaxDifficultyLevel(GlobalGameData globalGameData)
        {
            var tiers = globalGameData.RankedDifficultyData.DifficultyLevelData;
            int maxDifficulty = 0;
            foreach (DifficultyTierData tierData in tiers)
            {
                maxDifficulty = Math.Max(maxDifficulty, tierData.StartingThreshold);
            }

            return maxDifficulty;
        }
        
        
        /// <summary>
        /// Takes the first entry as the minimum, so the tier list must be ordered by ascending
        /// threshold.
        /// </summary>
        public static int GetMinDifficultyLevel(GlobalGameData globalGameData)
        {
            var tiers = globalGameData.RankedDifficultyData.DifficultyLevelData;
            if (tiers.Count > 0)
            {
                return tiers[0].StartingThreshold;
            }

            return 0;
        }
        
        //Managing Rank Progress
        private static int GetNextRankLevel(EntityHandle sourceEntityHandle, int numPlayersInRun, UnitCombatDB.IReadonly unitCombatDbRo, GlobalGameData globalData, int teamRank, bool wasSuccessful)
        {
            // Promotion works from the player's own ranked stat, not from the run difficulty.
            // teamRank only detects a player already above the run's tier.
            int difficultyLevel = unitCombatDbRo.GetFunctionalStat(sourceEntityHandle, StatDataGuids.GetRankedDifficultyStat(numPlayersInRun));
            int currentTierLevel = GetTierLevel(globalData, difficultyLevel);
            int previousTierLevel = GetTierLevel(globalData, teamRank);
            int levelDifference = currentTierLevel - previousTierLevel;
            int newTierLevel = Math.Clamp(currentTierLevel + 1, 0, globalData.RankedDifficultyData.DifficultyLevelData.Count - 1);
            bool isMaxRank = currentTierLevel + 1 >= globalData.RankedDifficultyData.DifficultyLevelData.Count;
            // The player stays at the start of their current tier when the run was lost, when they
            // already out-rank the run's tier, or when they hold the top tier. Otherwise they move
            // to the next tier's threshold. With thresholds [0, 100, 250], stat 120, a team rank
            // of 100 and a win, the result is 250.
            if ((!wasSuccessful || levelDifference > 0) || isMaxRank)
            {
                return globalData.RankedDifficultyData.DifficultyLevelData[currentTierLevel].StartingThreshold;
            }
           
            return globalData.RankedDifficultyData.DifficultyLevelData[newTierLevel].StartingThreshold;
        }

        /// <summary>
        /// Appends to statusEffects without clearing it. Additive effects come from every tier the
        /// level reaches. Non-additive effects come only from the tier with the highest reached
        /// threshold. The &gt;= lets a later tier with an equal threshold take over.
        /// </summary>
        private static bool TryGetTeamStatusEffectsForDifficultyLevel(GlobalGameData globalGameData,
            int difficultyLevel,
            List<StatusEffectData> statusEffects)
        {
            var tiers = globalGameData.RankedDifficultyData.DifficultyLevelData;
            DifficultyTierData mostResentStartingTier = null;
            int startingTierLevel = 0;
           
            foreach (DifficultyTierData tierData in tiers)
            {
                bool itemIsApplicable = difficultyLevel >= tierData.StartingThreshold;
                bool itemIsMostRecentStartingThreshold = difficultyLevel >= tierData.StartingThreshold  && tierData.StartingThreshold >= startingTierLevel;
                if (itemIsApplicable)
                {
                    if (itemIsMostRecentStartingThreshold)
                    {
                        startingTierLevel = tierData.StartingThreshold;
                        mostResentStartingTier = tierData;
                    }

                    foreach (var teamData in tierData.TeamStatusEffectData)
                    {
                        if (teamData.IsAdditive)
                        {
                            statusEffects.Add(teamData.StatusEffectData);
                        }
                    }
                }
            }

            if (mostResentStartingTier != null)
            {
                //Additive effects do not affect non-additive effects so we add the non-additive last.
                foreach (var teamData in mostResentStartingTier.TeamStatusEffectData)
                {
                    if (!teamData.IsAdditive)
                    {
                        statusEffects.Add(teamData.StatusEffectData);
                    }
                }
            }

            return statusEffects.Count > 0;
        }

        /// <summary>
        /// Same gathering rule as TryGetTeamStatusEffectsForDifficultyLevel, but entries keep their
        /// enemy scaling-model filter for the caller.
        /// </summary>
        private static bool TryGetEnemyStatusEffectDataForDifficultyLevel(GlobalGameData globalGameData,
            int difficultyLevel,
            List<EnemyLevelStatusEffectData> statusEffects)
        {
            var tiers = globalGameData.RankedDifficultyData.DifficultyLevelData;
            DifficultyTierData mostResentStartingTier = null;
            int startingTierLevel = 0;
            foreach (DifficultyTierData tierData in tiers)
            {
                bool itemIsApplicable = difficultyLevel >= tierData.StartingThreshold ;
                bool itemIsMostRecentStartingThreshold = difficultyLevel >= tierData.StartingThreshold  && tierData.StartingThreshold >= startingTierLevel;
                if (itemIsApplicable)
                {
                    if (itemIsMostRecentStartingThreshold)
                    {
                        mostResentStartingTier = tierData;
                        startingTierLevel = tierData.StartingThreshold;
                    }

                    foreach (var enemyLevelStatusEffectData in tierData.EnemyStatusEffectData)
                    {
                        if (enemyLevelStatusEffectData.IsAdditive)
                        {
                            statusEffects.Add(enemyLevelStatusEffectData);
                        }
                    }
                }
            }

            if (mostResentStartingTier != null)
            {
                //Additive effects do not affect non-additive effects so we add the non-additive last.
                foreach (var enemyLevelStatusEffectData in mostResentStartingTier.EnemyStatusEffectData)
                {
                    if (!enemyLevelStatusEffectData.IsAdditive)
                    {
                        statusEffects.Add(enemyLevelStatusEffectData);
                    }
                }
            }

            return statusEffects.Count > 0;
        }

        /// <summary>
        /// Ends the run for every player found in it, one at a time, through world commands.
        /// </summary>
        public static void UpdateEndOfRunRankDeltasForAllPlayersInRun(WorldEngine worldEngine, WorldState worldState,
            AssetLibrary assetLibrary, WorldStateChanges worldStateChanges, bool didAbandon = false)
        {
            using UsingGenericPoolObject<List<EntityHandle>> _ = GenericPools.GetList(out List<EntityHandle> playerHandles);
            PlayerRecordHelper.FindEntityHandlesForPlayersInRun(worldState.GetUnitCombatDBRo(), playerHandles);
            
            foreach (EntityHandle playerHandle in playerHandles)
            {
                UpdateEndOfRunRankDeltas(playerHandle, worldEngine, worldState, assetLibrary, worldStateChanges, didAbandon);
            }
        }
        
        private static void UpdateEndOfRunRankDeltas(EntityHandle entityHandle, WorldEngine worldEngine, WorldState worldState, AssetLibrary assetLibrary, WorldStateChanges worldStateChanges, bool didAbandon = false)
        {
            UnitCombatDB.IReadonly unitCombatDbRo = worldState.GetUnitCombatDBRo();
            WorldGenerationDB.IReadonly worldGenerationDbRo = worldState.GetWorldGenerationDBRo();
            int runDifficulty = worldGenerationDbRo.GetRunDifficultyLevel();
            
            // Hub and intro-stage worlds never change stats or rank. Neither do non-player units.
            if (UnitCombatDBHelper.GetUnitIsPlayer(unitCombatDbRo, entityHandle) 
                && !WorldGenerationHelper.IsCurrentWorldHub(worldGenerationDbRo)
                && !WorldGenerationHelper.IsCurrentWorldIntroStage(worldGenerationDbRo, assetLibrary.GetOrLoadGlobalGameData()))
            {
                RunEndType runEndType = worldState.GetRunTrackingDBRo().GetRunEndType();
                UnitCombatDB unitCombatDb = worldState.GetUnitCombatDB();
                GlobalGameData globalData = assetLibrary.GetOrLoadGlobalGameData();

                bool wasSuccessful = runEndType == RunEndType.Victory;
                // Bumps one of two stats by 1, chosen by whether the run ended in victory. Every
                // other RunEndType takes the second stat.
                WorldCommandModifyStat commandModifyStat = new WorldCommandModifyStat(entityHandle,
                    wasSuccessful ? "9QpTgVjt" : "sqThf2PJ", 1, false,
                    GameplayChangeContext.NONE);
                worldEngine.ResolveWorldCommand(commandModifyStat, worldState, worldStateChanges);

                int numPlayersInRun = PlayerRecordHelper.GetNumPlayersInRun(unitCombatDb);
                if (wasSuccessful)
                {
                    // Rank moves only on victory. The new value is written to the ranked stat for
                    // the current player count, so ranks for each party size are kept apart.
                    int newDifficulty = GetNextRankLevel(entityHandle, numPlayersInRun, unitCombatDb, globalData, runDifficulty, wasSuccessful: true);
                    WorldCommandModifyStat modifyStat = new WorldCommandModifyStat(entityHandle,
                        StatDataGuids.GetRankedDifficultyStat(numPlayersInRun),
                        newDifficulty,
                        true,
                        GameplayChangeContext.LevelUp);
                    worldEngine.ResolveWorldCommand(modifyStat, worldState, worldStateChanges);
                }
            }
        }

        /// <summary>
        /// The run difficulty is the highest ranked stat in the party for this party size, and 0
        /// for an empty party. rankOverride replaces it only when the tier named by
        /// NeedlessDifficultyLevelData exists and the override is below the team maximum but at or
        /// above that tier's threshold. So the override can only lower the difficulty, within that
        /// range.
        /// </summary>
        public static int CalculateTeamRunDifficultyLevel(string partyId, int numPartyMembers, int rankOverride, WorldState.IReadonly worldStateRo, AssetLibrary assetLibrary)
        {
            string rankTypeStat = StatDataGuids.GetRankedDifficultyStat(numPartyMembers);
            
            UnitCombatDB.IReadonly unitCombatDbRo = worldStateRo.GetUnitCombatDBRo();
            int maxTeamRank = 0;
            // get max rank from party 
            foreach (EntityHandle unit in unitCombatDbRo.GetUnitsInParty(partyId))
            {
                int difficulty = unitCombatDbRo.GetFunctionalStat(unit, rankTypeStat);
                maxTeamRank = Math.Max(maxTeamRank, difficulty);
            }
            
            int difficultyLevel = rankOverride;
            if(DifficultyHelper.TryGetTierLevelByGuid(assetLibrary.GetOrLoadGlobalGameData(), NeedlessDifficultyLevelData,
                   out int index) && difficultyLevel < maxTeamRank && difficultyLevel >= assetLibrary.GetOrLoadGlobalGameData().RankedDifficultyData.DifficultyLevelData[index].StartingThreshold)
            {
                maxTeamRank = difficultyLevel;
            }
            
            return maxTeamRank;
        }
        
        /// <summary>
        /// Looks for a boss affix among those allowed by the run's current tier. challengeBuff
        /// stays null when none applies.
        /// </summary>
        public static bool TryGetBossChallengeBuffAffix(UnitData unitData, WorldState.IReadonly worldStateRo, AssetLibrary assetLibrary, out StatusEffectEntryData challengeBuff) 
        {
            challengeBuff = null;
            WorldGenerationDB.IReadonly worldGenerationDbRo = worldStateRo.GetWorldGenerationDBRo();

            GlobalGameData globalGameData = assetLibrary.GetOrLoadGlobalGameData();

            int runDifficultyLevel = worldGenerationDbRo.GetRunDifficultyLevel();
            DifficultyTierData difficultyTierData = DifficultyHelper.GetDifficultyTierData(globalGameData, runDifficultyLevel, out int lowestRunTier);
            if (SpawnUnitHelper.TryGetBossChallengeBuff(unitData, difficultyTierData.GetBossAffixes(), worldStateRo, out var affix))
            {
                challengeBuff = affix;
                return true;
            }

            return false;
        }
        
        /// <summary>
        /// Suffix counterpart of TryGetBossChallengeBuffAffix, using the tier's boss suffixes.
        /// </summary>
        public static bool TryGetBossChallengeBuffSuffix(UnitData unitData, WorldState.IReadonly worldStateRo, AssetLibrary assetLibrary, out StatusEffectEntryData challengeBuff)
        {
            challengeBuff = null;
            WorldGenerationDB.IReadonly worldGenerationDbRo = worldStateRo.GetWorldGenerationDBRo();

            GlobalGameData globalGameData = assetLibrary.GetOrLoadGlobalGameData();

            int runDifficultyLevel = worldGenerationDbRo.GetRunDifficultyLevel();
            DifficultyTierData difficultyTierData = DifficultyHelper.GetDifficultyTierData(globalGameData, runDifficultyLevel, out int lowestRunTier);
            if (SpawnUnitHelper.TryGetBossChallengeBuff(unitData, difficultyTierData.GetBossSuffixes(), worldStateRo, out var suffix))
            {
                challengeBuff = suffix;
                return true;
            }

            return false;
        }

        /// <summary>
        /// Each multiplier getter returns the rank multiplier times the player-count multiplier.
        /// For example, 1.5 * 1.2 = 1.8. The getter returns 1 when no data is found, so missing
        /// configuration leaves values unscaled.
        /// </summary>
        public static FixedPointy.Fix GetBossMaxHealthScale(GlobalGameData globalGameData, int runDifficultyLevel, int playerCount)
        {
            if (TryGetDifficultyBalanceMultiplierData(globalGameData, runDifficultyLevel, playerCount, out var baseData, out var rankData))
            {
                return (rankData.GetBossMaxHealthScale() * baseData.GetBossMaxHealthScale());
            }
            return 1;
        }
        
        public static FixedPointy.Fix GetVillainMaxHealthScale(GlobalGameData globalGameData, int runDifficultyLevel, int playerCount)
        {
            if (TryGetDifficultyBalanceMultiplierData(globalGameData, runDifficultyLevel, playerCount, out var baseData, out var rankData))
            {
                return (rankData.GetVillainMaxHealthScale() * baseData.GetVillainMaxHealthScale());
            }
            return 1;
        }
        
        public static FixedPointy.Fix GetVillainAttackMultiplier(GlobalGameData globalGameData, int runDifficultyLevel, int playerCount)
        {
            if (TryGetDifficultyBalanceMultiplierData(globalGameData, runDifficultyLevel, playerCount, out var baseData, out var rankData))
            {
                return (rankData.GetVillainAttackMultiplier() * baseData.GetVillainAttackMultiplier());
            }
            return 1;
        }
        
        public static FixedPointy.Fix GetBossAttackMultiplier(GlobalGameData globalGameData, int runDifficultyLevel, int playerCount)
        {
            if (TryGetDifficultyBalanceMultiplierData(globalGameData, runDifficultyLevel, playerCount, out var baseData, out var rankData))
            {
                return (rankData.GetBossAttackMultiplier() * baseData.GetBossAttackMultiplier());
            }
            return 1;
        }

         public static FixedPointy.Fix GetRunCurrencyLootMinMultiplier(GlobalGameData globalGameData, int runDifficultyLevel, int playerCount)
        {
            if (TryGetDifficultyBalanceMultiplierData(globalGameData, runDifficultyLevel, playerCount, out var baseData, out var rankData))
            {
                return (rankData.GetRunCurrencyLootMinMultiplier() * baseData.GetRunCurrencyLootMinMultiplier());
            }
            return 1;
        }
        
        public static FixedPointy.Fix GetRunCurrencyLootMaxMultiplier(GlobalGameData globalGameData, int runDifficultyLevel, int playerCount)
        {
            if (TryGetDifficultyBalanceMultiplierData(globalGameData, runDifficultyLevel, playerCount, out var baseData, out var rankData))
            {
                return (rankData.GetRunCurrencyLootMaxMultiplier() * baseData.GetRunCurrencyLootMaxMultiplier());
            }
            return 1;
        }
        
        public static FixedPointy.Fix GetOpportunityOnAbilityUseMultiplier(GlobalGameData globalGameData, int runDifficultyLevel, int playerCount)
        {
            if (TryGetDifficultyBalanceMultiplierData(globalGameData, runDifficultyLevel, playerCount, out var baseData, out var rankData))
            {
                return (rankData.GetOpportunityOnAbilityUseMultiplier() * baseData.GetOpportunityOnAbilityUseMultiplier());
            }
            return 1;
        }
        
        public static FixedPointy.Fix GetEnemyMaxHealthScale(GlobalGameData globalGameData, int runDifficultyLevel, int playerCount)
        {
            if (TryGetDifficultyBalanceMultiplierData(globalGameData, runDifficultyLevel, playerCount, out var baseData, out var rankData))
            {
                return (rankData.GetEnemyMaxHealthScale() * baseData.GetEnemyMaxHealthScale());
            }
            return 1;
        }
        
        public static FixedPointy.Fix GetEnemyAttackMultiplier(GlobalGameData globalGameData, int runDifficultyLevel, int playerCount)
        {
            if (TryGetDifficultyBalanceMultiplierData(globalGameData, runDifficultyLevel, playerCount, out var baseData, out var rankData))
            {
                return (rankData.GetEnemyAttackMultiplier() * baseData.GetEnemyAttackMultiplier());
            }
            return 1;
        }
        
        public static FixedPointy.Fix GetEnemyDirectAttackMultiplier(GlobalGameData globalGameData, int runDifficultyLevel, int playerCount)
        {
            if (TryGetDifficultyBalanceMultiplierData(globalGameData, runDifficultyLevel, playerCount, out var baseData, out var rankData))
            {
                return (rankData.GetEnemyDirectAttackMultiplier() * baseData.GetEnemyDirectAttackMultiplier());
            }
            return 1;
        }
        
        public static FixedPointy.Fix GetEnemyXPMultiplier(GlobalGameData globalGameData, int runDifficultyLevel, int playerCount)
        {
            if (TryGetDifficultyBalanceMultiplierData(globalGameData, runDifficultyLevel, playerCount, out var baseData, out var rankData))
            {
                return (rankData.GetEnemyXPMultiplier() * baseData.GetEnemyXPMultiplier());
            }
            return 1;
        }

        /// <summary>
        /// A player count of 0 returns false without logging. A tier with no entry for the player
        /// count, or no rank multipliers, logs an error and returns false. In both cases both
        /// outputs are null.
        /// </summary>
        private static bool TryGetDifficultyBalanceMultiplierData(
            GlobalGameData globalGameData, 
            int runDifficultyLevel, 
            int playerCount,
            out DifficultyBalanceMultipliers baseBalanceData,
            out DifficultyBalanceMultipliers rankBalanceMultipliers)
        {
            if (playerCount == 0)
            {
                baseBalanceData = null;
                rankBalanceMultipliers = null;
                return false;
            }
            
            rankBalanceMultipliers = null;
            baseBalanceData = null;
            DifficultyTierData difficultyTierData = DifficultyHelper.GetDifficultyTierData(globalGameData, runDifficultyLevel, out int lowestRunTier);
            PlayerCountBalanceData.PlayerCountBalanceDataEntry balanceAdjustmentData = difficultyTierData.PlayerCountBalanceData.BalanceAdjustmentDataForPlayerCount(playerCount);
            if (balanceAdjustmentData == null || difficultyTierData.RankBalanceMultipliers == null)
            {
                Log.Error(LogGroups.Gameflow, $"Unable to find Difficulty multipliers for rank {runDifficultyLevel}");
                return false;
            }

            rankBalanceMultipliers = difficultyTierData.RankBalanceMultipliers.DifficultyBalanceMultipliers;
            baseBalanceData = balanceAdjustmentData.DifficultyBalanceMultipliers;
            return true;
        }
    }
}
