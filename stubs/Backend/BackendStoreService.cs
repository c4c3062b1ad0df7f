// Stand-in for the backend's store service (the backend is not here): granting reward items adds them to the player's owned cosmetics in the backend store, once per grant id. Nothing is sold here.
using System;
using System.Linq;

namespace LansaLix
{
    public sealed class BackendStoreService
    {
        public sealed class GrantItemsRequest
        {
            public string playerId;
            public string grantId;
            public string[] cosmeticItemIds = new string[0];
        }

        public BackendStoreService(IHttpRequest request)
        {
        }

        public void GrantRewards(GrantItemsRequest request, Action<RequestResult> callback)
        {
            if (!BackendStore.PlayerData.TryGetValue(request.playerId, out var playerData))
            {
                callback(RequestResult.Failed(TransactionErrorCode.DATA_NOT_FOUND, $"No player {request.playerId}"));
                return;
            }
            if (BackendStore.GrantIds.Add(request.playerId + "/" + request.grantId))
                playerData.cosmeticItemIds = playerData.cosmeticItemIds.Union(request.cosmeticItemIds).ToArray();
            callback(RequestResult.Ok());
        }
    }
}
