/*
 * Keeps a player's saved backend data in step with the live world state, split into independent
 * save components such as inventory, stats, quests, records and seasons. Each component has a pair
 * of readers over the same read-only world databases. One feeds the relevant values into a
 * VerifyHash. The other builds the serializable wrapper that the backend service accepts.
 * SaveCharacterSheet recomputes every hash, compares it with the hash stored on the
 * PlayerSaveEntry, and sends only components whose hash changed or whose stored entry is Cleared;
 * the new hash is stored only after a send succeeds. The hash and create readers must read the
 * same fields in the same order, or changes go undetected or cause needless saves.
 */
#define LANSALIX_LOGGING_ENABLED
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using LansaLix.Ares;
using LansaLix.Ares.Networking;
using LansaLix.Ares.SharedSOs;
using LansaLix.Ares.WorldHandle;
using LansaLix.ReplaySystem;
using LansaLix.SharedDataLoader;

namespace LansaLix.Ares
{
    /// <summary>
    /// Stateless helpers with no fields. All state they read comes from the WorldState.IReadonly
    /// passed in, and the only state they change is on the PlayerSaveEntry given to
    /// SaveCharacterSheet.
    /// </summary>
    public static class CreatePlayerSaveDataHelper
    {
    /// <summary>
    /// Saves every component whose data changed since the last successful save, then flushes any
    /// cached backend data for the player. The result is true when the player is not in the world
    /// or has no cached data. Otherwise it is the result of the cached-data save task.
    /// Per-component send outcomes do not affect the return value; they only decide whether the
    /// stored hash advances.
    /// </summary>
    public static async Task<bool> SaveCharacterSheet(PlayerSaveEntry playerSaveEntry, BackendPlayerService backendPlayerService, WorldState.IReadonly worldStateRo, AssetLibrary assetLibrary)
    {
        // A missing entity is logged and reported as true, so the caller sees no save failure when
        // there is nothing left in the world to save.
        if (!worldStateRo.GetEntityDBRo().GetHasEntity(playerSaveEntry.UnitEntHandle))
        {
            Log.Error(LogGroups.Gameplay, $"Trying to save data for EntityHandle-{playerSaveEntry.UnitEntHandle}, but that player isn't in the world");
            return true;
        }

        // Fresh hashes are computed from the current world state. They are compared position by
        // position with the hashes remembered on the entry.
        IReadOnlyList<PlayerSaveHash.IReadonly> newPlayerSaveHashes = PlayerSaveHashes.CreateAndInitialize(playerSaveEntry.UnitEntHandle, worldStateRo, assetLibrary).GetSaveHashes();
        IReadOnlyList<PlayerSaveHash.IReadonly> oldPlayerSaveHashes = playerSaveEntry.SaveHashes.GetSaveHashes();

        // The loop is bounded by the old list and indexes the new list with the same index. Both
        // lists must therefore hold the same components in the same order, with the new list at
        // least as long as the old one.
        for (int i = 0; i < oldPlayerSaveHashes.Count; i++)
        {
            // One profiling sample per component. It is disposed at the end of each iteration, so
            // each hash comparison and send is timed on its own.
            using var p = new ProfilingUtils.Sample("SaveCharacterSheet.OneHash");
            PlayerSaveHash.IReadonly playerSaveHashOld = oldPlayerSaveHashes[i];
            PlayerSaveHash.IReadonly playerSaveHashNew = newPlayerSaveHashes[i];

            // A component mismatch at the same index means the two lists are out of order. That
            // slot is skipped rather than comparing unrelated hashes.
            if (playerSaveHashOld.SaveComponent != playerSaveHashNew.SaveComponent)
            {
                Log.Error(LogGroups.Networking, $"Player save hash elements are different: playerId {playerSaveEntry.PlayerId}, playerSaveHashOld.saveComponent {playerSaveHashOld}, playerSaveHashNew.saveComponent {playerSaveHashNew}");
                continue;
            }

            // An old entry marked Invalid never had a usable initial hash, so this component is
            // never saved until that entry is replaced elsewhere.
            if (playerSaveHashOld.StatusType == PlayerSaveHash.Status.Invalid)
            {
                Log.Error(LogGroups.Networking,
                    $"Failed to create initial player hash for {playerSaveHashOld.SaveComponent}.  Not saving player save: playerId {playerSaveEntry.PlayerId}, playerSaveHashOld {playerSaveHashOld}");
                continue;
            }

            // Any new status other than Valid, including Cleared, means the current world state
            // could not be hashed for this component. Nothing is sent, so no partial data goes to
            // the backend.
            if (playerSaveHashNew.StatusType != PlayerSaveHash.Status.Valid)
            {
                Log.Error(LogGroups.Networking,
                    $"Failed to create player hash for {playerSaveHashNew.SaveComponent}.  Not saving player save: playerId {playerSaveEntry.PlayerId}, playerSaveHashOld {playerSaveHashOld}");
                continue;
            }

            // A changed hash triggers a save. A Cleared old entry forces one even when the hashes
            // match. Example: old Hash 42 with status Cleared and new Hash 42 with status Valid
            // still sends; old 42 Valid against new 42 Valid does not.
            if (playerSaveHashOld.Hash != playerSaveHashNew.Hash || playerSaveHashOld.StatusType == PlayerSaveHash.Status.Cleared)
            {
                Log.Info(LogGroups.Networking,
                    $"Saving player data: playerId {playerSaveEntry.PlayerId}, characterId {playerSaveEntry.CharacterId}, SaveComponent {playerSaveHashOld.SaveComponent}, old entry status {playerSaveHashOld.StatusType}");
                // The debug flag for this component is cleared as soon as the save branch is
                // reached, whether or not the send below succeeds. The post-loop check then only
                // reports components that never reached this point.
                playerSaveEntry.ClearDebugSaveFlag(playerSaveHashNew.SaveComponent);
                // The component is read from the old entry. The earlier equality check guarantees
                // it matches the new one.
                if (TryCreateAndSendSaveData(playerSaveEntry.PlayerId, playerSaveEntry.CharacterId, playerSaveEntry.UnitEntHandle, playerSaveHashOld.SaveComponent, worldStateRo, assetLibrary, backendPlayerService))
                {
                    // Storing the new hash only after a successful send keeps the old hash on
                    // failure. The next call sees a difference again and retries.
                    playerSaveEntry.SaveHashes.SetSaveHash(playerSaveHashNew);
                }
                else
                {
                    Log.Error(LogGroups.Networking, $"Failed to create player save data for {playerSaveHashOld.SaveComponent}");
                }
            }
        }


#pragma warning disable CS0162
        // Flags still set here belong to components that were expected to save but never reached
        // the save branch. The error is logged once per entry, guarded by
        // LoggedErrorForDebugSaveFlagCheck, so repeated calls do not flood the log.
        if (playerSaveEntry.DebugSaveFlags != SaveComponentHelper.saveComponentsNone &&
            !playerSaveEntry.LoggedErrorForDebugSaveFlagCheck)
        {
            Log.Error(LogGroups.Networking, $"Expected to save for components {playerSaveEntry.DebugSaveFlags} but didn't. Inspect the replay to try & find out why.");
            playerSaveEntry.LoggedErrorForDebugSaveFlagCheck = true;
        }
#pragma warning restore CS0162
        // All flags are reset unconditionally, so each call checks only expectations raised since
        // the previous call.
        playerSaveEntry.ClearAllDebugSaveFlags();

        // Cached data is flushed only when the service reports some for this player. Without it
        // the method finishes synchronously with true.
        if (backendPlayerService.HasAnyCachedData(playerSaveEntry.PlayerId))
        {
            var saveCachedDataTask = backendPlayerService.SavePlayerCachedData(playerSaveEntry.PlayerId, playerSaveEntry.CharacterId);
            // RecPlayAwait is used instead of a plain await. Result is read only after this
            // returns, and it becomes the method's result.
            await saveCachedDataTask.RecPlayAwait(5000);
            return saveCachedDataTask.Result;
        }
        return true;
    }

    /// <summary>
    /// Dispatches to the component-specific hash reader. Unknown components are logged and return
    /// false with an empty hash. Any new SaveComponent value needs a case here, in
    /// TryCreateSaveData and in TryCreateAndSendSaveData.
    /// </summary>
    public static bool TryGetSaveHash(EntityHandle clientEntHandle, SaveComponent saveComponent, WorldState.IReadonly worldStateRo, AssetLibrary assetLibrary, out VerifyHash hash)
    {
        using var p = new ProfilingUtils.Sample(nameof(TryGetSaveHash));
        // The out hash is set to a fresh value before dispatch, so even the default branch leaves
        // a defined result.
        hash = new VerifyHash();
        switch (saveComponent)
        {
            case SaveComponent.Inventory:
                return TryGetCharacterInventorySaveHash(clientEntHandle, worldStateRo, assetLibrary, out hash);

            case SaveComponent.Stats_Character:
                return TryGetCharacterStatsSaveHash(clientEntHandle, worldStateRo, out hash);

            case SaveComponent.Stats_Player:
                return TryGetPlayerStatsSaveHash(clientEntHandle, worldStateRo, out hash);

            case SaveComponent.BoostedXp_Player:
                return TryGetPlayerBoostedXpSaveHash(clientEntHandle, worldStateRo, out hash);

            case SaveComponent.CosmeticVault_Player:
                return TryGetCosmeticVaultSaveHash(clientEntHandle, worldStateRo, out hash);

            case SaveComponent.FirstTimeLoot:
                return TryGetCharacterFirstTimeLootSaveHash(clientEntHandle, worldStateRo, out hash);

            case SaveComponent.PlayerRecord_Character:
                return TryGetCharacterRecordSaveHash(clientEntHandle, worldStateRo, assetLibrary, out hash);

            case SaveComponent.PlayerRecord_Player:
                return TryGetPlayerRecordSaveHash(clientEntHandle, worldStateRo, assetLibrary, out hash);

            case SaveComponent.Quests_Character:
                return TryGetCharacterQuestsSaveHash(clientEntHandle, worldStateRo, assetLibrary, out hash);

            case SaveComponent.Class:
                return TryGetCharacterClassSaveHash(clientEntHandle, worldStateRo, out hash);

            case SaveComponent.Season:
                return TryGetPlayerSeasonSaveHash(clientEntHandle, worldStateRo, out hash);

            case SaveComponent.Friendship:
                return TryGetCharacterFriendshipSaveHash(clientEntHandle, worldStateRo, out hash);

            case SaveComponent.PlayerReset:
                return TryGetPlayerResetSaveHash(clientEntHandle, worldStateRo, out hash);

            default:
                Log.Error(LogGroups.Networking, $"Unknown save component type: {saveComponent}");
                return false;
        }
    }

    /// <summary>
    /// Same dispatch as TryGetSaveHash, but it returns the built wrapper as an object so callers
    /// can handle any component uniformly. On failure or an unknown component it returns false, and
    /// saveData is whatever the specific builder left, which is null for the builders shown except
    /// PlayerReset.
    /// </summary>
    public static bool TryCreateSaveData(EntityHandle clientEntHandle, SaveComponent saveComponent, WorldState.IReadonly worldStateRo, AssetLibrary assetLibrary, out object saveData)
    {
        bool success = false;
        // Null is the result for the default branch, which never assigns saveData.
        saveData = null;
        switch (saveComponent)
        {
            case SaveComponent.Inventory:
                {
                    success = TryCreateCharacterInventorySaveData(clientEntHandle, worldStateRo, assetLibrary, out InventoryWrapper inventoryWrapper);
                    saveData = inventoryWrapper;
                }
                break;

            case SaveComponent.Stats_Character:
                {
                    success = TryCreateCharacterStatsSaveData(clientEntHandle, worldStateRo, out StatsWrapper statsWrapper);
                    saveData = statsWrapper;
                }
                break;

            case SaveComponent.Stats_Player:
                {
                    success = TryCreatePlayerStatsSaveData(clientEntHandle, worldStateRo, out StatsWrapper statsWrapper);
                    saveData = statsWrapper;
                }
                break;

            case SaveComponent.BoostedXp_Player:
                {
                    success = TryCreatePlayerBoostedXpSaveData(clientEntHandle, worldStateRo, out BoostedXpWrapper boostedXpWrapper);
                    saveData = boostedXpWrapper;
                }
                break;

            case SaveComponent.CosmeticVault_Player:
                {
                    success = TryCreateCosmeticVaultSaveData(clientEntHandle, worldStateRo, out CosmeticVaultWrapper vaultWrapper);
                    saveData = vaultWrapper;
                }
                break;

            case SaveComponent.FirstTimeLoot:
                {
                    success = TryCreateCharacterFirstTimeLootSaveData(clientEntHandle, worldStateRo, out LootWrapper firstTimeLootWrapper);
                    saveData = firstTimeLootWrapper;
                }
                break;

            case SaveComponent.PlayerRecord_Character:
                {
                    success = TryCreateCharacterRecordSaveData(clientEntHandle, worldStateRo, assetLibrary, out RecordsWrapper playerRecordsWrapper);
                    saveData = playerRecordsWrapper;
                }
                break;

            case SaveComponent.PlayerRecord_Player:
                {
                    success = TryCreatePlayerRecordSaveData(clientEntHandle, worldStateRo, assetLibrary, out RecordsWrapper playerRecordsWrapper);
                    saveData = playerRecordsWrapper;
                }
                break;

            case SaveComponent.Quests_Character:
                {
                    success = TryCreateCharacterQuestsSaveData(clientEntHandle, worldStateRo, assetLibrary, out QuestsWrapper questsWrapper);
                    saveData = questsWrapper;
                }
                break;

            case SaveComponent.Class:
                {
                    success = TryCreateCharacterClassSaveData(clientEntHandle, worldStateRo, out CharacterClassWrapper characterClassWrapper);
                    saveData = characterClassWrapper;
                }
                break;

            case SaveComponent.Season:
                {
                    success = TryCreatePlayerSeasonSaveData(clientEntHandle, worldStateRo, out Season season);
                    saveData = season;
                }
                break;

            case SaveComponent.Friendship:
                {
                    success = TryCreateCharacterFriendshipSaveData(clientEntHandle, worldStateRo, out FriendshipWrapper friendshipWrapper);
                    saveData = friendshipWrapper;
                }
                break;

            case SaveComponent.PlayerReset:
                {
                    success = TryCreatePlayerResetSaveData(clientEntHandle, worldStateRo, out PlayerResetWrapper playerResetWrapper);
                    saveData = playerResetWrapper;
                }
                break;

            default:
                Log.Error(LogGroups.Networking, $"Unknown save component type: {saveComponent}");
                break;
        }

        return success;
    }

    /// <summary>
    /// Builds the wrapper for one component and hands it to the matching BackendPlayerService
    /// method. True means the data was built and passed to the service; the service call's own
    /// outcome is not inspected here.
    /// </summary>
    public static bool TryCreateAndSendSaveData(string playerId, string characterId, EntityHandle playerHandle, SaveComponent saveComponent, WorldState.IReadonly worldStateRo, AssetLibrary assetLibrary, BackendPlayerService backendPlayerService)
    {
        using var p = new ProfilingUtils.Sample(nameof(TryCreateAndSendSaveData));
        // Every save call shares these identifiers, so the request data is built once before the
        // switch.
        var playerRequestData = new BackendPlayerService.PlayerRequestData()
        {
            playerId = playerId,
            characterId = characterId,
        };
        switch (saveComponent)
        {
            case SaveComponent.Inventory:
                {
                    if (TryCreateCharacterInventorySaveData(playerHandle, worldStateRo, assetLibrary, out InventoryWrapper inventoryWrapper))
                    {
                        backendPlayerService.SaveInventory(playerRequestData, inventoryWrapper);
                        // Each case returns immediately after a successful build. A failed build
                        // breaks out of the switch and reaches the shared false at the end.
                        return true;
                    }
                }
                break;

            case SaveComponent.Stats_Character:
                {
                    if (TryCreateCharacterStatsSaveData(playerHandle, worldStateRo, out StatsWrapper statsWrapper))
                    {
                        backendPlayerService.SaveCharacterStats(playerRequestData, statsWrapper);
                        return true;
                    }
                }
                break;

            case SaveComponent.Stats_Player:
                {
                    if (TryCreatePlayerStatsSaveData(playerHandle, worldStateRo, out StatsWrapper statsWrapper))
                    {
                        backendPlayerService.SavePlayerStats(playerRequestData, statsWrapper);
                        return true;
                    }
                }
                break;

            case SaveComponent.BoostedXp_Player:
                {
                    if (TryCreatePlayerBoostedXpSaveData(playerHandle, worldStateRo, out BoostedXpWrapper boostedXpWrapper))
                    {
                        backendPlayerService.SavePlayerBoostedXp(playerRequestData, boostedXpWrapper);
                        return true;
                    }
                }
                break;

            case SaveComponent.CosmeticVault_Player:
                {
                    if (TryCreateCosmeticVaultSaveData(playerHandle, worldStateRo, out CosmeticVaultWrapper vaultWrapper))
                    {
                        backendPlayerService.SavePlayerCosmeticVault(playerRequestData, vaultWrapper);
                        return true;
                    }
                }
                break;

            case SaveComponent.FirstTimeLoot:
                {
                    if (TryCreateCharacterFirstTimeLootSaveData(playerHandle, worldStateRo, out LootWrapper firstTimeLootWrapper))
                    {
                        backendPlayerService.SaveLoot(playerRequestData, firstTimeLootWrapper);
                        return true;
                    }
                }
                break;

            case SaveComponent.PlayerRecord_Character:
                {
                    if (TryCreateCharacterRecordSaveData(playerHandle, worldStateRo, assetLibrary, out RecordsWrapper playerRecordsWrapper))
                    {
                        backendPlayerService.SaveCharacterRecords(playerRequestData, playerRecordsWrapper);
                        return true;
                    }
                }
                break;

            case SaveComponent.PlayerRecord_Player:
                {
                    if (TryCreatePlayerRecordSaveData(playerHandle, worldStateRo, assetLibrary, out RecordsWrapper playerRecordsWrapper))
                    {
                        backendPlayerService.SavePlayerRecords(playerRequestData, playerRecordsWrapper);
                        return true;
                    }
                }
                break;

            case SaveComponent.Quests_Character:
                {
                    if (TryCreateCharacterQuestsSaveData(playerHandle, worldStateRo, assetLibrary, out QuestsWrapper questsWrapper))
                    {
                        backendPlayerService.SaveCharacterQuests(playerRequestData, questsWrapper);
                        return true;
                    }
                }
                break;

            case SaveComponent.Class:
                {
                    if (TryCreateCharacterClassSaveData(playerHandle, worldStateRo, out CharacterClassWrapper characterClassWrapper))
                    {
                        backendPlayerService.SaveClass(playerRequestData, characterClassWrapper);
                        return true;
                    }
                }
                break;

            case SaveComponent.Season:
                {
                    if (TryCreatePlayerSeasonSaveData(playerHandle, worldStateRo, out Season season))
                    {
                        backendPlayerService.SavePlayerSeasons(playerRequestData, season);
                        return true;
                    }
                }
                break;

            case SaveComponent.Friendship:
                {
                    if (TryCreateCharacterFriendshipSaveData(playerHandle, worldStateRo, out FriendshipWrapper friendshipWrapper))
                    {
                        backendPlayerService.SaveFriendship(playerRequestData, friendshipWrapper);
                        return true;
                    }
                }
                break;

            case SaveComponent.PlayerReset:
                {
                    if (TryCreatePlayerResetSaveData(playerHandle, worldStateRo, out PlayerResetWrapper playerResetWrapper))
                    {
                        backendPlayerService.SavePlayerReset(playerRequestData, playerResetWrapper);
                        return true;
                    }
                }
                break;

            default:
                Log.Error(LogGroups.Networking, $"Unknown save component type: {saveComponent}");
                break;
        }

        // Reached when the builder failed or the component is unknown; only the unknown case logs
        // here.
        return false;
    }

    /// <summary>
    /// Feeds the inventory's saved state into a hash in a fixed order: items, attached non-default
    /// cosmetics, unlocked trinkets, favourite trinkets, daily-challenge trinkets, tints, face
    /// decals, currencies and the appearance-reset flag. The order and selection mirror
    /// TryCreateCharacterInventorySaveData so that a difference in hash means a difference in the
    /// saved wrapper.
    /// </summary>
    public static bool TryGetCharacterInventorySaveHash(EntityHandle clientEntHandle, WorldState.IReadonly worldStateRo, AssetLibrary assetLibrary, out VerifyHash saveHash)
    {
        saveHash = new VerifyHash();

        var inventoryDB = worldStateRo.GetInventoryDBRo();
        // Returns false without logging when the entity has no inventory. SaveCharacterSheet gets
        // the hash status indirectly through PlayerSaveHashes.
        if (!inventoryDB.GetHasEntity(clientEntHandle))
        {
            return false;
        }

        // Each slot contributes its location and stack count, then four per-type sub-hashes. Each
        // sub-hash returns 0 unless the item entity is of its own type, so at most one of the four
        // carries item data.
        foreach (Handle<Inventory> inventoryHandle in inventoryDB.GetInventoryStates(clientEntHandle))
        {
            EntityHandle itemEntHandle = inventoryDB.GetItemEntityHandle(clientEntHandle, inventoryHandle);

            saveHash.AdvanceStruct(inventoryDB.GetInventoryLocation(clientEntHandle, inventoryHandle));
            saveHash.Advance(inventoryDB.GetStackCount(clientEntHandle, inventoryHandle));

            // The sub-hash is folded in as an int. Example: for a plain item the equipment,
            // quest-pack and record-pack calls each add 0, and only the plain item hash differs.
            saveHash.Advance(GetInventoryEquipmentSaveHash(clientEntHandle, itemEntHandle, worldStateRo));
            saveHash.Advance(GetInventoryPlainItemSaveHash(clientEntHandle, itemEntHandle, worldStateRo));
            saveHash.Advance(GetInventoryQuestRewardLootPackSaveHash(clientEntHandle, itemEntHandle, worldStateRo));
            saveHash.Advance(GetInventoryPlayerRecordLootPackSaveHash(clientEntHandle, itemEntHandle, worldStateRo));
        }

        // The pooled list is returned when the using block ends, so the default-cosmetic guids are
        // only valid inside it.
        using (GenericPools.GetList(out List<string> defaultAttachedCosmeticGuids))
        {
            CosmeticsHelper.CollectDefaultCosmeticsGuids(assetLibrary, defaultAttachedCosmeticGuids);

            foreach (CosmeticState cosmeticState in inventoryDB.GetCosmeticStates(clientEntHandle))
            {
                if (cosmeticState.IsAttachedToAnyClass())
                {
                    // A cosmetic is skipped only when its slot requires a default to be attached
                    // and its guid is one of the defaults. Example: a default item in such a slot
                    // is not hashed, while the same guid in a slot without that requirement is
                    // hashed.
                    if (!CosmeticSlotTypeHelper.DoesRequireDefaultAttached(cosmeticState.GetCosmeticSlot()) ||
                        !defaultAttachedCosmeticGuids.Contains(cosmeticState.GetCosmeticGuid()))
                    {
                        saveHash.Advance(cosmeticState.GetCosmeticGuid());

                        // Per-class slots are identified by the cosmetic's own slot type. Other
                        // cosmetics use the raw slot they are attached to, matching the
                        // attachedSlot chosen when building CosmeticItem.
                        CosmeticSlotType attachedSlot = CosmeticSlotTypeHelper.IsSavedPerClass(cosmeticState.GetCosmeticSlot()) ? cosmeticState.GetCosmeticSlot() : cosmeticState.GetAttachedSlotRaw();
                        saveHash.Advance((byte)attachedSlot);

                        // Only per-class cosmetics add their class bit flags. Changing which
                        // classes wear such a cosmetic changes the hash even if the slot stays the
                        // same.
                        if (CosmeticSlotTypeHelper.IsSavedPerClass(cosmeticState.GetCosmeticSlot()))
                        {
                            saveHash.Advance(cosmeticState.GetAttachedForClassesRaw());
                        }
                    }
                }
            }
        }

        worldStateRo.GetCharacterClassDBRo().TryGetCharacterClassDataId(clientEntHandle, out string currentCharacterClassDataId, true);

        // Unlocked trinkets contribute their guid and the list of classes they are equipped on, in
        // the order the database returns them.
        if (inventoryDB.TryGetUnlockedTrinketStates(clientEntHandle, out IReadOnlyList<TrinketState.IReadonly> trinkets))
        {
            foreach (TrinketState.IReadonly trinket in trinkets)
            {
                saveHash.Advance(trinket.GetTrinketGuid());
                saveHash.AdvanceList(trinket.GetEquippedClassGuids());
            }
        }

        if (inventoryDB.TryGetFavoriteTrinketDataIds(clientEntHandle, out IReadOnlyList<string> favoriteTrinketIds))
        {
            foreach (string favoriteTrinketDataGuid in favoriteTrinketIds)
            {
                saveHash.Advance(favoriteTrinketDataGuid);
            }
        }

        // The marker becomes 1 only if the restoration list yields at least one trinket. It is fed
        // after the trinkets themselves, so an absent list and an empty list both end with 0.
        bool wasValid = false;
        if (inventoryDB.TryGetCurrentTrinketsForDailyChallengeRestoration(clientEntHandle, out IReadOnlyList<TrinketState.IReadonly> dailyChallengeTrinkets, true))
        {
            foreach (TrinketState.IReadonly dailyChallengeTrinket in dailyChallengeTrinkets)
            {
                saveHash.Advance(dailyChallengeTrinket.GetTrinketGuid());
                saveHash.AdvanceList(dailyChallengeTrinket.GetEquippedClassGuids());

                wasValid = true;
            }
        }
        // The marker is hashed as an int: 1 if any restoration trinket was read, otherwise 0.
        saveHash.Advance(wasValid ? 1 : 0);

        if (inventoryDB.TryGetCharacterBodyTint(clientEntHandle, out FixColor3 bodyTint))
        {
            saveHash.AdvanceStruct(bodyTint);
        }
        else
        {
            // When no body tint is stored, a 0 is fed in its place so the values that follow keep
            // their position in the sequence.
            saveHash.Advance(0);
        }

        if (inventoryDB.TryGetCharacterHairTints(clientEntHandle, out IReadOnlyList<FixColor3> hairTints))
        {
            saveHash.AdvanceStructList(hairTints);
        }
        else
        {
            // Same placeholder rule for hair tints: absent tints feed a single 0 rather than
            // nothing.
            saveHash.Advance(0);
        }

        if (inventoryDB.TryGetCharacterFaceDecals(clientEntHandle, out IReadOnlyList<CharacterFaceDecalPlacement> faceDecals))
        {
            foreach (CharacterFaceDecalPlacement faceDecal in faceDecals)
            {
                saveHash.Advance(faceDecal);
            }
        }
        else
        {
            // Absent face decals feed a 0. Present decals feed each placement through the Advance
            // overload for that type.
            saveHash.Advance(0);
        }

        // Gold and trinket currency amounts and the reset flag close the sequence. Any change to
        // these alone is enough to trigger an inventory save.
        saveHash.Advance(inventoryDB.GetCurrencyAmount(clientEntHandle, CurrencyType.Gold));
        saveHash.Advance(inventoryDB.GetCurrencyAmount(clientEntHandle, CurrencyType.Trinket));
        saveHash.Advance(inventoryDB.HasResetCharacterAppearance(clientEntHandle));

        return true;
    }

    /// <summary>
    /// Builds the InventoryWrapper from the same data the hash reads. Pooled lists gather items,
    /// shared and per-class cosmetics, trinkets, favourites, daily-challenge trinkets, tints and
    /// decals, which are copied into arrays for the wrapper. It returns false with null only when
    /// the entity has no inventory; past that check every path returns true.
    /// </summary>
    public static bool TryCreateCharacterInventorySaveData(EntityHandle clientEntHandle, WorldState.IReadonly worldStateRo, AssetLibrary assetLibrary, out InventoryWrapper saveData)
    {
        using var p = new ProfilingUtils.Sample(nameof(TryCreateCharacterInventorySaveData));
        saveData = null;

        var inventoryDB = worldStateRo.GetInventoryDBRo();
        if (!inventoryDB.GetHasEntity(clientEntHandle))
        {
            Log.Error(LogGroups.Save, $"Cannot find client {clientEntHandle} in {nameof(InventoryDB)}. Cannot save!");
            return false;
        }

        // Every list here comes from GenericPools and is released when its using scope ends. The
        // wrapper is therefore built inside the innermost scope from ToArray copies, never from
        // the pooled lists themselves.
        using var inventoryItemsDispose = GenericPools.GetList(out List<InventoryItem> inventoryItems);
        foreach (Handle<Inventory> inventoryHandle in inventoryDB.GetInventoryStates(clientEntHandle))
        {
            EntityHandle itemEntHandle = inventoryDB.GetItemEntityHandle(clientEntHandle, inventoryHandle);
            var inventoryItem = new InventoryItem()
            {
                location = inventoryDB.GetInventoryLocation(clientEntHandle, inventoryHandle),
                stackCount = inventoryDB.GetStackCount(clientEntHandle, inventoryHandle),
                equipmentWrapper = DecomposeInventoryEquipment(clientEntHandle, itemEntHandle, worldStateRo) ?? new EquipmentWrapper(),
                plainItemWrapper = DecomposeInventoryPlainItem(clientEntHandle, itemEntHandle, worldStateRo) ?? new PlainItemWrapper(),
                questRewardLootPackWrapper = DecomposeInventoryQuestRewardLootPack(clientEntHandle, itemEntHandle, worldStateRo) ?? new QuestRewardLootPackWrapper(),
                playerRecordLootPackWrapper = DecomposeInventoryPlayerRecordLootPack(clientEntHandle, itemEntHandle, worldStateRo) ?? new PlayerRecordLootPackWrapper()
            };

            inventoryItems.Add(inventoryItem);
        }

        using (GenericPools.GetList(out List<string> defaultAttachedCosmeticGuids))
        {
            CosmeticsHelper.CollectDefaultCosmeticsGuids(assetLibrary, defaultAttachedCosmeticGuids);

            using var charClassToCosmeticItemsDictDispose = GenericPools.GetDictionary(out Dictionary<CharacterClassType, List<CosmeticItem>> cosmeticItemsPerClassDict);

            // Every known class is seeded with an empty list up front. The indexer used when
            // sorting per-class cosmetics never meets a missing key.
            CharacterClassTypeHelper.AllCharacterClasses.ForEach(x => cosmeticItemsPerClassDict.Add(x, new List<CosmeticItem>()));

            using (GenericPools.GetList(out List<CosmeticItem> cosmeticItems))
            {
                foreach (CosmeticState cosmeticState in inventoryDB.GetCosmeticStates(clientEntHandle))
                {
                    if (cosmeticState.IsAttachedToAnyClass())
                    {
                        if (!CosmeticSlotTypeHelper.DoesRequireDefaultAttached(cosmeticState.GetCosmeticSlot()) ||
                            !defaultAttachedCosmeticGuids.Contains(cosmeticState.GetCosmeticGuid()))
                        {
                            var cosmeticItem = new CosmeticItem()
                            {
                                cosmeticGuid = cosmeticState.GetCosmeticGuid(),
                                attachedSlot = CosmeticSlotTypeHelper.IsSavedPerClass(cosmeticState.GetCosmeticSlot()) ? cosmeticState.GetCosmeticSlot() : cosmeticState.GetAttachedSlotRaw()
                            };

                            // Asserts the chosen slot is never the enum default, which would mean
                            // the slot lookup returned nothing usable for this cosmetic.
                            Log.Assert(LogGroups.Gameplay, cosmeticItem.attachedSlot != default, $"cosmeticItem.attachedSlot should never be default. Is {cosmeticState.GetCosmeticGuid()} missing from CosmeticSlotTypeHelper?");

                            // Per-class cosmetics go into each wearing class's list; the rest go
                            // into the shared cosmeticItems list. The same CosmeticItem instance
                            // is added to every matching class.
                            if (CosmeticSlotTypeHelper.IsSavedPerClass(cosmeticState.GetCosmeticSlot()))
                            {
                                ushort attachedForClassFlags = cosmeticState.GetAttachedForClassesRaw();
                                foreach (CharacterClassType characterClassType in CharacterClassTypeHelper.AllCharacterClasses)
                                {
                                    // Bit test per class. Example: a class whose flag is 0b0100
                                    // checked against attached flags 0b0110 gives a non-zero AND,
                                    // so the item is added for that class; against 0b0010 it gives
                                    // 0 and is skipped.
                                    if ((CharacterClassTypeHelper.ToFlag(characterClassType) & attachedForClassFlags) != 0)
                                    {
                                        cosmeticItemsPerClassDict[characterClassType].Add(cosmeticItem);
                                    }
                                }
                            }
                            else
                            {
                                cosmeticItems.Add(cosmeticItem);
                            }
                        }
                    }
                }

                using (GenericPools.GetList(out List<ClassCosmeticItems> classCosmeticItems))
                {
                    foreach (KeyValuePair<CharacterClassType, List<CosmeticItem>> charClassToCosmeticItems in cosmeticItemsPerClassDict)
                    {
                        // Classes with no per-class cosmetics are left out of the saved array
                        // entirely, so the array length varies with the data.
                        if (charClassToCosmeticItems.Value.Count > 0)
                        {
                            classCosmeticItems.Add(new ClassCosmeticItems()
                            {
                                characterClassType = charClassToCosmeticItems.Key,
                                cosmeticItems = charClassToCosmeticItems.Value.ToArray()
                            });
                        }
                    }

                    using (GenericPools.GetList(out List<TrinketItem> trinketItems))
                    {
                        // Unlocked trinkets are only saved when the character's class id can be
                        // read. The class id value itself is not used.
                        if (worldStateRo.GetCharacterClassDBRo().TryGetCharacterClassDataId(clientEntHandle, out string currentCharacterClassDataId, true))
                        {
                            if (inventoryDB.TryGetUnlockedTrinketStates(clientEntHandle, out IReadOnlyList<TrinketState.IReadonly> trinkets))
                            {
                                foreach (TrinketState.IReadonly trinket in trinkets)
                                {
                                    trinketItems.Add(new TrinketItem()
                                    {
                                        trinketGuid = trinket.GetTrinketGuid(),
                                        equippedClasses = trinket.GetEquippedClassGuidsArray(),
                                    });
                                }
                            }
                        }

                        using (GenericPools.GetList(out List<string> favoriteTrinketIds))
                        {
                            if (inventoryDB.TryGetFavoriteTrinketDataIds(clientEntHandle, out IReadOnlyList<string> favoriteTrinketDataIds))
                            {
                                favoriteTrinketIds.AddRange(favoriteTrinketDataIds);
                            }

                            using (GenericPools.GetList(out List<TrinketItem> trinketsForDailyChallenge))
                            {
                                bool wasValid = false;
                                // Here the validity flag follows the lookup's success, even when
                                // the returned list is empty.
                                if (inventoryDB.TryGetCurrentTrinketsForDailyChallengeRestoration(clientEntHandle, out IReadOnlyList<TrinketState.IReadonly> dailyChallengeTrinkets, true))
                                {
                                    foreach (TrinketState.IReadonly dailyChallengeTrinket in dailyChallengeTrinkets)
                                    {
                                        trinketsForDailyChallenge.Add(new TrinketItem()
                                        {
                                            trinketGuid = dailyChallengeTrinket.GetTrinketGuid(),
                                            equippedClasses = dailyChallengeTrinket.GetEquippedClassGuidsArray(),
                                        });
                                    }

                                    wasValid = true;
                                }

                                // A null body tint is passed through as bodyTintOrNull when the
                                // database has none stored. Otherwise the raw fixed-point
                                // components are copied into a FixColor3Raw.
                                FixColor3Raw bodyTint = null;
                                if (inventoryDB.TryGetCharacterBodyTint(clientEntHandle, out FixColor3 bodyTintData))
                                {
                                    bodyTint = new FixColor3Raw(bodyTintData.R.Raw, bodyTintData.G.Raw, bodyTintData.B.Raw);
                                }

                                FixColor3Raw[] hairTints = null;
                                if (inventoryDB.TryGetCharacterHairTints(clientEntHandle, out IReadOnlyList<FixColor3> hairTintData))
                                {
                                    int i = 0;
                                    // The array is sized to the tint count and filled in
                                    // enumeration order. The running index i always ends equal to
                                    // the count.
                                    hairTints = new FixColor3Raw[hairTintData.Count];
                                    foreach (FixColor3 hairTint in hairTintData)
                                    {
                                        hairTints[i++] = new FixColor3Raw(hairTint.R.Raw, hairTint.G.Raw, hairTint.B.Raw);
                                    }
                                }

                                using (GenericPools.GetList(out List<CharacterFaceDecalRaw> faceDecals))
                                {
                                    if (inventoryDB.TryGetCharacterFaceDecals(clientEntHandle, out IReadOnlyList<CharacterFaceDecalPlacement> faceDecalData))
                                    {
                                        foreach (CharacterFaceDecalPlacement faceDecal in faceDecalData)
                                        {
                                            var _ = faceDecal.NormalizedPosition; // Make sure calculations are run before we save but after the data is ready
                                            var __ = faceDecal.NormalizedScale;
                                            faceDecals.Add(faceDecal.ToCharacterFaceDecalRaw());
                                        }
                                    }

                                    // An empty decal list is saved as null rather than an empty
                                    // array, matching the faceDecalsOrNull parameter.
                                    CharacterFaceDecalRaw[] faceDecalsArray = faceDecals.Count > 0 ? faceDecals.ToArray() : null;

                                    long goldAmount = inventoryDB.GetCurrencyAmount(clientEntHandle, CurrencyType.Gold);
                                    long trinketAmount = inventoryDB.GetCurrencyAmount(clientEntHandle, CurrencyType.Trinket);
                                    ResetCharacterAppearanceWrapper resetCharacterAppearance = inventoryDB.GetResetCharacterAppearance(clientEntHandle);
                                    // The wrapper is stamped with model version 3, as every
                                    // wrapper in this file is. The reset-appearance wrapper may be
                                    // null; its flag is read separately from the database.
                                    saveData = new InventoryWrapper(
                                        modelVersion: 3,
                                        inventoryItems.ToArray(),
                                        cosmeticItems.ToArray(),
                                        classCosmeticItems.ToArray(),
                                        trinketItems.ToArray(),
                                        favoriteTrinketIds.ToArray(),
                                        trinketsForDailyChallenge.ToArray(),
                                        hasValidTrinketsForDailyChallenge: wasValid,
                                        bodyTintOrNull: bodyTint,
                                        hairTintsOrNull: hairTints,
                                        faceDecalsOrNull: faceDecalsArray,
                                        goldAmount: goldAmount,
                                        trinketAmount: trinketAmount,
                                        hasResetCharacterAppearance: inventoryDB.HasResetCharacterAppearance(clientEntHandle),
                                        resetCharacterAppearanceOrNull: resetCharacterAppearance);
                                    return true;
                                }
                            }
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Returns 0 for an invalid handle or a non-equipment entity, so it can be called for every
    /// inventory slot. Otherwise it hashes data id, item level, rolls and dynamic stats, the same
    /// fields DecomposeInventoryEquipment saves.
    /// </summary>
    static int GetInventoryEquipmentSaveHash(EntityHandle clientHandle, EntityHandle equipmentEntHandle, WorldState.IReadonly worldStateRo)
    {
        // Empty slots carry an invalid item handle, so this check runs before any database lookup.
        if (equipmentEntHandle.IsInvalid)
        {
            return 0;
        }

        // The type check lets each of the four per-type helpers claim only its own entity kind.
        if (worldStateRo.GetEntityDBRo().GetEntityType(equipmentEntHandle) != EntityType.Equipment)
        {
            return 0;
        }

        // Each item gets its own VerifyHash. Only the resulting int is folded into the inventory
        // hash by the caller.
        var saveHash = new VerifyHash();
        var equipmentDb = worldStateRo.GetEquipmentDBRo();
        string equipmentDataId = equipmentDb.GetEquipmentDataId(equipmentEntHandle);
        int itemLevel = equipmentDb.GetItemLevel(equipmentEntHandle);

        EquipmentRolls.IReadonly itemRolls = equipmentDb.GetEquipmentRolls(equipmentEntHandle);
        EquipmentDynamicStats.IReadonly dynamicStats = equipmentDb.GetEquipmentDynamicStats(equipmentEntHandle);

        saveHash.Advance(equipmentDataId);
        saveHash.Advance(itemLevel);
        saveHash.Advance(itemRolls);
        saveHash.Advance(dynamicStats);

        // A value of 0 here is also what non-equipment items return, so the caller cannot tell
        // "not equipment" from a hash that happens to be 0.
        return saveHash.hash;
    }

    /// <summary>
    /// Returns null for invalid or non-equipment entities. The caller substitutes an empty
    /// EquipmentWrapper, so every saved InventoryItem has all four wrappers set.
    /// </summary>
    static EquipmentWrapper DecomposeInventoryEquipment(EntityHandle clientHandle, EntityHandle equipmentEntHandle, WorldState.IReadonly worldStateRo)
    {
        if (equipmentEntHandle.IsInvalid)
        {
            return null;
        }

        if (worldStateRo.GetEntityDBRo().GetEntityType(equipmentEntHandle) != EntityType.Equipment)
        {
            return null;
        }

        var equipmentDb = worldStateRo.GetEquipmentDBRo();
        string equipmentDataId = equipmentDb.GetEquipmentDataId(equipmentEntHandle);
        int itemLevel = equipmentDb.GetItemLevel(equipmentEntHandle);

        // Fresh EquipmentRolls and EquipmentDynamicStats instances are handed to the database as
        // targets. The results are what the saved Equipment holds.
        var itemRolls = equipmentDb.CopyEquipmentRolls(equipmentEntHandle, new EquipmentRolls());
        var dynamicStats = equipmentDb.CopyEquipmentDynamicStats(equipmentEntHandle, new EquipmentDynamicStats());
        var equipment = new global::LansaLix.Ares.Networking.Equipment(equipmentDataId, itemLevel, itemRolls, dynamicStats);

        // The wrapper always holds a one-element array for a single inventory slot.
        return new EquipmentWrapper()
        {
            equipments = new global::LansaLix.Ares.Networking.Equipment[] { equipment }
        };
    }

    /// <summary>
    /// Hashes only the plain item's data id. Returns 0 for an invalid handle or any other entity
    /// type, like the equipment helper.
    /// </summary>
    static int GetInventoryPlainItemSaveHash(EntityHandle clientHandle, EntityHandle itemEntHandle, WorldState.IReadonly worldStateRo)
    {
        if (itemEntHandle.IsInvalid)
        {
            return 0;
        }

        if (worldStateRo.GetEntityDBRo().GetEntityType(itemEntHandle) != EntityType.PlainItem)
        {
            return 0;
        }

        var saveHash = new VerifyHash();
        var plainItemDb = worldStateRo.GetPlainItemDBRo();
        string plainItemDataId = plainItemDb.GetItemDataId(itemEntHandle);

        saveHash.Advance(plainItemDataId);

        return saveHash.hash;
    }

    /// <summary>
    /// Returns null unless the entity is a plain item. The result is a one-element PlainItem array
    /// carrying just the data id.
    /// </summary>
    static PlainItemWrapper DecomposeInventoryPlainItem(EntityHandle clientHandle, EntityHandle itemEntHandle, WorldState.IReadonly worldStateRo)
    {
        if (itemEntHandle.IsInvalid)
        {
            return null;
        }

        if (worldStateRo.GetEntityDBRo().GetEntityType(itemEntHandle) != EntityType.PlainItem)
        {
            return null;
        }

        var plainItemDb = worldStateRo.GetPlainItemDBRo();
        string plainItemDataId = plainItemDb.GetItemDataId(itemEntHandle);
        var plainItem = new global::LansaLix.Ares.Networking.PlainItem(plainItemDataId);

        return new PlainItemWrapper()
        {
            items = new global::LansaLix.Ares.Networking.PlainItem[] { plainItem }
        };
    }

    /// <summary>
    /// Hashes the quest reward pack's data id followed by its loot level, or returns 0 for an
    /// invalid handle or a different entity type.
    /// </summary>
    static int GetInventoryQuestRewardLootPackSaveHash(EntityHandle clientHandle, EntityHandle itemEntHandle, WorldState.IReadonly worldStateRo)
    {
        if (itemEntHandle.IsInvalid)
        {
            return 0;
        }

        if (worldStateRo.GetEntityDBRo().GetEntityType(itemEntHandle) != EntityType.QuestRewardLootPack)
        {
            return 0;
        }

        var saveHash = new VerifyHash();
        var lootPackDb = worldStateRo.GetQuestRewardLootPackDBRo();
        string lootPackDataId = lootPackDb.GetItemDataId(itemEntHandle);
        int lootLevel = lootPackDb.GetItemLootLevel(itemEntHandle);

        saveHash.Advance(lootPackDataId);
        saveHash.Advance(lootLevel);

        return saveHash.hash;
    }

    /// <summary>
    /// Builds a one-element QuestRewardLootPack array from data id and loot level, or null for
    /// invalid or differently typed entities.
    /// </summary>
    static QuestRewardLootPackWrapper DecomposeInventoryQuestRewardLootPack(EntityHandle clientHandle, EntityHandle itemEntHandle, WorldState.IReadonly worldStateRo)
    {
        if (itemEntHandle.IsInvalid)
        {
            return null;
        }

        if (worldStateRo.GetEntityDBRo().GetEntityType(itemEntHandle) != EntityType.QuestRewardLootPack)
        {
            return null;
        }
        var lootPackDb = worldStateRo.GetQuestRewardLootPackDBRo();
        string lootPackDataId = lootPackDb.GetItemDataId(itemEntHandle);
        int lootLevel = lootPackDb.GetItemLootLevel(itemEntHandle);

        var questRewardLootPack = new global::LansaLix.Ares.Networking.QuestRewardLootPack(lootPackDataId, lootLevel);

        return new QuestRewardLootPackWrapper()
        {
            lootPacks = new global::LansaLix.Ares.Networking.QuestRewardLootPack[] { questRewardLootPack }
        };
    }

    /// <summary>
    /// Hashes only the record loot pack's data id. Returns 0 unless the entity is a
    /// PlayerRecordLootPack.
    /// </summary>
    static int GetInventoryPlayerRecordLootPackSaveHash(EntityHandle clientHandle, EntityHandle itemEntHandle, WorldState.IReadonly worldStateRo)
    {
        if (itemEntHandle.IsInvalid)
        {
            return 0;
        }

        if (worldStateRo.GetEntityDBRo().GetEntityType(itemEntHandle) != EntityType.PlayerRecordLootPack)
        {
            return 0;
        }

        var saveHash = new VerifyHash();
        var lootPackDb = worldStateRo.GetPlayerRecordLootPackDBRo();
        string lootPackDataId = lootPackDb.GetItemDataId(itemEntHandle);

        saveHash.Advance(lootPackDataId);

        return saveHash.hash;
    }

    /// <summary>
    /// Returns a one-element PlayerRecordLootPack array holding the data id, or null for invalid or
    /// differently typed entities.
    /// </summary>
    static PlayerRecordLootPackWrapper DecomposeInventoryPlayerRecordLootPack(EntityHandle clientHandle, EntityHandle itemEntHandle, WorldState.IReadonly worldStateRo)
    {
        if (itemEntHandle.IsInvalid)
        {
            return null;
        }

        if (worldStateRo.GetEntityDBRo().GetEntityType(itemEntHandle) != EntityType.PlayerRecordLootPack)
        {
            return null;
        }

        var lootPackDb = worldStateRo.GetPlayerRecordLootPackDBRo();
        string lootPackDataId = lootPackDb.GetItemDataId(itemEntHandle);

        var playerRecordLootPack = new global::LansaLix.Ares.Networking.PlayerRecordLootPack(lootPackDataId);

        return new PlayerRecordLootPackWrapper()
        {
            lootPacks = new global::LansaLix.Ares.Networking.PlayerRecordLootPack[] { playerRecordLootPack }
        };
    }

    /// <summary>
    /// Hashes guid and value of every core stat that is not a player-level stat, in the order
    /// GetCoreStatEntries fills the list. Player-level stats go to Stats_Player instead, so each
    /// core stat belongs to exactly one of the two components.
    /// </summary>
    public static bool TryGetCharacterStatsSaveHash(EntityHandle clientEntHandle, WorldState.IReadonly worldStateRo, out VerifyHash saveHash)
    {
        saveHash = new VerifyHash();

        if (!worldStateRo.GetUnitCombatDBRo().TryGetUnitStateRo(clientEntHandle, out UnitState.IReadonly clientUnitState))
        {
            return false;
        }

        using (GenericPools.GetList(out List<StatEntryState.IReadonly> coreStatEntries))
        {
            clientUnitState.StatsRo.GetCoreStatEntries(coreStatEntries);
            foreach (StatEntryState.IReadonly coreStatEntry in coreStatEntries)
            {
                // This skip must stay the exact complement of the filter in
                // TryGetPlayerStatsSaveHash. Otherwise a stat would be saved twice or not at all.
                if (StatDataGuids.IsPlayerLevelStat(coreStatEntry.StatDataGuid))
                {
                    continue;
                }

                saveHash.Advance(coreStatEntry.StatDataGuid);
                saveHash.Advance(coreStatEntry.StatValue);
            }
        }

        return true;
    }

    /// <summary>
    /// Builds the character stats wrapper from the same filtered core stats the hash reads. It
    /// fails without logging when the entity has no unit state.
    /// </summary>
    public static bool TryCreateCharacterStatsSaveData(EntityHandle clientEntHandle, WorldState.IReadonly worldStateRo,
        out StatsWrapper saveData)
    {
        saveData = null;

        // saveData was already null; the branch only reports failure.
        if (!worldStateRo.GetUnitCombatDBRo().TryGetUnitStateRo(clientEntHandle, out UnitState.IReadonly clientUnitState))
        {
            saveData = null;
            return false;
        }

        using (GenericPools.GetList(out List<StatEntryState.IReadonly> coreStatEntries))
        {
            clientUnitState.StatsRo.GetCoreStatEntries(coreStatEntries);
            using (GenericPools.GetList(out List<Stat> stats))
            {
                foreach (StatEntryState.IReadonly coreStatEntry in coreStatEntries)
                {
                    if (StatDataGuids.IsPlayerLevelStat(coreStatEntry.StatDataGuid))
                    {
                        continue;
                    }

                    Stat stat = new Stat { statDataGuid = coreStatEntry.StatDataGuid, value = coreStatEntry.StatValue };
                    stats.Add(stat);
                }

                // Version 3 wrapper. If every core stat is a player-level stat, the array is empty
                // but the result is still true.
                saveData = new StatsWrapper(3, stats.ToArray());
            }
        }

        return true;
    }

    /// <summary>
    /// Mirror of the character stats hash that keeps only player-level stats. Example: with three
    /// core stats of which one is player-level, this hashes that one and the character version
    /// hashes the other two.
    /// </summary>
    public static bool TryGetPlayerStatsSaveHash(EntityHandle clientEntHandle, WorldState.IReadonly worldStateRo, out VerifyHash saveHash)
    {
        saveHash = new VerifyHash();

        if (!worldStateRo.GetUnitCombatDBRo().TryGetUnitStateRo(clientEntHandle, out UnitState.IReadonly clientUnitState))
        {
            return false;
        }

        using (GenericPools.GetList(out List<StatEntryState.IReadonly> coreStatEntries))
        {
            clientUnitState.StatsRo.GetCoreStatEntries(coreStatEntries);
            foreach (StatEntryState.IReadonly coreStatEntry in coreStatEntries)
            {
                // Inverted filter: only stats that IsPlayerLevelStat accepts pass.
                if (!StatDataGuids.IsPlayerLevelStat(coreStatEntry.StatDataGuid))
                {
                    continue;
                }

                saveHash.Advance(coreStatEntry.StatDataGuid);
                saveHash.Advance(coreStatEntry.StatValue);
            }
        }

        return true;
    }

    /// <summary>
    /// Builds the player stats wrapper from player-level core stats only. Unlike the character
    /// version it logs when the unit state is missing.
    /// </summary>
    public static bool TryCreatePlayerStatsSaveData(EntityHandle clientEntHandle, WorldState.IReadonly worldStateRo,
        out StatsWrapper saveData)
    {
        saveData = null;

        if (!worldStateRo.GetUnitCombatDBRo().TryGetUnitStateRo(clientEntHandle, out UnitState.IReadonly clientUnitState))
        {
            Log.Error(LogGroups.Save, $"Cannot find client {clientEntHandle} in {nameof(UnitCombatDB)}. Cannot save!");
            return false;
        }

        using (GenericPools.GetList(out List<StatEntryState.IReadonly> coreStatEntries))
        {
            clientUnitState.StatsRo.GetCoreStatEntries(coreStatEntries);
            using (GenericPools.GetList(out List<Stat> stats))
            {
                foreach (StatEntryState.IReadonly coreStatEntry in coreStatEntries)
                {
                    if (!StatDataGuids.IsPlayerLevelStat(coreStatEntry.StatDataGuid))
                    {
                        continue;
                    }

                    Stat stat = new Stat { statDataGuid = coreStatEntry.StatDataGuid, value = coreStatEntry.StatValue };
                    stats.Add(stat);
                }

                saveData = new StatsWrapper(3, stats.ToArray());
            }
        }

        return true;
    }

    /// <summary>
    /// Hashes the boosted XP fields, using defaults for any the database does not hold: earned XP
    /// 0, last award day -1, partial-day deduction 0, last daily-challenge boost start 0. Presence
    /// is checked against the unit combat database, not the boosted XP database.
    /// </summary>
    public static bool TryGetPlayerBoostedXpSaveHash(EntityHandle clientEntHandle, WorldState.IReadonly worldStateRo, out VerifyHash saveHash)
    {
        saveHash = new VerifyHash();

        UnitCombatDB.IReadonly unitCombatDb = worldStateRo.GetUnitCombatDBRo();
        BoostedXpDB.IReadonly boostedXpDb = worldStateRo.GetBoostedXpDBRo();

        if (!unitCombatDb.GetHasEntity(clientEntHandle))
        {
            return false;
        }

        // These defaults must match those in TryCreatePlayerBoostedXpSaveData. A difference would
        // make the hash disagree with what gets saved.
        int earnedXp = 0;
        int lastAwardXpDay = -1;
        int partialDayDeduction = 0;
        long lastDailyChallengeXpBoostStartTimeSeconds = 0;
        if (boostedXpDb.TryGetBoostedXpEarned(clientEntHandle, out int xp))
        {
            earnedXp = xp;
        }

        if (boostedXpDb.TryGetBoostedXpLastAwardDayAndPartialDayDeduction(clientEntHandle, out int savedLastAwardXpDay, out int savedPartialDayDeduction))
        {
            lastAwardXpDay = savedLastAwardXpDay;
            partialDayDeduction = savedPartialDayDeduction;
        }

        if (boostedXpDb.TryGetStartTimeSecondsForLastDailyChallengeXpBoost(clientEntHandle, out long lastStartTimeSeconds))
        {
            lastDailyChallengeXpBoostStartTimeSeconds = lastStartTimeSeconds;
        }

        // Fields are hashed in a fixed order. Swapping two of them changes the hash even when the
        // values are the same.
        saveHash.Advance(earnedXp);
        saveHash.Advance(lastAwardXpDay);
        saveHash.Advance(partialDayDeduction);
        saveHash.Advance(lastDailyChallengeXpBoostStartTimeSeconds);

        return true;
    }

    /// <summary>
    /// Builds the boosted XP wrapper with the same defaults and lookups as the hash. Missing
    /// boosted XP data still yields a wrapper with those defaults, as long as the unit exists.
    /// </summary>
    public static bool TryCreatePlayerBoostedXpSaveData(EntityHandle clientEntHandle, WorldState.IReadonly worldStateRo, out BoostedXpWrapper boostedXp)
    {
        boostedXp = null;

        UnitCombatDB.IReadonly unitCombatDb = worldStateRo.GetUnitCombatDBRo();
        BoostedXpDB.IReadonly boostedXpDb = worldStateRo.GetBoostedXpDBRo();

        if (!unitCombatDb.GetHasEntity(clientEntHandle))
        {
            return false;
        }

        int earnedXp = 0;
        int lastAwardXpDay = -1;
        int partialDayDeduction = 0;
        long lastDailyChallengeXpBoostStartTimeSeconds = 0;
        if (boostedXpDb.TryGetBoostedXpEarned(clientEntHandle, out int xp))
        {
            earnedXp = xp;
        }

        if (boostedXpDb.TryGetBoostedXpLastAwardDayAndPartialDayDeduction(clientEntHandle, out int savedLastAwardXpDay, out int savedPartialDayDeduction))
        {
            lastAwardXpDay = savedLastAwardXpDay;
            partialDayDeduction = savedPartialDayDeduction;
        }

        if (boostedXpDb.TryGetStartTimeSecondsForLastDailyChallengeXpBoost(clientEntHandle, out long lastStartTimeSeconds))
        {
            lastDailyChallengeXpBoostStartTimeSeconds = lastStartTimeSeconds;
        }

        // Constructor arguments follow the same order the hash feeds the fields.
        boostedXp = new BoostedXpWrapper(3, earnedXp, lastAwardXpDay,
            partialDayDeduction, lastDailyChallengeXpBoostStartTimeSeconds);

        return true;
    }

    /// <summary>
    /// Requires the entity in both the unit combat database and the cosmetic vault database. It
    /// hashes the day the vault was last seen, guardians fought since then and each history entry's
    /// day of year and vault count.
    /// </summary>
    public static bool TryGetCosmeticVaultSaveHash(EntityHandle clientEntHandle, WorldState.IReadonly worldStateRo, out VerifyHash saveHash)
    {
        saveHash = new VerifyHash();

        if (!worldStateRo.GetUnitCombatDBRo().GetHasEntity(clientEntHandle))
        {
            return false;
        }

        var vaultDB = worldStateRo.GetCosmeticVaultDBRo();

        // Missing vault data fails the hash. SaveCharacterSheet then sees a non-Valid status and
        // skips this component.
        if (!vaultDB.GetHasEntity(clientEntHandle))
        {
            return false;
        }

        saveHash.Advance(vaultDB.GetDayLastVaultSeen(clientEntHandle));
        saveHash.Advance(vaultDB.GetGuardiansFoughtSinceLastVaultSeen(clientEntHandle));

        // History entries are hashed in database order. Reordering them with the same contents
        // changes the hash.
        foreach (CosmeticVaultHistoryEntry.IReadonly entry in vaultDB.GetVaultHistory(clientEntHandle))
        {
            saveHash.Advance(entry.GetDayOfYear());
            saveHash.Advance(entry.GetNumVaultsSeen());
        }

        return true;
    }

    /// <summary>
    /// Builds the vault wrapper after the same two presence checks as the hash. Neither failure is
    /// logged.
    /// </summary>
    public static bool TryCreateCosmeticVaultSaveData(EntityHandle clientEntHandle, WorldState.IReadonly worldStateRo, out CosmeticVaultWrapper cosmeticVault)
    {
        cosmeticVault = null;
        var unitCombatDb = worldStateRo.GetUnitCombatDBRo();

        if (!unitCombatDb.GetHasEntity(clientEntHandle))
        {
            return false;
        }

        var vaultDB = worldStateRo.GetCosmeticVaultDBRo();

        if (!vaultDB.GetHasEntity(clientEntHandle))
        {
            return false;
        }

        int dayLastVaultSeen = vaultDB.GetDayLastVaultSeen(clientEntHandle);
        int guardiansFoughtSinceLastVaultSeen = vaultDB.GetGuardiansFoughtSinceLastVaultSeen(clientEntHandle);
        IReadOnlyList<CosmeticVaultHistoryEntry.IReadonly> vaultEntries = vaultDB.GetVaultHistory(clientEntHandle);
        // The array is sized to the history count, so an empty history gives an empty array rather
        // than null.
        CosmeticVaultHistoryEntryWrapper[] saveVaultEntries = new CosmeticVaultHistoryEntryWrapper[vaultEntries.Count];

        for (int i = 0; i < saveVaultEntries.Length; ++i)
        {
            saveVaultEntries[i] = new CosmeticVaultHistoryEntryWrapper(vaultEntries[i].GetDayOfYear(), vaultEntries[i].GetNumVaultsSeen());
        }

        cosmeticVault = new CosmeticVaultWrapper(3, dayLastVaultSeen, guardiansFoughtSinceLastVaultSeen, saveVaultEntries);
        return true;
    }

    /// <summary>
    /// Hashes each first-time loot id in index order. Returns false only when the unit is missing
    /// from the unit combat database.
    /// </summary>
    public static bool TryGetCharacterFirstTimeLootSaveHash(EntityHandle clientEntHandle, WorldState.IReadonly worldStateRo, out VerifyHash saveHash)
    {
        saveHash = new VerifyHash();

        var unitCombatDb = worldStateRo.GetUnitCombatDBRo();
        if (!unitCombatDb.GetHasEntity(clientEntHandle))
        {
            return false;
        }

        var firstTimeLootIdsRo = unitCombatDb.GetFirstTimeLootsRo(clientEntHandle);

        // An empty loot list still returns true with an unadvanced hash.
        for (int i = 0; i < firstTimeLootIdsRo.Count; i++)
        {
            saveHash.Advance(firstTimeLootIdsRo[i]);
        }

        return true;
    }

    /// <summary>
    /// Builds a LootWrapper holding one Loot per first-time loot id, in the same order the hash
    /// reads them.
    /// </summary>
    public static bool TryCreateCharacterFirstTimeLootSaveData(EntityHandle clientEntHandle, WorldState.IReadonly worldStateRo, out LootWrapper saveData)
    {
        saveData = null;
        var unitCombatDb = worldStateRo.GetUnitCombatDBRo();
        if (!unitCombatDb.GetHasEntity(clientEntHandle))
        {
            Log.Error(LogGroups.Save, $"Cannot find client {clientEntHandle} in {nameof(UnitCombatDB)}. Cannot save!");
            return false;
        }

        var firstTimeLootIdsRo = unitCombatDb.GetFirstTimeLootsRo(clientEntHandle);

        // Sized to the id count. An empty list saves an empty array.
        Loot[] firstTimeLoots = new Loot[firstTimeLootIdsRo.Count];

        for (int i = 0; i < firstTimeLootIdsRo.Count; i++)
        {
            firstTimeLoots[i] = new Loot
            {
                lootId = firstTimeLootIdsRo[i]
            };
        }

        saveData = new LootWrapper(3, firstTimeLoots);
        return true;
    }

    /// <summary>
    /// Hashes character-scoped record variable sets plus the saved hub dialogue events, the
    /// intro-run flag and the patch version. The player-scoped sets are hashed by
    /// TryGetPlayerRecordSaveHash, and the manifest's scope for each set id decides which component
    /// owns it.
    /// </summary>
    public static bool TryGetCharacterRecordSaveHash(EntityHandle clientEntHandle, WorldState.IReadonly worldStateRo, AssetLibrary assetLibrary, out VerifyHash saveHash)
    {
        saveHash = new VerifyHash();

        var playerRecordDb = worldStateRo.GetPlayerRecordDBRo();
        var manifestData = assetLibrary.GetOrLoadGlobalGameData().GetPlayerRecordManifestData();

        if (!playerRecordDb.GetHasEntity(clientEntHandle))
        {
            return false;
        }

        int patchVersion;
        using (GenericPools.GetList(out List<IPlayerRecordVariableSet> variableSets))
        {
            playerRecordDb.GetAllVariableSets(clientEntHandle, variableSets);
            foreach (var variableSet in variableSets)
            {
                // Set ids of 0 or below are ignored here. The create method logs and drops them,
                // so both sides agree on what is saved.
                if (variableSet.SetId > 0 && manifestData.ScopeForSet(variableSet.SetId) == PlayerRecordVariableScope.Character)
                {
                    saveHash.Advance((int)variableSet.SetId);
                    saveHash.Advance((int)variableSet.DataType);
                    // Id and data type are hashed before the set's contents, so a set changing
                    // type with the same contents still changes the hash.
                    saveHash.Advance(variableSet);
                }
            }
        }

        // The dialogue-event fields and the intro-run flag belong only to the character records.
        // The player-scope hash does not read them.
        saveHash.Advance(playerRecordDb.GetRunsCompletedWhenDialogueEventsWereSaved(clientEntHandle));
        saveHash.AdvanceList(playerRecordDb.GetSavedHubRolledDialogueEventGuids(clientEntHandle));
        saveHash.Advance(playerRecordDb.GetIntroRunCompleted(clientEntHandle));

        // The patch version is hashed last. Bumping it alone forces a records save.
        patchVersion = playerRecordDb.GetPatchVersion(clientEntHandle);
        saveHash.Advance(patchVersion);

        return true;
    }

    /// <summary>
    /// Builds the character records wrapper. Each character-scoped set is encoded as base64 with
    /// its id and type, followed by the rolled hub dialogue events, intro-run flag and patch
    /// version. A missing entity is logged as an error and fails the save.
    /// </summary>
    public static bool TryCreateCharacterRecordSaveData(EntityHandle clientEntHandle, WorldState.IReadonly worldStateRo, AssetLibrary assetLibrary, out RecordsWrapper saveData)
    {
        saveData = null;

        var playerRecordDb = worldStateRo.GetPlayerRecordDBRo();
        var manifestData = assetLibrary.GetOrLoadGlobalGameData().GetPlayerRecordManifestData();

        if (!playerRecordDb.GetHasEntity(clientEntHandle))
        {
            Log.Error(LogGroups.Save, $"Cannot find client {clientEntHandle} in {nameof(PlayerRecordDBV2)}. Cannot save!");
            return false;
        }

        using (GenericPools.GetList(out List<IPlayerRecordVariableSet> variableSets))
        {
            playerRecordDb.GetAllVariableSets(clientEntHandle, variableSets);
            List<RecordVariableSet> recordVariableSets = new List<RecordVariableSet>();
            foreach (var variableSet in variableSets)
            {
                // Non-positive set ids are dropped with an error instead of being saved.
                if (variableSet.SetId <= 0)
                {
                    Log.Error(LogGroups.Gameplay, $"Attempting to save a player record variable set with ID {variableSet.SetId}. This shouldn't happen, throwing away that data");
                    continue;
                }

                if (manifestData.ScopeForSet(variableSet.SetId) == PlayerRecordVariableScope.Character)
                {
                    RecordVariableSet recordVariableSet = new RecordVariableSet();
                    recordVariableSet.setId = variableSet.SetId;
                    recordVariableSet.setDataType = variableSet.DataType;

                    // The set's contents are saved as a base64 string. The hash fed the set object
                    // itself.
                    recordVariableSet.base64EncodedData = variableSet.ToBase64();
                    recordVariableSets.Add(recordVariableSet);
                }
            }

            // The guid list is filled by the database into the wrapper's own rolledEventGuids
            // collection, so that collection must already exist when the wrapper is constructed.
            RolledDialogueEvents rolledDialogueEvents = new RolledDialogueEvents();
            rolledDialogueEvents.runsCompletedWhenEventsWereSaved = playerRecordDb.GetRunsCompletedWhenDialogueEventsWereSaved(clientEntHandle);
            playerRecordDb.GetSavedHubRolledDialogueEventGuids(clientEntHandle, rolledDialogueEvents.rolledEventGuids);

            bool hasValidIntroRunFlag = playerRecordDb.GetIntroRunCompleted(clientEntHandle);

            int patchVersion = playerRecordDb.GetPatchVersion(clientEntHandle);
            // Version 3 records wrapper; the character variant carries dialogue events and the
            // intro-run flag.
            saveData = new RecordsWrapper(3, patchVersion, recordVariableSets.ToArray(), rolledDialogueEvents, hasValidIntroRunFlag);

            return true;
        }
    }

    /// <summary>
    /// Player-scope counterpart of the character records hash. It hashes only sets whose manifest
    /// scope is Player, then the patch version, with no dialogue or intro-run data.
    /// </summary>
    public static bool TryGetPlayerRecordSaveHash(EntityHandle clientEntHandle, WorldState.IReadonly worldStateRo, AssetLibrary assetLibrary, out VerifyHash saveHash)
    {
        saveHash = new VerifyHash();

        var playerRecordDb = worldStateRo.GetPlayerRecordDBRo();
        var manifestData = assetLibrary.GetOrLoadGlobalGameData().GetPlayerRecordManifestData();

        if (!playerRecordDb.GetHasEntity(clientEntHandle))
        {
            return false;
        }

        int patchVersion;
        using (GenericPools.GetList(out List<IPlayerRecordVariableSet> variableSets))
        {
            playerRecordDb.GetAllVariableSets(clientEntHandle, variableSets);
            foreach (var variableSet in variableSets)
            {
                // Same positive-id rule as the character hash, with Player scope as the filter.
                if (variableSet.SetId > 0 && manifestData.ScopeForSet(variableSet.SetId) == PlayerRecordVariableScope.Player)
                {
                    saveHash.Advance((int)variableSet.SetId);
                    saveHash.Advance((int)variableSet.DataType);
                    saveHash.Advance(variableSet);
                }
            }
        }

        patchVersion = playerRecordDb.GetPatchVersion(clientEntHandle);
        saveHash.Advance(patchVersion);

        return true;
    }

    /// <summary>
    /// Builds the player records wrapper from player-scoped sets only. Dialogue events are passed
    /// as null and the intro-run flag as false, because those belong to the character records.
    /// </summary>
    public static bool TryCreatePlayerRecordSaveData(EntityHandle clientEntHandle, WorldState.IReadonly worldStateRo, AssetLibrary assetLibrary, out RecordsWrapper saveData)
    {
        saveData = null;

        var playerRecordDb = worldStateRo.GetPlayerRecordDBRo();
        var manifestData = assetLibrary.GetOrLoadGlobalGameData().GetPlayerRecordManifestData();

        if (!playerRecordDb.GetHasEntity(clientEntHandle))
        {
            Log.Error(LogGroups.Save, $"Cannot find client {clientEntHandle} in {nameof(PlayerRecordDBV2)}. Cannot save!");
            return false;
        }

        using (GenericPools.GetList(out List<IPlayerRecordVariableSet> variableSets))
        {
            playerRecordDb.GetAllVariableSets(clientEntHandle, variableSets);
            List<RecordVariableSet> recordVariableSets = new List<RecordVariableSet>();
            foreach (var variableSet in variableSets)
            {
                if (variableSet.SetId <= 0)
                {
                    Log.Error(LogGroups.Gameplay, $"Attempting to save a player record variable set with ID {variableSet.SetId}. This shouldn't happen, throwing away that data");
                    continue;
                }

                if (manifestData.ScopeForSet(variableSet.SetId) == PlayerRecordVariableScope.Player)
                {
                    RecordVariableSet recordVariableSet = new RecordVariableSet();
                    recordVariableSet.setId = variableSet.SetId;
                    recordVariableSet.setDataType = variableSet.DataType;

                    recordVariableSet.base64EncodedData = variableSet.ToBase64();
                    recordVariableSets.Add(recordVariableSet);
                }
            }

            int patchVersion = playerRecordDb.GetPatchVersion(clientEntHandle);
            // The null and false arguments mark the character-only fields as unused for this
            // component.
            saveData = new RecordsWrapper(3, patchVersion, recordVariableSets.ToArray(), null, false);

            return true;
        }
    }

    /// <summary>
    /// Hashes each active quest that has a QuestData asset and a QuestState: its sub-objective ids
    /// and absolute progress, then its guid. It then hashes the daily refresh day, tracked and
    /// dirty quest guids, pending rewards and the active-state change counter.
    /// </summary>
    public static bool TryGetCharacterQuestsSaveHash(EntityHandle clientEntHandle, WorldState.IReadonly worldStateRo, AssetLibrary assetLibrary, out VerifyHash saveHash)
    {
        saveHash = new VerifyHash();

        var questDB = worldStateRo.GetQuestDBRo();
        if (!questDB.GetHasEntity(clientEntHandle))
        {
            return false;
        }

        using (GenericPools.GetList(out List<string> activeQuests))
        {
            questDB.GetActiveQuests(clientEntHandle, activeQuests);
            foreach (string questDataGuid in activeQuests)
            {
                // Quests whose data asset cannot be found contribute nothing. The create method
                // skips them the same way, so they are dropped from the save.
                if (assetLibrary.TryGetData(questDataGuid, out QuestData questData))
                {
                    QuestState questState = questDB.FindQuestState(clientEntHandle, questDataGuid);
                    if (questState != null)
                    {
                        foreach (QuestSubObjectiveProgress curProgress in questState.GetAllSubObjectiveProgress())
                        {
                            saveHash.Advance(curProgress.GetId());
                            saveHash.Advance(curProgress.GetAbsoluteProgress());
                        }
                        // The guid is hashed after the progress values, so moving progress between
                        // two quests still changes the hash.
                        saveHash.Advance(questDataGuid);
                    }
                }
            }
            // Hashed even when there are no active quests, so a daily refresh alone triggers a
            // save.
            saveHash.Advance(questDB.GetDailyQuestDayLastRefreshed(clientEntHandle));

            using (GenericPools.GetList(out List<string> trackedQuestGuids))
            {
                questDB.GetAllTrackedQuests(clientEntHandle, trackedQuestGuids);
                saveHash.AdvanceList(trackedQuestGuids);

                using (GenericPools.GetList(out List<string> dirtyQuestGuids))
                {
                    questDB.GetAllDirtyQuests(clientEntHandle, dirtyQuestGuids);
                    saveHash.AdvanceList(dirtyQuestGuids);

                    // Pending rewards are fed whole through the Advance overload for their
                    // read-only type. The create method saves quest guid, cosmetic guid and
                    // grant-failure count from each.
                    foreach (PendingQuestReward.IReadonly curPendingReward in questDB.GetPendingQuestRewards(clientEntHandle))
                    {
                        saveHash.Advance(curPendingReward);
                    }

                    var questActiveStateChangeCounter = questDB.GetQuestActiveStateChangeCounter(clientEntHandle);
                    saveHash.Advance(questActiveStateChangeCounter);

                    return true;
                }
            }
        }
    }

    /// <summary>
    /// Builds the quests wrapper from the same active-quest filter as the hash, carrying per-quest
    /// sub-objective progress plus the daily refresh day, tracked and dirty guids, pending rewards
    /// and change counter. A missing entity is logged and fails the save.
    /// </summary>
    public static bool TryCreateCharacterQuestsSaveData(EntityHandle clientEntHandle, WorldState.IReadonly worldStateRo, AssetLibrary assetLibrary, out QuestsWrapper saveData)
    {
        saveData = null;

        var questDB = worldStateRo.GetQuestDBRo();
        if (!questDB.GetHasEntity(clientEntHandle))
        {
            Log.Error(LogGroups.Save, $"Cannot find client {clientEntHandle} in {nameof(QuestDB)}. Cannot save!");
            return false;
        }

        using (GenericPools.GetList(out List<string> activeQuests))
        {
            questDB.GetActiveQuests(clientEntHandle, activeQuests);
            List<Networking.Quest> questList = new List<Networking.Quest>();
            foreach (string questDataGuid in activeQuests)
            {
                // Both the data asset and the quest state must exist for a quest to be saved. If
                // either is missing, the quest is skipped.
                if (assetLibrary.TryGetData(questDataGuid, out QuestData questData))
                {
                    QuestState questState = questDB.FindQuestState(clientEntHandle, questDataGuid);
                    if (questState != null)
                    {
                        List<global::LansaLix.Ares.Networking.QuestSubObjectiveProgress> subObjectiveProgress = new List<global::LansaLix.Ares.Networking.QuestSubObjectiveProgress>();
                        foreach (QuestSubObjectiveProgress subObjective in questState.GetAllSubObjectiveProgress())
                        {
                            global::LansaLix.Ares.Networking.QuestSubObjectiveProgress subQuestProgress = new global::LansaLix.Ares.Networking.QuestSubObjectiveProgress(subObjective.GetId(), subObjective.GetAbsoluteProgress());
                            subObjectiveProgress.Add(subQuestProgress);
                        }
                        global::LansaLix.Ares.Networking.Quest quest = new Networking.Quest(questDataGuid, subObjectiveProgress);
                        questList.Add(quest);
                    }
                }
            }

            int dailyQuestDayLastRefreshed = questDB.GetDailyQuestDayLastRefreshed(clientEntHandle);

            // Both pooled lists stay alive until the wrapper has copied them with ToArray.
            using (GenericPools.GetList(out List<string> trackedQuestGuids))
            using (GenericPools.GetList(out List<string> dirtyQuestGuids))
            {
                questDB.GetAllTrackedQuests(clientEntHandle, trackedQuestGuids);
                questDB.GetAllDirtyQuests(clientEntHandle, dirtyQuestGuids);

                List<global::LansaLix.Ares.Networking.PendingQuestReward> pendingQuestRewardList = new List<global::LansaLix.Ares.Networking.PendingQuestReward>();
                foreach (PendingQuestReward.IReadonly pendingQuestReward in questDB.GetPendingQuestRewards(clientEntHandle))
                {
                    global::LansaLix.Ares.Networking.PendingQuestReward serializablePendingReward = new Networking.PendingQuestReward(pendingQuestReward.GetQuestDataGuid(), pendingQuestReward.GetCosmeticDataGuid(), pendingQuestReward.GetNumGrantFailures());
                    pendingQuestRewardList.Add(serializablePendingReward);
                }
                var questActiveStateChangeCounter = questDB.GetQuestActiveStateChangeCounter(clientEntHandle);
                // Version 3; argument order follows the fields the hash reads.
                saveData = new Networking.QuestsWrapper(3, dailyQuestDayLastRefreshed, questList.ToArray(), trackedQuestGuids.ToArray(), dirtyQuestGuids.ToArray(), pendingQuestRewardList.ToArray(), questActiveStateChangeCounter);
                return true;
            }
        }
    }

    /// <summary>
    /// Hashes the current class data id and the class id stored for daily-challenge restoration. It
    /// fails only when the current class id cannot be read.
    /// </summary>
    public static bool TryGetCharacterClassSaveHash(EntityHandle clientEntHandle, WorldState.IReadonly worldStateRo, out VerifyHash saveHash)
    {
        saveHash = new VerifyHash();

        CharacterClassDB.IReadonly characterClassDb = worldStateRo.GetCharacterClassDBRo();

        // The third argument here is false, while the create method passes true for the same
        // lookup.
        if (!characterClassDb.TryGetCharacterClassDataId(clientEntHandle, out string characterClassDataId, false))
        {
            return false;
        }
        // The restoration lookup's result is ignored. Whatever string it yields is hashed, and the
        // create method saves that same string.
        characterClassDb.TryGetCharacterClassIdForDailyChallengeRestoration(clientEntHandle, out string characterClassIdForDailyChallengeRestoration, noErrorIfMissing: true);

        saveHash.Advance(characterClassDataId);
        saveHash.Advance(characterClassIdForDailyChallengeRestoration);

        return true;
    }

    /// <summary>
    /// Builds the class wrapper from the current class id and the daily-challenge restoration id.
    /// It fails without a wrapper when the current class id is unavailable.
    /// </summary>
    public static bool TryCreateCharacterClassSaveData(EntityHandle clientEntHandle, WorldState.IReadonly worldStateRo,
        out CharacterClassWrapper saveData)
    {
        saveData = null;

        CharacterClassDB.IReadonly characterClassDb = worldStateRo.GetCharacterClassDBRo();

        // Any failure here leaves saveData null, and TryCreateAndSendSaveData then returns false
        // for the class component.
        if (!characterClassDb.TryGetCharacterClassDataId(clientEntHandle, out string characterClassDataId, true))
        {
            return false;
        }
        characterClassDb.TryGetCharacterClassIdForDailyChallengeRestoration(clientEntHandle, out string characterClassIdForDailyChallengeRestoration, noErrorIfMissing: true);

        saveData = new CharacterClassWrapper(3, characterClassDataId, characterClassIdForDailyChallengeRestoration);
        return true;
    }

    /// <summary>
    /// Hashes the season state in the same order the Season object is filled: current season and
    /// slice, pending rewards, claimed rewards, selected reward season, per-season progress, item
    /// unlock level and level history.
    /// </summary>
    public static bool TryGetPlayerSeasonSaveHash(EntityHandle clientEntHandle, WorldState.IReadonly worldStateRo, out VerifyHash saveHash)
    {
        saveHash = new VerifyHash();

        var seasonDb = worldStateRo.GetSeasonDBRo();
        if (!seasonDb.GetHasEntity(clientEntHandle))
        {
            return false;
        }

        saveHash.Advance(seasonDb.GetCurrentSeasonGuid(clientEntHandle));
        saveHash.Advance(seasonDb.GetCurrentSeasonSliceGuid(clientEntHandle));
        // Each pending reward contributes both its season guid and reward guid, so moving a reward
        // between seasons changes the hash.
        foreach (PendingSeasonReward.IReadonly pendingRewards in seasonDb.GetPendingSeasonRewards(clientEntHandle))
        {
            saveHash.Advance(pendingRewards.GetSeasonDataGuid());
            saveHash.Advance(pendingRewards.GetSeasonRewardDataGuid());
        }

        foreach (ClaimedSeasonReward.IReadonly claimedRewards in seasonDb.GetClaimedSeasonRewards(clientEntHandle))
        {
            saveHash.Advance(claimedRewards.GetSeasonRewardDataGuid());
        }

        saveHash.Advance(seasonDb.GetSelectedRewardsSeasonGuid(clientEntHandle));
        foreach (SeasonProgress.IReadonly seasonProgress in seasonDb.GetAllRewardSeasonsProgress(clientEntHandle))
        {
            saveHash.Advance(seasonProgress.GetSeasonDataGuid());
            saveHash.Advance(seasonProgress.GetSeasonProgressLevel());
        }
        saveHash.Advance(seasonDb.GetSeasonItemUnlockProgressLevel(clientEntHandle));

        foreach (SeasonLevelHistoryEntry.IReadonly entries in seasonDb.GetSeasonLevelHistory(clientEntHandle))
        {
            saveHash.Advance(entries.GetSeasonDataGuid());
            saveHash.Advance(entries.GetSeasonLevel());
        }

        return true;
    }

    /// <summary>
    /// Builds the Season save object from the season database, converting each read-only entry into
    /// its serializable counterpart. A missing entity is logged and fails the save.
    /// </summary>
    public static bool TryCreatePlayerSeasonSaveData(EntityHandle clientEntHandle, WorldState.IReadonly worldStateRo,
        out Season saveData)
    {
        saveData = null;

        var seasonDb = worldStateRo.GetSeasonDBRo();
        if (!seasonDb.GetHasEntity(clientEntHandle))
        {
            Log.Error(LogGroups.Save, $"Cannot find client {clientEntHandle} in {nameof(SeasonDB)}. Cannot save!");
            return false;
        }

        var pendingSeasonRewards = new List<global::LansaLix.Ares.Networking.PendingSeasonReward>();
        foreach (PendingSeasonReward.IReadonly pendingReward in seasonDb.GetPendingSeasonRewards(clientEntHandle))
        {
            global::LansaLix.Ares.Networking.PendingSeasonReward serializablePendingRewards = new();
            serializablePendingRewards.seasonDataGuid = pendingReward.GetSeasonDataGuid();
            serializablePendingRewards.seasonRewardDataGuid = pendingReward.GetSeasonRewardDataGuid();

            pendingSeasonRewards.Add(serializablePendingRewards);
        }

        var progressPerSeason = new List<global::LansaLix.Ares.Networking.SeasonProgress>();
        foreach (SeasonProgress.IReadonly seasonProgress in seasonDb.GetAllRewardSeasonsProgress(clientEntHandle))
        {
            global::LansaLix.Ares.Networking.SeasonProgress serializableSeasonProgress = new();
            serializableSeasonProgress.progressForSeasonDataGuid = seasonProgress.GetSeasonDataGuid();
            serializableSeasonProgress.progressLevelForSeason = seasonProgress.GetSeasonProgressLevel();
            progressPerSeason.Add(serializableSeasonProgress);
        }

        global::LansaLix.Ares.Networking.Season season = new();
        season.currentSeasonGuid = seasonDb.GetCurrentSeasonGuid(clientEntHandle);
        season.currentSeasonSliceGuid = seasonDb.GetCurrentSeasonSliceGuid(clientEntHandle);
        season.pendingSeasonRewards = pendingSeasonRewards.ToArray();
        // Claimed rewards are gathered into a pooled list through the list-filling overload. They
        // must be converted before the using block returns the list.
        using (GenericPools.GetList(out List<ClaimedSeasonReward.IReadonly> claimedSeasonRewards))
        {
            seasonDb.GetClaimedSeasonRewards(clientEntHandle, claimedSeasonRewards);
            // Only the reward guid of each claimed reward is saved, which matches what the hash
            // reads.
            season.claimedSeasonRewards = claimedSeasonRewards.ConvertAll(
                (i) => new global::LansaLix.Ares.Networking.ClaimedSeasonReward()
                {
                    seasonRewardDataGuid = i.GetSeasonRewardDataGuid()
                }).ToArray();
            season.selectedRewardSeasonGuid = seasonDb.GetSelectedRewardsSeasonGuid(clientEntHandle);
            season.allRewardSeasonsProgress = progressPerSeason.ToArray();
            season.seasonItemUnlockProgress = seasonDb.GetSeasonItemUnlockProgressLevel(clientEntHandle);

            var seasonLevelHistory = new List<global::LansaLix.Ares.Networking.SeasonLevelHistoryEntry>();
            foreach (SeasonLevelHistoryEntry.IReadonly seasonLevelEntry in seasonDb.GetSeasonLevelHistory(clientEntHandle))
            {
                var entry = new global::LansaLix.Ares.Networking.SeasonLevelHistoryEntry(seasonLevelEntry.GetSeasonDataGuid(), seasonLevelEntry.GetSeasonLevel());
                seasonLevelHistory.Add(entry);
            }
            season.seasonLevelHistory = seasonLevelHistory.ToArray();

            saveData = season;
            return true;
        }
    }

    /// <summary>
    /// Hashes each friendship state whole, in the order GetFriendshipStates fills the list. It
    /// fails when the entity has no friendship data.
    /// </summary>
    public static bool TryGetCharacterFriendshipSaveHash(EntityHandle clientEntHandle, WorldState.IReadonly worldStateRo, out VerifyHash saveHash)
    {
        saveHash = new VerifyHash();

        var friendshipDB = worldStateRo.GetFriendshipDBRo();
        if (!friendshipDB.GetHasEntity(clientEntHandle))
        {
            return false;
        }

        // A new list is allocated on each call here rather than taken from GenericPools.
        List<FriendshipState.IReadonly> friendshipList = new List<FriendshipState.IReadonly>();
        friendshipDB.GetFriendshipStates(clientEntHandle, friendshipList);

        foreach (FriendshipState.IReadonly friendship in friendshipList)
        {
            saveHash.Advance(friendship);
        }

        return true;
    }

    /// <summary>
    /// Builds the friendship wrapper from each state's NPC guid, points and level. This builder
    /// does not check whether the entity exists before reading, and always returns true.
    /// </summary>
    public static bool TryCreateCharacterFriendshipSaveData(EntityHandle clientEntHandle, WorldState.IReadonly worldStateRo, out FriendshipWrapper saveData)
    {
        saveData = null;

        var friendshipDB = worldStateRo.GetFriendshipDBRo();

        // The list is filled by the database. An entity with no friendships yields an empty array
        // in the wrapper.
        List<FriendshipState.IReadonly> friendshipList = new List<FriendshipState.IReadonly>();
        friendshipDB.GetFriendshipStates(clientEntHandle, friendshipList);

        var friendshipStateList = new List<global::LansaLix.Ares.Networking.FriendshipState>();
        foreach (var friendship in friendshipList)
        {
            var friendshipState = new global::LansaLix.Ares.Networking.FriendshipState(friendship.GetNpcGuid(), friendship.GetFriendshipPoints(), friendship.GetFriendshipLevel());
            friendshipStateList.Add(friendshipState);
        }

        // Version 3 wrapper. An empty friendship array is still saved.
        saveData = new FriendshipWrapper(3, friendshipStateList.ToArray());
        return true;
    }

    /// <summary>
    /// Succeeds whenever the entity exists, without feeding any data. As long as the stored hash
    /// also came from this method, the values match, so SaveCharacterSheet only sends this
    /// component when its stored entry is Cleared.
    /// </summary>
    public static bool TryGetPlayerResetSaveHash(EntityHandle clientEntHandle, WorldState.IReadonly worldStateRo, out VerifyHash saveHash)
    {
        saveHash = new VerifyHash();

        // This doesn't contain any form of hash data.
        if (!worldStateRo.GetEntityDBRo().GetHasEntity(clientEntHandle))
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// Always succeeds and produces a version 3 wrapper with no other contents. It does not look at
    /// the world state.
    /// </summary>
    public static bool TryCreatePlayerResetSaveData(EntityHandle clientEntHandle, WorldState.IReadonly worldStateRo, out PlayerResetWrapper saveData)
    {
        saveData = new PlayerResetWrapper(3);
        return true;
    }
    }
}
