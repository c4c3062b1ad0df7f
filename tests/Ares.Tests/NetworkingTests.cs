using System;
using LansaLix.Ares;
using LansaLix.Ares.Networking;
using Newtonsoft.Json;
using PendingQuestReward = LansaLix.Ares.Networking.PendingQuestReward;
using QuestSubObjectiveProgress = LansaLix.Ares.Networking.QuestSubObjectiveProgress;
using Xunit;

namespace Ares.Tests
{
    public class NetworkingTests
    {
        [Fact]
        public void BackendRecordsReadBackFromTheirJsonKeys()
        {
            // The arguments are the two leading numbers, the quests, two id lists, the pending
            // rewards, and the active-state change counter, which is 9 here.
            var quests = new QuestsWrapper(3, 17,
                new[] { new Quest("q1", new() { new QuestSubObjectiveProgress("s1", 4) }) },
                new[] { "q1" }, new string[0], new[] { new PendingQuestReward("q1", "c1", 2) }, 9);

            string json = JsonConvert.SerializeObject(quests);
            var read = JsonConvert.DeserializeObject<QuestsWrapper>(json);

            // Fields are written under short JSON keys ("qst", "sub", "pgr"). Renaming a key
            // breaks reading of stored records.
            Assert.Contains("\"qst\":[{\"id\":\"q1\",\"sub\":[{\"id\":\"s1\",\"pgr\":4}]}]", json);
            Assert.Equal(9, read.questActiveStateChangeCounter);
            Assert.Equal(4, read.quests[0].subObjectiveProgress[0].progress);
            Assert.Equal("c1", read.pendingQuestRewards[0].cosmeticDataGuid);
            // OriginalVersion is not restored by a JSON round trip.
            Assert.Null(read.OriginalVersion);
        }

        [Fact]
        public void ASuspensionEndReadsAsUtcAndBadTextAsMinValue()
        {
            var suspension = JsonConvert.DeserializeObject<PlayerSuspension>("{\"suspension\":\"TimeScoped\",\"suspensionEndUtc\":\"2026-05-01T10:00:00Z\"}");
            // DateTime equality compares ticks only, so the Kind is asserted separately.
            Assert.Equal(DateTimeKind.Utc, suspension.suspensionEndDateTimeUtc.Kind);
            Assert.Equal(new DateTime(2026, 5, 1, 10, 0, 0), suspension.suspensionEndDateTimeUtc);
            // Text that does not parse gives DateTime.MinValue instead of throwing.
            Assert.Equal(DateTime.MinValue, new PlayerSuspension { suspensionEndUtc = "soon" }.suspensionEndDateTimeUtc);
        }

        [Fact]
        public void AByteCounterReportsTheRateOfTheBytesAdded()
        {
            // With an interval of 0, every AddBytes closes a sample. Up to 4 samples are kept.
            var counter = new NetworkByteCounter(0, 4);
            counter.AddBytes(400);
            counter.AddBytes(600);

            Assert.Equal(1000, counter.NumBytesTotal);
            Assert.Equal(2, counter.NumSamplesInAverage);
            // (400 + 600) / 2 = 500, with the smallest and largest samples as Min and Max.
            Assert.Equal((500, 400, 600), (counter.Average, counter.Min, counter.Max));

            counter.Clear();
            Assert.False(counter.HasAverage);
            Assert.Equal(0, counter.NumBytesTotal);
        }

        [Fact]
        public void AByteCounterWaitsForItsIntervalAndKeepsOnlyTheLastSamples()
        {
            // A 60-second interval has not elapsed after one add, so there is no average yet.
            var slow = new NetworkByteCounter(60_000, 4);
            slow.AddBytes(100);
            Assert.False(slow.HasAverage);

            var counter = new NetworkByteCounter(0, 2);
            counter.AddBytes(100);
            counter.AddBytes(200);
            counter.AddBytes(300);
            // Only 2 samples are kept, so 100 drops out: (200 + 300) / 2 = 250.
            Assert.Equal((250, 200, 300), (counter.Average, counter.Min, counter.Max));
        }

        private sealed class ModeProvider : IHasNetworkMode
        {
            public NetworkMode CurrentNetworkMode { get; set; }
            public NetworkMode? NextNetworkMode { get; set; }
        }

        [Fact]
        public void ANextModeEqualToTheCurrentOneIsNotAWait()
        {
            // CurrentNetworkMode is left at the enum default. A next mode of Online, equal to it,
            // does not count as waiting.
            Assert.False(new ModeProvider { NextNetworkMode = NetworkMode.Online }.IsWaitingForNextNetworkMode());
            Assert.True(new ModeProvider { NextNetworkMode = NetworkMode.OfflineSoloRun }.IsWaitingForNextNetworkMode());
            Assert.Equal(NetworkMode.OfflineSoloRun,
                new ModeProvider { CurrentNetworkMode = NetworkMode.OfflineSoloRun }.GetValidatedCurrentNetworkMode());
        }

        [Fact]
        public void AClientEventReadsBackFromTheReplayLayout()
        {
            // Every field is set to a non-default value, so a field missed by the replay layout
            // shows up as a mismatch.
            var evt = new ClientEvent { NetworkEvent = NetworkEvent.Data, ClientId = 7, DisconnectReason = DisconnectReason.Afk, Data = new byte[] { 1, 2, 3 } };
            var stream = new System.IO.MemoryStream();
            evt.WriteToReplay(new System.IO.BinaryWriter(stream));
            stream.Position = 0;
            var read = new ClientEvent();
            read.ReadFromReplay(new System.IO.BinaryReader(stream));

            Assert.Equal((NetworkEvent.Data, 7u, DisconnectReason.Afk), (read.NetworkEvent, read.ClientId, read.DisconnectReason));
            Assert.Equal(new byte[] { 1, 2, 3 }, read.Data);
        }
    }
}
