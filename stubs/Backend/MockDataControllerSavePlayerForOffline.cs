// Stand-in for the mock backend's controller that keeps the player's save for offline play (the mock backend is not here): the save it serves, changed through its setters and the parts saved to it through the local listener; DirtyCount counts the changes.
using System;
using System.Linq;
using LansaLix.Ares.Networking;
using LansaLix.SharedDataLoader;

namespace LansaLix
{
    public sealed class MockDataControllerSavePlayerForOffline : IMockDataControllerPlayerSave
    {
        public PlayerSaveFile PlayerSaveFile { get; }
        public int DirtyCount { get; private set; }

        /// <summary>
        /// The mock backend reads the authored data for the requests it serves; the setters here
        /// need none.
        /// </summary>
        public MockDataControllerSavePlayerForOffline(PlayerSaveFile playerSaveFile, AssetLibrary assetLibrary)
        {
            PlayerSaveFile = playerSaveFile;
        }

        public void SavePlayer(Action<PlayerDataWrapper, CharacterSheetWrapper> write)
        {
            write(PlayerSaveFile.PlayerData, PlayerSaveFile.CharacterSheet);
            DirtyCount++;
        }

        public void SetPremiumCurrency(int premiumCurrency)
        {
            if (PlayerSaveFile.PlayerData.premiumCurrency != premiumCurrency)
            {
                PlayerSaveFile.PlayerData.premiumCurrency = premiumCurrency;
                DirtyCount++;
            }
        }

        public void SetCosmeticItemIds(string[] cosmeticItemIds)
        {
            if (!PlayerSaveFile.PlayerData.cosmeticItemIds.SequenceEqual(cosmeticItemIds))
            {
                PlayerSaveFile.PlayerData.cosmeticItemIds = cosmeticItemIds;
                PlayerSaveFile.CharacterSheet.cosmeticItemIds = cosmeticItemIds.ToArray();
                DirtyCount++;
            }
        }

        public void SetBattlePassItemIds(string[] battlePassItemIds)
        {
            if (!PlayerSaveFile.PlayerData.battlePassItemIds.SequenceEqual(battlePassItemIds))
            {
                PlayerSaveFile.PlayerData.battlePassItemIds = battlePassItemIds;
                PlayerSaveFile.CharacterSheet.battlePassItemIds = battlePassItemIds.ToArray();
                DirtyCount++;
            }
        }

        public void SetSaveGameId(int saveGameId)
        {
            if (PlayerSaveFile.CharacterSheet.saveGameId != saveGameId)
            {
                PlayerSaveFile.CharacterSheet.saveGameId = saveGameId;
                DirtyCount++;
            }
        }

        public void SetCharacterName(string characterName)
        {
            var identity = JsonSerializerShared.Deserialize<CharacterIdentityWrapper>(PlayerSaveFile.CharacterSheet.characterIdentityJson);
            if (identity.displayName != characterName)
            {
                identity.displayName = characterName;
                PlayerSaveFile.CharacterSheet.characterIdentityJson = JsonSerializerShared.Serialize(identity, false);
                DirtyCount++;
            }
        }

        public void SetOnlineSessionCount(int onlineSessionCount)
        {
            if (PlayerSaveFile.PlayerData.onlineSessionCount != onlineSessionCount)
            {
                PlayerSaveFile.PlayerData.onlineSessionCount = onlineSessionCount;
                DirtyCount++;
            }
        }

        public void SetOfflineType(OfflineType offlineType)
        {
            if (PlayerSaveFile.Header.OfflineType != offlineType)
            {
                PlayerSaveFile.Header.OfflineType = offlineType;
                DirtyCount++;
            }
        }
    }
}
