// Stand-ins for the simulation's world commands that the world server issues (the simulation is
// not rebuilt here): each keeps what the server gives it and, resolved, writes that into the
// stand-in world state, with no game rules of its own. Spawning and removing units go through the
// project's SpawnUnitHelper, loading a character through its LoadCharacterHelper.
using System.Collections.Generic;
using FixedPointy;
using LansaLix.Ares.Networking;

namespace LansaLix.Ares
{
    /// <summary>
    /// Starts a stage: its guid, player count, challenge rating, tier and, when not 0, its seed.
    /// Generating its chunks is the simulation's.
    /// </summary>
    public sealed class WorldCommandChangeStage : WorldCommand
    {
        private readonly string stageGuid;
        private readonly int maxPlayerCount;
        private readonly int challengeRating;
        private readonly int seed;
        private readonly int tier;

        public WorldCommandChangeStage(string setStageGuid, int setMaxPlayerCount, int setChallengeRating, int setSeed, int setTier)
        {
            stageGuid = setStageGuid;
            maxPlayerCount = setMaxPlayerCount;
            challengeRating = setChallengeRating;
            seed = setSeed;
            tier = setTier;
        }

        public override void Resolve(WorldEngine worldEngine, WorldState worldState, WorldStateChanges worldStateChanges)
        {
            WorldGenerationDB worldGenerationDB = worldState.GetWorldGenerationDB();
            if (seed != 0)
                worldGenerationDB.SetRNGSeed(seed);
            worldGenerationDB.SetStageGuid(stageGuid);
            worldGenerationDB.SetMaxPlayerCount(maxPlayerCount);
            worldGenerationDB.SetStageChallengeRating(challengeRating);
            worldGenerationDB.SetCurrentTier(tier);
        }
    }

    public sealed class WorldCommandSetStageObjective : WorldCommand
    {
        private readonly string stageObjectiveGuid;

        public WorldCommandSetStageObjective(string setStageObjectiveGuid) => stageObjectiveGuid = setStageObjectiveGuid;

        public override void Resolve(WorldEngine worldEngine, WorldState worldState, WorldStateChanges worldStateChanges) =>
            worldState.GetWorldGenerationDB().SetStageObjective(stageObjectiveGuid);
    }

    public sealed class WorldCommandMaxPlayerCount : WorldCommand
    {
        private readonly int maxPlayerCount;

        public WorldCommandMaxPlayerCount(int setMaxPlayerCount) => maxPlayerCount = setMaxPlayerCount;

        public override void Resolve(WorldEngine worldEngine, WorldState worldState, WorldStateChanges worldStateChanges) =>
            worldState.GetWorldGenerationDB().SetMaxPlayerCount(maxPlayerCount);
    }

    /// <summary>
    /// Spawns a unit through SpawnUnitHelper and records the entity added. A player's unit gets the
    /// databases a player has.
    /// </summary>
    public sealed class WorldCommandSpawnUnit : WorldCommand
    {
        private readonly FixVec2 worldPositionOrigin;
        private readonly FixVec2 worldPosition;
        private readonly Fix rotation;
        private readonly Team team;
        private readonly bool isSpawningInBattle;
        private readonly string unitDataGuid;
        private readonly bool isInitialWave;
        private readonly bool prespawn;
        private readonly CombatEncounterEnemyScalingModel? scalingModel;
        private readonly int? groupSuffixIndex;
        private readonly int chunkLayer;
        private readonly bool findValidSpawnPosition;
        private readonly bool executeSpawnAIBlock;
        private readonly bool showSpawnHighlight;

        public WorldCommandSpawnUnit(FixVec2 setWorldPositionOrigin, FixVec2 setWorldPosition, Fix setRotation, Team setTeam, bool setIsSpawningInBattle, string setUnitDataGuid,
            bool setIsInitialWave, bool setPrespawn, CombatEncounterEnemyScalingModel? setScalingModel, int? setGroupSuffixIndex, int setChunkLayer, bool setFindValidSpawnPosition,
            bool setExecuteSpawnAIBlock, bool showSpawnHighlight)
        {
            worldPositionOrigin = setWorldPositionOrigin;
            worldPosition = setWorldPosition;
            rotation = setRotation;
            team = setTeam;
            isSpawningInBattle = setIsSpawningInBattle;
            unitDataGuid = setUnitDataGuid;
            isInitialWave = setIsInitialWave;
            prespawn = setPrespawn;
            scalingModel = setScalingModel;
            groupSuffixIndex = setGroupSuffixIndex;
            chunkLayer = setChunkLayer;
            findValidSpawnPosition = setFindValidSpawnPosition;
            executeSpawnAIBlock = setExecuteSpawnAIBlock;
            this.showSpawnHighlight = showSpawnHighlight;
        }

        public override void Resolve(WorldEngine worldEngine, WorldState worldState, WorldStateChanges worldStateChanges)
        {
            EntityHandle unit = SpawnUnitHelper.SpawnUnit(worldPositionOrigin, worldPosition, rotation, team, unitDataGuid, isSpawningInBattle, scalingModel ?? default,
                chunkLayer, groupSuffixIndex ?? -1, isInitialWave, prespawn, findValidSpawnPosition, executeSpawnAIBlock, worldEngine, worldState, worldEngine.AssetLibrary, worldStateChanges);
            if (team == Team.Player)
            {
                worldState.GetQuestDB().RegisterEntity(unit);
                worldState.GetCosmeticVaultDB().RegisterEntity(unit);
                worldState.GetFriendshipDB().RegisterEntity(unit);
                worldState.GetPlayerRecordDB().RegisterEntity(unit);
                worldState.GetSeasonDB().RegisterEntity(unit);
            }
            worldStateChanges.Add(new WorldStateChangeEntityAdded(unit));
        }
    }

    public sealed class WorldCommandRemoveUnit : WorldCommand
    {
        private readonly EntityHandle unit;
        private readonly bool evaluateCombatZoneTurnEnd;

        public WorldCommandRemoveUnit(EntityHandle setUnit, bool setEvaluateCombatZoneTurnEnd)
        {
            unit = setUnit;
            evaluateCombatZoneTurnEnd = setEvaluateCombatZoneTurnEnd;
        }

        public override void Resolve(WorldEngine worldEngine, WorldState worldState, WorldStateChanges worldStateChanges) =>
            SpawnUnitHelper.RemoveUnit(unit, evaluateCombatZoneTurnEnd, worldEngine, worldState, worldEngine.AssetLibrary, worldStateChanges);
    }

    public sealed class WorldCommandSuspendUnit : WorldCommand
    {
        private readonly EntityHandle unit;
        private readonly bool suspended;

        public WorldCommandSuspendUnit(EntityHandle setUnit, bool suspended)
        {
            unit = setUnit;
            this.suspended = suspended;
        }

        public override void Resolve(WorldEngine worldEngine, WorldState worldState, WorldStateChanges worldStateChanges) =>
            worldState.GetUnitCombatDB().SetIsUnitSuspended(unit, suspended);
    }

    public sealed class WorldCommandLoadCharacter : WorldCommand
    {
        private EntityHandle unit;
        private PlayerDataWrapper playerData;
        private CharacterSheetWrapper characterSheet;
        private SaveComponent saveComponentsModified;

        public static WorldCommandLoadCharacter Create(EntityHandle unit, PlayerDataWrapper playerData, CharacterSheetWrapper characterSheet, SaveComponent saveComponentsModified)
        {
            return new WorldCommandLoadCharacter { unit = unit, playerData = playerData, characterSheet = characterSheet, saveComponentsModified = saveComponentsModified };
        }

        public override void Resolve(WorldEngine worldEngine, WorldState worldState, WorldStateChanges worldStateChanges) =>
            LoadCharacterHelper.LoadCharacter(unit, playerData, characterSheet, saveComponentsModified, worldEngine, worldState, worldEngine.AssetLibrary, worldStateChanges);
    }

    /// <summary>
    /// Starts the player's current level's time again, counting savedDurationSeconds already spent.
    /// </summary>
    public sealed class WorldCommandAnalyticsReferenceResetLevelDuration : WorldCommand
    {
        private readonly EntityHandle unit;
        private readonly long savedDurationSeconds;
        private readonly long runningStartTimeSecs;

        public WorldCommandAnalyticsReferenceResetLevelDuration(EntityHandle setUnit, long setSavedDurationSeconds, long setRunningStartTimeSecs)
        {
            unit = setUnit;
            savedDurationSeconds = setSavedDurationSeconds;
            runningStartTimeSecs = setRunningStartTimeSecs;
        }

        public override void Resolve(WorldEngine worldEngine, WorldState worldState, WorldStateChanges worldStateChanges) =>
            worldState.GetUnitCombatDB().ResetAnalyticsLevelDuration(unit, savedDurationSeconds, runningStartTimeSecs);
    }

    public sealed class WorldCommandSetBattleStarted : WorldCommand
    {
        private readonly long unixTimeSecs;

        public WorldCommandSetBattleStarted(long setUnixTimeSecs) => unixTimeSecs = setUnixTimeSecs;

        public override void Resolve(WorldEngine worldEngine, WorldState worldState, WorldStateChanges worldStateChanges) =>
            worldState.GetUnitCombatDB().SetBattleStartTime(unixTimeSecs);
    }

    public sealed class WorldCommandSetStageStarted : WorldCommand
    {
        private readonly long unixTimeSecs;

        public WorldCommandSetStageStarted(long setUnixTimeSecs) => unixTimeSecs = setUnixTimeSecs;

        public override void Resolve(WorldEngine worldEngine, WorldState worldState, WorldStateChanges worldStateChanges) =>
            worldState.GetStageRecordDB().SetStageStartTime(unixTimeSecs);
    }

    public sealed class WorldCommandSetPlayerParty : WorldCommand
    {
        private readonly EntityHandle unit;
        private readonly string partyId;
        private readonly string partyLeaderPlayerId;
        private readonly List<string> partyPlayerIds;

        public WorldCommandSetPlayerParty(EntityHandle setUnit, string setPartyId, string setPartyLeaderPlayerId, List<string> setPartyPlayerIds)
        {
            unit = setUnit;
            partyId = setPartyId;
            partyLeaderPlayerId = setPartyLeaderPlayerId;
            partyPlayerIds = new List<string>(setPartyPlayerIds);
        }

        public override void Resolve(WorldEngine worldEngine, WorldState worldState, WorldStateChanges worldStateChanges) =>
            worldState.GetUnitCombatDB().SetPlayerParty(unit, partyId, partyLeaderPlayerId, partyPlayerIds);
    }

    public sealed class WorldCommandLoadCosmeticsOwned : WorldCommand
    {
        private readonly EntityHandle unit;
        private readonly string[] cosmeticItemIds;

        public WorldCommandLoadCosmeticsOwned(EntityHandle setUnit, string[] setCosmeticItemIds)
        {
            unit = setUnit;
            cosmeticItemIds = setCosmeticItemIds;
        }

        public override void Resolve(WorldEngine worldEngine, WorldState worldState, WorldStateChanges worldStateChanges) =>
            worldState.GetInventoryDB().SetCosmeticsOwned(unit, cosmeticItemIds);
    }

    public sealed class WorldCommandLoadPremiumPassOwned : WorldCommand
    {
        private readonly EntityHandle unit;
        private readonly string[] premiumPassGuids;

        public WorldCommandLoadPremiumPassOwned(EntityHandle setUnit, string[] setPremiumPassGuids)
        {
            unit = setUnit;
            premiumPassGuids = setPremiumPassGuids;
        }

        public override void Resolve(WorldEngine worldEngine, WorldState worldState, WorldStateChanges worldStateChanges) =>
            worldState.GetSeasonDB().SetPremiumPassesOwned(unit, premiumPassGuids);
    }

    /// <summary>
    /// Marks the player's daily quests refreshed on the day; choosing the day's quests is the
    /// simulation's.
    /// </summary>
    public sealed class WorldCommandShuffleDailyQuests : WorldCommand
    {
        private readonly EntityHandle unit;
        private readonly int dayOfYear;

        public WorldCommandShuffleDailyQuests(EntityHandle setUnit, int setDayOfYear)
        {
            unit = setUnit;
            dayOfYear = setDayOfYear;
        }

        public override void Resolve(WorldEngine worldEngine, WorldState worldState, WorldStateChanges worldStateChanges) =>
            worldState.GetQuestDB().SetDailyQuestDayLastRefreshed(unit, dayOfYear);
    }

    public sealed class WorldCommandUpdateSeason : WorldCommand
    {
        private readonly EntityHandle unit;
        private readonly string seasonGuid;
        private readonly string seasonSliceGuid;

        public WorldCommandUpdateSeason(EntityHandle setUnit, string setSeasonGuid, string setSeasonSliceGuid)
        {
            unit = setUnit;
            seasonGuid = setSeasonGuid;
            seasonSliceGuid = setSeasonSliceGuid;
        }

        public override void Resolve(WorldEngine worldEngine, WorldState worldState, WorldStateChanges worldStateChanges) =>
            worldState.GetSeasonDB().SetCurrentSeason(unit, seasonGuid, seasonSliceGuid);
    }

    /// <summary>
    /// The backend granted the season reward: it is no longer pending but claimed.
    /// </summary>
    public sealed class WorldCommandAcknowledgeSeasonReward : WorldCommand
    {
        private readonly EntityHandle unit;
        private readonly string seasonRewardDataGuid;

        public WorldCommandAcknowledgeSeasonReward(EntityHandle setUnit, string setTransactionGuid, string setSeasonRewardDataGuid)
        {
            unit = setUnit;
            seasonRewardDataGuid = setSeasonRewardDataGuid;
        }

        public override void Resolve(WorldEngine worldEngine, WorldState worldState, WorldStateChanges worldStateChanges)
        {
            worldState.GetSeasonDB().RemovePendingSeasonReward(unit, seasonRewardDataGuid);
            worldState.GetSeasonDB().AddClaimedSeasonReward(unit, seasonRewardDataGuid);
        }
    }

    /// <summary>
    /// The backend failed to grant the season reward: it stays pending, to be granted again.
    /// </summary>
    public sealed class WorldCommandPendingSeasonRewardGrantFailed : WorldCommand
    {
        public WorldCommandPendingSeasonRewardGrantFailed(EntityHandle unit, string transactionGuid)
        {
        }

        public override void Resolve(WorldEngine worldEngine, WorldState worldState, WorldStateChanges worldStateChanges)
        {
        }
    }

    public sealed class WorldCommandAcknowledgePendingQuestReward : WorldCommand
    {
        private readonly EntityHandle unit;
        private readonly string transactionGuid;

        public WorldCommandAcknowledgePendingQuestReward(EntityHandle setUnit, string setTransactionGuid, string cosmeticDataGuid)
        {
            unit = setUnit;
            transactionGuid = setTransactionGuid;
        }

        public override void Resolve(WorldEngine worldEngine, WorldState worldState, WorldStateChanges worldStateChanges) =>
            worldState.GetQuestDB().RemovePendingQuestReward(unit, transactionGuid);
    }

    /// <summary>
    /// The backend failed to grant the quest reward: it stays pending with one more failure.
    /// </summary>
    public sealed class WorldCommandPendingQuestRewardGrantFailed : WorldCommand
    {
        private readonly EntityHandle unit;
        private readonly string transactionGuid;

        public WorldCommandPendingQuestRewardGrantFailed(EntityHandle setUnit, string setTransactionGuid)
        {
            unit = setUnit;
            transactionGuid = setTransactionGuid;
        }

        public override void Resolve(WorldEngine worldEngine, WorldState worldState, WorldStateChanges worldStateChanges) =>
            worldState.GetQuestDB().IncrementPendingQuestRewardGrantFailures(unit, transactionGuid);
    }

    public sealed class WorldCommandAcknowledgeCosmeticVaultReward : WorldCommand
    {
        private readonly EntityHandle unit;

        public WorldCommandAcknowledgeCosmeticVaultReward(EntityHandle setUnit, string cosmeticRewardGuid) => unit = setUnit;

        public override void Resolve(WorldEngine worldEngine, WorldState worldState, WorldStateChanges worldStateChanges) =>
            worldState.GetCosmeticVaultDB().ClearPendingReward(unit);
    }

    public sealed class WorldCommandRefundInventoryCurrency : WorldCommand
    {
        private readonly EntityHandle unit;
        private readonly CurrencyType currencyType;
        private readonly int amount;

        public WorldCommandRefundInventoryCurrency(EntityHandle setUnit, CurrencyType setCurrencyType, int setAmount)
        {
            unit = setUnit;
            currencyType = setCurrencyType;
            amount = setAmount;
        }

        public override void Resolve(WorldEngine worldEngine, WorldState worldState, WorldStateChanges worldStateChanges)
        {
            InventoryDB inventoryDB = worldState.GetInventoryDB();
            inventoryDB.SetCurrencyAmount(unit, currencyType, inventoryDB.GetCurrencyAmount(unit, currencyType) + amount);
        }
    }

    public sealed class WorldCommandSetActiveDailyChallenges : WorldCommand
    {
        private readonly List<ActiveDailyChallenge> activeDailyChallenges;

        public WorldCommandSetActiveDailyChallenges(List<ActiveDailyChallenge> setActiveDailyChallenges) => activeDailyChallenges = setActiveDailyChallenges;

        public override void Resolve(WorldEngine worldEngine, WorldState worldState, WorldStateChanges worldStateChanges) =>
            worldState.GetWorldGenerationDB().SetActiveDailyChallenges(activeDailyChallenges);
    }
}
