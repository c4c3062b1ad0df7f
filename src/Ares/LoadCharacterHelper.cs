/*
 * Builds a player unit's runtime state from two saved payloads: a per-character sheet and a
 * player-wide data wrapper. The public entry point writes raw saved values straight into the
 * world-state databases, stats and inventory while quest updates are blocked. It then unblocks
 * quests, queues a save-enable change, and runs the gameplay steps that read that state:
 * player-record updates, health and mana setup, life points, quests, mutators and a possible stage
 * move. The private loaders each handle one section of the save and skip entries whose data asset
 * is missing or deprecated. The public appearance helpers are also used by the prologue appearance
 * restore, which replays a stored appearance snapshot.
 */
using LansaLix.Ares.Networking;
using LansaLix.Ares.SharedSOs;
using LansaLix.SharedDataLoader;
using System;
using System.Collections.Generic;

namespace LansaLix.Ares
{
    /// <summary>
    /// Stateless class. Every method receives the world engine, world state, asset library and
    /// change list it works on, so no state is held between calls.
    /// </summary>
    public static class LoadCharacterHelper
    {
        /// <summary>
        /// Loading runs in two phases. Before quest updates are unblocked, only raw saved data is
        /// written. After that, gameplay logic may react to it. Moving a step across that boundary,
        /// or across the save-enable change, alters what it sees and what gets saved. Where both
        /// payloads carry the same stats or records, the player-wide wrapper is loaded after the
        /// character sheet, so its values win.
        /// </summary>
        public static void LoadCharacter(
            EntityHandle unitHandle,
            PlayerDataWrapper playerDataWrapper,
            CharacterSheetWrapper characterSheet,
            SaveComponent saveComponentsModified,
            WorldEngine worldEngine,
            WorldState worldState,
            AssetLibrary assetLibrary,
            WorldStateChanges worldStateChanges)
        {
            // The profiling sample is disposed when this block exits, so it times the whole load,
            // including every nested helper call.
            using (new ProfilingUtils.Sample("LoadCharacterHelper.LoadCharacter"))
            {
                // The database handles are taken once, up front, and shared by the steps below.
                // Each section of the save is written into the database that owns it.
                BoostedXpDB boostedXpDb = worldState.GetBoostedXpDB();
                PlayerRecordDBV2 playerRecordDb = worldState.GetPlayerRecordDB();
                QuestDB questDb = worldState.GetQuestDB();
                InventoryDB inventoryDb = worldState.GetInventoryDB();
                SeasonDB seasonDb = worldState.GetSeasonDB();
                UnitCombatDB unitCombatDb = worldState.GetUnitCombatDB();
                UnitResourceDB unitResourceDb = worldState.GetUnitResourceDB();
                CharacterClassDB.IReadonly characterDbRo = worldState.GetCharacterClassDBRo();
                WorldGenerationDB.IReadonly worldGenerationDBRo = worldState.GetWorldGenerationDBRo();

                // Global game data supplies the defaults used below: appearance tints, face
                // decals, default equipment, class data and level balance.
                GlobalGameData globalGameData = assetLibrary.GetOrLoadGlobalGameData();

                // Blocks quest updates for this unit until all saved data is loaded, so partially
                // restored stats, inventory or records cannot move quest progress. The matching
                // unblock comes only after the trinkets are loaded.
                worldEngine.SetQuestUpdatesBlocked(unitHandle, true);

                // Identity
                Log.Info(LogGroups.Networking, $"Found character identity for player {characterSheet.playerId}: {characterSheet.CharacterIdentity.displayName}");
                // Sets the display name and the player/character ids on the unit-combat entry.
                LoadCharacterIdentifier(unitHandle, characterSheet.playerId, characterSheet.characterId, characterSheet.CharacterIdentity.displayName, worldState);

                // Class
                Log.Info(LogGroups.Networking, $"Found character class for player {characterSheet.playerId}: {characterSheet.CharacterClass.id}");
                // The class is set before any stats are applied. Class setup can establish the
                // unit's stats, and the saved values written next then overwrite them absolutely.
                LoadCharacterClass(unitHandle, characterSheet.CharacterClass.id, characterSheet.CharacterClass.characterClassIdForDailyChallengeRestoration, worldEngine, worldState, assetLibrary, worldStateChanges);

                // Cheater
                unitCombatDb.SetIsCheater(unitHandle, playerDataWrapper.isCheater);

                // Stats
                foreach (Stat characterStat in characterSheet.Stats.stats)
                {
                    Log.Info(LogGroups.Networking, $"Found character stat for player {characterSheet.playerId}: {characterStat.statDataGuid} - {characterStat.value}");
                    // Each saved character stat is written as an absolute value with the
                    // Initialization context, replacing whatever class setup produced.
                    StatHelper.ModifyStatAbsolute(unitHandle, characterStat.statDataGuid, characterStat.value, GameplayChangeContext.Initialization, worldEngine, worldState, assetLibrary, worldStateChanges);
                }

                // These flags record whether the player-wide stats contained each of three
                // specific stat guids. Any guid left unset gets a default written after the
                // boosted-XP and vault loads.
                bool hasPlayerLevelXpModifierBeenInitialized = false;
                bool hasLostTrinketsBeenInitialized = false;
                bool hasGainedNextLevelTrinketsBeenInitialized = false;

                // Player-wide stats are applied after the character stats. If both payloads
                // contain the same guid, the player-wide value is the one that remains.
                foreach (Stat playerStat in playerDataWrapper.Stats.stats)
                {
                    Log.Info(LogGroups.Networking, $"Found player stat for player {characterSheet.playerId}: {playerStat.statDataGuid} - {playerStat.value}");
                    StatHelper.ModifyStatAbsolute(unitHandle, playerStat.statDataGuid, playerStat.value, GameplayChangeContext.Initialization, worldEngine, worldState, assetLibrary, worldStateChanges);

                    // Only the three guids compared here matter for the defaults below. Every
                    // other stat guid is applied by the call above and ignored by this chain.
                    if (playerStat.statDataGuid == "YhryT6Wf")
                    {
                        hasLostTrinketsBeenInitialized = true;
                    }
                    else if (playerStat.statDataGuid == "gQKLeQ3n")
                    {
                        hasGainedNextLevelTrinketsBeenInitialized = true;
                    }
                    else if (playerStat.statDataGuid == "zhfm1nvz")
                    {
                        hasPlayerLevelXpModifierBeenInitialized = true;
                    }
                }

                // Boosted XP
                BoostedXpWrapper boostedXpWrapper = playerDataWrapper.BoostedXp;
                // Boosted-XP state is copied in as saved: earned amount, last award day of year,
                // partial-day deduction, and the start time of the last daily-challenge XP boost.
                boostedXpDb.Init(
                    unitHandle,
                    boostedXpWrapper.boostedXpEarned,
                    boostedXpWrapper.boostedXpLastAwardDayOfYear,
                    boostedXpWrapper.boostedXpAccrualPartialDayDeduction,
                    boostedXpWrapper.startTimeSecondsForLastDailyChallengeXpBoost);

                CosmeticVaultWrapper cosmeticVaultWrapper = playerDataWrapper.CosmeticVault;
                // Cosmetic vault data comes from the player-wide wrapper, not from the character
                // sheet.
                CosmeticVaultHelper.LoadData(unitHandle, cosmeticVaultWrapper, worldState);

                // Defaults are written only for the guids that were absent from the saved player
                // stats. For example, a save that has "gQKLeQ3n" but not the other two gets
                // "YhryT6Wf" set to 0 and "zhfm1nvz" set to 1000, while "gQKLeQ3n" keeps its saved
                // value.
                if (!hasLostTrinketsBeenInitialized)
                {
                    StatHelper.ModifyStatAbsolute(unitHandle, "YhryT6Wf", 0, GameplayChangeContext.Initialization, worldEngine, worldState, assetLibrary, worldStateChanges);
                }

                // Absent from the saved player stats, this stat starts at 0.
                if (!hasGainedNextLevelTrinketsBeenInitialized)
                {
                    StatHelper.ModifyStatAbsolute(unitHandle, "gQKLeQ3n", 0, GameplayChangeContext.Initialization, worldEngine, worldState, assetLibrary, worldStateChanges);
                }

                // Unlike the other two defaults, this stat starts at 1000 rather than 0 when
                // absent.
                if (!hasPlayerLevelXpModifierBeenInitialized)
                {
                    StatHelper.ModifyStatAbsolute(unitHandle, "zhfm1nvz", 1000, GameplayChangeContext.Initialization, worldEngine, worldState, assetLibrary, worldStateChanges);
                }

                // Add passively learned abilities (ones that are always gained for a given character at a given level).
                CharacterClassDBHelper.LoadClassStarterAbilities(unitHandle, characterSheet.CharacterClass.id, worldEngine, worldState, assetLibrary, worldStateChanges);

                // Add inventory items 
                foreach (InventoryItem inventoryItem in characterSheet.Inventory.inventoryItems)
                {
                    Log.Info(LogGroups.Networking, $"Found inventory items for player {characterSheet.playerId}: {inventoryItem.location} - {inventoryItem.stackCount}");
                    LoadInventoryItem(unitHandle, inventoryItem, worldEngine, worldState, assetLibrary, worldStateChanges);
                }

                Log.Info(LogGroups.Networking, $"Setting trinket keys for player {characterSheet.playerId}: {characterSheet.Inventory.inventoryTrinketCurrencyAmount}");
                InventoryDBHelper.LoadTrinketKeys(unitHandle, characterSheet.Inventory.inventoryTrinketCurrencyAmount, worldState, worldStateChanges);

                // Load first time loot.
                foreach (Loot firstTimeLoot in characterSheet.Loot.firstTimeLoot)
                {
                    Log.Info(LogGroups.Networking, $"Found first time loot for player {characterSheet.playerId}: {firstTimeLoot.lootId}");
                    LoadFirstTimeLoot(unitHandle, firstTimeLoot.lootId, worldState);
                }

                // Assign player records.
                playerRecordDb.SetPatchVersion(unitHandle, characterSheet.Records.patchVersion);
                // Records saved on the character sheet are loaded first. The patch version
                // recorded just above is read back later by PatchPlayerRecord.
                LoadPlayerRecordVariableSets(unitHandle, characterSheet.Records.variableSets, worldState);

                // Player records and stats carried across characters are loaded from the PlayerDataWrapper, which overrides any values loaded from the character sheet.
                LoadPlayerRecordVariableSets(unitHandle, playerDataWrapper.Records.variableSets, worldState);

                // The rolled dialogue events and the run count they were saved at are loaded only
                // when the guid array exists. Otherwise nothing is loaded here, and DialogueHelper
                // decides later whether to roll or restore.
                if (characterSheet.Records.rolledDialogueEvents.rolledEventGuids != null) // Old saves won't have this data.
                {
                    playerRecordDb.LoadSavedHubRolledDialogueEvents(unitHandle, characterSheet.Records.rolledDialogueEvents.runsCompletedWhenEventsWereSaved, characterSheet.Records.rolledDialogueEvents.rolledEventGuids);
                }
                // Whether the intro run was completed is loaded as a plain value here.
                playerRecordDb.LoadIntroRunCompleted(unitHandle, characterSheet.Records.introRunCompleted);

                // Quests
                LoadQuests(unitHandle, characterSheet.Quests.quests, worldState, assetLibrary);
                // Tracked quests are loaded after LoadQuests, so tracking eligibility can be
                // checked against the quests that were just started.
                LoadTrackedQuests(unitHandle, characterSheet.Quests.trackedQuests, questDb, worldEngine, worldState, assetLibrary);
                // Dirty flags, pending cosmetic rewards and the two quest counters are restored
                // directly. Entries for unknown or deprecated quests are dropped by the loaders.
                LoadDirtyQuests(unitHandle, characterSheet.Quests.dirtyQuests, questDb, assetLibrary);
                LoadPendingQuestRewards(unitHandle, characterSheet.Quests.pendingQuestRewards, questDb, assetLibrary);
                // The refresh day and the change counter are stored as saved values, without
                // validation.
                questDb.SetDailyQuestDayLastRefreshed(unitHandle, characterSheet.Quests.dailyQuestDayLastRefreshed);
                questDb.SetQuestActiveStateChangeCounter(unitHandle, characterSheet.Quests.questActiveStateChangeCounter);

                // Season
                if (playerDataWrapper.Seasons != null && playerDataWrapper.Seasons.season != null)
                {
                    // Season data is optional on the player wrapper. When it or its inner season
                    // is null, the whole section is skipped and no season state is loaded.
                    Season seasonsData = playerDataWrapper.Seasons.season;
                    // The current season and slice are set first. The claimed and pending rewards
                    // and the progress data below are tied to them.
                    SeasonHelper.LoadSeasonData(unitHandle, seasonsData.currentSeasonGuid, seasonsData.currentSeasonSliceGuid, worldState);
                    foreach (Networking.ClaimedSeasonReward claimedReward in seasonsData.claimedSeasonRewards)
                    {
                        SeasonHelper.LoadClaimedSeasonReward(unitHandle, claimedReward.seasonRewardDataGuid, worldState);
                    }
                    foreach (Networking.PendingSeasonReward pendingReward in seasonsData.pendingSeasonRewards)
                    {
                        // A pending reward needs both its season guid and its reward guid. An
                        // entry missing either one is skipped, and the remaining entries still
                        // load.
                        if (string.IsNullOrEmpty(pendingReward.seasonDataGuid) ||
                            string.IsNullOrEmpty(pendingReward.seasonRewardDataGuid)) // Data from old sessions may not include this data.
                        {
                            continue;
                        }
                        SeasonHelper.LoadPendingSeasonReward(unitHandle, pendingReward.seasonDataGuid, pendingReward.seasonRewardDataGuid, worldState);
                    }

                    // Needs to be after setting the season.
                    SeasonHelper.LoadSeasonsProgressData(unitHandle, seasonsData.selectedRewardSeasonGuid, seasonsData.allRewardSeasonsProgress, seasonsData.seasonItemUnlockProgress, worldState);
                    // The level history is loaded after the progress data, within the same season
                    // block.
                    SeasonHelper.LoadSeasonLevelHistory(unitHandle, seasonsData.seasonLevelHistory, worldState);
                }

                // Friendship
                LoadFriendship(unitHandle, characterSheet.Friendship.friendshipStates, worldState, assetLibrary);

                // Set cosmetics
                using (GenericPools.GetList<CosmeticItem>(out var attachedCosmeticItemBuffer))
                {
                    // Fills the pooled buffer with the cross-class attached cosmetics plus any new
                    // default emotes. The buffer goes back to the pool when this using block ends.
                    GetAllClassCosmeticItems(characterSheet, assetLibrary, attachedCosmeticItemBuffer);

                    // The Inventory section may be null. The null-conditional reads then pass null
                    // tints and null flags, which makes LoadBodyAndHairTints fall back to the
                    // defaults.
                    LoadBodyAndHairTints(
                        unitHandle,
                        characterSheet.Inventory?.characterBodyTintRaw,
                        characterSheet.Inventory?.characterBodyTintRawHasValue,
                        characterSheet.Inventory?.characterHairTintsRaw,
                        characterSheet.Inventory?.characterHairTintsRawHasValue, globalGameData, inventoryDb, worldStateChanges);

                    // Face decals come from the save only when the raw array is present and its
                    // flag is true. Otherwise the global defaults are used.
                    var characterFaceDecals =
                        GetCharacterFaceDecalsOrDefaults(characterSheet.Inventory?.characterFaceDecalsRaw,
                            characterSheet.Inventory?.characterFaceDecalsRawHasValue,
                            globalGameData);
                    CharacterAppearanceHelper.SetCharacterFaceDecals(unitHandle, characterFaceDecals, inventoryDb, worldStateChanges);
                    // Stores the reset-appearance snapshot, or null, so
                    // RestoreAppearanceInPrologue can replay it later and then clear it.
                    inventoryDb.SetResetCharacterAppearance(unitHandle, characterSheet.Inventory?.resetCharacterAppearance);

                    // A null owned-cosmetic list is replaced with an empty array, so ownership is
                    // always set, possibly to nothing.
                    CosmeticsHelper.SetCosmeticsOwned(unitHandle, characterSheet.cosmeticItemIds ?? Array.Empty<string>(), inventoryDb, assetLibrary, worldStateChanges);

                    ClassCosmeticItems[] attachedCosmeticItemsPerClass = characterSheet.Inventory?.attachedCosmeticItemsPerClass ?? Array.Empty<ClassCosmeticItems>();
                    // Attached cosmetics combine the cross-class buffer built above with the
                    // per-class attachments from the inventory.
                    CosmeticsHelper.SetCosmeticsAttached(unitHandle, attachedCosmeticItemBuffer, attachedCosmeticItemsPerClass, inventoryDb, assetLibrary, worldStateChanges);

                    TrinketItem[] unlockedTrinkets = characterSheet.Inventory?.unlockedTrinkets ?? Array.Empty<TrinketItem>();
                    // This pooled list of (class, trinket) pairs stays in use until the end of the
                    // enclosing using block. It feeds InitializeEquippedTrinkets below.
                    using var pairPoolObject = GenericPools.GetList<(string classGuid, string trinketGuid)>(out List<(string classGuid, string trinketGuid)> pairBufferList);
                    // One guid slot per unlocked trinket, at the same index as in the saved array.
                    string[] unlockedTrinketGuids = new string[unlockedTrinkets.Length];

                    // Pairs are built class by class. For example, with two classes A and B, where
                    // trinket T is equipped for B only, the list gets just (B, T). The inner loop
                    // writes every trinket's guid into unlockedTrinketGuids on each class pass.
                    foreach (CharacterClassData characterClassData in globalGameData.AllCharacterClassData)
                    {
                        string classGuid = characterClassData.Guid;
                        for (int i = 0; i < unlockedTrinkets.Length; ++i)
                        {
                            var unlockedTrinket = unlockedTrinkets[i];
                            string unlockedTrinketGuid = unlockedTrinket.GetTrinketGuid();
                            unlockedTrinketGuids[i] = unlockedTrinketGuid;
                            if (unlockedTrinket.GetIsEquipped(classGuid))
                            {
                                pairBufferList.Add((classGuid, unlockedTrinketGuid));
                            }
                        }
                    }

                    // The dailies backup array and its flag default to empty and false when the
                    // inventory is missing.
                    TrinketItem[] unlockedTrinketsDailiesBackup = characterSheet.Inventory?.unlockedTrinketsDailiesBackup ?? Array.Empty<TrinketItem>();
                    bool trinketsDailiesBackupIsSet = characterSheet.Inventory?.trinketsDailiesBackupIsSet ?? false;

                    // Favorites are set first, then the unlocked set, then the equipped pairs from
                    // the buffer, then the dailies backup.
                    TrinketsHelper.SetTrinketsFavorited(unitHandle, characterSheet.Inventory?.favoriteTrinketDataIds ?? Array.Empty<string>(), worldState, assetLibrary, worldStateChanges);
                    TrinketsHelper.SetTrinketsUnlocked(unitHandle, unlockedTrinketGuids, worldEngine, worldState, assetLibrary, worldStateChanges);
                    TrinketsHelper.InitializeEquippedTrinkets(unitHandle, pairBufferList, worldEngine, worldState, assetLibrary, worldStateChanges);
                    TrinketsHelper.SetTrinketsDailiesBackup(unitHandle, unlockedTrinketsDailiesBackup, trinketsDailiesBackupIsSet, worldState);
                    // Unblocks quest updates. From here on, the steps run gameplay logic that can
                    // react to the loaded state, so it must not be moved above the raw-data loads.
                    worldEngine.SetQuestUpdatesBlocked(unitHandle, false);

                    // Set save hashes
                    PlayerSaveHashes playerSaveHashes = PlayerSaveHashes.CreateAndInitialize(unitHandle, worldState, assetLibrary);
                    // The save hashes are built from the now-loaded state and the
                    // modified-components marker is cleared. The save-enable change is then queued
                    // without logging, so the raw load itself is not reported as something to
                    // save.
                    playerSaveHashes.ClearSaveHashes(saveComponentsModified);
                    // Everything queued after this change comes from the processing steps below,
                    // not from the raw save data.
                    var worldStateChangeSaveEnable = new WorldStateChangePlayerSaveEnable(playerSaveHashes);
                    worldStateChanges.Add(worldStateChangeSaveEnable, logChange: false);

                    // IMPORTANT!  All data needed for hub player record state should be loaded before this call, as it may kick off hub game state.
                    // Most, if not all, initial game state dependencies on player records will happen here.
                    // Note that these calls use world state changes for game state features that will write to the player record db, 
                    // so that client and server can write player record db updates in a consistent sequence.
                    SeasonHelper.LoadPremiumPassesOwned(unitHandle, playerDataWrapper.battlePassItemIds ?? Array.Empty<string>(), seasonDb, worldStateChanges);

                    // When the run-counter check passes, two records are always updated, plus
                    // exactly one of the ranked and non-ranked records.
                    if (PlayerRecordHelper.ShouldIncrementRunCounterPlayerRecords(worldGenerationDBRo, globalGameData))
                    {
                        // Each update is applied through the change list with world-state logging
                        // on.
                        PlayerRecordHelper.UpdatePlayerRecord(
                            unitHandle,
                            "vMDOs8WN",
                            worldEngine,
                            worldState,
                            assetLibrary,
                            worldStateChanges,
                            logWorldState: true);

                        // This second record is updated unconditionally within the run-counter
                        // branch.
                        PlayerRecordHelper.UpdatePlayerRecord(
                            unitHandle,
                            "Y8r5Emo0",
                            worldEngine,
                            worldState,
                            assetLibrary,
                            worldStateChanges,
                            logWorldState: true);

                        // The ranked flag comes from world generation and chooses which one of the
                        // two remaining records is updated.
                        if (worldGenerationDBRo.GetIsRankedRun())
                        {
                            PlayerRecordHelper.UpdatePlayerRecord(
                                unitHandle,
                                "3uwygweF",
                                worldEngine,
                                worldState,
                                assetLibrary,
                                worldStateChanges,
                                logWorldState: true);
                        }
                        else
                        {
                            PlayerRecordHelper.UpdatePlayerRecord(
                                unitHandle,
                                "pKdA61K0",
                                worldEngine,
                                worldState,
                                assetLibrary,
                                worldStateChanges,
                                logWorldState: true);
                        }
                    }

                    // Player Records waiting for initial state that requires server authority.
                    foreach (PendingPlayerRecord pendingPlayerRecord in characterSheet.pendingPlayerRecords)
                    {
                        // The operation name is upper-cased, so "update" and "Update" both match.
                        // Any operation other than UPDATE or RESET is silently ignored.
                        switch (pendingPlayerRecord.operation.ToUpper())
                        {
                            case "UPDATE":
                                // UPDATE passes the record guid straight through, with no asset
                                // lookup here.
                                PlayerRecordHelper.UpdatePlayerRecord(
                                    unitHandle,
                                    pendingPlayerRecord.playerRecordGuid,
                                    worldEngine,
                                    worldState,
                                    assetLibrary,
                                    worldStateChanges,
                                    logWorldState: true);
                                break;

                            case "RESET":
                                {
                                    // RESET needs the record's variable data asset. If the guid
                                    // resolves to nothing, the record is skipped without any
                                    // message.
                                    if (assetLibrary.TryGetData(pendingPlayerRecord.playerRecordGuid, out PlayerRecordVariableData playerRecordVariableData))
                                    {
                                        PlayerRecordHelper.ResetPlayerRecord(unitHandle, playerRecordVariableData, worldEngine, worldState, assetLibrary, worldStateChanges);
                                    }
                                }
                                break;
                        }
                    }
                    // Runs after the pending records, using the patch version loaded from the
                    // character sheet's records, to bring older records up to the current patch.
                    PlayerRecordHelper.PatchPlayerRecord(unitHandle, playerRecordDb.GetPatchVersion(unitHandle), worldEngine, worldState, assetLibrary, worldStateChanges);

                    // All saved equipment is removed here when outside a run (hub or prologue). The
                    // prologue block below re-adds default gear afterwards, so the order of these
                    // two steps must not be swapped.
                    if (WorldGenerationHelper.IsCurrentWorldHub(worldGenerationDBRo) || worldGenerationDBRo.GetStageGuid() == "r3xJS9yy")
                    {
                        // Outside a run, all equipment is stripped, including any equipped items.
                        // This removal runs before the default-equipment block below.
                        RemoveAllEquipmentFromInventoryIfOutsideRun(unitHandle, worldEngine, worldState, assetLibrary, worldStateChanges);
                    }

                    // Manual state initialization, before "processing"
                    int maxHealth = UnitCombatDBHelper.GetUnitMaxHealth(unitHandle, unitCombatDb);
                    // Sets the stat that LoadCharacterClass reads as current health to the
                    // computed max health, so a loaded unit starts at full health.
                    StatHelper.ModifyStatAbsolute(unitHandle, "nJj1wHLS", maxHealth, GameplayChangeContext.Initialization, worldEngine, worldState, assetLibrary, worldStateChanges);
                    // The stat "A3xbQ1as" is reset to 0 on every load, and mana is then filled to
                    // max.
                    StatHelper.ModifyStatAbsolute(unitHandle, "A3xbQ1as", 0, GameplayChangeContext.Initialization, worldEngine, worldState, assetLibrary, worldStateChanges);
                    WorldEngineHelper.SetManaToMax(unitHandle, GameplayChangeContext.Initialization, unitCombatDb, unitResourceDb, worldStateChanges);

                    // Need to check all status effects because persistent ones could be the result of player records
                    StatusEffectHelper.ApplyAllStatusEffectStacksForAllPlayerRecords(unitHandle, worldEngine, worldState, assetLibrary, worldStateChanges);

                    // This check uses the same stage guid as the equipment-removal condition
                    // above.
                    if (worldGenerationDBRo.GetStageGuid() == "r3xJS9yy")
                    {
                        // We want the player to have default equipment in the prologue in all cases, including character sheet resets.
                        using var restoreEquipmentPoolObject = GenericPools.GetDictionary(out Dictionary<EquipmentType, int> restoreEquipmentCounts);
                        // Default equipment is recreated at item level 1 with empty rolls and
                        // dynamic stats, instead of being copied from the save.
                        foreach (EquipmentData defaultEquipment in globalGameData.GetDefaultEquipment())
                        {
                            Equipment prologueEquipment = new Equipment(defaultEquipment.Guid, itemLevel: 1, new EquipmentRolls(), new EquipmentDynamicStats());
                            // Gives each item the next paperdoll index within its equipment type,
                            // starting at 0. For example, two default items of one type get
                            // indices 0 and 1, and a third type's first item gets 0.
                            int numEquipmentOfType = restoreEquipmentCounts.TryGetValue(defaultEquipment.EquipmentType, out var num) ? num + 1 : 0;
                            // Goes through the same path as saved items, so a default item is
                            // placed exactly like a loaded one.
                            LoadInventoryItem(
                                unitHandle,
                                new InventoryItem()
                                {
                                    location = new InventoryLocation(InventoryLocationType.Paperdoll, numEquipmentOfType),
                                    stackCount = 1,
                                    equipmentWrapper = new EquipmentWrapper
                                    {
                                        equipments = new[]
                                        {
                                            prologueEquipment,
                                        }
                                    },
                                },
                                worldEngine,
                                worldState,
                                assetLibrary,
                                worldStateChanges);

                            // Stores the index just used, so the next item of this type gets that
                            // index plus one.
                            restoreEquipmentCounts[defaultEquipment.EquipmentType] = numEquipmentOfType;
                        }
                    }

                    // The functional stat read here is added to the unit's extra lives, after all
                    // stats, trinkets and status effects are in place.
                    int pointCost = unitCombatDb.GetFunctionalStat(unitHandle, "AQUQofPh");
                    unitCombatDb.AddUnitExtraLives(unitHandle, pointCost);

                    // Life points are set to the party-wide total, not just this unit's share. The
                    // unlogged change broadcasts the new value.
                    int extraLives = unitCombatDb.GetPartyExtraLives();
                    Log.Info(LogGroups.Gameplay, $"Setting life points to {extraLives}");
                    unitCombatDb.SetLifePoints(extraLives);
                    worldStateChanges.Add(new WorldStateChangeLifePointsUpdated(extraLives), logChange: false);

                    // Health, energy and shield stats are gathered for the character-sheet-loaded
                    // change below.
                    HpEnergyShield hpEnergyShieldStats = UnitCombatDBHelper.GetHpEnergyShieldStats(unitHandle, unitCombatDb);

                    // Season level and XP are read as functional stats and sent with the XP
                    // required for level-up from the balance data.
                    int currentSeasonLevel = unitCombatDb.GetFunctionalStat(unitHandle, "RPXu6D7I");
                    int currentSeasonXp = unitCombatDb.GetFunctionalStat(unitHandle, "ggntvzpF");
                    var xpRequiredForLevelUp = globalGameData.GetPlayerLevelBalanceData().GetXpRequiredForLevelUp();
                    // Queued after the health, extra-life and status-effect setup, so the values
                    // it carries reflect the loaded state.
                    worldStateChanges.Add(new WorldStateChangeCharacterSheetLoaded(unitHandle, currentSeasonLevel, xpRequiredForLevelUp, currentSeasonXp, hpEnergyShieldStats), logChange: false);

                    // Claims any unclaimed season rewards once stats and the season data are
                    // loaded.
                    SeasonHelper.ClaimUnclaimedSeasonRewards(unitHandle, worldEngine, worldState, assetLibrary, worldStateChanges);

                    // In the hub, quests flagged as run-only are failed, since no run is in
                    // progress.
                    if (WorldGenerationHelper.IsCurrentWorldHub(worldGenerationDBRo))
                    {
                        QuestHelper.FailAllRunOnlyQuests(unitHandle, worldEngine, worldState, assetLibrary, worldStateChanges);
                    }

                    // Whether to move, and where, is decided inside WorldGenerationHelper from the
                    // loaded state.
                    if (WorldGenerationHelper.ShouldMoveToNarrativeStage(unitHandle, worldEngine, worldState, assetLibrary))
                    {
                        // Move to either onboarding (narrative) or tutorial.
                        WorldGenerationHelper.MoveToNarrativeStage(unitHandle, worldEngine, worldState, assetLibrary, worldStateChanges);
                    }

                    // Uses the stage guid from world generation, which the narrative move just
                    // above may have acted on.
                    PlayerRecordHelper.UpdateStageEntryPlayerRecords(unitHandle, worldGenerationDBRo.GetStageGuid(), worldEngine, worldState, assetLibrary, worldStateChanges);

                    // Sets up per-player interactable state and collision now that the player's
                    // records and quests are loaded.
                    LoadInteractableInstanceStateForPlayer(unitHandle, worldEngine, worldState, assetLibrary);

                    // IMPORTANT!  We could be doing this here to go into a new state, so we need to ensure all our initialization state related to quests is in a valid state.
                    QuestHelper.ClearRepeatableQuestsStartedInCurrentRun(unitHandle, questDb, worldStateChanges);
                    // Transient quest progress and the run's repeatable-quest starts are cleared
                    // before progress is re-evaluated, so stale values are not carried into the
                    // update.
                    QuestHelper.ClearIncompleteQuestProgressAllTransientLifetimes(unitHandle, worldEngine, worldState, assetLibrary, worldStateChanges);
                    // Progress is recomputed from the freshly cleared state.
                    QuestHelper.UpdateQuestProgress(unitHandle, questDb, worldEngine, worldState, worldStateChanges, assetLibrary);
                    // The chunk-choice unlock takes no unit handle and works on world state alone.
                    WorldGenerationHelper.UnlockChunkChoiceInteractablesIfNecessary(worldEngine, worldState, assetLibrary, worldStateChanges);
                    // Uses the rolled events loaded earlier when they exist, otherwise rolls new
                    // ones.
                    DialogueHelper.RollOrRestoreRolledDialogueEvents(unitHandle, worldEngine, worldState, assetLibrary, worldStateChanges);

                    // Flags the unit's quest changes for later evaluation.
                    worldState.GetQuestDB().SetShouldEvalQuestChanges(unitHandle);

                    if (!WorldGenerationHelper.IsCurrentWorldHub(worldGenerationDBRo))
                    {
                        // Team difficulty scaling is updated only outside the hub.
                        DifficultyHelper.UpdateTeamDifficultyLevelScaling(unitHandle, worldEngine, worldState, assetLibrary, worldStateChanges);
                    }

                    // Both restores are called unconditionally. The class restore uses the class
                    // id saved for daily-challenge restoration in LoadCharacterClass.
                    DailyChallengeHelper.RestoreCharacterClassAfterDailyChallengeIfNecessary(unitHandle, worldEngine, worldState, worldStateChanges);
                    DailyChallengeHelper.RestoreTrinketsAfterDailyChallengeIfNecessary(unitHandle, worldEngine, worldState, assetLibrary, worldStateChanges);

                    // The vault reacts to the stage change without a unit handle.
                    CosmeticVaultHelper.HandleStageChanged(worldEngine, worldState, assetLibrary, worldStateChanges);

                    // Mutators, both continuous and one-time, are applied to the unit only when
                    // the run is not a daily challenge.
                    if (!worldGenerationDBRo.GetIsDailyChallenge())
                    {
                        WorldGenerationHelper.ApplyAllMutatorsToUnit(unitHandle, assetLibrary, worldEngine, worldState, worldStateChanges);
                        WorldGenerationHelper.ApplyAllOneTimeMutatorEffectsToPlayerUnit(unitHandle, worldEngine, worldState, assetLibrary, worldStateChanges);
                    }

                    // This should be one of the last things that we do after initial load, because it evaluates quests endlessly until the first quest begins.
                    QuestHelper.StartInitialQuestIfNecessary(unitHandle, worldEngine, worldState, assetLibrary, worldStateChanges);
                }
            }
        }

        /// <summary>
        /// Identity values are only written when non-empty. A blank or null display name leaves the
        /// existing name in place. The player and character ids are written together, only when
        /// both are non-empty.
        /// </summary>
        private static void LoadCharacterIdentifier(
            EntityHandle unitHandle,
            string playerId,
            string characterId,
            string displayName,
            WorldState worldState)
        {
            // The asserts report invalid input, but execution continues. The emptiness checks
            // below are what actually guard the writes.
            Log.Assert(LogGroups.Gameplay, unitHandle.IsValid, "Expected unitHandle to be valid");
            Log.Assert(LogGroups.Gameplay, !string.IsNullOrWhiteSpace(playerId), "Expected playerId to be valid");
            Log.Assert(LogGroups.Gameplay, !string.IsNullOrWhiteSpace(characterId), "Expected characterId to be valid");
            Log.Assert(LogGroups.Gameplay, !string.IsNullOrWhiteSpace(displayName), "Expected displayName to be valid");

            UnitCombatDB unitCombatDB = worldState.GetUnitCombatDB();
            // IsNullOrEmpty lets a whitespace-only name through, even though the assert above
            // checks for whitespace.
            if (!string.IsNullOrEmpty(displayName))
                unitCombatDB.SetDisplayName(unitHandle, displayName);

            // The ids are written as a pair, so one can never be set without the other.
            if (!string.IsNullOrEmpty(playerId) && !string.IsNullOrEmpty(characterId))
                unitCombatDB.SetPlayerIdCharacterId(unitHandle, playerId, characterId);
        }

        /// <summary>
        /// Resolves the class asset, registers the unit in the class database if needed, stores the
        /// class and its daily-challenge restoration id, runs class setup, then queues a class-set
        /// change with current and max health.
        /// </summary>
        private static void LoadCharacterClass(
            EntityHandle unitHandle,
            string characterClassDataId,
            string characterClassForDailyChallengeRestoration,
            WorldEngine worldEngine,
            WorldState worldState,
            AssetLibrary assetLibrary,
            WorldStateChanges worldStateChanges)
        {
            CharacterClassDB characterClassDB = worldState.GetCharacterClassDB();
            UnitCombatDB.IReadonly unitCombatDBRo = worldState.GetUnitCombatDBRo();

            Log.Assert(LogGroups.Gameplay, unitHandle.IsValid, "Expected unitHandle to be valid");
            Log.Assert(LogGroups.Gameplay, !string.IsNullOrWhiteSpace(characterClassDataId), "Expected setCharacterClassDataId to be valid");

            // An unknown class id returns here. The class, restoration id and setup are all left
            // untouched, and no class-set change is queued.
            if (!assetLibrary.TryGetData(characterClassDataId, out CharacterClassData characterClassData))
            {
                return;
            }

            // Registers the unit only on first use, so a reload does not register it twice.
            if (!characterClassDB.GetHasEntity(unitHandle))
            {
                characterClassDB.RegisterEntity(unitHandle);
            }

            // The restoration id is stored as given, even when it is null.
            characterClassDB.SetCharacterClass(unitHandle, characterClassData);
            characterClassDB.SetCharacterClassForDailyChallengeRestoration(unitHandle, characterClassForDailyChallengeRestoration);
            // Setup runs after the class is stored, since it reads the class back from the
            // database.
            CharacterClassDBHelper.SetupUnitFromCharacterClass(unitHandle, worldEngine, worldState, assetLibrary, worldStateChanges);

            // Health values are read after setup, so the queued change reflects the new class.
            int maxHealth = UnitCombatDBHelper.GetUnitMaxHealth(unitHandle, unitCombatDBRo);
            int currentHealth = unitCombatDBRo.GetFunctionalStat(unitHandle, "nJj1wHLS");

            // Queued without logging. It carries the class data together with the current and max
            // health.
            worldStateChanges.Add(new WorldStateChangeCharacterClassSet(unitHandle, characterClassData, currentHealth, maxHealth), logChange: false);
        }

        /// <summary>
        /// Resolves an item's type, data id and level from the saved entry, extracts equipment
        /// rolls when present, then hands off to the InventoryDBHelper loader for that type.
        /// Temporary run items and untyped entries are dropped.
        /// </summary>
        private static void LoadInventoryItem(
            EntityHandle ownerUnitHandle,
            InventoryItem inventoryItem,
            WorldEngine worldEngine,
            WorldState worldState,
            AssetLibrary assetLibrary,
            WorldStateChanges worldStateChanges)
        {
            Log.Assert(LogGroups.Gameplay, ownerUnitHandle.IsValid, "Expected ownerUnitHandle to be valid");
            // A non-positive stack count only raises an assert. The item is still loaded with that
            // count.
            Log.Assert(LogGroups.Gameplay, inventoryItem.stackCount > 0, "Expected inventoryItem.stackCount to be valid");

            InventoryLocation itemLocation = inventoryItem.location;
            int itemStackCount = inventoryItem.stackCount;
            EntityType itemType = inventoryItem.GetEntityType();
            string itemDataId = inventoryItem.GetDataId();
            int itemLevel = inventoryItem.GetItemLevel();

            // Only plain items are checked. If the data lookup fails, the item is not treated as
            // temporary and still loads.
            if (itemType == EntityType.PlainItem
                && assetLibrary.TryGetData(itemDataId, out PlainItemData plainItemData, false)
                && plainItemData != null
                && plainItemData.IsTemporaryRunItem)
            {
                // Temporary run items are not loaded.
                return;
            }

            // Fresh, empty rolls and stats. Every type except equipment with a non-empty wrapper
            // loads with these empty values.
            EquipmentRolls equipmentRolls = new EquipmentRolls();
            EquipmentDynamicStats equipmentDynamicStats = new EquipmentDynamicStats();

            // The first switch only prepares equipment data, or warns about an untyped entry. The
            // second switch does the actual load.
            switch (itemType)
            {
                // An untyped entry is only warned about here. The second switch has no None case,
                // so nothing is loaded for it.
                case EntityType.None:
                    Log.Warning(LogGroups.Networking, $"LoadInventoryItem: Unknown item type at location {itemLocation}.  Item won't be loaded.");
                    break;

                case EntityType.Equipment:
                    // A null wrapper logs an error, but the equipment still loads below with empty
                    // rolls.
                    if (inventoryItem.equipmentWrapper == null)
                    {
                        Log.Error(LogGroups.Engine, $"Equipment wrapper is null for {ownerUnitHandle}");
                    }
                    else
                    {
                        // Only the first equipment in the wrapper is read. Any further entries are
                        // ignored.
                        Log.Assert(LogGroups.Engine, !inventoryItem.equipmentWrapper.IsEmpty(), ownerUnitHandle.ToString());
                        if (!inventoryItem.equipmentWrapper.IsEmpty())
                        {
                            // Rolls are copied into the local objects. Dynamic stats are copied
                            // only when present, otherwise they stay empty.
                            inventoryItem.equipmentWrapper.equipments[0].rolls.CopyTo(equipmentRolls);
                            inventoryItem.equipmentWrapper.equipments[0].dynamicStats?.CopyTo(equipmentDynamicStats);
                        }
                    }

                    break;
            }

            // Types without a case here, including None, are not loaded and get no further
            // message.
            switch (itemType)
            {
                case EntityType.Equipment:
                    InventoryDBHelper.LoadEquipment(ownerUnitHandle, itemDataId, itemLevel, equipmentRolls, equipmentDynamicStats, itemLocation, worldEngine, worldState, assetLibrary, worldStateChanges);
                    break;

                // Plain items and both loot-pack types keep their stack count. Quest-reward loot
                // packs also keep their item level.
                case EntityType.PlainItem:
                    InventoryDBHelper.LoadPlainItem(ownerUnitHandle, itemDataId, itemLocation, itemStackCount, worldEngine, worldState, assetLibrary, worldStateChanges);
                    break;

                case EntityType.QuestRewardLootPack:
                    InventoryDBHelper.LoadQuestRewardLootPack(ownerUnitHandle, itemDataId, itemLocation, itemStackCount, itemLevel, worldEngine, worldState, assetLibrary, worldStateChanges);
                    break;

                case EntityType.PlayerRecordLootPack:
                    InventoryDBHelper.LoadPlayerRecordLootPack(ownerUnitHandle, itemDataId, itemLocation, itemStackCount, worldEngine, worldState, assetLibrary, worldStateChanges);
                    break;
            }
        }

        /// <summary>
        /// Adds one loot table id to the unit's first-time-loot set, after asserting that the
        /// handle and id are valid.
        /// </summary>
        private static void LoadFirstTimeLoot(
            EntityHandle unitHandle,
            string lootTableDataId,
            WorldState worldState)
        {
            UnitCombatDB unitCombatDB = worldState.GetUnitCombatDB();

            Log.Assert(LogGroups.Gameplay, unitHandle.IsValid, "Expected unitHandle to be valid");
            Log.Assert(LogGroups.Gameplay, !string.IsNullOrWhiteSpace(lootTableDataId), "Expected lootTableDataId to be valid");

            unitCombatDB.AddFirstTimeLoot(unitHandle, lootTableDataId);
        }

        /// <summary>
        /// Rebuilds the result list from scratch: it is cleared, the saved cross-class attachments
        /// are added, and then each new default cosmetic id that is an emote and not already
        /// present is attached. Non-emote defaults are never added here.
        /// </summary>
        public static void GetAllClassCosmeticItems(
            CharacterSheetWrapper characterSheetWrapper,
            AssetLibrary assetLibrary,
            List<CosmeticItem> result)
        {
            GlobalGameData globalGameData = assetLibrary.GetOrLoadGlobalGameData();

            // A missing inventory yields no saved attachments, so the list then holds only new
            // default emotes.
            CosmeticItem[] attachedCosmeticItemsCrossClass = characterSheetWrapper.Inventory?.attachedCosmeticItemsAllClasses ?? Array.Empty<CosmeticItem>();
            // The result list is cleared first, so its previous contents never leak into the
            // output.
            result.Clear();
            result.AddRange(attachedCosmeticItemsCrossClass);

            if (characterSheetWrapper.newDefaultCosmeticItemIds.Length != 0)
            {
                foreach (string cosmeticId in characterSheetWrapper.newDefaultCosmeticItemIds)
                {
                    // If we don't already have a cosmetic for this ID, add it.
                    if (!result.Exists(x => x.cosmeticGuid == cosmeticId) &&
                        assetLibrary.TryGetData(cosmeticId, out CosmeticData cosmeticData, false) &&
                        cosmeticData.CosmeticSlotType.IsEmoteSlot())
                    {
                        // The assert documents that emote slots must not be saved per class. It
                        // only logs if that rule is broken.
                        Log.Assert(LogGroups.Gameplay, !cosmeticData.CosmeticSlotType.IsSavedPerClass(), "Every cosmetic should only have 1 candidate slot, so emotes should be cross-class");

                        // The default victory, defeat and end-turn emotes go into their matching
                        // fixed slots, even when another saved item already occupies that slot.
                        if (cosmeticId == globalGameData.GetDefaultVictoryEmote())
                        {
                            result.Add(new CosmeticItem { cosmeticGuid = cosmeticId, attachedSlot = CosmeticSlotType.EmoteVictory });
                        }
                        else if (cosmeticId == globalGameData.GetDefaultDefeatEmote())
                        {
                            result.Add(new CosmeticItem { cosmeticGuid = cosmeticId, attachedSlot = CosmeticSlotType.EmoteDefeat });
                        }
                        else if (cosmeticId == globalGameData.GetDefaultEndTurnEmote())
                        {
                            result.Add(new CosmeticItem { cosmeticGuid = cosmeticId, attachedSlot = CosmeticSlotType.EmoteEndTurn });
                        }
                        else
                        {
                            // Look for the first open emote slot.
                            foreach (CosmeticSlotType emoteSlotType in CosmeticSlotTypeHelper.GetEmoteSlots())
                            {
                                // Any other emote takes the first generic emote slot, in
                                // GetEmoteSlots order, that is not one of the three fixed slots
                                // and not already used.
                                if (emoteSlotType != CosmeticSlotType.EmoteVictory &&
                                    emoteSlotType != CosmeticSlotType.EmoteDefeat &&
                                    emoteSlotType != CosmeticSlotType.EmoteEndTurn &&
                                    !result.Exists(x => x.attachedSlot == emoteSlotType))
                                {
                                    result.Add(new CosmeticItem { cosmeticGuid = cosmeticId, attachedSlot = emoteSlotType });
                                    // One slot per emote. If every generic slot is taken, the
                                    // emote is not attached.
                                    break;
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns a new list each call. Saved decals are used only when the array is non-null and
        /// its flag is explicitly true. Otherwise the global defaults are converted.
        /// </summary>
        public static IReadOnlyList<CharacterFaceDecalPlacement> GetCharacterFaceDecalsOrDefaults(
            CharacterFaceDecalRaw[] characterFaceDecalsRaw,
            bool? characterFaceDecalsRawHasValue,
            GlobalGameData globalGameData)
        {
            // A null flag, a false flag or a null array all select the defaults. A true flag with
            // an empty array yields an empty list, not the defaults.
            if (characterFaceDecalsRaw != null && characterFaceDecalsRawHasValue.HasValue && characterFaceDecalsRawHasValue.Value)
            {
                // Capacity is sized to the saved array, so the list is filled without resizing.
                var characterFaceDecals = new List<CharacterFaceDecalPlacement>(characterFaceDecalsRaw.Length);
                foreach (CharacterFaceDecalRaw characterFaceDecalRaw in characterFaceDecalsRaw)
                {
                    characterFaceDecals.Add(CharacterFaceDecalPlacement.FromCharacterFaceDecalRaw(characterFaceDecalRaw));
                }
                return characterFaceDecals;
            }
            else
            {
                // The defaults are converted from data objects into placements, in the order
                // GlobalGameData returns them.
                var defaultCharacterFaceDecalDatas = globalGameData.GetDefaultCharacterFaceDecals();
                var characterFaceDecals = new List<CharacterFaceDecalPlacement>(defaultCharacterFaceDecalDatas.Count);
                foreach (CharacterFaceDecalData characterFaceDecalPlacement in defaultCharacterFaceDecalDatas)
                {
                    characterFaceDecals.Add(CharacterFaceDecalPlacement.FromCharacterFaceDecalData(characterFaceDecalPlacement));
                }
                return characterFaceDecals;
            }
        }

        /// <summary>
        /// Applies the body tint and the hair tints. Each uses the saved value only when the raw
        /// data is present and its flag is true, and falls back to the global defaults otherwise.
        /// </summary>
        public static void LoadBodyAndHairTints(
            EntityHandle unitHandle,
            FixColor3Raw characterBodyTintRaw,
            bool? characterBodyTintRawHasValue,
            FixColor3Raw[] characterHairTintsRaw,
            bool? characterHairTintsRawHasValue,
            GlobalGameData globalGameData,
            InventoryDB inventoryDb,
            WorldStateChanges worldStateChanges)
        {
            // A null flag is treated as false, so a save without the flag uses the default body
            // tint.
            FixColor3 characterBodyTint = characterBodyTintRaw != null &&
                            characterBodyTintRawHasValue.HasValue &&
                            characterBodyTintRawHasValue.Value
                ? FixColor3.FromFixColor3Raw(characterBodyTintRaw)
                : globalGameData.GetDefaultCharacterBodyTint();
            CharacterAppearanceHelper.SetCharacterBodyTint(unitHandle, characterBodyTint, inventoryDb, worldStateChanges);

            // Starts from the two default hair tints, primary and secondary, in that order.
            var characterHairTints = new List<FixColor3>()
            {
                globalGameData.GetDefaultCharacterPrimaryHairTint(),
                globalGameData.GetDefaultCharacterSecondaryHairTint(),
            };
            // Saved tints replace the defaults entirely, however many there are. A true flag with
            // an empty array leaves the unit with no hair tints.
            if (characterHairTintsRaw != null && characterHairTintsRawHasValue.HasValue && characterHairTintsRawHasValue.Value)
            {
                characterHairTints.Clear();
                foreach (FixColor3Raw fixColor3Raw in characterHairTintsRaw)
                {
                    characterHairTints.Add(FixColor3.FromFixColor3Raw(fixColor3Raw));
                }
            }
            CharacterAppearanceHelper.SetCharacterHairTints(unitHandle, characterHairTints, inventoryDb, worldStateChanges);
        }

        /// <summary>
        /// Decodes each saved record set according to its data type and loads it into the
        /// player-record database. Set types other than Bool, Byte and Integer are skipped.
        /// </summary>
        private static void LoadPlayerRecordVariableSets(EntityHandle unitHandle, RecordVariableSet[] variableSets, WorldState worldState)
        {
            Log.Assert(LogGroups.Gameplay, unitHandle.IsValid, $"Expected unitHandle to be valid. {unitHandle}");

            PlayerRecordDBV2 playerRecordDb = worldState.GetPlayerRecordDB();
            // Sets load one by one. A set loaded later with the same id replaces or merges over an
            // earlier one, according to the database's own load rules.
            foreach (RecordVariableSet variableSet in variableSets)
            {
                // Each set is wrapped separately, so one corrupt set logs an error and the
                // remaining sets still load.
                try
                {
                    switch (variableSet.setDataType)
                    {
                        case PlayerRecordVariableDataType.Bool:
                            playerRecordDb.LoadBoolVariableSet(unitHandle, new PlayerRecordBoolVariableSet(variableSet.setId, variableSet.base64EncodedData));
                            break;

                        case PlayerRecordVariableDataType.Byte:
                            playerRecordDb.LoadByteVariableSet(unitHandle, new PlayerRecordByteVariableSet(variableSet.setId, variableSet.base64EncodedData));
                            break;

                        case PlayerRecordVariableDataType.Integer:
                            playerRecordDb.LoadIntegerVariableSet(unitHandle, new PlayerRecordIntegerVariableSet(variableSet.setId, variableSet.base64EncodedData));
                            break;
                    }
                }
                catch (Exception)
                {
                    // The error includes the raw encoded data, so the failing set can be
                    // identified from the log.
                    Log.Error(LogGroups.Gameplay, $"Failed to load a portion of the player record! SetId:{variableSet.setId}-DataType:{variableSet.setDataType}-Data:{variableSet.base64EncodedData}");
                }
            }
        }

        /// <summary>
        /// Starts each saved quest whose data exists and is not deprecated, then restores its
        /// sub-objective progress. Quests with missing or deprecated data are dropped entirely,
        /// progress included.
        /// </summary>
        private static void LoadQuests(EntityHandle unitHandle, Quest[] quests, WorldState worldState, AssetLibrary assetLibrary)
        {
            foreach (Quest quest in quests)
            {
                // Deprecated or unknown quests are not started, and their progress is never
                // applied.
                if (assetLibrary.TryGetData(quest.dataId, out QuestData questData) && !questData.Deprecated)
                {
                    // Started before progress is applied, because LoadQuestProgress needs an
                    // existing quest state.
                    LoadQuestStarted(unitHandle, quest.dataId, worldState);

                    foreach (Networking.QuestSubObjectiveProgress subObjectiveProgress in quest.subObjectiveProgress)
                    {
                        LoadQuestProgress(unitHandle, quest.dataId, subObjectiveProgress.subObjectiveId, subObjectiveProgress.progress, worldState);
                    }
                }
            }
        }

        /// <summary>
        /// Keeps a pending reward only if its cosmetic asset still exists. The looked-up data
        /// itself is not used further.
        /// </summary>
        private static void LoadPendingQuestRewards(EntityHandle unitHandle, Networking.PendingQuestReward[] pendingRewards, QuestDB questDb, AssetLibrary assetLibrary)
        {
            foreach (Networking.PendingQuestReward pendingReward in pendingRewards)
            {
                // Rewards whose cosmetic guid no longer resolves are dropped, along with their
                // grant-failure count.
                if (assetLibrary.TryGetData(pendingReward.cosmeticDataGuid, out CosmeticData cosmeticData))
                {
                    questDb.AddPendingQuestReward(unitHandle, pendingReward.questDataGuid, pendingReward.cosmeticDataGuid, pendingReward.numGrantFailures);
                }
            }
        }

        /// <summary>
        /// Tracks a saved quest only if its data exists, is not deprecated, and QuestHelper allows
        /// tracking. It runs after LoadQuests so that check sees the started quests.
        /// </summary>
        private static void LoadTrackedQuests(
            EntityHandle unitHandle,
            string[] trackedQuests,
            QuestDB questDb,
            WorldEngine.IReadonly worldEngineRo,
            WorldState.IReadonly worldStateRo,
            AssetLibrary assetLibrary)
        {
            foreach (string trackedQuest in trackedQuests)
            {
                if (assetLibrary.TryGetData(trackedQuest, out QuestData questData)
                    && !questData.Deprecated
                    && QuestHelper.CanQuestBeTracked(unitHandle, questData, worldEngineRo, worldStateRo, assetLibrary))
                {
                    // The quest type is passed along with the guid, so the quest is tracked under
                    // its type.
                    questDb.AddTrackedQuest(unitHandle, trackedQuest, questData.QuestType);
                }
            }
        }

        /// <summary>
        /// Marks saved dirty quests again, dropping any that are unknown or deprecated.
        /// </summary>
        private static void LoadDirtyQuests(EntityHandle unitHandle, string[] dirtyQuests, QuestDB questDb, AssetLibrary assetLibrary)
        {
            foreach (string dirtyQuest in dirtyQuests)
            {
                if (assetLibrary.TryGetData(dirtyQuest, out QuestData questData) && !questData.Deprecated)
                {
                    questDb.SetQuestIsDirty(unitHandle, dirtyQuest);
                }
            }
        }

        /// <summary>
        /// Starts the quest only when it is not already active. A duplicate entry logs a warning
        /// and keeps the existing state.
        /// </summary>
        private static void LoadQuestStarted(
            EntityHandle unitHandle,
            string questDataGuid,
            WorldState worldState)
        {
            Log.Assert(LogGroups.Gameplay, unitHandle.IsValid, "Expected unitHandle to be valid");
            Log.Assert(LogGroups.Gameplay, !string.IsNullOrWhiteSpace(questDataGuid), "Expected questDataGuid to be valid");

            QuestDB questDB = worldState.GetQuestDB();

            // Repeated guids in the save do not restart a quest or reset its progress.
            if (!questDB.IsQuestActive(unitHandle, questDataGuid))
            {
                questDB.StartQuest(unitHandle, questDataGuid);
            }
            else
            {
                // On a duplicate, the progress loaded afterwards still applies to the existing
                // state.
                Log.Warning(LogGroups.Gameplay, "Loading a quest as started that's already been started. Quest Guid:" + questDataGuid);
            }
        }

        /// <summary>
        /// Writes one sub-objective's progress into an already-started quest state. Negative
        /// amounts only trigger the assert and are still written.
        /// </summary>
        private static void LoadQuestProgress(
            EntityHandle unitHandle,
            string questDataGuid,
            string subObjectiveId,
            int amount,
            WorldState worldState)
        {
            QuestDB questDB = worldState.GetQuestDB();

            Log.Assert(LogGroups.Gameplay, unitHandle.IsValid, "Expected unitHandle to be valid. Quest-" + questDataGuid);
            Log.Assert(LogGroups.Gameplay, !string.IsNullOrWhiteSpace(questDataGuid), "Expected questDataGuid to be valid. Quest-" + questDataGuid);
            Log.Assert(LogGroups.Gameplay, !string.IsNullOrWhiteSpace(subObjectiveId), "Expected subObjectiveId to be valid. Quest-" + questDataGuid);
            Log.Assert(LogGroups.Gameplay, amount >= 0, "Expected amount to be valid. Quest-" + questDataGuid);

            // The state exists only if LoadQuestStarted ran for this guid.
            QuestState questState = questDB.FindQuestState(unitHandle, questDataGuid);
            if (questState != null)
            {
                // The amount is set absolutely, so a duplicate entry for the same sub-objective
                // leaves the last value.
                questState.SetSubObjectiveProgress(subObjectiveId, amount);
            }
            else
            {
                // With no active state, the progress is lost and only an error is logged.
                Log.Error(LogGroups.Gameplay, "Trying to load quest progress for an inactive quest. Quest-" + questDataGuid + " SubObjective-" + subObjectiveId);
            }
        }

        /// <summary>
        /// Walks every interactable, and for those synchronized per local client, sets the player's
        /// initial interaction state and, if that state allows collision, adds collision for this
        /// unit alone.
        /// </summary>
        private static void LoadInteractableInstanceStateForPlayer(
            EntityHandle playerUnitHandle,
            WorldEngine.IReadonly worldEngineRo,
            WorldState worldState,
            AssetLibrary assetLibrary)
        {
            Log.Assert(LogGroups.Gameplay, playerUnitHandle.IsValid, "Expected playerUnitHandle to be valid");

            InteractableDB interactableDb = worldState.GetInteractableDB();
            WorldBoardDB worldBoardDb = worldState.GetWorldBoardDB();
            // An interactable missing its data or state machine logs an error and is skipped. The
            // loop continues with the rest.
            foreach (EntityHandle interactableHandle in interactableDb.GetInteractables())
            {
                string interactableDataGuid = interactableDb.GetInteractableDataGuid(interactableHandle);

                if (!assetLibrary.TryGetData(interactableDataGuid, out InteractableData interactableData))
                {
                    Log.Error(LogGroups.Gameplay, "While adding unit - Could not find the specific interactable data for " + interactableDataGuid);
                    continue;
                }

                if (!interactableData.TryGetInteractionStateMachine(out InteractionStateMachine interactionStateMachine))
                {
                    Log.Error(LogGroups.Gameplay, "While adding unit - Interaction state machine was not set on interactable data " + interactableData.DebugName);
                    continue;
                }

                // Shared-mode interactables need no per-player work. Unrecognized modes log an
                // error.
                InteractionStateMachine.SynchronizationMode synchronizationMode = interactionStateMachine.GetSynchronizationMode();
                switch (synchronizationMode)
                {
                    case InteractionStateMachine.SynchronizationMode.SharedForAllClients:
                        {
                            // Shared for all should already be set up
                            break;
                        }

                    case InteractionStateMachine.SynchronizationMode.InstancedForLocalClient:
                        {
                            // If no initial state can be determined for this player, the
                            // interactable gets no per-player state or collision.
                            if (!interactableData.TryGetInitialInteractionStateHandle(playerUnitHandle, worldEngineRo, worldState, assetLibrary, out InteractionStateHandle initialInteractionStateHandle))
                            {
                                break;
                            }

                            // The per-player state is stored before the collision check, so it is
                            // kept even when that state allows no collision.
                            interactableDb.SetPerPlayerUnitInteractionStateHandle(interactableHandle, playerUnitHandle, initialInteractionStateHandle);

                            // Collision is only added for states that allow it, and only for this
                            // player's unit.
                            if (!interactionStateMachine.CanCollideInState(initialInteractionStateHandle))
                            {
                                break;
                            }

                            // We aren't simulating all unit's, so we need to create collision only for this player's unit too.
                            // This handles if a player already interacted with a per-player state before the save was created.
                            worldBoardDb.AddEntityCollisionAllowedForUnit(interactableHandle, playerUnitHandle);
                            break;
                        }

                    default:
                        Log.Error(LogGroups.Gameplay, "Unhandled synchronization mode: " + Enum.GetName(typeof(InteractionStateMachine.SynchronizationMode), synchronizationMode));
                        break;
                }
            }
        }

        /// <summary>
        /// Restores the level and points for each saved NPC friendship, skipping any NPC whose data
        /// asset no longer exists.
        /// </summary>
        private static void LoadFriendship(
            EntityHandle playerUnitHandle,
            Networking.FriendshipState[] friendshipStates,
            WorldState worldState,
            AssetLibrary assetLibrary)
        {
            FriendshipDB friendshipDb = worldState.GetFriendshipDB();
            foreach (Networking.FriendshipState friendshipState in friendshipStates)
            {
                // If we don't have NpcData for this npc, it's an older guid influencing a friend we don't have anymore, so skip it.
                if (assetLibrary.TryGetData(friendshipState.npcGuid, out NpcData npcData))
                {
                    friendshipDb.SetFriendshipLevel(playerUnitHandle, friendshipState.npcGuid, friendshipState.friendshipLevel);
                    friendshipDb.SetFriendshipPoints(playerUnitHandle, friendshipState.npcGuid, friendshipState.friendshipPoints);
                }
            }
        }

        /// <summary>
        /// Removes every item of type Equipment from the player's inventory through
        /// InventoryDBHelper. Plain items and loot packs are kept.
        /// </summary>
        private static void RemoveAllEquipmentFromInventoryIfOutsideRun(
            EntityHandle playerUnitHandle,
            WorldEngine worldEngine,
            WorldState worldState,
            AssetLibrary assetLibrary,
            WorldStateChanges worldStateChanges)
        {
            Log.Info(LogGroups.Gameplay, $"Removing all equipment (if any) from player {playerUnitHandle}'s inventory (and paper doll, etc) because they are no longer in a run");

            // Only the Equipment type is passed, so every other inventory item type is left in
            // place.
            InventoryDBHelper.RemoveInventoryItemsOfType(
                playerUnitHandle,
                EntityType.Equipment,
                worldEngine,
                worldState,
                assetLibrary,
                worldStateChanges);
        }

        /// <summary>
        /// Replays a stored reset-appearance snapshot: its items, tints and face decals. The
        /// snapshot is then cleared, so a second call returns early. It does nothing when no
        /// snapshot is stored.
        /// </summary>
        public static void RestoreAppearanceInPrologue(EntityHandle playerUnitHandle, WorldEngine worldEngine, WorldState worldState,
            AssetLibrary assetLibrary)
        {
            InventoryDB inventoryDb = worldState.GetInventoryDB();
            GlobalGameData globalGameData = assetLibrary.GetOrLoadGlobalGameData();

            ResetCharacterAppearanceWrapper resetCharacterAppearance = inventoryDb.GetResetCharacterAppearance(playerUnitHandle);
            // With no snapshot, which is the case after a previous call cleared it, nothing is
            // changed.
            if (resetCharacterAppearance == null)
            {
                return;
            }

            // Changes from this restore are collected in a local list that never leaves this
            // method, so they are not queued on any caller's change list.
            var faux = new WorldStateChanges();
            foreach (InventoryItem inventoryItem in resetCharacterAppearance.inventoryItems)
            {
                LoadInventoryItem(playerUnitHandle, inventoryItem, worldEngine, worldState, assetLibrary, faux);
            }

            LoadBodyAndHairTints(
                playerUnitHandle,
                resetCharacterAppearance.characterBodyTintRaw,
                resetCharacterAppearance.characterBodyTintRawHasValue,
                resetCharacterAppearance.characterHairTintsRaw,
                resetCharacterAppearance.characterHairTintsRawHasValue,
                globalGameData,
                inventoryDb,
                faux);

            var characterFaceDecals =
                GetCharacterFaceDecalsOrDefaults(resetCharacterAppearance.characterFaceDecalsRaw,
                    resetCharacterAppearance.characterFaceDecalsRawHasValue, globalGameData);
            CharacterAppearanceHelper.SetCharacterFaceDecals(playerUnitHandle, characterFaceDecals, inventoryDb, faux);
            // Clearing the snapshot last means a repeated call finds null and makes no further
            // changes.
            inventoryDb.SetResetCharacterAppearance(playerUnitHandle, null);
        }
    }
}
