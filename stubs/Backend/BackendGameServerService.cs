// Stand-in for the backend's game-server service (the backend is not here): it keeps which servers say they are up, and in what state, in the backend store.
using System;

namespace LansaLix
{
    public sealed class BackendGameServerService
    {
        public sealed class ServerActivityRequestData
        {
            public enum ServerState
            {
                Active,
                Cycling,
                ShuttingDown,
            }

            public string hostInstanceId;
            public string localHostName;
            public string serverInstanceId;
            public string worldType;
            public int seed;
            public string gameSessionId;
            public ServerState state;
        }

        /// <summary>
        /// request goes unused: each call below answers from the backend store, whereas the backend
        /// service sends its requests through request.
        /// </summary>
        public BackendGameServerService(IHttpRequest request)
        {
        }

        public void SaveServerActivity(ServerActivityRequestData data, int retries, Action<RequestResult> callback)
        {
            BackendStore.ServerActivities[data.serverInstanceId] = data;
            callback(RequestResult.Ok());
        }

        public void SaveServerActivityState(string serverInstanceId, ServerActivityRequestData.ServerState state, int retries, Action<RequestResult> callback)
        {
            if (!BackendStore.ServerActivities.TryGetValue(serverInstanceId, out ServerActivityRequestData activity))
            {
                callback(RequestResult.Failed(TransactionErrorCode.DATA_NOT_FOUND, $"No server {serverInstanceId}"));
                return;
            }
            activity.state = state;
            callback(RequestResult.Ok());
        }

        public void ClearServerActivity(ServerActivityRequestData data, int retries, Action<RequestResult> callback)
        {
            BackendStore.ServerActivities.Remove(data.serverInstanceId);
            callback(RequestResult.Ok());
        }
    }
}
