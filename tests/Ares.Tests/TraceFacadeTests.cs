using System;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using LansaLix;
using LansaLix.ReplaySystem;
using Xunit;

namespace Ares.Tests
{
    [Collection("ReplayHelper")]
    public class TraceFacadeTests
    {
        private static string TempDir() => Path.Combine(Path.GetTempPath(), "ares-tests", Path.GetRandomFileName());

        [Fact]
        public void ProfileRecordsAddedOnceStartedReachTheReplayBeingRecorded()
        {
            string path = Path.Combine(TempDir(), "r.replay");
            ReplayHelper.Replay.StartRecording(path, new ReplayHeader { AppType = ReplayAppType.Server }, int.MaxValue);
            Trace.Start();
            Trace.AddProfileComplete("update", 5_000_000, 1500, "frame");
            Trace.AddProfileComplete("load", 3_000_000_000, 20, "");
            ReplayHelper.Replay.Stop("done");

            var playback = new Replay();
            playback.StartPlaying(path, offlinePlayback: true, suppressLogs: true);
            bool recordToReplay = false;
            playback.RecPlayTraceRecordToReplay(ref recordToReplay);
            long time1 = 0, duration1 = 0, time2 = 0, duration2 = 0;
            playback.RecPlayTraceProfileComplete(ref time1, ref duration1);
            playback.RecPlayTraceProfileComplete(ref time2, ref duration2);

            Assert.True(Trace.Enabled);
            Assert.True(recordToReplay);
            Assert.Equal((5_000_000L, 1500L, 3_000_000_000L, 20L), (time1, duration1, time2, duration2));
            Assert.True(playback.IsPlaying());
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void WriteTraceAndDropTheTracer()
        {
            var tracer = new Tracer();
            tracer.Start(false, false, true);
            tracer.IncrementFrame();
            tracer.AddFrameValue("fps", 60f);
            tracer.AddProfileBeg("load", 10, "a");
            tracer.AddProfileEnd("", 40, "b");
            tracer.Flush();
        }

        [Fact]
        public void ATracerStartedToWriteAFileWritesOneTheFileConsumerReadsBack()
        {
            string appData = Path.Combine(TempDir(), "Roaming");
            string oldAppData = Environment.GetEnvironmentVariable("AppData");
            string oldLogPath = Log.LogPath;
            try
            {
                Environment.SetEnvironmentVariable("AppData", appData);
                Log.LogPath = "/logs/server-7.log";
                WriteTraceAndDropTheTracer();
                // The tracer never closes its file; once it is collected the file can be opened.
                GC.Collect();
                GC.WaitForPendingFinalizers();

                string file = Path.Combine(Path.GetDirectoryName(appData), "LocalLow", "LansaLix", "Inkbound", "trace", "Trace-server-7.trace");
                using var reader = new TraceConsumerFile(file, TraceConsumerFile.Mode.Read);
                var records = reader.IterateRecords().ToList();

                Assert.Equal(3, records.Count);
                var instant = Assert.IsType<TraceRecordInstant>(records[0]);
                Assert.Equal(("fps", 33000L, 60f), (instant.name, instant.timeUs, instant.value));
                Assert.Equal(10L, Assert.IsType<TraceRecordProfileBeg>(records[1]).timeUs);
                Assert.Equal("load", Assert.IsType<TraceRecordProfileEnd>(records[2]).name);
            }
            finally
            {
                Environment.SetEnvironmentVariable("AppData", oldAppData);
                Log.LogPath = oldLogPath;
            }
        }
    }
}
