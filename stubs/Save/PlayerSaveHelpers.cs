// Stand-ins for the server's save upgrades and boosted-XP accrual (not rebuilt here): saves are taken
// as the current version with nothing to upgrade or refund, and no boosted XP accrues between sessions.
using LansaLix.Ares.Networking;
using LansaLix.SharedDataLoader;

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
}
