// Stand-in for the backend's player service (the backend is not here): it answers loads of player data and character sheets from the backend store: character sheets at once, player data on a later tick.
using System;
using System.Linq;
using LansaLix.Ares.Networking;

namespace LansaLix
{
    public sealed partial class BackendPlayerService
    {
        public sealed partial class PlayerRequestData
        {
            public string playerId;
            public string characterId;
        }

        /// <summary>
        /// The requests would go through request; the stand-in answers from the backend store.
        /// </summary>
        public BackendPlayerService(IHttpRequest request)
        {
        }

        public void GetPlayerData(PlayerRequestData data, int retries, Action<RequestResult, PlayerDataWrapper, DisconnectReason> callback)
        {
            if (!BackendStore.PlayerData.TryGetValue(data.playerId, out PlayerDataWrapper playerData))
            {
                BackendStore.Answer(() => callback(RequestResult.Failed(TransactionErrorCode.DATA_NOT_FOUND, $"No player {data.playerId}"), null, DisconnectReason.BackendFailure));
                return;
            }
            PlayerDataWrapper reply = JsonSerializerShared.Deserialize<PlayerDataWrapper>(JsonSerializerShared.Serialize(playerData, false));
            BackendStore.Answer(() => callback(RequestResult.Ok(), reply, DisconnectReason.Unknown));
        }

        /// <summary>
        /// Without a character id, the player's first stored character answers.
        /// </summary>
        public void GetCharacterSheet(PlayerRequestData data, Action<RequestResult, CharacterSheetWrapper, DisconnectReason> callback)
        {
            CharacterSheetWrapper sheet = BackendStore.CharacterSheets
                .Where(entry => entry.Key.Item1 == data.playerId && (data.characterId == null || entry.Key.Item2 == data.characterId))
                .Select(entry => entry.Value)
                .FirstOrDefault();
            if (sheet == null)
            {
                callback(RequestResult.Failed(TransactionErrorCode.DATA_NOT_FOUND, $"No character sheet for player {data.playerId}"), null, DisconnectReason.BackendFailure);
                return;
            }
            callback(RequestResult.Ok(), JsonSerializerShared.Deserialize<CharacterSheetWrapper>(JsonSerializerShared.Serialize(sheet, false)), DisconnectReason.Unknown);
        }
    }
}
