// Stand-ins for the simulation engine's helpers that loading a character and running the server
// call (not rebuilt here): plain reads and writes of the stand-in databases. Quests, dialogue,
// narrative stages, mutators, starter abilities, cosmetic vaults and player records follow the
// simulation's and the backend's rules, which are not here, so those calls change nothing.
using System;
using System.Collections.Generic;
using System.Linq;
using LansaLix.Ares.Networking;
using LansaLix.Ares.SharedSOs;
using LansaLix.ReplaySystem;
using LansaLix.SharedDataLoader;

namespace LansaLix.Ares
{
    public static partial class SeasonHelper
    {
        public static string CurrentSeasonGuid(GlobalGameData globalGameData) => globalGameData.GetCurrentSeasonData()?.Guid ?? string.Empty;

        /// <summary>
        /// The slices' dates are the simulation's: a player stays on the slice they have.
        /// </summary>
        public static string CurrentSeasonSliceGuid(EntityHandle unit, GlobalGameData globalGameData, SeasonDB.IReadonly seasonDB) => seasonDB.GetCurrentSeasonSliceGuid(unit);

        /// <summary>
        /// A player whose save is of another season starts the current season afresh.
        /// </summary>
        public static void HandleSeasonChange(EntityHandle unit, ref PlayerDataWrapper playerData, ref CharacterSheetWrapper characterSheet, ref SaveComponent saveComponent,
            bool isOfflineMode, WorldState worldState, AssetLibrary assetLibrary)
        {
            string currentSeasonGuid = CurrentSeasonGuid(assetLibrary.GetOrLoadGlobalGameData());
            if (playerData.Seasons.season.currentSeasonGuid != currentSeasonGuid)
            {
                playerData.seasonsJson = JsonSerializerShared.Serialize(new SeasonsWrapper(3, new Season { currentSeasonGuid = currentSeasonGuid }), false);
                saveComponent |= SaveComponent.Season;
            }
        }

        public static void LoadSeasonData(EntityHandle unit, string seasonGuid, string seasonSliceGuid, WorldState worldState) => worldState.GetSeasonDB().SetCurrentSeason(unit, seasonGuid, seasonSliceGuid);

        public static void LoadClaimedSeasonReward(EntityHandle unit, string seasonRewardDataGuid, WorldState worldState) =>
            worldState.GetSeasonDB().AddClaimedSeasonReward(unit, seasonRewardDataGuid);

        public static void LoadPendingSeasonReward(EntityHandle unit, string seasonDataGuid, string seasonRewardDataGuid, WorldState worldState) =>
            worldState.GetSeasonDB().AddPendingSeasonReward(unit, seasonDataGuid, seasonRewardDataGuid);

        public static void LoadSeasonsProgressData(EntityHandle unit, string selectedRewardSeasonGuid, Networking.SeasonProgress[] allRewardSeasonsProgress, int seasonItemUnlockProgress, WorldState worldState) =>
            worldState.GetSeasonDB().SetSeasonsProgress(unit, selectedRewardSeasonGuid,
                allRewardSeasonsProgress.Select(progress => new SeasonProgress(progress.progressForSeasonDataGuid, progress.progressLevelForSeason)), seasonItemUnlockProgress);

        public static void LoadSeasonLevelHistory(EntityHandle unit, Networking.SeasonLevelHistoryEntry[] seasonLevelHistory, WorldState worldState) =>
            worldState.GetSeasonDB().SetSeasonLevelHistory(unit, seasonLevelHistory.Select(entry => new SeasonLevelHistoryEntry(entry.seasonDataGuid, entry.seasonLevel)));

        public static void LoadPremiumPassesOwned(EntityHandle unit, string[] premiumPassGuids, SeasonDB seasonDB, WorldStateChanges worldStateChanges) =>
            seasonDB.SetPremiumPassesOwned(unit, premiumPassGuids);

        /// <summary>
        /// Rewards earned by season level are the simulation's; none is claimed here.
        /// </summary>
        public static void ClaimUnclaimedSeasonRewards(EntityHandle unit, WorldEngine worldEngine, WorldState worldState, AssetLibrary assetLibrary, WorldStateChanges worldStateChanges)
        {
        }

        /// <summary>
        /// A reward the player has not claimed yet.
        /// </summary>
        public static bool IsSeasonRewardValidForPlayer(EntityHandle unit, string seasonRewardDataGuid, WorldState worldState, AssetLibrary assetLibrary) =>
            !worldState.GetSeasonDBRo().GetClaimedSeasonRewards(unit).Any(claimed => claimed.GetSeasonRewardDataGuid() == seasonRewardDataGuid);

        public static bool TryGetSeasonDataWithReward(string seasonRewardDataGuid, AssetLibrary assetLibrary, out SeasonData seasonData)
        {
            seasonData = assetLibrary.GetDataList<SeasonData>().FirstOrDefault(season => season.SeasonRewardListData != null && season.SeasonRewardListData.SeasonRewardsForLevel.Any(
                level => level.GetFreeReward()?.Guid == seasonRewardDataGuid || level.GetPremiumReward()?.Guid == seasonRewardDataGuid));
            return seasonData != null;
        }

        /// <summary>
        /// A grant of the reward's cosmetic, named by the pending reward's transaction guid; a reward
        /// with no cosmetic has nothing to grant.
        /// </summary>
        public static bool TryConstructGrantSeasonItemRequestForPendingReward(string playerId, PendingSeasonReward pendingReward, AssetLibrary assetLibrary, out BackendStoreService.GrantItemsRequest grantRequest)
        {
            grantRequest = null;
            if (!assetLibrary.TryGetData(pendingReward.GetSeasonRewardDataGuid(), out SeasonRewardData rewardData) || rewardData.CosmeticData == null)
                return false;
            grantRequest = new BackendStoreService.GrantItemsRequest { playerId = playerId, grantId = pendingReward.GetTransactionGuid(), cosmeticItemIds = new[] { rewardData.CosmeticData.Guid } };
            return true;
        }
    }

    public static partial class QuestHelper
    {
        /// <summary>
        /// Any active quest can be tracked.
        /// </summary>
        public static bool CanQuestBeTracked(EntityHandle unit, QuestData questData, WorldEngine.IReadonly worldEngine, WorldState.IReadonly worldState, AssetLibrary assetLibrary) =>
            worldState.GetQuestDBRo().IsQuestActive(unit, questData.Guid);

        public static bool AreAllQuestRecordConditionsMet(EntityHandle unit, IEnumerable<QuestUnlockCondition> unlockConditions, WorldEngine worldEngine, WorldState worldState, AssetLibrary assetLibrary) =>
            unlockConditions.All(condition => condition.RequiredPlayerRecordConditions.All(recordCondition => PlayerRecordQuerySystem.MakeConditionQuery(unit, recordCondition, worldEngine, worldState, assetLibrary)));

        /// <summary>
        /// The day of the year in UTC, a day counted from the daily quests' refresh time.
        /// </summary>
        public static int CurrentOffsetDayOfYearForDailyQuestRefresh(GlobalGameData globalGameData, ref int currentOffsetDayPrev)
        {
            ClockTime refreshTime = globalGameData.GetDailyQuestRefreshTimeUtc();
            DateTime now = ReplaySystem.SystemTime.DateTime.UtcNow;
            int currentOffsetDay = now.AddHours(-refreshTime.Hour).AddMinutes(-refreshTime.Minute).DayOfYear;
            ReplayHelper.Replay.RecPlayCurrentOffsetDayOfYearForDailyQuest(ref currentOffsetDay, ref currentOffsetDayPrev);
            return currentOffsetDay;
        }

        public static void FailAllRunOnlyQuests(EntityHandle unit, WorldEngine worldEngine, WorldState worldState, AssetLibrary assetLibrary, WorldStateChanges worldStateChanges)
        {
        }

        public static void ClearRepeatableQuestsStartedInCurrentRun(EntityHandle unit, QuestDB questDB, WorldStateChanges worldStateChanges)
        {
        }

        public static void ClearIncompleteQuestProgressAllTransientLifetimes(EntityHandle unit, WorldEngine worldEngine, WorldState worldState, AssetLibrary assetLibrary, WorldStateChanges worldStateChanges)
        {
        }

        public static void UpdateQuestProgress(EntityHandle unit, QuestDB questDB, WorldEngine worldEngine, WorldState worldState, WorldStateChanges worldStateChanges, AssetLibrary assetLibrary)
        {
        }

        public static void StartInitialQuestIfNecessary(EntityHandle unit, WorldEngine worldEngine, WorldState worldState, AssetLibrary assetLibrary, WorldStateChanges worldStateChanges)
        {
        }
    }

    public static partial class InventoryDBHelper
    {
        private static void AddToInventory(EntityHandle owner, EntityHandle item, InventoryLocation location, int stackCount, WorldState worldState)
        {
            var inventoryState = new InventoryState();
            inventoryState.Setup(new WorldHandle.Handle<WorldHandle.Inventory>(item.id), location, item, stackCount);
            worldState.GetInventoryDB().AddInventoryState(owner, inventoryState);
        }

        public static void LoadEquipment(EntityHandle owner, string equipmentDataId, int itemLevel, EquipmentRolls rolls, EquipmentDynamicStats dynamicStats, InventoryLocation location,
            WorldEngine worldEngine, WorldState worldState, AssetLibrary assetLibrary, WorldStateChanges worldStateChanges)
        {
            EntityHandle item = worldState.GetEntityDB().AddEntity(EntityType.Equipment);
            worldState.GetEquipmentDB().AddEquipment(item, equipmentDataId, itemLevel, rolls, dynamicStats);
            AddToInventory(owner, item, location, 1, worldState);
        }

        public static void LoadPlainItem(EntityHandle owner, string itemDataId, InventoryLocation location, int stackCount, WorldEngine worldEngine, WorldState worldState,
            AssetLibrary assetLibrary, WorldStateChanges worldStateChanges)
        {
            EntityHandle item = worldState.GetEntityDB().AddEntity(EntityType.PlainItem);
            worldState.GetPlainItemDB().AddItem(item, itemDataId);
            AddToInventory(owner, item, location, stackCount, worldState);
        }

        public static void LoadQuestRewardLootPack(EntityHandle owner, string itemDataId, InventoryLocation location, int stackCount, int lootLevel, WorldEngine worldEngine,
            WorldState worldState, AssetLibrary assetLibrary, WorldStateChanges worldStateChanges)
        {
            EntityHandle item = worldState.GetEntityDB().AddEntity(EntityType.QuestRewardLootPack);
            worldState.GetQuestRewardLootPackDB().AddItem(item, itemDataId, lootLevel);
            AddToInventory(owner, item, location, stackCount, worldState);
        }

        public static void LoadPlayerRecordLootPack(EntityHandle owner, string itemDataId, InventoryLocation location, int stackCount, WorldEngine worldEngine, WorldState worldState,
            AssetLibrary assetLibrary, WorldStateChanges worldStateChanges)
        {
            EntityHandle item = worldState.GetEntityDB().AddEntity(EntityType.PlayerRecordLootPack);
            worldState.GetPlayerRecordLootPackDB().AddItem(item, itemDataId);
            AddToInventory(owner, item, location, stackCount, worldState);
        }

        public static void LoadTrinketKeys(EntityHandle unit, long amount, WorldState worldState, WorldStateChanges worldStateChanges) =>
            worldState.GetInventoryDB().SetCurrencyAmount(unit, CurrencyType.Trinket, amount);

        /// <summary>
        /// Takes every item of the type out of the unit's inventory and out of the world.
        /// </summary>
        public static void RemoveInventoryItemsOfType(EntityHandle unit, EntityType entityType, WorldEngine worldEngine, WorldState worldState, AssetLibrary assetLibrary, WorldStateChanges worldStateChanges)
        {
            InventoryDB inventoryDB = worldState.GetInventoryDB();
            foreach (WorldHandle.Handle<WorldHandle.Inventory> inventoryHandle in inventoryDB.GetInventoryStates(unit).ToList())
            {
                EntityHandle item = inventoryDB.GetItemEntityHandle(unit, inventoryHandle);
                if (worldState.GetEntityDBRo().GetEntityType(item) == entityType)
                {
                    inventoryDB.RemoveInventoryState(unit, inventoryHandle);
                    worldState.GetEntityDB().RemoveEntity(item);
                    worldState.GetEquipmentDB().RemoveEquipment(item);
                    worldState.GetPlainItemDB().RemoveItem(item);
                    worldState.GetQuestRewardLootPackDB().RemoveItem(item);
                    worldState.GetPlayerRecordLootPackDB().RemoveItem(item);
                }
            }
        }
    }

    public static partial class CosmeticsHelper
    {
        /// <summary>
        /// The default cosmetics and the default victory, defeat and end-turn emotes.
        /// </summary>
        public static void CollectDefaultCosmeticsGuids(AssetLibrary assetLibrary, List<string> defaultCosmeticGuids)
        {
            GlobalGameData globalGameData = assetLibrary.GetOrLoadGlobalGameData();
            defaultCosmeticGuids.AddRange(globalGameData.GetDefaultCosmetics().Select(cosmetic => cosmetic.Guid));
            defaultCosmeticGuids.Add(globalGameData.GetDefaultVictoryEmote());
            defaultCosmeticGuids.Add(globalGameData.GetDefaultDefeatEmote());
            defaultCosmeticGuids.Add(globalGameData.GetDefaultEndTurnEmote());
        }

        public static void SetCosmeticsOwned(EntityHandle unit, string[] cosmeticGuids, InventoryDB inventoryDB, AssetLibrary assetLibrary, WorldStateChanges worldStateChanges) =>
            inventoryDB.SetCosmeticsOwned(unit, cosmeticGuids);

        /// <summary>
        /// Attaches the cross-class cosmetics at their slots and each class's cosmetics for that
        /// class, each to a cosmetic state of its data's slot.
        /// </summary>
        public static void SetCosmeticsAttached(EntityHandle unit, List<CosmeticItem> attachedAllClasses, ClassCosmeticItems[] attachedPerClass, InventoryDB inventoryDB,
            AssetLibrary assetLibrary, WorldStateChanges worldStateChanges)
        {
            foreach (CosmeticItem item in attachedAllClasses)
                GetOrAddCosmeticState(unit, item, inventoryDB, assetLibrary).SetAttachedSlot(CharacterClassType.None, item.attachedSlot);
            foreach (ClassCosmeticItems classItems in attachedPerClass)
            {
                foreach (CosmeticItem item in classItems.cosmeticItems)
                    GetOrAddCosmeticState(unit, item, inventoryDB, assetLibrary).SetAttachedSlot(classItems.characterClassType, item.attachedSlot);
            }
        }

        private static CosmeticState GetOrAddCosmeticState(EntityHandle unit, CosmeticItem item, InventoryDB inventoryDB, AssetLibrary assetLibrary)
        {
            CosmeticState cosmeticState = inventoryDB.GetCosmeticStates(unit).FirstOrDefault(state => state.GetCosmeticGuid() == item.cosmeticGuid);
            if (cosmeticState == null)
            {
                CosmeticSlotType slot = assetLibrary.TryGetData(item.cosmeticGuid, out CosmeticData cosmeticData, false) ? cosmeticData.CosmeticSlotType : item.attachedSlot;
                inventoryDB.AddCosmeticState(unit, cosmeticState = new CosmeticState(item.cosmeticGuid, slot));
            }
            return cosmeticState;
        }
    }

    public static partial class CosmeticVaultHelper
    {
        public static void LoadData(EntityHandle unit, CosmeticVaultWrapper vault, WorldState worldState) =>
            worldState.GetCosmeticVaultDB().SetVault(unit, vault.dayLastVaultSeen, vault.guardiansFoughtSinceLastVaultSeen,
                vault.vaultHistory.Select(entry => new CosmeticVaultHistoryEntry(entry.dayOfYear, entry.numVaultsSeen)));

        public static void HandleStageChanged(WorldEngine worldEngine, WorldState worldState, AssetLibrary assetLibrary, WorldStateChanges worldStateChanges)
        {
        }
    }

    public static partial class CharacterAppearanceHelper
    {
        public static void SetCharacterBodyTint(EntityHandle unit, FixColor3 bodyTint, InventoryDB inventoryDB, WorldStateChanges worldStateChanges) => inventoryDB.SetCharacterBodyTint(unit, bodyTint);
        public static void SetCharacterHairTints(EntityHandle unit, List<FixColor3> hairTints, InventoryDB inventoryDB, WorldStateChanges worldStateChanges) => inventoryDB.SetCharacterHairTints(unit, hairTints);

        public static void SetCharacterFaceDecals(EntityHandle unit, IReadOnlyList<CharacterFaceDecalPlacement> faceDecals, InventoryDB inventoryDB, WorldStateChanges worldStateChanges) =>
            inventoryDB.SetCharacterFaceDecals(unit, faceDecals);
    }

    public static partial class TrinketsHelper
    {
        public static void SetTrinketsFavorited(EntityHandle unit, string[] trinketDataIds, WorldState worldState, AssetLibrary assetLibrary, WorldStateChanges worldStateChanges) =>
            worldState.GetInventoryDB().SetFavoriteTrinketDataIds(unit, trinketDataIds);

        public static void SetTrinketsUnlocked(EntityHandle unit, string[] trinketGuids, WorldEngine worldEngine, WorldState worldState, AssetLibrary assetLibrary, WorldStateChanges worldStateChanges) =>
            worldState.GetInventoryDB().SetUnlockedTrinkets(unit, trinketGuids.Select(guid => new TrinketState(guid)));

        /// <summary>
        /// Equips each unlocked trinket on the classes paired with it.
        /// </summary>
        public static void InitializeEquippedTrinkets(EntityHandle unit, List<(string classGuid, string trinketGuid)> equippedPairs, WorldEngine worldEngine, WorldState worldState,
            AssetLibrary assetLibrary, WorldStateChanges worldStateChanges)
        {
            worldState.GetInventoryDBRo().TryGetUnlockedTrinketStates(unit, out IReadOnlyList<TrinketState.IReadonly> trinkets);
            foreach (var (classGuid, trinketGuid) in equippedPairs)
                trinkets.FirstOrDefault(trinket => trinket.GetTrinketGuid() == trinketGuid)?.GetEquippedClassGuids().Add(classGuid);
        }

        /// <summary>
        /// Keeps the trinkets to give back after a daily challenge, when the save had them.
        /// </summary>
        public static void SetTrinketsDailiesBackup(EntityHandle unit, TrinketItem[] trinketsDailiesBackup, bool trinketsDailiesBackupIsSet, WorldState worldState)
        {
            List<TrinketState.IReadonly> trinkets = null;
            if (trinketsDailiesBackupIsSet)
            {
                trinkets = new List<TrinketState.IReadonly>();
                foreach (TrinketItem item in trinketsDailiesBackup)
                {
                    var trinket = new TrinketState(item.trinketGuid);
                    trinket.GetEquippedClassGuids().AddRange(item.equippedClasses);
                    trinkets.Add(trinket);
                }
            }
            worldState.GetInventoryDB().SetTrinketsForDailyChallengeRestoration(unit, trinkets);
        }
    }

    public static partial class PlayerRecordHelper
    {
        /// <summary>
        /// Player records are the backend's; the run counters are not kept here.
        /// </summary>
        public static bool ShouldIncrementRunCounterPlayerRecords(WorldGenerationDB.IReadonly worldGenerationDB, GlobalGameData globalGameData) => false;

        public static void ResetPlayerRecord(EntityHandle unit, PlayerRecordVariableData playerRecordVariableData, WorldEngine worldEngine, WorldState worldState, AssetLibrary assetLibrary, WorldStateChanges worldStateChanges)
        {
        }

        public static void PatchPlayerRecord(EntityHandle unit, int patchVersion, WorldEngine worldEngine, WorldState worldState, AssetLibrary assetLibrary, WorldStateChanges worldStateChanges)
        {
        }

        public static void UpdateStageEntryPlayerRecords(EntityHandle unit, string stageGuid, WorldEngine worldEngine, WorldState worldState, AssetLibrary assetLibrary, WorldStateChanges worldStateChanges)
        {
        }
    }

    public static partial class WorldGenerationHelper
    {
        public static bool IsSinglePlayerRun(WorldGenerationDB.IReadonly worldGenerationDB) => worldGenerationDB.GetMaxPlayerCount() == 1;

        public static bool IsCurrentRunDailyChallengeThatCountsAsStarted(WorldGenerationDB.IReadonly worldGenerationDB) => worldGenerationDB.GetIsDailyChallenge();

        public static bool ShouldMoveToNarrativeStage(EntityHandle unit, WorldEngine worldEngine, WorldState worldState, AssetLibrary assetLibrary) => false;

        public static void MoveToNarrativeStage(EntityHandle unit, WorldEngine worldEngine, WorldState worldState, AssetLibrary assetLibrary, WorldStateChanges worldStateChanges)
        {
        }

        public static void UnlockChunkChoiceInteractablesIfNecessary(WorldEngine worldEngine, WorldState worldState, AssetLibrary assetLibrary, WorldStateChanges worldStateChanges)
        {
        }

        public static void ApplyAllOneTimeMutatorEffectsToPlayerUnit(EntityHandle unit, WorldEngine worldEngine, WorldState worldState, AssetLibrary assetLibrary, WorldStateChanges worldStateChanges)
        {
        }
    }

    public static partial class DialogueHelper
    {
        public static void RollOrRestoreRolledDialogueEvents(EntityHandle unit, WorldEngine worldEngine, WorldState worldState, AssetLibrary assetLibrary, WorldStateChanges worldStateChanges)
        {
        }
    }

    public static partial class CharacterClassDBHelper
    {
        public static void LoadClassStarterAbilities(EntityHandle unit, string characterClassDataId, WorldEngine worldEngine, WorldState worldState, AssetLibrary assetLibrary, WorldStateChanges worldStateChanges)
        {
        }
    }
}
