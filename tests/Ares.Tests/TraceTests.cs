using System.IO;
using System.Linq;
using LansaLix;
using Xunit;

namespace Ares.Tests
{
    public class TraceTests
    {
        private static string TempFile() => Path.Combine(Path.GetTempPath(), "ares-tests", Path.GetRandomFileName(), "t.trace");

        [Fact]
        public void RecordsWrittenToAFileAreReadBackInOrder()
        {
            string path = TempFile();
            using (var writer = new TraceConsumerFile(path, TraceConsumerFile.Mode.Write))
            {
                var instant = new TraceRecordInstant();
                instant.Set("fps", 10, 59.5f);
                writer.Add(instant);
                var complete = new TraceRecordProfileComplete();
                complete.Set("update", 20, 5, "frame 1");
                writer.Add(complete);
                var beg = new TraceRecordProfileBeg();
                beg.Set("load", 30, "a");
                writer.Add(beg);
                var end = new TraceRecordProfileEnd();
                end.Set("load", 40, "b");
                writer.Add(end);
            }

            using var reader = new TraceConsumerFile(path, TraceConsumerFile.Mode.Read);
            var records = reader.IterateRecords().ToList();

            Assert.Equal(4, records.Count);
            var readInstant = Assert.IsType<TraceRecordInstant>(records[0]);
            Assert.Equal(("fps", 10L, 59.5f), (readInstant.name, readInstant.timeUs, readInstant.value));
            var readComplete = Assert.IsType<TraceRecordProfileComplete>(records[1]);
            Assert.Equal(("update", 20L, 5L, "frame 1"), (readComplete.name, readComplete.timeUs, readComplete.durationUs, readComplete.data));
            Assert.Equal("a", Assert.IsType<TraceRecordProfileBeg>(records[2]).data);
            Assert.Equal(40L, Assert.IsType<TraceRecordProfileEnd>(records[3]).timeUs);
        }

        [Fact]
        public void ATruncatedLastRecordEndsTheStreamAndAReaderIgnoresAdds()
        {
            string path = TempFile();
            using (var writer = new TraceConsumerFile(path, TraceConsumerFile.Mode.Write))
            {
                var instant = new TraceRecordInstant();
                instant.Set("a", 1, 1f);
                writer.Add(instant);
                instant.Set("b", 2, 2f);
                writer.Add(instant);
            }
            using (var stream = File.Open(path, FileMode.Open))
                stream.SetLength(stream.Length - 3);

            using var reader = new TraceConsumerFile(path, TraceConsumerFile.Mode.Read);
            reader.Add(new TraceRecordInstant());
            var records = reader.IterateRecords().ToList();

            Assert.Single(records);
            Assert.Equal("a", ((TraceRecordInstant)records[0]).name);
            Assert.Same(TraceRecord.None, reader.ReadRecord());
        }
    }
}
