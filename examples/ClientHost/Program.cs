// Does the engine's part for the client: starts its component under the Unity stand-in and runs
// frames until the client is in the world. There, as the world server would (the client's network
// layer is a stand-in), it writes into the client's world a Striker with an intent, another player
// walking along x and the Striker's claw, and shows what the client's world makes of them.
// Usage: ClientHost [persistent-data folder]
using System;
using System.IO;
using System.Linq;
using FixedPointy;
using LansaLix;
using LansaLix.Ares;
using UnityEngine;

Application.persistentDataPath = args.Length > 0 ? args[0] : Path.Combine(Path.GetTempPath(), "ares-client");

var client = new GameObject("Client").AddComponent<ClientApplication>();
client.playerId = "player-1";
client.playerDisplayName = "Player One";
client.characterId = "character-1";
client.characterDisplayName = "Ada";

const float FrameSeconds = 1f / 60f;
int frame = 0;
while (client.AppState?.GameFsm.GetGameStateCur().gameState != GameState.World)
{
    if (++frame > 600)
    {
        Console.WriteLine("The client did not reach the world");
        return 1;
    }
    EngineLoop.RunFrame(FrameSeconds);
}
Console.WriteLine($"In the world after {frame} frames, party {client.AppState.Party.PartyId}");
Console.WriteLine($"Screens shown: {string.Join(", ", Enum.GetValues<ScreenName>().Where(name => client.AppState.Screens.IsScreenOpenAndVisible(name, out _)))}");

WorldState world = client.AppState.WorldClient.GetWorldState();
EntityHandle striker = world.GetEntityDB().AddEntity(EntityType.Unit);
world.GetUnitCombatDB().AddUnit(striker, Team.Enemy);
world.GetScriptableObjectDB().SetGuid(striker, "enmStrk1");
world.GetWorldBoardDB().SetEntityPosition(striker, new FixVec2(2, 2));
world.GetAIActionIntentDB().SetIntent(striker, AIActionTimingType.OnNextTurn, "enmClaw1", new FixVec2(5, 6));
EntityHandle other = world.GetUnitCombatDB().AddPlayerUnit(world.GetEntityDB().AddEntity(EntityType.Unit), "player-2", "character-2", "Bea");
world.GetWorldBoardDB().SetEntityIsMoving(other, true);

for (int step = 1; step <= 60; step++)
{
    world.GetWorldBoardDB().SetEntityPosition(other, new FixVec2(new Fix(step / 6f), Fix.Zero));
    EngineLoop.RunFrame(FrameSeconds);
}
foreach (WorldUnitController unit in client.AppState.Entities.WorldUnitControllers.Values)
{
    Console.WriteLine($"{unit.gameObject.name}: {unit.GetType().Name} at {unit.transform.position}, visuals {unit.UnitFxStateController?.gameObject.name ?? "none"}");
}
FxController[] effects = client.AppState.VisualEffects.activeFxInstances.List.ToArray();
foreach (FxTargetingController guide in effects.OfType<FxTargetingController>())
{
    TargetingElement shown = guide.GetComponentInChildren<TargetingElement>();
    Console.WriteLine($"Targeting guide {guide.gameObject.name} on {guide.BoundUnitController.gameObject.name}: {shown?.GetType().Name} from {guide.GetTargetingStartPosition()} to {guide.GetTargetingEndPosition()}");
}

if (client.AppState.AssetLibrary.TryGetData("enmClaw1", out AbilityData claw))
{
    client.AppState.RunSim.AddWorldStateChange(new WorldStateChangeUnitPlayAbility(striker, claw, false, new FixVec2(5, 6)));
    client.AppState.RunSim.AddWorldStateChange(new WorldStateChangeUnitFinishPlayAbility(striker, claw));
    EngineLoop.RunFrame(FrameSeconds);
    FxAbilityCast cast = client.AppState.VisualEffects.activeFxInstances.List.OfType<FxAbilityCast>().FirstOrDefault();
    Console.WriteLine(cast == null ? "The claw spawned no effect" : $"Claw cast {cast.gameObject.name} spawned on {cast.BoundUnitController.gameObject.name}, playing {cast.IsPlaying}");
    for (int castFrame = 1; cast != null && cast.IsSpawned && castFrame <= 120; castFrame++)
    {
        EngineLoop.RunFrame(FrameSeconds);
        if (!cast.IsSpawned)
        {
            Console.WriteLine($"Claw cast released after {castFrame} more frames (impact seen: {cast.ReceivedImpactMarkerEvent}), back in its pool: {client.AppState.VisualEffects.abilityFxPools[new Guid128Handle(claw.AssetAddressCastFx)].Retrieve() == cast}");
        }
    }
}

WorldUnitController remote = client.AppState.Entities.GetWorldUnitController(other);
for (int step = 61; step <= 120; step++)
{
    world.GetWorldBoardDB().SetEntityPosition(other, new FixVec2(new Fix(step / 6f), Fix.Zero));
    EngineLoop.RunFrame(FrameSeconds);
    if (step % 20 == 0)
    {
        Console.WriteLine($"Remote player {world.GetUnitCombatDB().GetDisplayName(other)}: server frame {client.AppState.WorldClient.GetMostRecentServerWorldStateFrameAckByClient()} at x {world.GetWorldBoardDB().GetEntityPosition(other).X}, its unit at x {remote.transform.position.x:0.00}");
    }
}
return 0;
