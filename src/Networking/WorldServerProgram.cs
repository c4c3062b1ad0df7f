using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using LansaLix.AnalyticsTracking;
using LansaLix.Ares;
using LansaLix.Ares.Networking;
using LansaLix.SharedDataLoader;

namespace LansaLix.Networking
{
    /// <summary>
    /// The world server's start. Settings, each as "--name value": port (0, the default, takes any
    /// free port), server-type (Local or Cloud; Local by default), version (the server's version;
    /// "unknown" by default, which takes any client), backend-store (a JSON file of the backend's
    /// player data and character sheets, read at the start and written back at the end), and any
    /// game parameter by its key's name: World ("hub" by default; a hub world makes the session a
    /// hub), MaxPlayerCount (1 by default), WorldStageOverride, ChallengeRating, WorldSeedOverride,
    /// PartyId, IsRanked and the others of GameParameterKey. It loads the shipped data, creates the
    /// world server on a UDP host on 127.0.0.1 and runs it until the server terminates.
    /// </summary>
    public static class WorldServerProgram
    {
        public static int Main(string[] args)
        {
            var settings = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            for (int i = 0; i + 1 < args.Length; i += 2)
            {
                settings[args[i].TrimStart('-')] = args[i + 1];
            }

            var gameParameters = new Dictionary<GameParameterKey, string> { [GameParameterKey.World] = "hub", [GameParameterKey.MaxPlayerCount] = "1" };
            foreach (GameParameterKey key in Enum.GetValues<GameParameterKey>())
            {
                if (settings.TryGetValue(key.GetName(), out string value))
                {
                    gameParameters[key] = value;
                }
            }
            var parameters = new List<GameParameter>();
            foreach (var (key, value) in gameParameters)
            {
                parameters.Add(new GameParameter(key, value));
            }

            string backendStorePath = settings.GetValueOrDefault("backend-store");
            if (backendStorePath != null)
            {
                BackendStore.Load(backendStorePath);
            }

            string worldType = gameParameters[GameParameterKey.World];
            var assetLibrary = new AssetLibrary(Path.Combine(AppContext.BaseDirectory, "data"));
            var deployServer = new LocalDeployServer(isHub: worldType == "hub");
            using var host = new UdpWorldServerHost(int.Parse(settings.GetValueOrDefault("port", "0")));
            var request = new BackendHttpRequest();
            var worldServer = new WorldServer(request, request, request, null, deployServer, settings.GetValueOrDefault("version", "unknown"),
                Guid.NewGuid().ToString("N"), "local", worldType, Enum.Parse<ServerConfig.ServerType>(settings.GetValueOrDefault("server-type", "Local"), true),
                OfflineType.None, new AnalyticsIdentity(), host);
            worldServer.BindAssetLibrary(assetLibrary);
            worldServer.InitWorld(parameters.ToArray(), string.Empty);
            Console.WriteLine($"World server listening on 127.0.0.1:{host.Port}");

            GlobalGameData globalGameData = assetLibrary.GetOrLoadGlobalGameData();
            var clock = System.Diagnostics.Stopwatch.StartNew();
            double lastTickSecs = 0;
            try
            {
                while (worldServer.GetWorldServerState() != WorldServer.WorldServerState.Terminated)
                {
                    host.WaitForData(worldServer.FigureEnetWaitTime());
                    while (host.TryReceive(out uint clientId, out byte[] bytes))
                    {
                        worldServer.DataReceived(bytes, clientId);
                    }
                    ConnectNextClient(worldServer, globalGameData);

                    double nowSecs = clock.Elapsed.TotalSeconds;
                    worldServer.Update((float)(nowSecs - lastTickSecs));
                    lastTickSecs = nowSecs;

                    SendQueued(worldServer, host.Send);
                    deployServer.NetworkStats = new NetworkStats(host.NumBytesSent, host.NumBytesReceived);
                }
            }
            catch (Exception e)
            {
                Log.Error(LogGroups.Networking, $"World server failed: {e}");
                worldServer.RequestShutdown(IDeployServer.ShutdownType.Exception);
                return 1;
            }
            finally
            {
                if (backendStorePath != null)
                {
                    BackendStore.Save(backendStorePath);
                }
            }
            return 0;
        }

        /// <summary>
        /// Starts connecting the client whose turn it is: its unit is added and its saved
        /// character loaded into it, then it is connected. A client the backend fails for is
        /// removed by the server instead.
        /// </summary>
        public static void ConnectNextClient(WorldServer worldServer, GlobalGameData globalGameData)
        {
            ClientInfo clientInfo = worldServer.GetCurrentConnectingClient();
            if (clientInfo != null && clientInfo.connectingCoroutine == null)
            {
                clientInfo.connectingCoroutine = ConnectClient(worldServer, clientInfo, globalGameData);
            }
        }

        private static async Task ConnectClient(WorldServer worldServer, ClientInfo clientInfo, GlobalGameData globalGameData)
        {
            try
            {
                PartyWrapper party = null;
                await worldServer.RequestPartyData(string.Empty, result => party = result);
                int partyMemberIndex = party == null ? 0 : Math.Max(0, Array.FindIndex(party.members, member => member.playerId.Equals(clientInfo.playerId, StringComparison.OrdinalIgnoreCase)));
                worldServer.AddUnit(clientInfo, party?.members.Length ?? 1, partyMemberIndex, globalGameData, out bool newUnitWasAdded);

                PlayerDataWrapper playerData = null;
                CharacterSheetWrapper characterSheet = null;
                await worldServer.RequestPlayerData(clientInfo, result => playerData = result);
                await worldServer.RequestCharacterSheet(clientInfo, result => characterSheet = result);
                if (playerData == null || characterSheet == null)
                {
                    return;
                }

                if (newUnitWasAdded)
                {
                    worldServer.LoadCharacter(clientInfo.clientId, characterSheet, playerData);
                }
                // the server lets go of a client it removes
                if (clientInfo.clientId != uint.MaxValue)
                {
                    clientInfo.state = ClientInfo.State.Connected;
                }
            }
            catch (Exception e)
            {
                Log.Error(LogGroups.Networking, $"Connecting client {clientInfo.clientId} (player {clientInfo.playerId}) failed: {e}");
                worldServer.RemoveUnit(clientInfo, evaluateCombatZoneTurnEnd: false, isCleanDisconnect: true, DisconnectReason.LoadCharacterFailed);
            }
        }

        /// <summary>
        /// Sends each connected client its queued world-state packages, then the special messages
        /// to clients.
        /// </summary>
        public static void SendQueued(WorldServer worldServer, Action<uint, byte[]> send)
        {
            foreach (ClientInfo clientInfo in worldServer.GetConnectedClients())
            {
                while (clientInfo.worldStateFramePackagesToSend.Count > 0)
                {
                    send(clientInfo.clientId, clientInfo.worldStateFramePackagesToSend.Dequeue().GetUdpMessageBytes());
                }
            }
            while (worldServer.HasNextSpecialMessage())
            {
                WorldServer.SpecialMessageToClient special = worldServer.ConsumeNextSpecialMessage();
                var message = new FlatBufferMessage { message = new FbMessageTypeUnion { Type = FbMessageType.FbServerMessage, Value = special.message } };
                send(special.clientId, FlatBufferMessage.SerializeToBinary(message));
            }
        }
    }
}
