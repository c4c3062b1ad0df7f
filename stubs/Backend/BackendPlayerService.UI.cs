// Stand-in for the backend's player service (the backend is not here): the activity of a player's friends, read from the parties the backend store keeps.
using System;
using System.Linq;
using LansaLix.Ares.Networking;

namespace LansaLix
{
    public sealed partial class BackendPlayerService
    {
        public sealed class FriendsActivityRequestData
        {
            public string playerId;
            public string[] friendPlayerIds;
        }

        /// <summary>
        /// The service for the network's mode; the stand-in serves every mode.
        /// </summary>
        public BackendPlayerService GetDefault(NetworkSystem.State network)
        {
            return this;
        }

        /// <summary>
        /// A friend is playing while the backend keeps them in a party: in the hub unless the
        /// party's run is active, at their rank in that party. Player ids match without case.
        /// </summary>
        public void GetFriendActivityData(FriendsActivityRequestData data, Action<RequestResult, FriendsActivitiesWrapper> callback)
        {
            var activities = data.friendPlayerIds
                .Select(friendId => (friendId, party: BackendStore.Parties.Values.FirstOrDefault(party => party.members.Any(member => IsPlayer(member, friendId)))))
                .Where(entry => entry.party != null)
                .Select(entry => new FriendActivity
                {
                    playerId = entry.party.members.First(member => IsPlayer(member, entry.friendId)).playerId,
                    isInHub = entry.party.state != PartyWrapper.PartyState.RunActive.ToString(),
                    rankedModeDifficultyLevel = entry.party.members.First(member => IsPlayer(member, entry.friendId)).rankedModeDifficultyLevel,
                    partyId = entry.party.partyId,
                    party = JsonSerializerShared.Deserialize<PartyWrapper>(JsonSerializerShared.Serialize(entry.party, false)),
                })
                .ToArray();
            callback(RequestResult.Ok(), new FriendsActivitiesWrapper { friendsActivities = activities });
        }

        private static bool IsPlayer(PartyMember member, string playerId)
        {
            return member.playerId.Equals(playerId, StringComparison.OrdinalIgnoreCase);
        }
    }
}
