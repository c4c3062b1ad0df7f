// Stand-in for the client's network helpers (no backend here): downloading a player's save asks the backend stand-in for the player data and the character sheet.
using System.Threading.Tasks;
using LansaLix.Ares.Networking;

namespace LansaLix
{
    public static class NetworkSystemHelper
    {
        /// <summary>
        /// characterId null asks for the player's last saved character.
        /// </summary>
        public static Task<(bool success, string failReason, PlayerDataWrapper playerData, CharacterSheetWrapper characterSheet)> DownloadPlayerSave(string playerId, string characterId, NetworkSystem.State network, float maxTimeWaitForAuthenticationSecs)
        {
            var result = new TaskCompletionSource<(bool, string, PlayerDataWrapper, CharacterSheetWrapper)>();
            network.PlayerService.GetPlayerData(new BackendPlayerService.PlayerRequestData { playerId = playerId }, 1, (playerDataResult, playerData, _) =>
            {
                if (!playerDataResult.Success)
                {
                    result.SetResult((false, playerDataResult.Error.ToString(), null, null));
                    return;
                }
                network.PlayerService.GetCharacterSheet(new BackendPlayerService.PlayerRequestData { playerId = playerId, characterId = characterId }, (sheetResult, characterSheet, _) =>
                {
                    result.SetResult((true, string.Empty, playerData, sheetResult.Success ? characterSheet : null));
                });
            });
            return result.Task;
        }
    }
}
