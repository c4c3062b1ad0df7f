// Stand-in for the backend's party service (the backend is not here): it keeps the parties, the matchmaking entries, pings and responses in the backend store and answers at once, but a party asked for on a later tick. A created party has its creator as leader and is idle, in no run; changing to no party creates a new one for the player; a party a leader leaves is led by its first member left.
using System;
using System.Linq;
using LansaLix.Ares.Networking;

namespace LansaLix
{
    public sealed partial class BackendPartyService
    {
        public sealed partial class PartyRequestData
        {
            public string partyId;
            public string newPartyId;
            public string playerId;
            public string characterId;
            public string characterDisplayName;
            public string gameSessionIdCapacityCheck;
            public int rankedModeDifficultyLevel;
        }

        public sealed class PartyDifficultyLevelOverrideRequestData
        {
            public string partyId;
            public int rankedModeDifficultyLevelOverride;
        }

        public sealed class PartyNameRequestData
        {
            public string partyId;
            public string name;
        }

        public sealed class PingMatchmakingRequestData
        {
            public string playerId;
        }

        public sealed class MatchmakingCriteria
        {
            public string playerId;
            public PartySystem.State.MatchmakingPool matchmakingPools;
            public PartySystem.State.MatchmakingPartySize matchmakingPartySizes;
            public int multiplayerRank;
        }

        public sealed class AddToMatchmakingPoolsRequestData
        {
            public MatchmakingCriteria matchmakingCriteria;
        }

        public sealed class MatchmakingResponseRequestData
        {
            public string playerId;
            public string matchId;
            public string partyId;
            public PartySystem.State.MatchmakingPool matchmakingPool;
            public bool isJoining;
        }

        /// <summary>
        /// The requests would go through request; the stand-in answers from the backend store.
        /// </summary>
        public BackendPartyService(IHttpRequest request)
        {
        }

        public void GetParty(PartyRequestData data, Action<RequestResult, PartyWrapper> callback)
        {
            if (!BackendStore.Parties.TryGetValue(data.partyId ?? string.Empty, out PartyWrapper party))
            {
                BackendStore.Answer(() => callback(NotFound(data.partyId), null));
                return;
            }
            PartyWrapper reply = Copy(party);
            BackendStore.Answer(() => callback(RequestResult.Ok(), reply));
        }

        public void CreateParty(PartyRequestData data, Action<RequestResult, PartyWrapper> callback)
        {
            callback(RequestResult.Ok(), Copy(AddParty(data)));
        }

        /// <summary>
        /// Moves the player from partyId to newPartyId, or to a new party of their own when
        /// newPartyId is empty.
        /// </summary>
        public void ChangeParty(PartyRequestData data, Action<RequestResult, PartyWrapper> callback)
        {
            PartyWrapper newParty = null;
            if (!string.IsNullOrEmpty(data.newPartyId) && !BackendStore.Parties.TryGetValue(data.newPartyId, out newParty))
            {
                callback(NotFound(data.newPartyId), null);
                return;
            }
            if (BackendStore.Parties.TryGetValue(data.partyId ?? string.Empty, out PartyWrapper oldParty))
            {
                oldParty.members = oldParty.members.Where(member => !IsPlayer(member, data.playerId)).ToArray();
                // the party keeps a leader: the first member left takes over from a leader who moved
                if (oldParty.members.Length > 0 && !oldParty.members.Any(member => member.isLeader))
                {
                    oldParty.members[0].isLeader = true;
                }
            }
            if (newParty == null)
            {
                newParty = AddParty(data);
            }
            else
            {
                newParty.members = newParty.members.Append(new PartyMember { playerId = data.playerId, characterId = data.characterId, characterDisplayName = data.characterDisplayName }).ToArray();
            }
            callback(RequestResult.Ok(), Copy(newParty));
        }

        public void RemovePartyMember(PartyRequestData data, Action<RequestResult, PartyWrapper> callback)
        {
            if (!BackendStore.Parties.TryGetValue(data.partyId ?? string.Empty, out PartyWrapper party))
            {
                callback(NotFound(data.partyId), null);
                return;
            }
            party.members = party.members.Where(member => !IsPlayer(member, data.playerId)).ToArray();
            callback(RequestResult.Ok(), Copy(party));
        }

        /// <summary>
        /// Keeps the player's ranked difficulty level on their membership.
        /// </summary>
        public void ModifyPartyMetadata(PartyRequestData data)
        {
            if (BackendStore.Parties.TryGetValue(data.partyId ?? string.Empty, out PartyWrapper party))
            {
                foreach (PartyMember member in party.members.Where(member => IsPlayer(member, data.playerId)))
                {
                    member.rankedModeDifficultyLevel = data.rankedModeDifficultyLevel;
                }
            }
        }

        public void ModifyRankedModeDifficultyLevelOverride(PartyDifficultyLevelOverrideRequestData data, Action<RequestResult> callback)
        {
            if (!BackendStore.Parties.TryGetValue(data.partyId ?? string.Empty, out PartyWrapper party))
            {
                callback(NotFound(data.partyId));
                return;
            }
            party.rankedModeDifficultyLevelOverride = data.rankedModeDifficultyLevelOverride;
            callback(RequestResult.Ok());
        }

        public void SetPartyName(PartyNameRequestData data, Action<RequestResult> callback)
        {
            if (!BackendStore.Parties.TryGetValue(data.partyId ?? string.Empty, out PartyWrapper party))
            {
                callback(NotFound(data.partyId));
                return;
            }
            party.name = data.name;
            callback(RequestResult.Ok());
        }

        public void DeletePartyActiveRun(PartyRequestData data, int retries, Action<RequestResult> callback)
        {
            if (!BackendStore.Parties.TryGetValue(data.partyId ?? string.Empty, out PartyWrapper party))
            {
                callback(NotFound(data.partyId));
                return;
            }
            party.activeRunGameSessionId = string.Empty;
            callback(RequestResult.Ok());
        }

        public void AddToMatchmakingPools(AddToMatchmakingPoolsRequestData data, Action<RequestResult> callback)
        {
            BackendStore.MatchmakingEntries[data.matchmakingCriteria.playerId] = data.matchmakingCriteria;
            callback(RequestResult.Ok());
        }

        public void DeleteFromMatchmakingPools(string playerId, string matchmakingPool, string matchId)
        {
            BackendStore.MatchmakingEntries.Remove(playerId);
        }

        public void PingMatchmaking(PingMatchmakingRequestData data)
        {
            BackendStore.MatchmakingPings.TryGetValue(data.playerId, out int pings);
            BackendStore.MatchmakingPings[data.playerId] = pings + 1;
        }

        public void RespondToMatchmakingMatchFound(MatchmakingResponseRequestData data, Action<RequestResult> callback)
        {
            BackendStore.MatchmakingResponses.Add(data);
            callback(RequestResult.Ok());
        }

        private static PartyWrapper AddParty(PartyRequestData data)
        {
            var party = new PartyWrapper
            {
                partyId = Guid.NewGuid().ToString("N"),
                members = new[] { new PartyMember { playerId = data.playerId, characterId = data.characterId, characterDisplayName = data.characterDisplayName, isLeader = true } },
                state = PartyWrapper.PartyState.Idle.ToString(),
            };
            BackendStore.Parties[party.partyId] = party;
            return party;
        }

        private static bool IsPlayer(PartyMember member, string playerId)
        {
            return member.playerId.Equals(playerId, StringComparison.OrdinalIgnoreCase);
        }

        private static RequestResult NotFound(string partyId)
        {
            return RequestResult.Failed(TransactionErrorCode.DATA_NOT_FOUND, $"No party {partyId}");
        }

        /// <summary>
        /// The party as a reply carries it, apart from what the backend keeps.
        /// </summary>
        private static PartyWrapper Copy(PartyWrapper party)
        {
            return JsonSerializerShared.Deserialize<PartyWrapper>(JsonSerializerShared.Serialize(party, false));
        }
    }
}
