using System;
using System.IO;
using System.IO.Compression;
using LansaLix.ReplaySystem;
using Xunit;

namespace Ares.Tests
{
    public class ReplayTests
    {
        private static string TempFile() => Path.Combine(Path.GetTempPath(), "ares-tests", Path.GetRandomFileName(), "r.replay");

        private static Replay Record(string path, ReplayAppType appType, Action<Replay> calls, int maxSize = int.MaxValue)
        {
            var replay = new Replay();
            replay.StartRecording(path, new ReplayHeader { AppType = appType }, maxSize);
            calls(replay);
            replay.Stop("done");
            return replay;
        }

        private static Replay Play(string path, bool compressed = true)
        {
            var replay = new Replay();
            replay.StartPlaying(path, offlinePlayback: true, suppressLogs: true, compressed: compressed);
            return replay;
        }

        private static byte[] Inflate(string path)
        {
            using var output = new MemoryStream();
            using (var deflate = new DeflateStream(File.OpenRead(path), CompressionMode.Decompress))
                deflate.CopyTo(output);
            return output.ToArray();
        }

        [Fact]
        public void PlaybackReturnsTheRecordedValuesInPlaceOfLiveOnes()
        {
            string path = TempFile();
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
                playedDay = 99;
                playback.RecPlayCurrentOffsetDayOfYearForDailyQuest(ref playedDay, ref playedDayPrev);
                days[i] = playedDay;
            }

            Assert.Equal((1234, recordedTime, "build-77"), (playedSeed, playedTime, playedBuild));
            Assert.Equal(new[] { 10, 10, 11 }, days);
            Assert.Equal("build-77", playback.GetMetadataCopy().BuildNumber);
            Assert.True(playback.IsPlaying());
        }
    }
}
