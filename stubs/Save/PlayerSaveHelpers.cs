// Stand-ins for the server's save upgrades, boosted-XP accrual and offline-progress checks (not
// rebuilt here): saves are taken as the current version with nothing to upgrade or refund, no
// boosted XP accrues between sessions, and offline progress is taken as it is but for what is bought
// or set by the backend.
using LansaLix.Ares.Networking;
using LansaLix.SharedDataLoader;
using Newtonsoft.Json;

namespace LansaLix.Ares
{
    public static class PlayerSaveMigrationHelper
    {
        /// <summary>
        /// What an upgrade gives back once: items to grant and bonus-XP currency.
        /// </summary>
        public sealed class SaveDataRefund
        {
            public BackendStoreService.GrantItemsRequest grantItems = new BackendStoreService.GrantItemsRequest();
            public int currencyAmount;
        }

        public static bool UpgradePlayerData(PlayerDataWrapper playerData, ref SaveComponent saveComponent, AssetLibrary assetLibrary, out SaveDataRefund oneTimeRefund)
        {
            oneTimeRefund = null;
            return true;
        }

        public static bool UpgradeCharacterSheet(CharacterSheetWrapper characterSheet, ref SaveComponent saveComponent, AssetLibrary assetLibrary)
        {
            return true;
        }

        public static void RestorePlayerResetValues(PlayerDataWrapper playerData, CharacterSheetWrapper characterSheet, ref SaveComponent saveComponent, AssetLibrary assetLibrary)
        {
        }

        public static void SetDefaultCharacterAppearance(CharacterSheetWrapper characterSheet, ref SaveComponent saveComponent, AssetLibrary assetLibrary)
        {
        }
    }

    public static class BoostedXpHelper
    {
        public static void GrantBoostedXp(PlayerDataWrapper playerData, ref SaveComponent saveComponent, bool isOffline, WorldState worldState, AssetLibrary assetLibrary)
        {
        }
    }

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
