// Stand-in for the backend's daily-challenge service (the backend is not here): it serves the daily challenges and keeps the scores in the backend store.
using System;
using LansaLix.Ares.Networking;

namespace LansaLix
{
    public sealed class BackendChallengeService
    {
        public sealed class SetDailyChallengeAsPlayedRequestData
        {
            public int partySize;
            public string[] partyMemberPlayerIds;
            public string challengeRunId;
            public long startDateUtc;
        }

        public sealed class SaveDailyChallengeLeaderboardScoreRequestData
        {
            public bool isPending;
            public string partyId;
            public int partySize;
            public string[] partyMemberPlayerIds;
            public string[] partyMemberCharacterDisplayNames;
            public string runPayloadJson;
            public string challengeRunId;
            public int score;
            public long durationSeconds;
            public long startDateUtc;
        }

        public sealed class DeleteDailyChallengeScoreRequestData
        {
            public long startDateUtc;
            public int partySize;
            public string challengeRunId;
            public bool isPending;
        }

        /// <summary>
        /// request goes unused: each call below answers from the backend store, whereas the backend
        /// service sends its requests through request.
        /// </summary>
        public BackendChallengeService(IHttpRequest request)
        {
        }

        /// <summary>
        /// The daily challenges the backend holds.
        /// </summary>
        public void GetDailyChallenge(int dayOffset, int retries, Action<RequestResult, DailyChallengesWrapper> callback)
        {
            callback(RequestResult.Ok(), new DailyChallengesWrapper { dailyChallenges = BackendStore.DailyChallenges.ToArray() });
        }

        /// <summary>
        /// Marks every member of the party as having played.
        /// </summary>
        public void SetDailyChallengeAsPlayed(SetDailyChallengeAsPlayedRequestData data, Action<RequestResult> callback)
        {
            foreach (PartyWrapper party in BackendStore.Parties.Values)
            {
                foreach (PartyMember member in party.members)
                {
                    if (Array.IndexOf(data.partyMemberPlayerIds, member.playerId) >= 0)
                        member.hasPreviouslyPlayedDailyChallenge = true;
                }
            }
            callback(RequestResult.Ok());
        }

        public void SaveDailyChallengeLeaderboardScore(SaveDailyChallengeLeaderboardScoreRequestData data, Action<RequestResult> callback)
        {
            BackendStore.DailyChallengeScores.RemoveAll(score => score.challengeRunId == data.challengeRunId);
            BackendStore.DailyChallengeScores.Add(data);
            callback(RequestResult.Ok());
        }

        public void DeleteDailyChallengeScore(DeleteDailyChallengeScoreRequestData data, Action<RequestResult> callback)
        {
            BackendStore.DailyChallengeScores.RemoveAll(score => score.challengeRunId == data.challengeRunId && score.isPending == data.isPending);
            callback(RequestResult.Ok());
        }
    }
}
