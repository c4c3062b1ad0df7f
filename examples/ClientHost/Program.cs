// Does the engine's part for the client: sets the engine stand-in's screen to 1920x1080 (it opens no
// window), starts its component under the Unity stand-in with the settings given, runs frames until
// the client is in the world and 600 frames more, and tells what the local player save holds. Settings, each as "--name value":
// persistent-data (the folder of the local saves), offline (true: the platform reports no internet
// connection), force-offline (true: the client config forces offline), server-type (Local or
// Cloud), backend-store (a JSON file of the backend stand-in's player data and character sheets,
// read at the start and written back at the end). The player, player-1, is one the backend holds: unless
// the store holds it, its character, Ada, of the shipped class clsWar01, is added to the backend.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using LansaLix;
using LansaLix.Ares.Networking;
using UnityEngine;

var settings = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
for (int i = 0; i + 1 < args.Length; i += 2)
{
    settings[args[i].TrimStart('-')] = args[i + 1];
}
Application.persistentDataPath = settings.GetValueOrDefault("persistent-data", Path.Combine(Path.GetTempPath(), "ares-client"));
string backendStorePath = settings.GetValueOrDefault("backend-store");
if (backendStorePath != null && File.Exists(backendStorePath))
{
    BackendStore.Load(backendStorePath);
}
// the player is one the backend holds, with a character of a shipped class, unless the store already holds it
if (!BackendStore.PlayerData.ContainsKey("player-1"))
{
    BackendStore.PlayerData["player-1"] = new PlayerDataWrapper();
    BackendStore.CharacterSheets[("player-1", "character-1")] = new CharacterSheetWrapper
    {
        playerId = "player-1",
        characterId = "character-1",
        characterIdentityJson = JsonSerializerShared.Serialize(new CharacterIdentityWrapper(3, "Ada"), false),
        characterClassJson = JsonSerializerShared.Serialize(new CharacterClassWrapper(3, "clsWar01", string.Empty), false),
    };
}

Screen.SetResolution(1920, 1080, false);
var client = new GameObject("Client").AddComponent<ClientApplication>();
client.playerId = "player-1";
client.playerDisplayName = "Player One";
client.characterId = "character-1";
client.characterDisplayName = "Ada";
client.offline = bool.Parse(settings.GetValueOrDefault("offline", "false"));
client.forceOffline = bool.Parse(settings.GetValueOrDefault("force-offline", "false"));
client.serverType = Enum.Parse<ServerConfig.ServerType>(settings.GetValueOrDefault("server-type", "Local"), true);

int frame = 0;
while (client.AppState?.GameFsm.GetGameStateCur().gameState != GameState.World)
{
    if (++frame > 600)
    {
        Console.WriteLine("The client did not reach the world");
        return 1;
    }
    EngineLoop.RunFrame(1f / 60f);
}
Console.WriteLine($"In the world after {frame} frames, {(client.AppState.OfflineMode.IsOfflineMode() ? "offline" : "online")}, party {client.AppState.Party.PartyId}");
Console.WriteLine($"Screens shown: {string.Join(", ", Enum.GetValues<ScreenName>().Where(name => client.AppState.Screens.IsScreenOpenAndVisible(name, out _)))}");
for (int i = 0; i < 600; i++)
{
    EngineLoop.RunFrame(1f / 60f);
    // the save is serialized on another thread
    Thread.Sleep(1);
}

string savePath = client.AppState.OfflineMode.GetPlayerSaveCompletedFilePath();
if (File.Exists(savePath) && PlayerSaveFile.TryDeserializeHeader(File.ReadAllBytes(savePath), out PlayerSaveFile save))
{
    save.DeserializeDetails();
    Console.WriteLine($"Local save {savePath}: offline type {save.Header.OfflineType}, online saves {save.Header.OnlineSaveCount}, character {save.CharacterSheet.characterIdentityJson}, stats {save.CharacterSheet.statsJson}");
}
else
{
    Console.WriteLine($"No local save at {savePath}");
}
if (backendStorePath != null)
{
    BackendStore.Save(backendStorePath);
}
return 0;
