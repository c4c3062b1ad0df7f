// Stand-in for the backend's player-activity service (the backend is not here): it keeps where each player is playing in the backend store.
using System;
using LansaLix.Ares.Networking;

namespace LansaLix
{
    public sealed class BackendPlayerActivityService
    {
        public BackendPlayerActivityService(IHttpRequest request)
        {
        }

        public void SavePlayerActivity(BackendPlayerService.PlayerRequestData data, Activity activity, int retries, Action<RequestResult> callback)
        {
            BackendStore.PlayerActivities[data.playerId] = activity;
            callback(RequestResult.Ok());
        }

        /// <summary>
        /// Clears the player's activity if it is on this server.
        /// </summary>
        public void ClearPlayerActivity(BackendPlayerService.PlayerRequestData data, string serverInstanceId, int retries, Action<RequestResult> callback)
        {
            if (BackendStore.PlayerActivities.TryGetValue(data.playerId, out Activity activity) && activity.serverInstanceId == serverInstanceId)
                BackendStore.PlayerActivities.Remove(data.playerId);
            callback(RequestResult.Ok());
        }
    }
}
