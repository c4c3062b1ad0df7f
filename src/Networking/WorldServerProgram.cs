using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Threading.Tasks;
using LansaLix.AnalyticsTracking;
using LansaLix.Ares;
using LansaLix.Ares.Networking;
using LansaLix.ReplaySystem;
using LansaLix.SharedDataLoader;

namespace LansaLix.Networking
{
    /// <summary>
    /// The world server's start. Settings, each as "--name value": port (0, the default, takes any
    /// free port), server-type (Local or Cloud; Local by default), version (the server's version;
    /// "unknown" by default, which takes any client), backend-store (a JSON file of the backend's
    /// player data, character sheets and parties, read at the start when it exists and written back at the end),
    /// and any game parameter by its key's name: World ("hub" by default; a hub world makes the
    /// session a hub, which builds the hub's stage unless WorldStageOverride names another),
    /// MaxPlayerCount (1 by default), WorldStageOverride, ChallengeRating, WorldSeedOverride,
    /// PartyId, IsRanked and the others of GameParameterKey; record-replay (a file the session is
    /// recorded to) or play-replay (a recorded file the session is played back from, with no
    /// clients: the recorded command line, datagrams, clocks and store file stand in for the live
    /// ones); and the flag -trace, which starts the trace, whose profile records go to the replay.
    /// It loads the shipped data, creates the world server on a UDP host on 127.0.0.1 and runs it
    /// until the server terminates, then prints how many packages it sent and their digest.
    /// </summary>
    public static class WorldServerProgram
    {
        public static int Main(string[] args)
        {
            Replay replay = ReplayHelper.Replay;
            var cmdLineArgs = new CommandLineArgs { args = args };
            Dictionary<string, string> settings = ReadSettings(args);
            if (settings.TryGetValue("play-replay", out string playReplayPath))
            {
                replay.StartPlaying(playReplayPath, offlinePlayback: true);
            }
            else if (settings.TryGetValue("record-replay", out string recordReplayPath))
            {
                replay.StartRecording(recordReplayPath, new ReplayHeader { AppType = ReplayAppType.Server }, int.MaxValue);
            }
            // a playback runs with the command line it recorded
            replay.RecPlayCmdLineArgs(cmdLineArgs);
            settings = ReadSettings(cmdLineArgs.args);
            if (Array.IndexOf(cmdLineArgs.args, Trace.TraceCmdLineArg) >= 0)
            {
                Trace.Start();
            }

            var gameParameters = new Dictionary<GameParameterKey, string> { [GameParameterKey.World] = "hub", [GameParameterKey.MaxPlayerCount] = "1" };
            foreach (GameParameterKey key in Enum.GetValues<GameParameterKey>())
            {
                if (settings.TryGetValue(key.GetName(), out string value))
                {
                    gameParameters[key] = value;
                }
            }
            // a hub session builds the hub's stage
            if (gameParameters[GameParameterKey.World] == "hub")
            {
                gameParameters.TryAdd(GameParameterKey.WorldStageOverride, WorldGenerationHelper.HubStageGuid);
            }
            var parameters = new List<GameParameter>();
            foreach (var (key, value) in gameParameters)
            {
                parameters.Add(new GameParameter(key, value));
            }

            string backendStorePath = settings.GetValueOrDefault("backend-store");
            // a store file that doesn't exist yet starts the store empty and is written at the end
            if (backendStorePath != null && LansaLix.ReplaySystem.IO.File.Exists(backendStorePath))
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
            var clock = new LansaLix.ReplaySystem.SystemTime.Stopwatch();
            clock.Start();
            float lastTickSecs = 0;
            bool receivedPrev = false;
            bool idle = true;
            int numPackagesSent = 0;
            using var sentDigest = IncrementalHash.CreateHash(HashAlgorithmName.SHA256);
            void Send(uint clientId, byte[] bytes)
            {
                host.Send(clientId, bytes);
                numPackagesSent++;
                sentDigest.AppendData(BitConverter.GetBytes(clientId));
                sentDigest.AppendData(bytes);
            }
            try
            {
                while (worldServer.GetWorldServerState() != WorldServer.WorldServerState.Terminated && !replay.WasPlaying())
                {
                    if (!replay.IsPlaying())
                    {
                        host.WaitForData(worldServer.FigureEnetWaitTime());
                    }
                    while (TryReceive(replay, host, ref receivedPrev, out ClientEvent received))
                    {
                        worldServer.DataReceived(received.Data, received.ClientId);
                    }
                    ConnectNextClient(worldServer, globalGameData);
                    BackendStore.DeliverAnswers();

                    float nowSecs = clock.ElapsedTotalSecondsFloat;
                    if (idle && worldServer.GetWorldServerState() != WorldServer.WorldServerState.WaitingForFirstPlayer)
                    {
                        idle = false;
                        replay.SetIdleMode(false);
                    }
                    replay.RecPlayServerUpdate();
                    worldServer.Update(nowSecs - lastTickSecs);
                    lastTickSecs = nowSecs;

                    SendQueued(worldServer, Send);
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
                // a playback leaves the store file as it is
                if (backendStorePath != null && replay.GetSessionMode() != Replay.Mode.Playing)
                {
                    BackendStore.Save(backendStorePath);
                }
                if (!replay.IsOff())
                {
                    replay.OnShutdown();
                }
                if (replay.WasPlaying())
                {
                    Console.WriteLine(replay.GetRuntimeDisplay());
                }
                Console.WriteLine($"Sent {numPackagesSent} packages, SHA-256 {Convert.ToHexString(sentDigest.GetHashAndReset())}");
            }
            return 0;
        }

        /// <summary>
        /// Each setting as "--name value"; the trace flag stands alone.
        /// </summary>
        private static Dictionary<string, string> ReadSettings(string[] args)
        {
            string[] settingArgs = Array.FindAll(args, arg => arg != Trace.TraceCmdLineArg);
            var settings = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            for (int i = 0; i + 1 < settingArgs.Length; i += 2)
            {
                settings[settingArgs[i].TrimStart('-')] = settingArgs[i + 1];
            }
            return settings;
        }

        /// <summary>
        /// Takes the next datagram the host received; its arrival and bytes go through the replay,
        /// so a playback takes the recorded ones instead of the socket's.
        /// </summary>
        private static bool TryReceive(Replay replay, UdpWorldServerHost host, ref bool receivedPrev, out ClientEvent received)
        {
            uint clientId = 0;
            byte[] bytes = null;
            bool isReceived = !replay.IsPlaying() && host.TryReceive(out clientId, out bytes);
            received = new ClientEvent { NetworkEvent = NetworkEvent.Data, ClientId = clientId, Data = bytes ?? Array.Empty<byte>() };
            replay.RecPlayUdpServerPoll(ref isReceived, ref receivedPrev, received);
            return isReceived;
        }

        /// <summary>
        /// Starts connecting the client whose turn it is: its unit is added and its saved
        /// character, with the progress of an offline solo run the client brings, loaded into it,
        /// then it is connected. A client the backend fails for is removed by the server instead.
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
                // the backend answers on a later tick: the unit is added once every answer has come,
                // in the tick the client is connected in
                var partyAnswer = new TaskCompletionSource<PartyWrapper>();
                var playerDataAnswer = new TaskCompletionSource<PlayerDataWrapper>();
                var characterSheetAnswer = new TaskCompletionSource<CharacterSheetWrapper>();
                await worldServer.RequestPartyData(string.Empty, partyAnswer.SetResult);
                await worldServer.RequestPlayerData(clientInfo, playerDataAnswer.SetResult);
                await worldServer.RequestCharacterSheet(clientInfo, characterSheetAnswer.SetResult);
                PartyWrapper party = await partyAnswer.Task;
                PlayerDataWrapper playerData = await playerDataAnswer.Task;
                CharacterSheetWrapper characterSheet = await characterSheetAnswer.Task;
                // the server lets go of a client it removes
                if (playerData == null || characterSheet == null || clientInfo.clientId == uint.MaxValue)
                {
                    return;
                }

                // a client that played an offline solo run brings its save: its progress is applied
                // to what was loaded and sent to the backend before the character is loaded
                if (clientInfo.clientPlayerSaveFileBytes.Length > 0 && PlayerSaveFile.TryDeserializeHeader(clientInfo.clientPlayerSaveFileBytes, out PlayerSaveFile offlineProgress))
                {
                    offlineProgress.DeserializeDetails();
                    if (worldServer.ApplyOfflineProgress(offlineProgress, playerData, characterSheet, clientInfo.clientTimeUtcUnixOffsetSecs))
                    {
                        var appliedAnswer = new TaskCompletionSource<bool>();
                        await worldServer.BackendRequestApplyOfflineProgress(clientInfo, playerData, characterSheet, (result, _) => appliedAnswer.SetResult(result.Success));
                        if (!await appliedAnswer.Task)
                        {
                            return;
                        }
                    }
                }

                int partyMemberIndex = party == null ? 0 : Math.Max(0, Array.FindIndex(party.members, member => member.playerId.Equals(clientInfo.playerId, StringComparison.OrdinalIgnoreCase)));
                worldServer.AddUnit(clientInfo, party?.members.Length ?? 1, partyMemberIndex, globalGameData, out bool newUnitWasAdded);

                if (newUnitWasAdded)
                {
                    worldServer.LoadCharacter(clientInfo.clientId, characterSheet, playerData);
                }
                if (clientInfo.clientId != uint.MaxValue)
                {
                    clientInfo.state = ClientInfo.State.Connected;
                    // the backend counts the player's online sessions, and the client is sent the count
                    worldServer.BackendRequestIncrementSessionCount(clientInfo, _ => { });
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
