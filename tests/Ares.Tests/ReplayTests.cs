using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using LansaLix.ReplaySystem;
using Stopwatch = LansaLix.ReplaySystem.SystemTime.Stopwatch;
using Xunit;

namespace Ares.Tests
{
    public class ReplayTests
    {
        /// <summary>
        /// A random folder for each file keeps tests from reading each other's replays.
        /// </summary>
        private static string TempFile() => Path.Combine(Path.GetTempPath(), "ares-tests", Path.GetRandomFileName(), "r.replay");

        private static Replay Record(string path, ReplayAppType appType, Action<Replay> calls, int maxSize = int.MaxValue)
        {
            var replay = new Replay();
            replay.StartRecording(path, new ReplayHeader { AppType = appType }, maxSize);
            calls(replay);
            // Stopping writes the file that the playback reads.
            replay.Stop("done");
            return replay;
        }

        private static Replay Play(string path, bool compressed = true)
        {
            var replay = new Replay();
            // Recorded files are read as compressed unless the caller passes an inflated copy.
            replay.StartPlaying(path, offlinePlayback: true, suppressLogs: true, compressed: compressed);
            return replay;
        }

        private static byte[] Inflate(string path)
        {
            using var output = new MemoryStream();
            // The file is deflate data with no gzip or zlib header, so DeflateStream inflates it
            // directly.
            using (var deflate = new DeflateStream(File.OpenRead(path), CompressionMode.Decompress))
                deflate.CopyTo(output);
            return output.ToArray();
        }

        [Fact]
        public void PlaybackReturnsTheRecordedValuesInPlaceOfLiveOnes()
        {
            string path = TempFile();
            // The recorded values differ from the live ones set before each playback call, so a
            // value left live shows up.
            var recordedTime = new DateTime(2026, 3, 4, 5, 6, 7);
            Record(path, ReplayAppType.Server, replay =>
            {
                int seed = 1234;
                replay.RecPlaySeed(ref seed);
                DateTime time = recordedTime;
                replay.RecPlayDateTime(ref time);
                string build = "build-77";
                replay.RecPlayBuildNumber(ref build);
                int day = 10, dayPrev = 0;
                replay.RecPlayCurrentOffsetDayOfYearForDailyQuest(ref day, ref dayPrev);
                // An unchanged day is not written again. Playback must still give 10 for this
                // call.
                replay.RecPlayCurrentOffsetDayOfYearForDailyQuest(ref day, ref dayPrev);
                day = 11;
                replay.RecPlayCurrentOffsetDayOfYearForDailyQuest(ref day, ref dayPrev);
            });

            var playback = Play(path);
            int playedSeed = 1;
            playback.RecPlaySeed(ref playedSeed);
            DateTime playedTime = DateTime.UtcNow;
            playback.RecPlayDateTime(ref playedTime);
            string playedBuild = "live";
            playback.RecPlayBuildNumber(ref playedBuild);
            int playedDay = 0, playedDayPrev = 0;
            var days = new int[3];
            for (int i = 0; i < days.Length; i++)
            {
                // A live value of 99 before each call shows that playback overwrites it.
                playedDay = 99;
                playback.RecPlayCurrentOffsetDayOfYearForDailyQuest(ref playedDay, ref playedDayPrev);
                days[i] = playedDay;
            }

            Assert.Equal((1234, recordedTime, "build-77"), (playedSeed, playedTime, playedBuild));
            Assert.Equal(new[] { 10, 10, 11 }, days);
            Assert.Equal("build-77", playback.GetMetadataCopy().BuildNumber);
            Assert.True(playback.IsPlaying());
        }

        [Fact]
        public void ValuesWrittenOnlyWhenChangedLandOnTheCallsThatWroteThem()
        {
            string path = TempFile();
            Record(path, ReplayAppType.Server, replay =>
            {
                // More than 255 unchanged calls: the one-byte call count forces a write in between.
                int day = 5, dayPrev = 0;
                for (int i = 0; i < 300; i++)
                    replay.RecPlayCurrentOffsetDayOfYearForDailyQuest(ref day, ref dayPrev);
                day = 6;
                replay.RecPlayCurrentOffsetDayOfYearForDailyQuest(ref day, ref dayPrev);
                // The first change comes at the second call, so the first must not read it.
                bool afk = false, afkPrev = false;
                replay.RecPlayIsClientAfk(ref afk, ref afkPrev);
                afk = true;
                replay.RecPlayIsClientAfk(ref afk, ref afkPrev);
            });

            var playback = Play(path);
            var days = new List<int>();
            int playedDay, playedDayPrev = 0;
            for (int i = 0; i < 301; i++)
            {
                playedDay = 0;
                playback.RecPlayCurrentOffsetDayOfYearForDailyQuest(ref playedDay, ref playedDayPrev);
                days.Add(playedDay);
            }
            bool firstAfk = true, secondAfk = false, playedAfkPrev = false;
            // The played afk value starts at true, so a false here comes from the replay, not the
            // live value.
            playback.RecPlayIsClientAfk(ref firstAfk, ref playedAfkPrev);
            playback.RecPlayIsClientAfk(ref secondAfk, ref playedAfkPrev);

            Assert.All(days.GetRange(0, 300), d => Assert.Equal(5, d));
            Assert.Equal(6, days[300]);
            Assert.Equal((false, true), (firstAfk, secondAfk));
            Assert.True(playback.IsPlaying());
        }

        [Fact]
        public void AClientPlaybackHoldsOnlyTheEntriesOfItsStream()
        {
            string path = TempFile();
            Record(path, ReplayAppType.SteamClient, replay =>
            {
                bool afk = true, afkPrev = false;
                replay.RecPlayIsClientAfk(ref afk, ref afkPrev);
                replay.RecPlayEnteringWorld();
                byte[] first = { 1 };
                replay.RecPlayUdpClientReceive(ref first);
                int width = 800, widthPrev = 0;
                replay.RecPlayScreenWidth(ref width, ref widthPrev);
                replay.RecPlayEnteringWorld();
                byte[] second = { 2 };
                replay.RecPlayUdpClientReceive(ref second);
            });

            var simulation = new Replay();
            // Simulation index 1 selects the second EnteringWorld. Playback skips up to it, so it
            // reads {2} and never {1}.
            simulation.StartPlaying(path, Replay.ClientReplayType.Simulation, simulationIndex: 1, offlinePlayback: true, suppressLogs: true);
            simulation.AdvanceToSimulation();
            simulation.RecPlayEnteringWorld();
            byte[] received = null;
            simulation.RecPlayUdpClientReceive(ref received);

            var full = new Replay();
            full.StartPlaying(path, Replay.ClientReplayType.Full, offlinePlayback: true, suppressLogs: true);
            bool playedAfk = false, playedAfkPrev = false;
            // The afk value was recorded as true but comes back with its live false, so the full
            // stream does not hold it.
            full.RecPlayIsClientAfk(ref playedAfk, ref playedAfkPrev);
            full.RecPlayEnteringWorld();
            byte[] fullFirst = null;
            full.RecPlayUdpClientReceive(ref fullFirst);
            int playedWidth = 0, playedWidthPrev = 0;
            full.RecPlayScreenWidth(ref playedWidth, ref playedWidthPrev);

            Assert.Equal(new byte[] { 2 }, received);
            Assert.True(simulation.IsPlaying());
            Assert.False(playedAfk);
            Assert.Equal(new byte[] { 1 }, fullFirst);
            Assert.Equal(800, playedWidth);
            Assert.True(full.IsPlaying());
        }

        [Fact]
        public void StoppingARecordingCompressesTheFileOnce()
        {
            string path = TempFile();
            var recording = Record(path, ReplayAppType.Server, replay =>
            {
                int seed = 9;
                replay.RecPlaySeed(ref seed);
            });
            string rawPath = path + ".raw";
            // An inflated copy of the file plays back with compressed: false, showing the file on
            // disk is a single deflate of the raw stream.
            File.WriteAllBytes(rawPath, Inflate(path));

            var playback = Play(rawPath, compressed: false);
            int seed = 0;
            playback.RecPlaySeed(ref seed);

            Assert.Equal(9, seed);
            // The compressed copy must match the file byte for byte, so the file was compressed
            // once, not twice.
            Assert.Equal(File.ReadAllBytes(path), recording.CreateCompressedCopy());

            // a second recording on the same replay is compressed as it stops, too
            string secondPath = TempFile();
            recording.StartRecording(secondPath, new ReplayHeader { AppType = ReplayAppType.Server }, int.MaxValue);
            int secondSeed = 4;
            recording.RecPlaySeed(ref secondSeed);
            recording.Stop("done");
            secondSeed = 0;
            Play(secondPath).RecPlaySeed(ref secondSeed);
            Assert.Equal(4, secondSeed);
        }

        [Fact]
        public void APlaybackThatRunsOutOrMissesAnEntryStopsAndLeavesLiveValues()
        {
            string path = TempFile();
            Record(path, ReplayAppType.Server, replay =>
            {
                int seed = 3;
                replay.RecPlaySeed(ref seed);
                string build = "b1";
                replay.RecPlayBuildNumber(ref build);
            });
            string cutPath = path + ".cut";
            byte[] raw = Inflate(path);
            // Dropping the last 2 bytes cuts into the build-number entry. The seed still reads,
            // and the build keeps its live value.
            File.WriteAllBytes(cutPath, raw[..^2]);

            var cut = Play(cutPath, compressed: false);
            int seed = 0;
            cut.RecPlaySeed(ref seed);
            string build = "live";
            cut.RecPlayBuildNumber(ref build);

            var missing = Play(path);
            string commit = "live";
            // CommitHash was never recorded. Asking for it stops playback and leaves the live
            // value.
            missing.RecPlayCommitHash(ref commit);

            Assert.Equal((3, "live"), (seed, build));
            // WasPlaying stays true after the cut file runs out, even though playback has ended.
            Assert.True(cut.WasPlaying());
            Assert.Contains("Reached end of replay file", cut.GetRuntimeDisplay());
            Assert.Equal("live", commit);
            Assert.False(missing.IsPlaying());
            Assert.Contains("Error: Didn't find CommitHash", missing.GetRuntimeDisplay());
        }

        [Fact]
        public void ARecordingStopsOncePastItsMaximumSize()
        {
            string path = TempFile();
            bool wasRecording = true;
            Record(path, ReplayAppType.Server, replay =>
            {
                // A 100-character build number alone passes the 100-byte limit, so recording stops
                // right after it.
                string build = new string('b', 100);
                replay.RecPlayBuildNumber(ref build);
                int seed = 4;
                replay.RecPlaySeed(ref seed);
                wasRecording = replay.IsRecording();
            }, maxSize: 100);

            var playback = Play(path);
            string build = "live";
            playback.RecPlayBuildNumber(ref build);
            int seed = 0;
            playback.RecPlaySeed(ref seed);

            Assert.False(wasRecording);
            Assert.Equal(new string('b', 100), build);
            // The seed was never written, so playback runs out there: the seed stays at its live
            // value and playback stops.
            Assert.Equal(0, seed);
            Assert.False(playback.IsPlaying());
        }
    }

    /// <summary>
    /// Uses the shared ReplayHelper.Replay, so it must not run alongside other tests in this
    /// collection.
    /// </summary>
    [Collection("ReplayHelper")]
    public class SystemTimeTests
    {
        [Fact]
        public void ClockReadingsDuringAPlaybackAreTheRecordedOnes()
        {
            string path = Path.Combine(Path.GetTempPath(), "ares-tests", Path.GetRandomFileName(), "r.replay");
            var recordedUtc = new System.DateTime(2026, 1, 2, 3, 4, 5, System.DateTimeKind.Utc);
            var recordedOffset = new System.DateTimeOffset(2026, 1, 2, 3, 4, 5, System.TimeSpan.Zero);
            var recording = new Replay();
            recording.StartRecording(path, new ReplayHeader { AppType = ReplayAppType.Server }, int.MaxValue);
            System.DateTime utc = recordedUtc;
            recording.RecPlayDateTime(ref utc);
            System.DateTimeOffset offset = recordedOffset;
            recording.RecPlayDateTimeOffset(ref offset);
            long ms = 1500;
            recording.RecPlayStopwatchTime(ref ms);
            float secs = 2.5f;
            recording.RecPlayStopwatchTimeFloat(ref secs);
            recording.Stop("done");

            ReplayHelper.Replay.StartPlaying(path, offlinePlayback: true, suppressLogs: true);
            // The replay-aware Stopwatch reports the recorded elapsed times during playback, not
            // measured ones.
            var stopwatch = new Stopwatch();
            stopwatch.Start();
            var played = (LansaLix.ReplaySystem.SystemTime.DateTime.UtcNow, LansaLix.ReplaySystem.SystemTime.DateTimeOffset.UtcNow,
                          stopwatch.ElapsedMilliseconds, stopwatch.ElapsedTotalSecondsFloat);
            ReplayHelper.Replay.Stop("done");

            Assert.Equal((recordedUtc, recordedOffset, 1500L, 2.5f), played);
            // DateTime equality ignores Kind, so the Kind of the played UTC time is checked on its
            // own.
            Assert.Equal(System.DateTimeKind.Utc, played.Item1.Kind);
        }
    }
}
