/*
 * Runs whole client applications frame by frame through EngineLoop and checks the party system,
 * the local save that mirrors the player for offline play, and the event system's handling rules.
 * ClientTestHost gives each test its own temp folder, starts each client as a ClientApplication on
 * its own GameObject and runs frames until a condition holds or ten seconds pass. Tests drive a
 * client by adding events or writing to its world state, then read the result from BackendStore's
 * static tables, the client's sent messages, the save files and the event DB. Each test uses its
 * own player ids, since BackendStore is shared.
 */
using System;
using System.IO;
using System.Linq;
using LansaLix;
using LansaLix.Ares;
using LansaLix.Ares.Networking;
using LansaLix.EcsEventSystem;
using UnityEngine;
using Xunit;

namespace Ares.Tests
{
    /// <summary>
    /// Starts clients the way the engine does and runs their frames.
    /// </summary>
    internal sealed class ClientTestHost : IDisposable
    {
        /// <summary>
        /// A fresh random folder under the temp directory for each host, so each test starts with
        /// no save files or backups left by another.
        /// </summary>
        public readonly string Folder = Path.Combine(Path.GetTempPath(), "ares-tests", Path.GetRandomFileName());
        /// <summary>
        /// Every client object this host made, stopped or not; Stop finds one here by name and
        /// Dispose destroys all of them.
        /// </summary>
        private readonly System.Collections.Generic.List<GameObject> gameObjects = new System.Collections.Generic.List<GameObject>();

        public ClientTestHost()
        {
            Directory.CreateDirectory(Folder);
            // Points the persistent data path into this test's folder, so whatever a client writes
            // there stays apart from other tests.
            Application.persistentDataPath = Path.Combine(Folder, "persistent");
        }

        /// <summary>
        /// A client of a new player, run until it is in the world. With a data folder, the data is
        /// read from there; offline, the platform reports no internet connection.
        /// </summary>
        public ClientApplication StartClient(string playerId, bool runToWorld = true, string dataFolder = null, bool offline = false, ServerConfig.ServerType serverType = ServerConfig.ServerType.Local)
        {
            // The object takes the player id as its name, which is what Stop matches on.
            var gameObject = new GameObject(playerId);
            gameObjects.Add(gameObject);
            var client = gameObject.AddComponent<ClientApplication>();
            // The identity fields are set before this host runs any frame for the client.
            client.playerId = playerId;
            client.playerDisplayName = playerId + " player";
            // The character id is always the player id plus "-character", so tests key
            // BackendStore.CharacterSheets as (playerId, playerId + "-character"), e.g.
            // ("p-mirror", "p-mirror-character"); the display name "p-mirror hero" is what the
            // save tests look for in the identity JSON.
            client.characterId = playerId + "-character";
            client.characterDisplayName = playerId + " hero";
            client.offline = offline;
            client.serverType = serverType;
            // Without a data folder the component keeps its own default one.
            client.dataFolder = dataFolder ?? client.dataFolder;
            if (runToWorld)
            {
                // AppState can still be null before the client's first frames, and the ?. then
                // makes the test false instead of throwing, so frames keep running.
                RunUntil(() => client.AppState?.GameFsm.GetGameStateCur().gameState == GameState.World);
            }
            else
            {
                // One frame, so the client has run once before the caller reads its state, as the
                // offline tests do right after starting.
                RunFrames(1);
            }
            return client;
        }

        public void Stop(ClientApplication client)
        {
            // Matches by the GameObject's name, the player id; with two live clients of one id the
            // first in the list goes, so tests stop a client before starting its id again.
            UnityEngine.Object.Destroy(gameObjects.First(gameObject => gameObject.name == client.playerId));
        }

        /// <summary>
        /// Each frame passes deltaTime seconds of game time whatever the real time; with 1f,
        /// RunFrames(14, 1f) advances 14 seconds, which the matchmaking test counts on.
        /// </summary>
        public static void RunFrames(int count, float deltaTime = 0.1f)
        {
            for (int i = 0; i < count; i++)
            {
                EngineLoop.RunFrame(deltaTime);
            }
        }

        /// <summary>
        /// Work done on other threads (the save's serialization) takes real time, so frames are
        /// run a millisecond apart, for ten seconds at most.
        /// </summary>
        public static void RunUntil(Func<bool> condition)
        {
            var stopwatch = System.Diagnostics.Stopwatch.StartNew();
            // The condition is tested before each frame, so one that already holds costs no frame;
            // each frame adds 0.1 s of game time.
            while (!condition() && stopwatch.Elapsed < TimeSpan.FromSeconds(10))
            {
                EngineLoop.RunFrame(0.1f);
                System.Threading.Thread.Sleep(1);
            }
            // Tested once more after the loop, so running out of the ten seconds fails the test
            // with this message.
            Assert.True(condition(), "condition not reached");
        }

        public static T FindEvent<T>(ClientApplication client, Func<T, bool> match) where T : Event
        {
            EventDB eventDB = client.AppState.EventSystemState.GetEventDB();
            // Scans the DB's events from index 0 in order and keeps the last one of type T that
            // matches, so the most recently added match wins; null when none matches.
            return Enumerable.Range(0, eventDB.GetNumEvents()).Select(i => eventDB[i]).OfType<T>().LastOrDefault(match);
        }

        public void Dispose()
        {
            // Stopped clients are still in the list, so every object made by this host is
            // destroyed here.
            foreach (GameObject gameObject in gameObjects)
            {
                UnityEngine.Object.Destroy(gameObject);
            }
        }
    }

    /// <summary>
    /// xUnit runs the tests of one collection one after another, which these need since they share
    /// BackendStore, the static persistent data path and the engine loop.
    /// </summary>
    [Collection("ReplayHelper")]
    public class PartySystemTests
    {
        internal static WebSocketMessage.PartyInviteIncoming InviteTo(string partyId, ClientApplication invited, string from = "inviter")
        {
            // The invite names the session the invited client is in now; tests blank or replace
            // gameSessionId to cover other cases.
            return new WebSocketMessage.PartyInviteIncoming { partyId = partyId, fromConnectionId = from, fromDisplayName = from, gameSessionId = invited.AppState.Network.CurrentGameSessionId };
        }

        internal static PartyWrapper CreateOtherPlayersParty(string playerId)
        {
            PartyWrapper party = null;
            // A party for a player with no client; the result is read right after the call, so it
            // is non-null only if CreateParty calls back before returning.
            new BackendPartyService(null).CreateParty(new BackendPartyService.PartyRequestData { playerId = playerId, characterId = playerId + "-character", characterDisplayName = playerId }, (_, created) => party = created);
            return party;
        }

        [Fact]
        public void ThePlayerEntersTheWorldInASoloPartyJoinsAnInvitingPartyAndLeavesBackToASoloParty()
        {
            using var host = new ClientTestHost();
            ClientApplication client = host.StartClient("p-join");
            PartySystem.State party = client.AppState.Party;
            Assert.True(party.IsInSoloParty());
            Assert.True(party.IsPartyLeader("p-join", "p-join-character"));
            Assert.Equal("p-join", BackendStore.Parties[party.PartyId].members.Single().playerId);
            // Kept to show that leaving later makes a new solo party, not this one again.
            string soloPartyId = party.PartyId;

            PartyWrapper otherParty = CreateOtherPlayersParty("p-host");
            client.AppState.EventSystemState.AddEvent(EventPartyInvite.Create(InviteTo(otherParty.partyId, client)));
            // The invite is answered through a general dialog; wait until the client opens one.
            ClientTestHost.RunUntil(() => ClientTestHost.FindEvent<EventScreenOpen>(client, ev => ev.ScreenName == ScreenName.GeneralDialog) != null);
            var dialog = (SimpleDialogScreenVisual.OpenParams)ClientTestHost.FindEvent<EventScreenOpen>(client, ev => ev.ScreenName == ScreenName.GeneralDialog).OpenParams;
            // Button one is the accept: after it the client's party becomes the inviting one.
            dialog.button1Callback();
            ClientTestHost.RunUntil(() => party.PartyId == otherParty.partyId);

            // The host, who made the party, is listed before the joining player.
            Assert.Equal(new[] { "p-host", "p-join" }, party.GetMemberPlayerIds());
            Assert.False(party.IsProcessingPartyInvite);
            Assert.Contains(client.AppState.Messaging.Sent, sent => sent.type == nameof(MessagingSystem.State.SendPartyInviteAccept));
            Assert.Contains(otherParty.partyId, client.AppState.Messaging.JoinedChannels);

            client.AppState.EventSystemState.AddEvent(EventPartyLeave.Create());
            ClientTestHost.RunUntil(() => party.IsInSoloParty());

            // Leaving gives a solo party that is neither the joined party nor the first solo
            // party.
            Assert.NotEqual(otherParty.partyId, party.PartyId);
            Assert.NotEqual(soloPartyId, party.PartyId);
            // The backend party keeps only its host after the client leaves.
            Assert.Equal(new[] { "p-host" }, BackendStore.Parties[otherParty.partyId].members.Select(m => m.playerId));
            Assert.DoesNotContain(otherParty.partyId, client.AppState.Messaging.JoinedChannels);
            // The leave message names the party that was left, not the new solo one.
            Assert.Contains(client.AppState.Messaging.Sent, sent => sent.type == nameof(MessagingSystem.State.SendPartyLeave) && sent.partyId == otherParty.partyId);
        }

        [Fact]
        public void AnInviteIsRefusedWhileAnotherIsProcessedAndWhenItNamesNoGameSession()
        {
            using var host = new ClientTestHost();
            ClientApplication client = host.StartClient("p-busy");
            string ownPartyId = client.AppState.Party.PartyId;
            string firstPartyId = CreateOtherPlayersParty("p-first").partyId;
            string secondPartyId = CreateOtherPlayersParty("p-second").partyId;
            string thirdPartyId = CreateOtherPlayersParty("p-third").partyId;
            client.AppState.EventSystemState.AddEvent(EventPartyInvite.Create(InviteTo(firstPartyId, client, "first")));
            // The processing flag is up while the first invite's dialog waits for an answer.
            ClientTestHost.RunUntil(() => client.AppState.Party.IsProcessingPartyInvite);
            var firstDialog = (SimpleDialogScreenVisual.OpenParams)ClientTestHost.FindEvent<EventScreenOpen>(client, ev => ev.ScreenName == ScreenName.GeneralDialog).OpenParams;

            client.AppState.EventSystemState.AddEvent(EventPartyInvite.Create(InviteTo(secondPartyId, client, "second")));
            // Two frames for the second invite to be handled while the first is still open.
            ClientTestHost.RunFrames(2);
            // Button two declines the first invite.
            firstDialog.button2Callback();
            ClientTestHost.RunFrames(2);
            WebSocketMessage.PartyInviteIncoming noSession = InviteTo(thirdPartyId, client, "third");
            // An invite with an empty session id is the third case refused.
            noSession.gameSessionId = string.Empty;
            client.AppState.EventSystemState.AddEvent(EventPartyInvite.Create(noSession));
            ClientTestHost.RunFrames(2);

            var rejections = client.AppState.Messaging.Sent.Where(sent => sent.type == nameof(MessagingSystem.State.SendPartyInviteReject));
            // Order of sending: the second invite is refused at once with AlreadyBeenInvited, the
            // first only when declined, with DidntAcceptInvite, and the third, with no session,
            // with CannotJoinYourAtheneum.
            Assert.Equal(new[] { (secondPartyId, nameof(MsgLocKey.AlreadyBeenInvited)), (firstPartyId, nameof(MsgLocKey.DidntAcceptInvite)), (thirdPartyId, nameof(MsgLocKey.CannotJoinYourAtheneum)) },
                rejections.Select(r => (r.partyId, r.text.Key)));
            Assert.False(client.AppState.Party.IsProcessingPartyInvite);
            // None of the three invites moved the client out of its own party.
            Assert.Equal(ownPartyId, client.AppState.Party.PartyId);
        }

        internal static void AcceptInvite(ClientApplication invited, WebSocketMessage.PartyInviteIncoming invite)
        {
            invited.AppState.EventSystemState.AddEvent(EventPartyInvite.Create(invite));
            ClientTestHost.RunUntil(() => ClientTestHost.FindEvent<EventScreenOpen>(invited, ev => ev.ScreenName == ScreenName.GeneralDialog) != null);
            ((SimpleDialogScreenVisual.OpenParams)ClientTestHost.FindEvent<EventScreenOpen>(invited, ev => ev.ScreenName == ScreenName.GeneralDialog).OpenParams).button1Callback();
            // Done only once the client's party is the one the invite named.
            ClientTestHost.RunUntil(() => invited.AppState.Party.PartyId == invite.partyId);
        }

        private static bool IsInWorld(ClientApplication client, string gameSessionId) =>
            client.AppState.GameFsm.GetGameStateCur().gameState == GameState.World && client.AppState.Network.CurrentGameSessionId == gameSessionId;

        [Fact]
        public void AConfirmedRankedMatchPlacesThePartyInOneRankedRunAnInviteeJoinsItsSessionAndLeavingReturnsToTheHub()
        {
            using var host = new ClientTestHost();
            ClientApplication leader = host.StartClient("p-place");
            ClientApplication member = host.StartClient("p-mate");
            AcceptInvite(member, InviteTo(leader.AppState.Party.PartyId, member));
            // The leader refreshes so that it sees the member who just joined.
            leader.AppState.EventSystemState.AddEvent(EventPartyRefresh.Create());
            ClientTestHost.RunUntil(() => leader.AppState.Party.GetNumPartyMembers() == 2);

            leader.AppState.EventSystemState.AddEvent(EventPartyMatchmakingMatchConfirmed.Create(PartySystem.State.MatchmakingPool.Deep));
            // The leader's own current session always matches, so this waits for the World state
            // on a session other than "hub", the ranked run.
            ClientTestHost.RunUntil(() => IsInWorld(leader, leader.AppState.Network.CurrentGameSessionId) && leader.AppState.Network.CurrentGameSessionId != "hub");
            string runSessionId = leader.AppState.Network.CurrentGameSessionId;
            // The member has to follow the leader into the same run session.
            ClientTestHost.RunUntil(() => IsInWorld(member, runSessionId));
            // Kept to check again after leaving, so the leader's client is expected to show the
            // hub in this same WorldState object.
            WorldState world = leader.AppState.WorldClient.GetWorldState();
            foreach (ClientApplication placed in new[] { leader, member })
            {
                WorldState placedWorld = placed.AppState.WorldClient.GetWorldState();
                // Each placed unit's party id in its world may arrive frames later, so it is
                // waited for.
                ClientTestHost.RunUntil(() => placedWorld.GetUnitCombatDBRo().GetPartyId(placed.AppState.Network.LocalEntityHandleInWorld) == leader.AppState.Party.PartyId);
                // Both worlds start at the ranked run configuration's initial stage.
                Assert.Equal(leader.AppState.AssetLibrary.GetOrLoadGlobalGameData().GetRankedRunConfigurationData().InitialStage.Guid, placedWorld.GetWorldGenerationDBRo().GetStageGuid());
                Assert.True(placedWorld.GetWorldGenerationDBRo().GetIsRankedRun());
            }
            Assert.True(world.GetEntityDB().GetHasEntity(leader.AppState.Network.LocalEntityHandleInWorld));

            ClientApplication invitee = host.StartClient("p-late");
            WebSocketMessage.PartyInviteIncoming invite = InviteTo(leader.AppState.Party.PartyId, invitee);
            // An invite naming the run's session sends the late invitee into the run, not the hub.
            invite.gameSessionId = runSessionId;
            AcceptInvite(invitee, invite);
            ClientTestHost.RunUntil(() => IsInWorld(invitee, runSessionId));
            Assert.False(WorldGenerationHelper.IsCurrentWorldHub(invitee.AppState.WorldClient.GetWorldState().GetWorldGenerationDBRo()));

            leader.AppState.EventSystemState.AddEvent(EventPartyLeave.Create());
            // The leader returns to the session named "hub".
            ClientTestHost.RunUntil(() => IsInWorld(leader, "hub"));
            Assert.True(WorldGenerationHelper.IsCurrentWorldHub(world.GetWorldGenerationDBRo()));
            Assert.True(leader.AppState.Party.IsInSoloParty());
        }

        [Fact]
        public void UnderTheCloudServerTypeANewPartysInviteIsSentAndAccepted()
        {
            using var host = new ClientTestHost();
            ClientApplication leader = host.StartClient("p-cloud", serverType: ServerConfig.ServerType.Cloud);
            ClientApplication member = host.StartClient("p-cloudmate", serverType: ServerConfig.ServerType.Cloud);

            leader.AppState.EventSystemState.AddEvent(EventPartyInviteSend.Create("p-cloudmate", PartySystem.State.PartyFormedMethod.ChatDisplayNameInvite));
            // Wait until the leader has recorded sending the invite by display name.
            ClientTestHost.RunUntil(() => leader.AppState.Messaging.Sent.Any(sent => sent.type == nameof(MessagingSystem.State.SendPartyInvite)));
            // The member's invite is built by the test from the leader's party id, not taken from
            // the sent message.
            AcceptInvite(member, InviteTo(leader.AppState.Party.PartyId, member));

            Assert.Equal(new[] { "p-cloud", "p-cloudmate" }, BackendStore.Parties[leader.AppState.Party.PartyId].members.Select(m => m.playerId));
        }

        [Fact]
        public void MatchmakingPingsTheBackendEveryFifteenSecondsUntilCanceled()
        {
            using var host = new ClientTestHost();
            ClientApplication client = host.StartClient("p-match");
            client.AppState.EventSystemState.AddEvent(EventPartyMatchmakingStart.Create(PartySystem.State.MatchmakingPool.Quick | PartySystem.State.MatchmakingPool.Deep, PartySystem.State.MatchmakingPartySize.Two));
            // One frame of 0.1 s starts matchmaking, with both pools kept as flags on the backend
            // entry.
            ClientTestHost.RunFrames(1);

            Assert.True(client.AppState.Party.IsMatchmakingInProgress);
            Assert.Equal(PartySystem.State.MatchmakingPool.Quick | PartySystem.State.MatchmakingPool.Deep, BackendStore.MatchmakingEntries["p-match"].matchmakingPools);
            // 0.1 + 14 = 14.1 s since the start: below fifteen seconds, so no ping yet.
            ClientTestHost.RunFrames(14, 1f);
            Assert.False(BackendStore.MatchmakingPings.ContainsKey("p-match"));
            // 16.1 s: past fifteen and short of thirty, so exactly one ping.
            ClientTestHost.RunFrames(2, 1f);
            Assert.Equal(1, BackendStore.MatchmakingPings["p-match"]);

            client.AppState.EventSystemState.AddEvent(EventPartyMatchmakingEnd.Create());
            ClientTestHost.RunFrames(1);
            // 40 more seconds after ending: a ping would show as a count above 1.
            ClientTestHost.RunFrames(40, 1f);

            Assert.False(client.AppState.Party.IsMatchmakingInProgress);
            Assert.False(BackendStore.MatchmakingEntries.ContainsKey("p-match"));
            Assert.Equal(1, BackendStore.MatchmakingPings["p-match"]);
            // Ending also resets the last pool to Invalid.
            Assert.Equal(PartySystem.State.MatchmakingPool.Invalid, client.AppState.Party.LastMatchmakingPool);
        }
    }

    [Collection("ReplayHelper")]
    public class OfflineModeSystemTests
    {
        /// <summary>
        /// E.g. "p-mirror" gives PlayerSave_Mock_p-mirror.plr.
        /// </summary>
        private static string SaveFileName(string playerId) => $"PlayerSave_Mock_{playerId}.plr";

        private static PlayerSaveFile ReadSave(string path)
        {
            // The header has to parse before the details are read.
            Assert.True(PlayerSaveFile.TryDeserializeHeader(File.ReadAllBytes(path), out PlayerSaveFile save));
            save.DeserializeDetails();
            return save;
        }

        [Fact]
        public void APlainOnlineSessionMirrorsItsPlayerToTheLocalSaveAndSavesItToTheBackendAsTheWorldChanges()
        {
            using var host = new ClientTestHost();
            // The backend has counted four online sessions before this start.
            BackendStore.PlayerData["p-mirror"] = new PlayerDataWrapper { onlineSessionCount = 4 };
            ClientApplication session = host.StartClient("p-mirror");
            string savePath = Path.Combine(OfflineModeSystem.GetFullSaveDir(), SaveFileName("p-mirror"));
            ClientTestHost.RunUntil(() => File.Exists(savePath));
            Assert.Contains("p-mirror hero", ReadSave(savePath).CharacterSheet.characterIdentityJson);
            // the online session the backend counted as the client joined
            Assert.Equal(5, ReadSave(savePath).PlayerData.onlineSessionCount);

            // A change written straight into the client's world; the local save and the backend
            // should both come to hold it.
            session.AppState.WorldClient.GetWorldState().GetUnitCombatDB().SetStat(session.AppState.Network.LocalEntityHandle, FunctionalStats.SubscriptionTierLevelMax, 5);
            ClientTestHost.RunUntil(() => ReadSave(savePath).CharacterSheet.statsJson.Contains(FunctionalStats.SubscriptionTierLevelMax));

            PlayerSaveFile save = ReadSave(savePath);
            // An online save shows OfflineType.None in its header.
            Assert.Equal((OfflineType.None, 2), (save.Header.OfflineType, save.Header.OnlineSaveCount));
            Assert.Contains(FunctionalStats.SubscriptionTierLevelMax, BackendStore.CharacterSheets[("p-mirror", "p-mirror-character")].statsJson);

            host.Stop(session);
            ClientApplication next = host.StartClient("p-mirror");
            // The new session reads the stat back as 5, loaded from what was saved.
            Assert.Equal(5, next.AppState.WorldClient.GetWorldState().GetUnitCombatDB().GetRawStat(next.AppState.Network.LocalEntityHandle, FunctionalStats.SubscriptionTierLevelMax));
        }

        [Fact]
        public void AnOfflineStartSavesThroughTheLocalMockBackendAndTheNextOnlineStartAppliesIt()
        {
            using var host = new ClientTestHost();
            string savePath = Path.Combine(OfflineModeSystem.GetFullSaveDir(), SaveFileName("p-away"));
            ClientApplication onlineSession = host.StartClient("p-away");
            ClientTestHost.RunUntil(() => File.Exists(savePath));
            // The first online session makes the local save; the offline start then plays on it.
            host.Stop(onlineSession);
            ClientApplication offlineSession = host.StartClient("p-away", offline: true);
            Assert.True(offlineSession.AppState.OfflineMode.IsOfflineMode());
            offlineSession.AppState.WorldClient.GetWorldState().GetUnitCombatDB().SetStat(offlineSession.AppState.Network.LocalEntityHandle, FunctionalStats.SubscriptionTierLevelMax, 7);
            // The stats JSON can be null before the offline save is written, hence the comparison
            // with true.
            ClientTestHost.RunUntil(() => File.Exists(savePath) && ReadSave(savePath).CharacterSheet.statsJson?.Contains(FunctionalStats.SubscriptionTierLevelMax) == true);

            PlayerSaveFile offlineSave = ReadSave(savePath);
            Assert.Equal(OfflineType.OfflineSoloRun, offlineSave.Header.OfflineType);
            // The offline progress report has only the run-connected event.
            Assert.Equal(new[] { nameof(EventOnRunConnected) }, offlineSave.ProgressReport.entries);
            // Offline saving goes to the local mock backend only; the real backend still has no
            // sheet.
            Assert.False(BackendStore.CharacterSheets.ContainsKey(("p-away", "p-away-character")));

            host.Stop(offlineSession);
            host.StartClient("p-away");
            // The next online start uploads the offline stats unchanged.
            ClientTestHost.RunUntil(() => BackendStore.CharacterSheets.TryGetValue(("p-away", "p-away-character"), out CharacterSheetWrapper sheet) && sheet.statsJson == offlineSave.CharacterSheet.statsJson);
            // After the upload the local save is rewritten as an online one.
            ClientTestHost.RunUntil(() => ReadSave(savePath).Header.OfflineType == OfflineType.None);
        }

        /// <summary>
        /// With a local save it can't read, the offline backend makes up a blank one: the session
        /// played on it is no progress of the stored character, which the next online start keeps.
        /// </summary>
        [Fact]
        public void AnOfflineSessionOnALocalSaveThatCannotBeReadLeavesTheStoredCharacterAsItWas()
        {
            using var host = new ClientTestHost();
            (PlayerDataWrapper playerData, CharacterSheetWrapper sheet) = WorldServerTests.SavedPlayer("p-corrupt");
            sheet.characterId = "p-corrupt-character";
            // A records set of one bool set holding the single byte 1, so the check below can find
            // it unchanged.
            var records = new RecordVariableSet { setId = 1, setDataType = PlayerRecordVariableDataType.Bool, base64EncodedData = Convert.ToBase64String(new byte[] { 1 }) };
            sheet.recordsJson = JsonSerializerShared.Serialize(new RecordsWrapper(3, 0, new[] { records }, new RolledDialogueEvents(), false), false);
            (BackendStore.PlayerData["p-corrupt"], BackendStore.CharacterSheets[("p-corrupt", "p-corrupt-character")]) = (playerData, sheet);
            Directory.CreateDirectory(OfflineModeSystem.GetFullSaveDir());
            // The local save is replaced by text that is no save file.
            File.WriteAllText(Path.Combine(OfflineModeSystem.GetFullSaveDir(), SaveFileName("p-corrupt")), "not a save");

            ClientApplication offline = host.StartClient("p-corrupt", offline: true);
            offline.AppState.WorldClient.GetWorldState().GetUnitCombatDB().SetStat(offline.AppState.Network.LocalEntityHandle, FunctionalStats.SubscriptionTierLevelMax, 7);
            // Fixed frames rather than RunUntil: nothing is expected to reach the backend to wait
            // for.
            ClientTestHost.RunFrames(10);
            host.Stop(offline);
            host.StartClient("p-corrupt");
            ClientTestHost.RunFrames(10);

            // Read after the online start; the expected values are the backend's from before the
            // offline session.
            CharacterSheetWrapper stored = BackendStore.CharacterSheets[("p-corrupt", "p-corrupt-character")];
            Assert.Equal(("Ada", "clsWar01"), (stored.CharacterIdentity.displayName, stored.CharacterClass.id));
            Assert.Contains(stored.Stats.stats, stat => stat.statDataGuid == "sqThf2PJ" && stat.value == 7);
            Assert.Contains(stored.Records.variableSets, set => set.setId == 1 && set.base64EncodedData == records.base64EncodedData);
        }

        /// <summary>
        /// A data folder whose global data names a player level balance it lacks: loading the
        /// character throws, and the join logs why.
        /// </summary>
        [Fact]
        public void AJoinWhoseCharacterFailsToLoadIsLoggedWithItsCause()
        {
            using var host = new ClientTestHost();
            string dataFolder = TestData.WriteWithShipped();
            // Removes the player level balance file that the global data names.
            File.Delete(Path.Combine(dataFolder, "PlayerLevelBalanceData", "plrLvl01.json"));
            var errors = new StringWriter();
            TextWriter standardError = Console.Error;
            // Synchronized, so writes from other threads and the reads in RunUntil don't
            // interleave.
            Console.SetError(TextWriter.Synchronized(errors));
            try
            {
                // Not run to the world, which the failing client never reaches.
                host.StartClient("p-broken", runToWorld: false, dataFolder: dataFolder);
                ClientTestHost.RunUntil(() => errors.ToString().Contains("Joining the world as player p-broken failed: System.NullReferenceException"));
            }
            finally
            {
                // Restored even when the wait fails, so later tests log as usual.
                Console.SetError(standardError);
            }
        }

        [Fact]
        public void TheStoredCharacterIsLoadedOnlineFromTheBackendAndOfflineFromTheLocalSaveAndKeptThroughBoth()
        {
            using var host = new ClientTestHost();
            BackendStore.PlayerData["p-stored"] = new PlayerDataWrapper { premiumCurrency = 500 };
            BackendStore.CharacterSheets[("p-stored", "p-stored-character")] = new CharacterSheetWrapper
            {
                playerId = "p-stored", characterId = "p-stored-character",
                characterIdentityJson = JsonSerializerShared.Serialize(new CharacterIdentityWrapper(3, "Ada II"), false),
                statsJson = JsonSerializerShared.Serialize(new StatsWrapper(3, new[] { new Stat { statDataGuid = StatDataGuids.MaxHealth, value = 700 } }), false),
            };
            string savePath = Path.Combine(OfflineModeSystem.GetFullSaveDir(), SaveFileName("p-stored"));
            (string, int) Unit(ClientApplication client, string statDataGuid) => (client.AppState.WorldClient.GetWorldState().GetUnitCombatDB().GetDisplayName(client.AppState.Network.LocalEntityHandle),
                client.AppState.WorldClient.GetWorldState().GetUnitCombatDB().GetRawStat(client.AppState.Network.LocalEntityHandle, statDataGuid));

            ClientApplication online = host.StartClient("p-stored");
            // Online, both values come from the backend sheet made above.
            Assert.Equal(("Ada II", 700), Unit(online, StatDataGuids.MaxHealth));
            ClientTestHost.RunUntil(() => File.Exists(savePath));
            PlayerSaveFile mirror = ReadSave(savePath);
            // The mirror holds the backend's player data and character as loaded.
            Assert.Equal((500, "Ada II"), (mirror.PlayerData.premiumCurrency, mirror.CharacterSheet.CharacterIdentity.displayName));
            Assert.Contains(mirror.CharacterSheet.Stats.stats, stat => stat.statDataGuid == StatDataGuids.MaxHealth && stat.value == 700);

            host.Stop(online);
            ClientApplication offline = host.StartClient("p-stored", offline: true);
            // Offline, the same values come from the local save.
            Assert.Equal(("Ada II", 700), Unit(offline, StatDataGuids.MaxHealth));
            offline.AppState.WorldClient.GetWorldState().GetUnitCombatDB().SetStat(offline.AppState.Network.LocalEntityHandle, FunctionalStats.SubscriptionTierLevelMax, 7);
            ClientTestHost.RunUntil(() => ReadSave(savePath).CharacterSheet.statsJson.Contains(FunctionalStats.SubscriptionTierLevelMax));
        }

        [Fact]
        public void TheWorldIsMirroredToTheLocalSaveAndAnOfflineSaveIsDetectedBackedUpAndComparedAtTheNextStart()
        {
            using var host = new ClientTestHost();
            ClientApplication session = host.StartClient("p-offline");
            // Wait until the offline save controller exists before switching modes.
            ClientTestHost.RunUntil(() => session.AppState.OfflineMode.offlinePlayerSaveController != null);
            // The network mode is switched to an offline solo run directly, so the next save is
            // written as offline.
            session.AppState.Network.CurrentNetworkMode = NetworkMode.OfflineSoloRun;
            session.AppState.Network.PremiumCurrency = 42;
            // The refresh event is what brings the new premium currency of 42 into the save.
            session.AppState.EventSystemState.AddEvent(EventOnPremiumCurrencyRefreshed.Create());
            string savePath = Path.Combine(OfflineModeSystem.GetFullSaveDir(), SaveFileName("p-offline"));
            ClientTestHost.RunUntil(() => File.Exists(savePath) && ReadSave(savePath).PlayerData.premiumCurrency == 42);

            PlayerSaveFile written = ReadSave(savePath);
            Assert.Equal((OfflineType.OfflineSoloRun, 2), (written.Header.OfflineType, written.Header.OnlineSaveCount));
            Assert.Equal(42, written.PlayerData.premiumCurrency);
            Assert.Contains("p-offline hero", written.CharacterSheet.characterIdentityJson);

            host.Stop(session);
            BackendStore.PlayerData["p-offline"] = new PlayerDataWrapper { premiumCurrency = 7 };
            // The backend now differs from the offline save: 7 against 42, and an empty sheet.
            BackendStore.CharacterSheets[("p-offline", "p-offline-character")] = new CharacterSheetWrapper { playerId = "p-offline", characterId = "p-offline-character" };
            // Not run to the world, to see the offline save handled before world entry.
            ClientApplication nextStart = host.StartClient("p-offline", runToWorld: false);
            OfflineModeSystem.State offline = nextStart.AppState.OfflineMode;
            // Both saves are loaded for comparison: the offline one with 42, the backend's with 7.
            ClientTestHost.RunUntil(() => offline.playerSaveLastOnline != null);

            Assert.True(offline.WasOfflineSoloRun());
            Assert.Equal(42, offline.playerSaveWasOffline.PlayerData.premiumCurrency);
            Assert.Equal(7, offline.playerSaveLastOnline.PlayerData.premiumCurrency);
            Assert.Equal(OfflineType.None, offline.playerSaveLastOnline.Header.OfflineType);
            string saveDir = OfflineModeSystem.GetFullSaveDir();
            // One backup of the offline save and one of the online data, each under the player's
            // folder.
            Assert.Single(Directory.GetFiles(Path.Combine(saveDir, OfflineModeSystem.State.backupOfflineDir, "Mock_p-offline")));
            Assert.Single(Directory.GetFiles(Path.Combine(saveDir, OfflineModeSystem.State.backupOnlineDir, "Mock_p-offline")));

            ClientTestHost.RunUntil(() => nextStart.AppState.GameFsm.GetGameStateCur().gameState == GameState.World);
            ClientTestHost.RunFrames(1);
            // Once in the world, the offline save is no longer held.
            Assert.Null(offline.playerSaveWasOffline);
            // A forced premium currency refresh follows the offline run.
            Assert.NotNull(ClientTestHost.FindEvent<EventRefreshPremiumCurrency>(nextStart, ev => ev.Force));
        }

        [Fact]
        public void AtMostTwentyBackupsAreKeptTheOldestGoingFirst()
        {
            using var host = new ClientTestHost();
            string backupDir = Path.Combine(OfflineModeSystem.GetFullSaveDir(), OfflineModeSystem.State.backupOfflineDir, "Mock_p-backups");
            Directory.CreateDirectory(backupDir);
            for (int i = 0; i < 25; i++)
            {
                string old = Path.Combine(backupDir, $"old{i:D2}.plr");
                File.WriteAllText(old, "");
                // Write times one day apart, so old00 is the oldest and old24 the newest.
                File.SetLastWriteTimeUtc(old, new DateTime(2020, 1, 1).AddDays(i));
            }
            // A file without the .plr ending, which the pruning has to leave alone.
            File.WriteAllText(Path.Combine(backupDir, "notes.txt"), "");
            // An offline save in the local save slot, which the start backs up into this folder.
            var header = new PlayerSaveFileHeader("p-backups", "p-backups-character", OfflineType.OfflineSoloRun, 3, DateTime.UtcNow, 0);
            var stream = new MemoryStream();
            new PlayerSaveFile(header, new PlayerDataWrapper(), new CharacterSheetWrapper(), new OfflineProgressReport()).Serialize(new BinaryWriter(stream));
            File.WriteAllBytes(Path.Combine(OfflineModeSystem.GetFullSaveDir(), SaveFileName("p-backups")), stream.ToArray());

            // The one frame StartClient runs is enough: the checks follow at once.
            host.StartClient("p-backups", runToWorld: false);

            string[] backups = Directory.GetFiles(backupDir, "*.plr").Select(Path.GetFileName).OrderBy(name => name).ToArray();
            Assert.Equal(20, backups.Length);
            // 25 old files plus the new backup make 26; keeping 20 drops the 6 oldest, old00 to
            // old05, leaving old06 to old24.
            Assert.Equal(Enumerable.Range(6, 19).Select(i => $"old{i:D2}.plr"), backups.Where(name => name.StartsWith("old")));
            Assert.Single(backups, name => name.StartsWith("PlayerSave_BackupOffline_"));
            Assert.True(File.Exists(Path.Combine(backupDir, "notes.txt")));
        }
    }

    [Collection("ReplayHelper")]
    public class EcsEventSystemTests
    {
        /// <summary>
        /// Collects the names of the events handled through it; Init needs to do nothing here.
        /// </summary>
        private sealed class Comps : EcsComponents
        {
            public readonly System.Collections.Generic.List<string> handled = new System.Collections.Generic.List<string>();

            public override void Init(ClientApplicationState appState, GameState gameState)
            {
            }
        }

        [Fact]
        public void EachSystemHandlesAnEventOnceWithinTheNextFrameUnlessItHoldsOrQueuesIt()
        {
            var events = new EventSystemState();
            var early = new EventHandlers<Comps>(SystemId.PartySystem);
            var holding = new EventHandlers<Comps>(SystemId.OfflineModeSystem);
            var earlyComps = new Comps();
            var holdingComps = new Comps();
            int refreshAttempts = 0;
            early.Subscribe<EventPartyLeave>(events, (ev, wasQueued, c) => c.handled.Add("leave"));
            early.Subscribe<EventPartyRefresh>(events, (ev, wasQueued, c) =>
            {
                c.handled.Add("refresh" + (wasQueued ? " queued" : ""));
                // Attempts one and two return QueueEvent, the third Success, so the refresh is
                // handled three times in all.
                return ++refreshAttempts < 3 ? HandlerResult.QueueEvent : HandlerResult.Success;
            });
            // Subscribed so its leave event may be queued but never dropped.
            holding.Subscribe<EventPartyLeave>(events, (ev, wasQueued, c) => c.handled.Add("leave"), queueAllowed: true, dropAllowed: false);

            // With no events yet, handling does nothing.
            early.HandleEvents(events, earlyComps);
            events.AddEvent(EventPartyLeave.Create());
            events.AddEvent(EventPartyRefresh.Create());
            events.EndFrame();
            // Handles leave once and refresh once; the refresh is queued.
            early.HandleEvents(events, earlyComps);
            // Without queued events this pass adds nothing, and leave is not handled twice.
            early.HandleEvents(events, earlyComps, handleQueuedEvents: false);
            events.EndFrame();
            events.EndFrame();
            // One event is still stored after two more frame ends, while the holding system, which
            // may not drop it, has yet to handle the leave event.
            Assert.Equal(1, events.GetEventDB().GetNumEvents());

            holding.HandleEvents(events, holdingComps);
            // A second pass does not hand the leave event to the same system again.
            holding.HandleEvents(events, holdingComps);
            events.EndFrame();
            events.EndFrame();
            // Each pass retries the queued refresh once: the first is queued again, the second
            // succeeds.
            early.HandleEvents(events, earlyComps);
            early.HandleEvents(events, earlyComps);

            Assert.Equal(new[] { "leave", "refresh", "refresh queued", "refresh queued" }, earlyComps.handled);
            Assert.Equal(new[] { "leave" }, holdingComps.handled);
            // Nothing is left once every system is done with its events.
            Assert.Equal(0, events.GetEventDB().GetNumEvents());
        }
    }
}
