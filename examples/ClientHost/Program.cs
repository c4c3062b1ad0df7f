// Does the engine's part for the client: starts its component under the Unity stand-in and runs
// frames until the client is in the world. Usage: ClientHost [persistent-data folder]
using System;
using System.IO;
using System.Linq;
using LansaLix;
using UnityEngine;

Application.persistentDataPath = args.Length > 0 ? args[0] : Path.Combine(Path.GetTempPath(), "ares-client");

var client = new GameObject("Client").AddComponent<ClientApplication>();
client.playerId = "player-1";
client.playerDisplayName = "Player One";
client.characterId = "character-1";
client.characterDisplayName = "Ada";

for (int frame = 1; frame <= 600; frame++)
{
    EngineLoop.RunFrame(1f / 60f);
    if (client.AppState.GameFsm.GetGameStateCur().gameState == GameState.World)
    {
        Console.WriteLine($"In the world after {frame} frames, party {client.AppState.Party.PartyId}");
        Console.WriteLine($"Screens shown: {string.Join(", ", Enum.GetValues<ScreenName>().Where(name => client.AppState.Screens.IsScreenOpenAndVisible(name, out _)))}");
        return 0;
    }
}
Console.WriteLine("The client did not reach the world");
return 1;
