/*
 * Drives a WorldServer in-process the way the program's loop does, and also launches the built
 * program as a process for end-to-end checks. Session builds a server on a BackendHttpRequest over
 * the static BackendStore, binds an asset library, initialises the world and runs one update; each
 * Tick then hands over a datagram, connects the next client, delivers the backend's answers and
 * updates. Tests seed BackendStore with players from SavedPlayer, encode joins with
 * ClientPropsBytes and check RecordingHost's list of removed clients. The rest exercises the
 * command-frame encoding, the expiration timer and the server health grades on their own.
 * WorldServerStartTests writes a JSON store file, starts Ares.dll and talks to it over loopback
 * UDP.
 */
using System.Collections.Generic;
using System.Linq;
using FixedPointy;
using FlatBuffers;
using LansaLix;
using LansaLix.AnalyticsTracking;
using LansaLix.Ares;
using LansaLix.Ares.Networking;
using LansaLix.Networking;
using LansaLix.ReplaySystem;
using LansaLix.SharedDataLoader;
using Xunit;
using ServerHealth = LansaLix.Ares.ServerHealth;

namespace Ares.Tests
{
    /// <summary>
    /// The world server on the backend, fleet and world-state stand-ins, driven as its start drives
    /// it. Its clients' players are kept in the backend store, so these share its collection.
    /// </summary>
    [Collection("ReplayHelper")]
    public class WorldServerTests
    {
        /// <summary>
        /// Takes the place of the socket host: every RemoveClient call is kept in call order, so
        /// tests can assert which client ids were dropped and for what reason.
        /// </summary>
        internal sealed class RecordingHost : IServerCalledByWorldServer
        {
            public readonly List<(uint clientId, DisconnectReason reason)> removed = new List<(uint, DisconnectReason)>();

            public void RemoveClient(uint clientId, DisconnectReason reason) => removed.Add((clientId, reason));
        }

        /// <summary>
        /// Each call builds a new AssetLibrary over the data folder copied next to the test
        /// assembly.
        /// </summary>
        internal static AssetLibrary Library() => new AssetLibrary(System.IO.Path.Combine(System.AppContext.BaseDirectory, "data"));

        /// <summary>
        /// A player the backend knows, whose character plays clsWar01 with a stat of 7, two plain
        /// items and a ranked difficulty of 250.
        /// </summary>
        internal static void AddPlayerToBackend(string playerId)
        {
            (BackendStore.PlayerData[playerId], BackendStore.CharacterSheets[(playerId, playerId + "-c")]) = SavedPlayer(playerId);
        }

        /// <summary>
        /// Builds the saved player without storing it, so callers can change it before putting it
        /// in BackendStore or packing it into a save file. The sheet's character id is the player
        /// id plus "-c", the same id ClientPropsBytes sends, which is how the stored sheet and the
        /// join request meet.
        /// </summary>
        internal static (PlayerDataWrapper, CharacterSheetWrapper) SavedPlayer(string playerId)
        {
            var playerData = new PlayerDataWrapper
            {
                statsJson = JsonSerializerShared.Serialize(new StatsWrapper(3, new[] { new Stat { statDataGuid = "rnkDif01", value = 250 } }), false),
            };
            // A single inventory entry in paperdoll slot 2 with a stack count of 2, holding the
            // plain item itmPlai1.
            var inventory = new InventoryWrapper { inventoryItems = new[] { new InventoryItem { location = new InventoryLocation(InventoryLocationType.Paperdoll, 2), stackCount = 2, plainItemWrapper = new PlainItemWrapper { items = new[] { new PlainItem("itmPlai1") } } } } };
            return (playerData, new CharacterSheetWrapper
            {
                playerId = playerId,
                characterId = playerId + "-c",
                characterIdentityJson = JsonSerializerShared.Serialize(new CharacterIdentityWrapper(3, "Ada"), false),
                characterClassJson = JsonSerializerShared.Serialize(new CharacterClassWrapper(3, "clsWar01", string.Empty), false),
                statsJson = JsonSerializerShared.Serialize(new StatsWrapper(3, new[] { new Stat { statDataGuid = "sqThf2PJ", value = 7 } }), false),
                inventoryJson = JsonSerializerShared.Serialize(inventory, false),
            });
        }

        /// <summary>
        /// Encodes a join request as a FlatBuffer message whose root is typed FbClientProps. The
        /// character id is always the player id plus "-c" and the name is always "Ada"; the save
        /// file vector is written only when bytes are given. With a null player id the character id
        /// becomes just "-c".
        /// </summary>
        internal static byte[] ClientPropsBytes(string playerId, string clientVersion, string playerSessionId = "session", byte[] playerSaveFileBytes = null)
        {
            // 64 is only the starting capacity; the builder grows as the strings and vectors are
            // added.
            var builder = new FlatBufferBuilder(64);
            // a null string is left out of the message
            StringOffset String(string value) => value == null ? default : builder.CreateString(value);
            // Every string and the save file vector are created as arguments, before
            // CreateFbClientProps starts the table, as FlatBuffers requires.
            var props = ClientProps.FbClientProps.CreateFbClientProps(builder, builder.CreateString(playerSessionId), String(playerId),
                builder.CreateString(playerId + "-c"), String(clientVersion), builder.CreateString("Ada"), String(playerId),
                playerSaveFileBytesOffset: playerSaveFileBytes == null ? default : ClientProps.FbClientProps.CreatePlayerSaveFileBytesVectorBlock(builder, playerSaveFileBytes));
            builder.Finish(FlatBufferMessage.FbFlatBufferMessage.CreateFbFlatBufferMessage(builder, FbMessageType.FbClientProps, props.Value).Value);
            // Returns only the bytes written, not the builder's whole buffer.
            return builder.SizedByteArray();
        }

        /// <summary>
        /// One server under test with its RecordingHost and a non-hub LocalDeployServer, kept
        /// together so tests can reach each of them.
        /// </summary>
        private sealed class Session
        {
            public readonly AssetLibrary library;
            public readonly RecordingHost host = new RecordingHost();
            public readonly LocalDeployServer deployServer = new LocalDeployServer(isHub: false);
            public readonly WorldServer server;

            /// <summary>
            /// The default version "100" matches the clients' "100"; with no game parameters the
            /// world is initialised for one player.
            /// </summary>
            public Session(ServerConfig.ServerType serverType = ServerConfig.ServerType.Local, string serverVersion = "100", AssetLibrary library = null, params GameParameter[] gameParameters)
            {
                this.library = library ?? Library();
                var request = new BackendHttpRequest();
                // The one BackendHttpRequest fills all three backend slots, so every backend call
                // goes to BackendStore.
                server = new WorldServer(request, request, request, null, deployServer, serverVersion, "instance", "local", "run", serverType,
                    OfflineType.None, new AnalyticsIdentity(), host);
                server.BindAssetLibrary(this.library);
                server.InitWorld(gameParameters.Length > 0 ? gameParameters : new[] { new GameParameter(GameParameterKey.MaxPlayerCount, "1") }, string.Empty);
                // One update after InitWorld leaves the server in WaitingForFirstPlayer, the state
                // the first test checks before any client arrives.
                server.Update(0.05f);
            }

            /// <summary>
            /// A tick of the start: the datagram, the connection step, the backend's answers, then
            /// the update.
            /// </summary>
            public void Tick(float dt, uint clientId = 0, byte[] bytes = null)
            {
                // A datagram is handed over first, so a join in it can be connected in the same
                // tick.
                if (bytes != null)
                    server.DataReceived(bytes, clientId);
                WorldServerProgram.ConnectNextClient(server, library.GetOrLoadGlobalGameData());
                // Answers to backend requests made so far are delivered before the update, which
                // is why a join normally completes within a single Tick.
                BackendStore.DeliverAnswers();
                server.Update(dt);
            }

            public ClientInfo Client(string playerId) => server.GetClientInfoFromPlayerId(playerId);

            /// <summary>
            /// Reads the private worldState field by reflection; if the field were renamed,
            /// GetField would return null and this would throw.
            /// </summary>
            public WorldState World => (WorldState)typeof(WorldServer).GetField("worldState", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(server);
        }

        [Fact]
        public void ASessionTakesAClientStepsItsFramesQueuesItsPackagesAndShutsDown()
        {
            AddPlayerToBackend("ws-host");
            var session = new Session();
            Assert.Equal(WorldServer.WorldServerState.WaitingForFirstPlayer, session.server.GetWorldServerState());

            // Client 7 joins on the first tick and the 0.1-second tick runs more frames, so queued
            // packages are waiting when SendQueued drains them through the callback.
            session.Tick(0.05f, 7, ClientPropsBytes("ws-host", "100"));
            session.Tick(0.1f);
            var sent = new List<(uint clientId, byte[] bytes)>();
            WorldServerProgram.SendQueued(session.server, (clientId, bytes) => sent.Add((clientId, bytes)));

            Assert.Equal(WorldServer.WorldServerState.Running, session.server.GetWorldServerState());
            Assert.Equal(ClientInfo.State.Connected, session.Client("ws-host").state);
            // Three frames are counted across the constructor's update and the two ticks.
            Assert.Equal(3, session.server.GetCurrentSimFrameCounter());
            // the frames run since the client connected, one package each, then the server's message of its session count
            Assert.Equal(new uint[] { 7, 7, 7, 7 }, sent.Select(s => s.clientId));
            Assert.All(sent.SkipLast(1), s => Assert.Equal(UdpMessageType.WorldStateFramePackage, UdpMessage.GetMessageType(s.bytes)));

            // Shutdown is only requested here; it takes the two ticks that follow to reach
            // Terminated and to shut the deploy server down.
            session.server.RequestShutdown(IDeployServer.ShutdownType.Normal);
            session.Tick(0.05f);
            session.Tick(0.05f);

            Assert.Equal(WorldServer.WorldServerState.Terminated, session.server.GetWorldServerState());
            Assert.True(session.deployServer.IsShutDown);
        }

        /// <summary>
        /// A newer numeric client version is refused as VersionMismatchClientNew, and an older or
        /// non-numeric one as VersionMismatch.
        /// </summary>
        [Theory]
        [InlineData("101", DisconnectReason.VersionMismatchClientNew)]
        [InlineData("99", DisconnectReason.VersionMismatch)]
        [InlineData("beta", DisconnectReason.VersionMismatch)]
        public void AClientOfAnotherVersionIsRefused(string clientVersion, DisconnectReason reason)
        {
            AddPlayerToBackend("ws-version");
            var session = new Session();

            session.Tick(0.05f, 3, ClientPropsBytes("ws-version", clientVersion));

            // A refused client is removed under its datagram's client id, and no ClientInfo is
            // kept for its player.
            Assert.Equal(new[] { (3u, reason) }, session.host.removed);
            Assert.Null(session.Client("ws-version"));
        }

        /// <summary>
        /// A client version ending in "-editor" is taken, and "unknown" on either side is taken
        /// whatever the other side says, even "250" against an unset server.
        /// </summary>
        [Theory]
        [InlineData("100", "100-editor")]
        [InlineData("unknown", "250")]
        [InlineData("100", "unknown")]
        public void AnEditorOrUnsetVersionIsTaken(string serverVersion, string clientVersion)
        {
            AddPlayerToBackend("ws-any");
            var session = new Session(serverVersion: serverVersion);

            session.Tick(0.05f, 3, ClientPropsBytes("ws-any", clientVersion));

            Assert.Empty(session.host.removed);
            Assert.Equal(ClientInfo.State.Connected, session.Client("ws-any").state);
        }

        [Fact]
        public void ClientPropsWithNoVersionOrNoPlayerIdAreRefusedAndALaterClientJoinsAndPlays()
        {
            AddPlayerToBackend("ws-later");
            var session = new Session();

            // Props without a version are refused as VersionMismatch, props without a player id as
            // BackendFailure, and neither stops the third client, which has both, from joining.
            session.Tick(0.05f, 1, ClientPropsBytes("ws-later", null));
            session.Tick(0.05f, 2, ClientPropsBytes(null, "100"));
            session.Tick(0.05f, 3, ClientPropsBytes("ws-later", "100"));
            // The longer tick takes the world from WaitingForFirstPlayer to Running now that a
            // client is connected.
            session.Tick(0.1f);

            Assert.Equal(new[] { (1u, DisconnectReason.VersionMismatch), (2u, DisconnectReason.BackendFailure) }, session.host.removed);
            Assert.Equal(ClientInfo.State.Connected, session.Client("ws-later").state);
            Assert.Equal(WorldServer.WorldServerState.Running, session.server.GetWorldServerState());
            // Only the third client counts as connected.
            Assert.Single(session.server.GetConnectedClients());
        }

        [Fact]
        public void EmptyAndMalformedPacketsAddNoClient()
        {
            var session = new Session();

            // Four kinds of input that aren't a whole message: no bytes, a single byte, the header
            // magic number with type 99, and seven bytes that start 12, 0, 0, 0. None creates a
            // client, and the world keeps waiting for its first player.
            session.Tick(0.05f, 4, new byte[0]);
            session.Tick(0.05f, 4, new byte[] { 1 });
            session.Tick(0.05f, 4, new byte[] { UdpMessage.HeaderMagicNumber, 99 });
            session.Tick(0.05f, 4, new byte[] { 12, 0, 0, 0, 1, 2, 3 });

            Assert.Null(session.server.GetClientInfoFromClientId(4));
            Assert.Equal(WorldServer.WorldServerState.WaitingForFirstPlayer, session.server.GetWorldServerState());
        }

        [Fact]
        public void TheHostTakesAnEmptyDatagramOffTheSocketAndReadsTheNextOne()
        {
            // Port 0 lets the OS choose a free port, which the host reports through Port.
            using var host = new UdpWorldServerHost(0);
            using var client = new System.Net.Sockets.UdpClient(new System.Net.IPEndPoint(System.Net.IPAddress.Loopback, 0));
            var to = new System.Net.IPEndPoint(System.Net.IPAddress.Loopback, host.Port);
            // A zero-length datagram goes first, so the test shows it neither ends the reading nor
            // hides the two-byte one behind it.
            client.Send(new byte[0], 0, to);
            client.Send(new byte[] { 1, 2 }, 2, to);

            var received = new List<byte[]>();
            // Up to 100 rounds of waiting and draining keep the test from hanging if a datagram
            // never arrives.
            for (int i = 0; i < 100 && received.Count < 2; i++)
            {
                host.WaitForData(10);
                while (host.TryReceive(out _, out byte[] bytes))
                    received.Add(bytes);
            }

            // Both datagrams arrive in the order sent, and the empty one arrives as a zero-length
            // array.
            Assert.Equal(new[] { 0, 2 }, received.Select(bytes => bytes.Length));
        }

        [Fact]
        public void AClientWhoseSavedSheetFailsToLoadIsRemovedAndTheNextOneJoins()
        {
            AddPlayerToBackend("ws-broken");
            // The character class can't be parsed, so loading this sheet fails while the second
            // player's stays intact.
            BackendStore.CharacterSheets[("ws-broken", "ws-broken-c")].characterClassJson = "not json";
            AddPlayerToBackend("ws-after");
            var session = new Session();

            session.Tick(0.05f, 1, ClientPropsBytes("ws-broken", "100"));
            session.Tick(0.05f, 2, ClientPropsBytes("ws-after", "100"));

            // Only the broken client is removed, as LoadCharacterFailed; the client after it
            // connects normally.
            Assert.Equal(new[] { (1u, DisconnectReason.LoadCharacterFailed) }, session.host.removed);
            Assert.Null(session.Client("ws-broken"));
            Assert.Equal(ClientInfo.State.Connected, session.Client("ws-after").state);
        }

        /// <summary>
        /// The backend answers on a later tick, so the party's ranks are read once InitWorld has
        /// marked the run ranked.
        /// </summary>
        [Fact]
        public void ARankedPartyRunTakesItsHighestRankAndEachMemberJoinsWithTheirClass()
        {
            var party = new PartyWrapper { partyId = "ws-party" };
            foreach (var (playerId, rank) in new[] { ("ws-rank-a", 120), ("ws-rank-b", 260) })
            {
                AddPlayerToBackend(playerId);
                // Replaces the rnkDif01 value of 250 that SavedPlayer gave, so the run's level can
                // come only from the two party ranks, 120 and 260.
                BackendStore.PlayerData[playerId].statsJson = JsonSerializerShared.Serialize(new StatsWrapper(3, new[] { new Stat { statDataGuid = "rnkDif02", value = rank } }), false);
                // The member with rank 120 is the leader, so the expected 260 shows the highest
                // rank wins over the leader's.
                party.members = party.members.Append(new PartyMember { playerId = playerId, isLeader = rank == 120 }).ToArray();
            }
            BackendStore.Parties[party.partyId] = party;
            // Two player slots, the party id and the ranked flag, so InitWorld looks up the party
            // and its members' ranks.
            var session = new Session(gameParameters: new[] { new GameParameter(GameParameterKey.MaxPlayerCount, "2"), new GameParameter(GameParameterKey.PartyId, "ws-party"), new GameParameter(GameParameterKey.IsRanked, "true") });

            // Two ticks with no datagram let the party and rank requests be answered before anyone
            // joins.
            session.Tick(0.05f);
            session.Tick(0.05f);
            session.Tick(0.05f, 1, ClientPropsBytes("ws-rank-a", "100"));
            session.Tick(0.05f, 2, ClientPropsBytes("ws-rank-b", "100"));

            // max(120, 260) = 260 becomes the run's difficulty level.
            Assert.Equal(260, session.World.GetWorldGenerationDBRo().GetRunDifficultyLevel());
            foreach (string playerId in new[] { "ws-rank-a", "ws-rank-b" })
            {
                Assert.Equal(ClientInfo.State.Connected, session.Client(playerId).state);
                // Each member's unit has the class clsWar01 from its stored sheet.
                Assert.True(session.World.GetCharacterClassDBRo().TryGetCharacterClassDataId(session.Client(playerId).entHandle, out string classId));
                Assert.Equal("clsWar01", classId);
            }
        }

        [Fact]
        public void APlayerTheBackendLacksIsRemovedAsABackendFailure()
        {
            var session = new Session();

            // No stored data exists for ws-nobody, so loading it fails and client 5 is removed as
            // BackendFailure.
            session.Tick(0.05f, 5, ClientPropsBytes("ws-nobody", "100"));

            Assert.Equal(new[] { (5u, DisconnectReason.BackendFailure) }, session.host.removed);
            Assert.Null(session.Client("ws-nobody"));
        }

        /// <summary>
        /// The run's progress is taken; the premium currency the save raised is the backend's, so
        /// the loaded one stays.
        /// </summary>
        [Fact]
        public void TheOfflineSoloRunAClientBringsIsAppliedToItsCharacterAndTheBackendAsItConnects()
        {
            AddPlayerToBackend("ws-offline");
            (PlayerDataWrapper playerData, CharacterSheetWrapper sheet) = SavedPlayer("ws-offline");
            playerData.premiumCurrency = 42;
            sheet.characterIdentityJson = JsonSerializerShared.Serialize(new CharacterIdentityWrapper(3, "Offline Ada"), false);
            var stream = new System.IO.MemoryStream();
            // The save is serialized into memory and sent inside the ClientProps as its save file
            // bytes.
            new PlayerSaveFile(new PlayerSaveFileHeader("ws-offline", "ws-offline-c", OfflineType.OfflineSoloRun, 1, default, 0), playerData, sheet, new OfflineProgressReport()).Serialize(new System.IO.BinaryWriter(stream));
            var session = new Session();

            session.Tick(0.05f, 6, ClientPropsBytes("ws-offline", "100", playerSaveFileBytes: stream.ToArray()));
            // A further tick lets the backend writes caused by applying the save go through before
            // the store is checked.
            session.Tick(0.05f);

            Assert.Equal(ClientInfo.State.Connected, session.Client("ws-offline").state);
            // The stored premium currency stays at 0 instead of taking the save's 42.
            Assert.Equal(0, BackendStore.PlayerData["ws-offline"].premiumCurrency);
            Assert.Contains("Offline Ada", BackendStore.CharacterSheets[("ws-offline", "ws-offline-c")].characterIdentityJson);
        }

        /// <summary>
        /// The shipped data with a logbook unlock condition: a player-scope flag, at set 17
        /// position 3, is true. Only a player whose stored record meets it gets daily quests.
        /// </summary>
        [Fact]
        public void DailyQuestsRefreshOnlyForAPlayerWhoseStoredRecordMeetsTheLogbookUnlockCondition()
        {
            // Writes the shipped data plus a Bool player record variable varLog01 at set 17
            // position 3 into a new folder, whose path is returned.
            string data = TestData.WriteWithShipped(("varLog01", "PlayerRecordVariableData", new { setId = 17, setPosition = 3, dataType = "Bool", scope = "Player" }));
            string globalPath = System.IO.Path.Combine(data, "GlobalGameData", "gGd00001.json");
            var global = Newtonsoft.Json.Linq.JObject.Parse(System.IO.File.ReadAllText(globalPath));
            // Edits the written global game data so the logbook unlock condition requires varLog01
            // to equal true.
            global["fields"]["logbookUnlockCondition"] = Newtonsoft.Json.Linq.JObject.FromObject(new { playerRecordVariable = "varLog01", comparisonMethod = "Equals", value = new { dataType = "Bool", boolValue = true } });
            System.IO.File.WriteAllText(globalPath, global.ToString());
            // 0b1000 sets only position 3 counting from the low bit, so ws-logbook meets the
            // condition; 0b0100 sets position 2 instead, leaving that player's position 3 false.
            foreach (var (playerId, flags) in new[] { ("ws-logbook", (byte)0b1000), ("ws-no-logbook", (byte)0b0100) })
            {
                AddPlayerToBackend(playerId);
                // The flag byte is stored base64-encoded as the Bool record set 17.
                var records = new RecordVariableSet { setId = 17, setDataType = PlayerRecordVariableDataType.Bool, base64EncodedData = System.Convert.ToBase64String(new[] { flags }) };
                BackendStore.PlayerData[playerId].recordsJson = JsonSerializerShared.Serialize(new RecordsWrapper(3, 0, new[] { records }, new RolledDialogueEvents(), false), false);
            }
            // The session loads the edited data folder and takes two players.
            var session = new Session(library: new AssetLibrary(data), gameParameters: new GameParameter(GameParameterKey.MaxPlayerCount, "2"));

            session.Tick(0.05f, 1, ClientPropsBytes("ws-logbook", "100"));
            session.Tick(0.05f, 2, ClientPropsBytes("ws-no-logbook", "100"));
            session.Tick(0.05f);

            int prev = 0;
            // The refresh day is computed from the same global game data the server uses, so it
            // can be compared with the day stored for each unit.
            int today = QuestHelper.CurrentOffsetDayOfYearForDailyQuestRefresh(session.library.GetOrLoadGlobalGameData(), ref prev);
            Assert.Equal(today, session.World.GetQuestDBRo().GetDailyQuestDayLastRefreshed(session.Client("ws-logbook").entHandle));
            Assert.NotEqual(today, session.World.GetQuestDBRo().GetDailyQuestDayLastRefreshed(session.Client("ws-no-logbook").entHandle));
        }

        [Fact]
        public void AClientThatSendsTooManyBadPacketsIsSuspendedAndComesBackToItsUnit()
        {
            AddPlayerToBackend("ws-back");
            // A Cloud server keeps the player of a dropped client as DirtyDisconnected, so the
            // player can come back.
            var session = new Session(ServerConfig.ServerType.Cloud);
            session.Tick(0.05f, 1, ClientPropsBytes("ws-back", "100"));
            EntityHandle unit = session.Client("ws-back").entHandle;

            // The 21 bad packets go straight to DataReceived, and the tick after them carries out
            // the removal.
            for (int i = 0; i < 21; i++)
                session.server.DataReceived(new byte[] { UdpMessage.HeaderMagicNumber, 99 }, 1);
            session.Tick(0.05f);

            Assert.Equal(new[] { (1u, DisconnectReason.SentBadData) }, session.host.removed);
            Assert.Equal(ClientInfo.State.DirtyDisconnected, session.Client("ws-back").state);

            session.Tick(0.05f, 2, ClientPropsBytes("ws-back", "100"));

            ClientInfo client = session.Client("ws-back");
            // Rejoining from client id 2 gives the same unit back, and the player counts as a
            // single connected client again.
            Assert.Equal((2u, ClientInfo.State.Connected, unit), (client.clientId, client.state, client.entHandle));
            Assert.Single(session.server.GetConnectedClients());
        }

        [Fact]
        public void APlayerConnectingAgainFromANewClientReplacesItsOldConnection()
        {
            AddPlayerToBackend("ws-twice");
            var session = new Session();
            session.Tick(0.05f, 1, ClientPropsBytes("ws-twice", "100"));
            EntityHandle unit = session.Client("ws-twice").entHandle;

            // The same player with the same session id joins from a new client while the first is
            // still connected.
            session.Tick(0.05f, 2, ClientPropsBytes("ws-twice", "100"));

            // The old client is removed as Unknown, and the new client takes over the same unit.
            Assert.Equal(new[] { (1u, DisconnectReason.Unknown) }, session.host.removed);
            ClientInfo client = session.Client("ws-twice");
            Assert.Equal((2u, ClientInfo.State.Connected, unit), (client.clientId, client.state, client.entHandle));
        }

        /// <summary>
        /// The move points along x only, with the given whole-number length.
        /// </summary>
        private static InputState Move(int x) => new InputState { moveDirection = new FixVec2((Fix)x, Fix.Zero) };

        /// <summary>
        /// The 5 is read back as the client latency tracking id; each frame number is paired with
        /// its input.
        /// </summary>
        private static CommandFramePackage Package(int ack, params (int frame, InputState input)[] frames) =>
            new CommandFramePackage(ack, 5, 0, frames.Select(f => new CommandFrame(f.frame, f.input)).ToList());

        [Fact]
        public void ACommandFramePackageLeavesOutRepeatedInputsAndReadsBackWhole()
        {
            // Frame 4's input is the base that the package is encoded against.
            var lastReceived = new InputStateAtFrame(4, Move(1));
            // Frame 5 repeats frame 4's Move(1), frame 6 changes it to Move(-1), and frame 7
            // repeats frame 6, so only frame 6 carries an input.
            CommandFramePackage package = Package(17, (5, Move(1)), (6, Move(-1)), (7, Move(-1)));

            byte[] bytes = package.Minimize(lastReceived).bytes;
            // Decoding against the same base restores every input that was left out.
            Assert.True(CommandFramePackage.TryToConvertFromMinimized(new CommandFramePackageMinimized(bytes), lastReceived, out CommandFramePackage read));

            // 11 bytes of header, acknowledgement, latency ids and count, 5 a frame, 8 for the one input that changed
            Assert.Equal(11 + 3 * 5 + 8, bytes.Length);
            Assert.Equal((17, (ushort)5), (read.GetMostRecentServerWorldStateFrameAckByClient(), read.GetClientLatencyTrackingId()));
            Assert.Equal(new[] { (5, 1), (6, -1), (7, -1) }, read.GetCommandFrames().Select(f => (f.GetFrame(), (int)f.GetInputState().moveDirection.X)));
            Assert.True(read.HasClientInput());
        }

        [Fact]
        public void ACommandFramePackageCutShortRunningOnOrMissingAnInputIsRefused()
        {
            // Encoded against Invalid, so frame 5 carries its input and the package can be read on
            // its own.
            byte[] bytes = Package(3, (5, Move(1))).Minimize(InputStateAtFrame.Invalid).bytes;
            // the frame before 5 is not known, so 5 must carry its input
            byte[] leftOut = Package(3, (5, Move(0))).Minimize(new InputStateAtFrame(4, Move(0))).bytes;

            // One byte short and one byte extra are both refused, so the decoded length has to
            // match the bytes exactly.
            Assert.False(CommandFramePackage.TryToConvertFromMinimized(new CommandFramePackageMinimized(bytes[..^1]), InputStateAtFrame.Invalid, out _));
            Assert.False(CommandFramePackage.TryToConvertFromMinimized(new CommandFramePackageMinimized(bytes.Append((byte)0).ToArray()), InputStateAtFrame.Invalid, out _));
            // This package was encoded against a frame 4 holding the same input, so frame 5's
            // input was left out; read against Invalid it can't be filled in, and the package is
            // refused.
            Assert.False(CommandFramePackage.TryToConvertFromMinimized(new CommandFramePackageMinimized(leftOut), InputStateAtFrame.Invalid, out _));
        }

        [Fact]
        public void TheServerTakesAClientsFramesInOrderAndItsAcknowledgementsUpToTheCurrentFrame()
        {
            AddPlayerToBackend("ws-frames");
            var session = new Session();
            session.Tick(0.05f, 1, ClientPropsBytes("ws-frames", "100"));
            session.Tick(0.1f);
            ClientInfo client = session.Client("ws-frames");

            // Frames 3 and 4 with acknowledgement 2 are taken, which sets the client's last input
            // to frame 4's Move(1).
            session.server.DataReceived(Package(2, (3, Move(1)), (4, Move(1))).Minimize(InputStateAtFrame.Invalid).bytes, 1);
            // a frame skipped ahead, and an acknowledgement of a frame not run yet
            session.server.DataReceived(Package(2, (6, Move(1))).Minimize(client.mostRecentReceivedInputState).bytes, 1);
            session.server.DataReceived(Package(50, (5, Move(1))).Minimize(client.mostRecentReceivedInputState).bytes, 1);

            // Frame 6, with frame 5 missing, is not taken; the package acknowledging frame 50 is
            // refused whole, so its frame 5 isn't taken either. That leaves frame 4 and
            // acknowledgement 2.
            Assert.Equal((4, 2), (client.mostRecentReceivedCommandFrame, client.mostRecentServerWorldStateFrameAckByClient));
            Assert.Equal((4, 1), (client.mostRecentReceivedInputState.frame, (int)client.mostRecentReceivedInputState.inputState.moveDirection.X));
        }

        [Fact]
        public void ATimerExpiresOnceItsSecondsHavePassedAndNotWhenCleared()
        {
            // false selects the timer that counts in plain seconds; the unix-time kind is checked
            // at the end.
            var timer = new SimpleSecsExpirationTimer(false, ReplayEntryType.ShutdownTimerIsExpired, ReplayEntryType.ShutdownTimerStopTime);
            Assert.False(timer.IsExpired());

            // Restart starts the timer running, but it doesn't expire before its second has
            // passed.
            timer.Restart(1);
            Assert.True(timer.IsRunning());
            Assert.False(timer.IsExpired());

            System.Threading.Thread.Sleep(1000);
            Assert.True(timer.IsExpired());

            // Clear stops the timer and resets it, so an expired timer reports neither running nor
            // expired.
            timer.Clear();
            Assert.False(timer.IsRunning() || timer.IsExpired());

            var unixTimer = new SimpleSecsExpirationTimer(true, ReplayEntryType.ShutdownScheduledTimerIsExpired, ReplayEntryType.ShutdownScheduledTimerStopTime);
            unixTimer.Restart(30);
            // The stop time is 30 seconds from restart in Unix seconds; 29 is allowed because the
            // clock's second can change between Restart and the check.
            Assert.InRange(unixTimer.GetStopTimeInSecs() - System.DateTimeOffset.UtcNow.ToUnixTimeSeconds(), 29, 30);
        }

        [Fact]
        public void ServerHealthGradesEachEmissionByTheFramesItWasBehind()
        {
            var health = new ServerHealth();
            // Six emissions, counted 0, 0, 1, 4, 5 and 9 frames behind.
            foreach (int framesBehind in new[] { 0, 0, 1, 4, 5, 9 })
                health.OnEmittingSimFrames(framesBehind);

            Assert.Equal(6, health.NumTimesEmittedSimFrames);
            // With grades taken in enum order, 0 frames grades A (twice), 1 grades B, 4 grades D,
            // and 5 and 9 both grade D_Minus.
            Assert.Equal(new[] { 2, 1, 0, 0, 1, 2 }, System.Enum.GetValues<ServerHealth.Grade>().Select(health.GetNumTimesBehindBy));
            Assert.Equal("Server health: emitted sim frames 6 times; A 2 B 1 B_Minus 0 C 0 D 1 D_Minus 2", health.GetReport());
        }

        /// <summary>
        /// Reads a private WorldServer field by name, for state the server doesn't expose.
        /// </summary>
        private static T Field<T>(WorldServer server, string name) =>
            (T)typeof(WorldServer).GetField(name, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(server);

        /// <summary>
        /// The simulation's part is done here: a combat zone around the player (max health 50) with
        /// the shipped Striker in it, set by its AI to strike the player, an action on cooldown and
        /// no mana, and the turn passed to the enemies. The server's engine then runs the enemies'
        /// turn start and turn: the Strike graph deals the Striker's attack 12 times its action's 150
        /// percent, over 100.
        /// </summary>
        [Fact]
        public void AnEnemyTurnRefreshesCooldownsAndManaAndDealsTheDamageTheEnemysAbilityGraphComputes()
        {
            var (playerData, characterSheet) = SavedPlayer("ws-combat");
            // Sets max health to 50 so the damage can be checked against a known starting value.
            characterSheet.statsJson = JsonSerializerShared.Serialize(new StatsWrapper(3, new[] { new Stat { statDataGuid = StatDataGuids.MaxHealth, value = 50 } }), false);
            (BackendStore.PlayerData["ws-combat"], BackendStore.CharacterSheets[("ws-combat", "ws-combat-c")]) = (playerData, characterSheet);
            var session = new Session();
            session.Tick(0.05f, 1, ClientPropsBytes("ws-combat", "100"));
            EntityHandle player = session.Client("ws-combat").entHandle;
            var world = Field<WorldState>(session.server, "worldState");
            // The zone is a new entity at the player's position that both units are put into.
            EntityHandle zone = world.GetEntityDB().AddEntity();
            FixVec2 position = world.GetWorldBoardDB().GetEntityPosition(player);
            world.GetWorldBoardDB().SetEntityPosition(zone, position);
            world.GetCombatZoneDB().AddCombatZone(zone, (Fix)10);
            world.GetUnitCombatDB().SetCombatZoneEntityHandle(player, zone);
            // The Striker enmStrk1 is spawned two units to the player's right on the enemy team,
            // using the server's own engine, world and library.
            EntityHandle striker = SpawnUnitHelper.SpawnUnit(position, position + new FixVec2((Fix)2, Fix.Zero), Fix.Zero, Team.Enemy, "enmStrk1", false,
                CombatEncounterEnemyScalingModel.GeneralEnemy, 0, -1, false, false, false, false, Field<WorldEngine>(session.server, "worldEngine"), world, session.library, new WorldStateChanges());
            world.GetUnitCombatDB().SetCombatZoneEntityHandle(striker, zone);
            world.GetUnitCombatDB().SetDirectTargetEntityHandle(striker, player);
            world.GetAIActionIntentDB().SetDirectAttackIntent(striker, new AIActionIntentDB.DirectAttackIntent { abilityGuid = "ablStrk1", chargeDistance = (Fix)5 });
            // A cooldown of 2 is set for the action at 0, 0 so the turn start can be seen lowering
            // it.
            world.GetAIActionCooldownDB().SetCooldown(striker, 0, 0, 2);
            world.GetUnitResourceDB().SetMaxMana(striker, 3);
            // Starting at EnemyTurnStart of turn 1 makes the next tick run the enemies' turn start
            // and their turn.
            world.GetCombatZoneDB().SetCombatState(zone, new CombatState(TurnPhase.EnemyTurnStart, 1));

            session.Tick(0.05f);
            // 12 * 150 / 100 = 18 in integer arithmetic, leaving the player at 32.
            Assert.Equal(50 - 12 * 150 / 100, world.GetUnitCombatDB().GetFunctionalStat(player, StatDataGuids.Health));
            Assert.True(world.GetAIActionCooldownDB().TryGetCooldown(striker, 0, 0, out int cooldown));
            // The cooldown drops from 2 to 1 and mana is at its maximum of 3 after the turn start.
            Assert.Equal((1, 3), (cooldown, world.GetUnitResourceDB().GetMana(striker)));
            Assert.True(world.GetCombatZoneDB().TryGetCombatStateRo(zone, out CombatState.IReadonly combatState));
            // The turn passes back to the player as PlayerTurnStart of turn 2.
            Assert.Equal((TurnPhase.PlayerTurnStart, 2), (combatState.GetTurnPhaseStateMachineRo().GetCurrentTurnPhase(), combatState.GetTurnPhaseStateMachineRo().GetCurrentTurn()));
        }

        /// <summary>
        /// The copy of the world the server keeps of each frame is a copy: a later change to a
        /// player's currency changes the world's hash but not the copy's.
        /// </summary>
        [Fact]
        public void TheFramesCopyOfTheWorldHashesItsInventoryAsItWasWhenCopied()
        {
            AddPlayerToBackend("ws-copy");
            var session = new Session();
            session.Tick(0.05f, 1, ClientPropsBytes("ws-copy", "100"));
            EntityHandle player = session.Client("ws-copy").entHandle;
            var world = Field<WorldState>(session.server, "worldState");
            // prevSimFrameWorldState is the copy of the world the server makes for each frame.
            var frameCopy = Field<WorldState>(session.server, "prevSimFrameWorldState");
            world.GetInventoryDB().SetCurrencyAmount(player, CurrencyType.Trinket, 4);
            // The tick copies the world after the currency is set to 4, so the copy's hash equals
            // the world's.
            session.Tick(0.05f);
            int copied = frameCopy.GetVerifyHash(new VerifyHash());
            Assert.Equal(world.GetVerifyHash(new VerifyHash()), copied);

            // Changing the live world after the copy is the step the check depends on.
            world.GetInventoryDB().SetCurrencyAmount(player, CurrencyType.Trinket, 5);

            Assert.NotEqual(copied, world.GetVerifyHash(new VerifyHash()));
            // The copy's hash is unchanged, so the copy doesn't share the inventory it was made
            // from.
            Assert.Equal(copied, frameCopy.GetVerifyHash(new VerifyHash()));
        }

        [Fact]
        public void AnotherSessionOfTheSamePlayerTakesOverFromTheFirst()
        {
            AddPlayerToBackend("ws-session");
            var session = new Session();
            session.Tick(0.05f, 1, ClientPropsBytes("ws-session", "100", "first"));
            EntityHandle firstUnit = session.Client("ws-session").entHandle;

            // A different session id from a new client drops client 1 as Unknown.
            session.Tick(0.05f, 2, ClientPropsBytes("ws-session", "100", "second"));

            Assert.Equal(new[] { (1u, DisconnectReason.Unknown) }, session.host.removed);
            ClientInfo client = session.Client("ws-session");
            Assert.Equal(("second", ClientInfo.State.Connected), (client.playerSessionId, client.state));
            // Unlike a rejoin from the same session, the new session gets a different unit.
            Assert.NotEqual(firstUnit, client.entHandle);
        }
    }
}

namespace Ares.Tests
{
    /// <summary>
    /// Runs the built program as a separate process with a JSON backend store file and reaches it
    /// over loopback UDP.
    /// </summary>
    public class WorldServerStartTests
    {
        private static string NewStorePath()
        {
            // A random file name under the temp folder; only its folder is created, and the file
            // is left for the caller or the server to write.
            string store = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "ares-tests", System.IO.Path.GetRandomFileName() + ".json");
            System.IO.Directory.CreateDirectory(System.IO.Path.GetDirectoryName(store));
            return store;
        }

        /// <summary>
        /// Starts the server's start in a process of its own, with a backend store file that knows
        /// the player (or the given store file, as it is), and gives its port.
        /// </summary>
        private static System.Diagnostics.Process StartServer(string playerId, string settings, out int port, string store = null)
        {
            // Without a store path a new file is written holding just this player; a given path is
            // passed on as it is, even if no file exists there.
            if (store == null)
            {
                store = NewStorePath();
                var (playerData, characterSheet) = WorldServerTests.SavedPlayer(playerId);
                System.IO.File.WriteAllText(store, JsonSerializerShared.Serialize(new { playerData = new Dictionary<string, PlayerDataWrapper> { [playerId] = playerData }, characterSheets = new[] { characterSheet } }, false));
            }

            // The store path is quoted so a path with spaces stays one argument; the working
            // directory is where Ares.dll was built.
            var startInfo = new System.Diagnostics.ProcessStartInfo("dotnet", $"Ares.dll {settings} --backend-store \"{store}\"")
            {
                WorkingDirectory = System.AppContext.BaseDirectory,
                RedirectStandardOutput = true,
            };
            var server = System.Diagnostics.Process.Start(startInfo);
            string line;
            // Reads until the listening line or the end of output, so a server that exits before
            // listening fails the NotNull check instead of blocking.
            while ((line = server.StandardOutput.ReadLine()) != null && !line.StartsWith("World server listening on 127.0.0.1:"))
            {
            }
            Assert.NotNull(line);
            // The port follows the last colon of the listening line.
            port = int.Parse(line.Substring(line.LastIndexOf(':') + 1));
            return server;
        }

        /// <summary>
        /// Sends the player's ClientProps from a new client and gives the unit the first world-state
        /// package names; the server's messages that come before it are added to the list given.
        /// </summary>
        private static int Join(System.Net.Sockets.UdpClient client, string playerId, int port, List<ServerMessage> serverMessages = null)
        {
            byte[] props = WorldServerTests.ClientPropsBytes(playerId, "100");
            client.Send(props, props.Length, new System.Net.IPEndPoint(System.Net.IPAddress.Loopback, port));
            // A 20-second timeout makes a silent server fail the test with a SocketException.
            client.Client.ReceiveTimeout = 20000;
            System.Net.IPEndPoint from = null;
            byte[] reply;
            // Server messages that come before the first world-state package are collected when a
            // list is given.
            while (UdpMessage.GetMessageType(reply = client.Receive(ref from)) == UdpMessageType.FlatBufferMessage)
                serverMessages?.Add(UdpMessage.DeserializeFromBinary(reply).message.As<ServerMessage>());
            Assert.Equal(UdpMessageType.WorldStateFramePackage, UdpMessage.GetMessageType(reply));
            // Reads four bytes at offset 2 of that package, in the machine's byte order.
            return System.BitConverter.ToInt32(reply, 2);
        }

        /// <summary>
        /// The client is sent the online session count the backend holds once it has counted this
        /// one: the store's player had none.
        /// </summary>
        [Fact]
        public void TheStartedServerAnswersAClientsPropsWithItsSessionCountAndWorldStatePackages()
        {
            using var server = StartServer("start-1", "--version 100 --World run", out int port);
            try
            {
                using var client = new System.Net.Sockets.UdpClient(new System.Net.IPEndPoint(System.Net.IPAddress.Loopback, 0));
                var serverMessages = new List<ServerMessage>();
                Join(client, "start-1", port, serverMessages);
                // a tick sends the client's packages before its messages, so the count may come after the first package
                System.Net.IPEndPoint from = null;
                // The session count can come after the first package, so replies are read until a
                // server message turns up.
                while (serverMessages.Count == 0)
                {
                    byte[] reply = client.Receive(ref from);
                    if (UdpMessage.GetMessageType(reply) == UdpMessageType.FlatBufferMessage)
                        serverMessages.Add(UdpMessage.DeserializeFromBinary(reply).message.As<ServerMessage>());
                }
                var sessionCount = Assert.Single(serverMessages).message.As<ServerMessageOnlineSessionCount>();
                // The player's single session is counted once it is online, giving a count of 1.
                Assert.Equal(("start-1", 1), (sessionCount.GetPlayerId(), sessionCount.GetSessionCount()));
            }
            finally
            {
                // The process is killed even when an assertion fails.
                server.Kill();
            }
        }

        /// <summary>
        /// A store file that doesn't exist yet: the store starts empty, so the player is refused and
        /// the local server ends, writing the store there.
        /// </summary>
        [Fact]
        public void AStartedServerWithANewStoreFileStartsItEmptyAndWritesItAtTheEnd()
        {
            string store = NewStorePath();
            // The store path is given but never written, so the server starts with an empty store.
            using var server = StartServer("start-new", "--version 100 --World run", out int port, store);
            using var client = new System.Net.Sockets.UdpClient(new System.Net.IPEndPoint(System.Net.IPAddress.Loopback, 0));
            byte[] props = WorldServerTests.ClientPropsBytes("start-new", "100");
            client.Send(props, props.Length, new System.Net.IPEndPoint(System.Net.IPAddress.Loopback, port));

            // The unknown player is refused and the local server ends by itself within 20 seconds.
            Assert.True(server.WaitForExit(20000));
            // The file now exists, written by the server as it ended, with an empty playerData.
            Assert.Empty(Newtonsoft.Json.Linq.JObject.Parse(System.IO.File.ReadAllText(store))["playerData"]);
        }

        /// <summary>
        /// A hub session builds the hub's stage, so a player who leaves (here, sent away for bad
        /// data) loses their unit rather than having it kept for their return.
        /// </summary>
        [Fact]
        public void AStartedHubRemovesTheUnitOfAPlayerWhoLeaves()
        {
            // A hub started as Cloud, so a dirty disconnect still removes the player's unit.
            using var server = StartServer("start-hub", "--version 100 --World hub --server-type Cloud", out int port);
            try
            {
                using var first = new System.Net.Sockets.UdpClient(new System.Net.IPEndPoint(System.Net.IPAddress.Loopback, 0));
                int firstUnit = Join(first, "start-hub", port);
                // The same burst of 21 bad packets that removes a client in the in-process tests.
                for (int i = 0; i < 21; i++)
                    first.Send(new byte[] { UdpMessage.HeaderMagicNumber, 99 }, 2, new System.Net.IPEndPoint(System.Net.IPAddress.Loopback, port));
                // packages stop coming once the server has removed the client
                first.Client.ReceiveTimeout = 500;
                System.Net.IPEndPoint from = null;
                // Receiving until the 500 ms timeout throws shows the server has stopped sending
                // to this client.
                Assert.Throws<System.Net.Sockets.SocketException>((System.Action)(() => { while (true) first.Receive(ref from); }));

                using var second = new System.Net.Sockets.UdpClient(new System.Net.IPEndPoint(System.Net.IPAddress.Loopback, 0));
                // Joining again from a new client gets a new unit, so the first unit was not kept.
                Assert.NotEqual(firstUnit, Join(second, "start-hub", port));
            }
            finally
            {
                server.Kill();
            }
        }
    }
}
