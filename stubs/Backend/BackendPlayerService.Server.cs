// Stand-in for the backend's player service (continued; the backend is not here): what the world server saves of a player and their character. A part saved is held for the player until their cached data is sent, then written into the backend store, so a later load reads it back.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using LansaLix.Ares.Networking;

namespace LansaLix
{
    public sealed partial class BackendPlayerService
    {
        public sealed partial class PlayerRequestData
        {
            public bool isServerHubRequest;
        }

        public sealed class PlayerSaveGameRequestData
        {
            public string playerId;
            public int saveGameId;
            public int saveGameSaltedHash;
        }

        public sealed class PlayerCharacterSaveRequestData
        {
            public string playerId;
            public string characterId;
            public PlayerDataWrapper playerData;
            public CharacterSheetWrapper characterData;
        }

        // the parts saved and not yet sent, by player
        private readonly Dictionary<string, List<Action>> cachedData = new Dictionary<string, List<Action>>();

        private void Cache(PlayerRequestData data, string part, Action<PlayerDataWrapper, CharacterSheetWrapper> write)
        {
            if (!cachedData.TryGetValue(data.playerId, out List<Action> writes))
                cachedData.Add(data.playerId, writes = new List<Action>());
            writes.Add(() =>
            {
                if (localRequest != null)
                {
                    localRequest.SavePlayer(write);
                    return;
                }
                write(BackendStore.GetOrAddPlayerData(data.playerId), BackendStore.GetOrAddCharacterSheet(data.playerId, data.characterId));
                BackendStore.SavedParts.Add((data.playerId, part));
            });
        }

        private static string Json(object value) => JsonSerializerShared.Serialize(value, false);

        public void SaveInventory(PlayerRequestData data, InventoryWrapper inventory) => Cache(data, nameof(SaveInventory), (_, sheet) => sheet.inventoryJson = Json(inventory));
        public void SaveCharacterStats(PlayerRequestData data, StatsWrapper stats) => Cache(data, nameof(SaveCharacterStats), (_, sheet) => sheet.statsJson = Json(stats));
        public void SavePlayerStats(PlayerRequestData data, StatsWrapper stats) => Cache(data, nameof(SavePlayerStats), (player, _) => player.statsJson = Json(stats));
        public void SavePlayerBoostedXp(PlayerRequestData data, BoostedXpWrapper boostedXp) => Cache(data, nameof(SavePlayerBoostedXp), (player, _) => player.boostedXpJson = Json(boostedXp));
        public void SavePlayerCosmeticVault(PlayerRequestData data, CosmeticVaultWrapper vault) => Cache(data, nameof(SavePlayerCosmeticVault), (player, _) => player.cosmeticVaultJson = Json(vault));
        public void SaveLoot(PlayerRequestData data, LootWrapper loot) => Cache(data, nameof(SaveLoot), (_, sheet) => sheet.lootJson = Json(loot));
        public void SaveCharacterRecords(PlayerRequestData data, RecordsWrapper records) => Cache(data, nameof(SaveCharacterRecords), (_, sheet) => sheet.recordsJson = Json(records));
        public void SavePlayerRecords(PlayerRequestData data, RecordsWrapper records) => Cache(data, nameof(SavePlayerRecords), (player, _) => player.recordsJson = Json(records));
        public void SaveCharacterQuests(PlayerRequestData data, QuestsWrapper quests) => Cache(data, nameof(SaveCharacterQuests), (_, sheet) => sheet.questsJson = Json(quests));
        public void SaveClass(PlayerRequestData data, CharacterClassWrapper characterClass) => Cache(data, nameof(SaveClass), (_, sheet) => sheet.characterClassJson = Json(characterClass));
        public void SavePlayerSeasons(PlayerRequestData data, Season season) => Cache(data, nameof(SavePlayerSeasons), (player, _) => player.seasonsJson = Json(new SeasonsWrapper(3, season)));
        public void SaveFriendship(PlayerRequestData data, FriendshipWrapper friendship) => Cache(data, nameof(SaveFriendship), (_, sheet) => sheet.friendshipJson = Json(friendship));
        public void SavePlayerReset(PlayerRequestData data, PlayerResetWrapper playerReset) => Cache(data, nameof(SavePlayerReset), (player, _) => player.playerResetJson = Json(playerReset));

        public bool HasAnyCachedData(string playerId) => cachedData.ContainsKey(playerId);

        /// <summary>
        /// Sends what is cached for the player; the stand-in's backend takes it at once.
        /// </summary>
        public Task<bool> SavePlayerCachedData(string playerId, string characterId)
        {
            if (cachedData.Remove(playerId, out List<Action> writes))
            {
                foreach (Action write in writes)
                    write();
            }
            return Task.FromResult(true);
        }

        /// <summary>
        /// Sends what is cached for every player. The stand-in sends at once, so there is no
        /// waiting for force to cut short.
        /// </summary>
        public void ProcessCachedData(bool force)
        {
            foreach (string playerId in new List<string>(cachedData.Keys))
                SavePlayerCachedData(playerId, null);
        }

        public void SaveAnalyticsReference(PlayerRequestData data, long currentLevelDurationSeconds)
        {
            BackendStore.GetOrAddCharacterSheet(data.playerId, data.characterId).analyticsReferenceJson = Json(new AnalyticsReferenceWrapper { currentLevelDurationSeconds = currentLevelDurationSeconds });
        }

        public void DeletePendingCharacterPlayerRecords(PlayerRequestData data, Action<RequestResult> callback)
        {
            BackendStore.GetOrAddCharacterSheet(data.playerId, data.characterId).pendingPlayerRecords = new PendingPlayerRecord[0];
            callback?.Invoke(RequestResult.Ok());
        }

        public void SetPlayerSaveGame(PlayerSaveGameRequestData data, Action<RequestResult> callback)
        {
            BackendStore.PlayerSaveGames[data.playerId] = (data.saveGameId, data.saveGameSaltedHash);
            callback(RequestResult.Ok());
        }

        public void ClearPlayerSaveGame(PlayerSaveGameRequestData data, Action<RequestResult> callback)
        {
            BackendStore.PlayerSaveGames.Remove(data.playerId);
            callback(RequestResult.Ok());
        }

        public void IncrementSessionCount(string playerId, Action<RequestResult, OnlineSessionCountWrapper> callback)
        {
            PlayerDataWrapper playerData = BackendStore.GetOrAddPlayerData(playerId);
            playerData.onlineSessionCount++;
            callback(RequestResult.Ok(), new OnlineSessionCountWrapper { playerId = playerId, sessionCount = playerData.onlineSessionCount });
        }

        /// <summary>
        /// Takes the player data and character sheet the offline progress ended with.
        /// </summary>
        public void ApplyOfflineProgress(PlayerCharacterSaveRequestData data, int retries, Action<RequestResult, ApplyOfflineProgressWrapper> callback)
        {
            BackendStore.PlayerData[data.playerId] = data.playerData;
            BackendStore.CharacterSheets[(data.playerId, data.characterId)] = data.characterData;
            callback(RequestResult.Ok(), new ApplyOfflineProgressWrapper());
        }
    }
}
