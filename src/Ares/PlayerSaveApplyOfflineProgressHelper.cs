using LansaLix.Ares.Networking;
using LansaLix.SharedDataLoader;
using Newtonsoft.Json;

namespace LansaLix.Ares
{
    public static class PlayerSaveApplyOfflineProgressHelper
    {
        /// <summary>
        /// The offline save's player data and character sheet replace what was loaded, but for what
        /// is bought or set by the backend (premium currency, session count, the cheater flag, owned
        /// cosmetics and battle-pass items, new default cosmetics, pending records), kept as loaded.
        /// </summary>
        public static bool ApplyOfflineProgress(PlayerSaveFile playerSaveFileOfflineProgress, PlayerDataWrapper playerData, CharacterSheetWrapper characterSheet, long timeAdjustmentSecs,
            AntiCheatParams antiCheatParams, BackendPlayerService backendPlayerService, AssetLibrary assetLibrary)
        {
            var kept = (playerData.premiumCurrency, playerData.onlineSessionCount, playerData.isCheater, playerData.cosmeticItemIds, playerData.battlePassItemIds,
                characterSheet.cosmeticItemIds, characterSheet.newDefaultCosmeticItemIds, characterSheet.battlePassItemIds, characterSheet.pendingPlayerRecords);
            var replace = new JsonSerializerSettings { ObjectCreationHandling = ObjectCreationHandling.Replace };
            JsonConvert.PopulateObject(JsonSerializerShared.Serialize(playerSaveFileOfflineProgress.PlayerData, false), playerData, replace);
            JsonConvert.PopulateObject(JsonSerializerShared.Serialize(playerSaveFileOfflineProgress.CharacterSheet, false), characterSheet, replace);
            (playerData.premiumCurrency, playerData.onlineSessionCount, playerData.isCheater, playerData.cosmeticItemIds, playerData.battlePassItemIds,
                characterSheet.cosmeticItemIds, characterSheet.newDefaultCosmeticItemIds, characterSheet.battlePassItemIds, characterSheet.pendingPlayerRecords) = kept;
            return true;
        }
    }
}
