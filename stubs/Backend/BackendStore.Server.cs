// Stand-in for the backend's storage (continued; the backend is not here): what the world server's services save.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using LansaLix.Ares.Networking;

namespace LansaLix
{
    public static partial class BackendStore
    {
        /// <summary>
        /// Every part of a player's save the backend took, in order, by the call that sent it.
        /// </summary>
        public static List<(string playerId, string part)> SavedParts { get; } = new List<(string, string)>();

        /// <summary>
        /// Each player's latest save game: its id and salted hash.
        /// </summary>
        public static Dictionary<string, (int saveGameId, int saltedHash)> PlayerSaveGames { get; } = new Dictionary<string, (int, int)>();

        /// <summary>
        /// Where each player is playing.
        /// </summary>
        public static Dictionary<string, Activity> PlayerActivities { get; } = new Dictionary<string, Activity>();

        /// <summary>
        /// The servers that said they are up, by server instance id.
        /// </summary>
        public static Dictionary<string, BackendGameServerService.ServerActivityRequestData> ServerActivities { get; } = new Dictionary<string, BackendGameServerService.ServerActivityRequestData>();

        /// <summary>
        /// The reward grants made, as player id and grant id.
        /// </summary>
        public static HashSet<string> GrantIds { get; } = new HashSet<string>();

        public static List<DailyChallenge> DailyChallenges { get; } = new List<DailyChallenge>();

        public static List<BackendChallengeService.SaveDailyChallengeLeaderboardScoreRequestData> DailyChallengeScores { get; } = new List<BackendChallengeService.SaveDailyChallengeLeaderboardScoreRequestData>();

        /// <summary>
        /// The player data, character sheets and parties as a file keeps them.
        /// </summary>
        private sealed class StoreFile
        {
            public Dictionary<string, PlayerDataWrapper> playerData = new Dictionary<string, PlayerDataWrapper>();
            public CharacterSheetWrapper[] characterSheets = new CharacterSheetWrapper[0];
            public PartyWrapper[] parties = new PartyWrapper[0];
        }

        /// <summary>
        /// Takes in the player data, character sheets and parties of a JSON file:
        /// { "playerData": { "player id": {...} }, "characterSheets": [ {...} ], "parties": [ {...} ] }.
        /// The file is read through the replay, so a playback takes in the recorded contents.
        /// </summary>
        public static void Load(string path)
        {
            var file = JsonSerializerShared.Deserialize<StoreFile>(System.Text.Encoding.UTF8.GetString(LansaLix.ReplaySystem.IO.File.ReadAllBytes(path)));
            foreach (var (playerId, playerData) in file.playerData)
                PlayerData[playerId] = playerData;
            foreach (CharacterSheetWrapper sheet in file.characterSheets)
                CharacterSheets[(sheet.playerId, sheet.characterId)] = sheet;
            foreach (PartyWrapper party in file.parties)
                Parties[party.partyId] = party;
        }

        public static void Save(string path)
        {
            var file = new StoreFile { playerData = new Dictionary<string, PlayerDataWrapper>(PlayerData), characterSheets = CharacterSheets.Values.ToArray(), parties = Parties.Values.ToArray() };
            File.WriteAllText(path, JsonSerializerShared.Serialize(file, true));
        }

        public static PlayerDataWrapper GetOrAddPlayerData(string playerId)
        {
            if (!PlayerData.TryGetValue(playerId, out PlayerDataWrapper playerData))
                PlayerData.Add(playerId, playerData = new PlayerDataWrapper());
            return playerData;
        }

        public static CharacterSheetWrapper GetOrAddCharacterSheet(string playerId, string characterId)
        {
            if (!CharacterSheets.TryGetValue((playerId, characterId), out CharacterSheetWrapper sheet))
                CharacterSheets.Add((playerId, characterId), sheet = new CharacterSheetWrapper { playerId = playerId, characterId = characterId });
            return sheet;
        }
    }
}
