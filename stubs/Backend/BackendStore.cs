// Stand-in for the backend's storage (the backend is not here): what the backend services save, by player and by party, shared by every service as the one backend is. IsOnline says whether the backend answers its health check. Answers that a backend sends back later wait here until the host's loop delivers them.
using System;
using System.Collections.Generic;
using LansaLix.Ares.Networking;

namespace LansaLix
{
    public static partial class BackendStore
    {
        public static bool IsOnline { get; set; } = true;

        public static Dictionary<string, PlayerDataWrapper> PlayerData { get; } = new Dictionary<string, PlayerDataWrapper>();

        /// <summary>
        /// The character sheets by player id and character id.
        /// </summary>
        public static Dictionary<(string, string), CharacterSheetWrapper> CharacterSheets { get; } = new Dictionary<(string, string), CharacterSheetWrapper>();

        public static Dictionary<string, PartyWrapper> Parties { get; } = new Dictionary<string, PartyWrapper>();

        public static Dictionary<string, BackendPartyService.MatchmakingCriteria> MatchmakingEntries { get; } = new Dictionary<string, BackendPartyService.MatchmakingCriteria>();

        public static Dictionary<string, int> MatchmakingPings { get; } = new Dictionary<string, int>();

        public static List<BackendPartyService.MatchmakingResponseRequestData> MatchmakingResponses { get; } = new List<BackendPartyService.MatchmakingResponseRequestData>();

        private static readonly object answersLock = new object();
        private static List<Action> answers = new List<Action>();

        /// <summary>
        /// A backend answers a request later, not inside the call: the answer waits for the next
        /// DeliverAnswers.
        /// </summary>
        public static void Answer(Action answer)
        {
            lock (answersLock)
                answers.Add(answer);
        }

        /// <summary>
        /// Delivers, in order, the answers to the requests made before this call; a request made
        /// while delivering is answered by the next call. The host's loop calls it each tick.
        /// </summary>
        public static void DeliverAnswers()
        {
            List<Action> toDeliver;
            lock (answersLock)
                (toDeliver, answers) = (answers, new List<Action>());
            foreach (Action answer in toDeliver)
                answer();
        }
    }
}
