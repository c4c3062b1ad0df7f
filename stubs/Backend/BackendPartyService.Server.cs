// Stand-in for the backend's party service (continued; the backend is not here): what the world server asks of parties: their active run, a new leader, kicking a member.
using System;
using System.Linq;
using LansaLix.Ares.Networking;

namespace LansaLix
{
    public sealed partial class BackendPartyService
    {
        /// <summary>
        /// Told the party id the service set for its owner.
        /// </summary>
        public delegate void OnSetPartyId(string partyId);

        public sealed partial class PartyRequestData
        {
            public string gameSessionId;
            public int maxPlayerCount;
            public bool dueToInactivity;
        }

        public sealed class AssignNewPartyLeaderRequestData
        {
            public string partyId;
            public string[] excludePlayerIds;
        }

        public sealed class KickPartyMemberRequestData
        {
            public string partyId;
            public string partyLeaderPlayerId;
            public string playerId;
            public string characterId;
        }

        /// <summary>
        /// None of the requests the stand-in answers sets a party id for its owner, so
        /// onSetPartyId is never told.
        /// </summary>
        public BackendPartyService(IHttpRequest request, OnSetPartyId onSetPartyId) : this(request)
        {
        }

        public void SetPartyActiveRun(PartyRequestData data, int retries, Action<RequestResult> callback)
        {
            if (!BackendStore.Parties.TryGetValue(data.partyId ?? string.Empty, out PartyWrapper party))
            {
                callback(NotFound(data.partyId));
                return;
            }
            party.activeRunGameSessionId = data.gameSessionId;
            party.maxSize = data.maxPlayerCount;
            callback(RequestResult.Ok());
        }

        /// <summary>
        /// The first member not excluded becomes the leader; with none left, nothing changes and
        /// the request fails.
        /// </summary>
        public void AssignNewPartyLeader(AssignNewPartyLeaderRequestData data, Action<RequestResult> callback)
        {
            if (!BackendStore.Parties.TryGetValue(data.partyId ?? string.Empty, out PartyWrapper party))
            {
                callback(NotFound(data.partyId));
                return;
            }
            PartyMember newLeader = party.members.FirstOrDefault(member => !data.excludePlayerIds.Any(playerId => IsPlayer(member, playerId)));
            if (newLeader == null)
            {
                callback(RequestResult.Failed(TransactionErrorCode.DATA_NOT_FOUND, $"No member of party {data.partyId} can lead"));
                return;
            }
            foreach (PartyMember member in party.members)
                member.isLeader = member == newLeader;
            callback(RequestResult.Ok());
        }

        /// <summary>
        /// Only the party's leader may kick.
        /// </summary>
        public void KickPartyMember(KickPartyMemberRequestData data, Action<RequestResult, PartyWrapper> callback)
        {
            if (!BackendStore.Parties.TryGetValue(data.partyId ?? string.Empty, out PartyWrapper party))
            {
                callback(NotFound(data.partyId), null);
                return;
            }
            if (!party.members.Any(member => member.isLeader && IsPlayer(member, data.partyLeaderPlayerId)))
            {
                callback(RequestResult.Failed(TransactionErrorCode.DATA_NOT_FOUND, $"{data.partyLeaderPlayerId} does not lead party {data.partyId}"), null);
                return;
            }
            party.members = party.members.Where(member => !IsPlayer(member, data.playerId)).ToArray();
            callback(RequestResult.Ok(), Copy(party));
        }
    }
}
