/*
 * Writes trace records to a binary file or reads them back, with the mode chosen once at
 * construction. Each record is stored as one type byte followed by the record's own fields.
 * Reading switches on that byte to create the matching record type, then asks that record to read
 * itself. Writer and reader default to shared empty in-memory placeholders, so a None-mode
 * instance never touches a null stream. Dispose flushes and closes whichever real stream was
 * opened and restores the placeholders.
 */
using System;
using System.Collections.Generic;
using System.IO;


namespace LansaLix
{
    public sealed class TraceConsumerFile : ITraceConsumer, IDisposable
    {
        public enum Mode { None, Write, Read }
        private Mode mode;

        static private BinaryWriter writerNone = new BinaryWriter(new MemoryStream(new byte[0]));
        static private BinaryReader readerNone = new BinaryReader(new MemoryStream(new byte[0]));

        private string filePath = "";

        private BinaryWriter writer = writerNone;
        private BinaryReader reader = readerNone;

        private long fullStreamLength;

        public TraceConsumerFile(string setFilePath, Mode setMode)
        {
            filePath = setFilePath;

            if (setMode == Mode.Write)
            {
                // if file path directory is not exists create directory
                Directory.CreateDirectory(Path.GetDirectoryName(this.filePath));

                // FileMode.Create truncates any existing file at this path.
                writer = new BinaryWriter(File.Open(this.filePath, FileMode.Create, FileAccess.ReadWrite));
                mode = setMode;
                Log.Info(LogGroups.Engine, $"Writing trace to: {this.filePath}");
            }
            else if (setMode == Mode.Read)
            {
                // FileShare.Read lets other readers open the file at the same time. The length is
                // captured once so ReadRecord can detect the end.
                reader = new BinaryReader(File.Open(this.filePath, FileMode.Open, FileAccess.Read, FileShare.Read));
                fullStreamLength = reader.BaseStream.Length;
                mode = setMode;
            }
        }

        public bool IsWriting()
        {
            return mode == Mode.Write;
        }

        public bool IsReading()
        {
            return mode == Mode.Read;
        }

        public void Flush()
        {
            if (mode == Mode.Write)
                writer.Flush();
        }
        public void Dispose()
        {
            CloseWriter();
            CloseReader();
        }

        private void CloseWriter()
        {
            // Compared against the shared placeholder so that it is never disposed and a second
            // Dispose does nothing.
            if (writer != writerNone)
            {
                writer.Flush();
                writer.Dispose();
                writer = writerNone;
            }
        }

        private void CloseReader()
        {
            if (reader != readerNone)
            {
                reader.Dispose();
                reader = readerNone;
            }
        }

        public void Add(TraceRecord record)
        {
            if (this.IsWriting())
            {
                // debug check we dont' forget to put new types in here. can't switch on datatype...?
                Log.Assert(LogGroups.Engine, record.GetTraceRecordType() != TraceRecordType.None);

                writer.Write((byte)record.GetTraceRecordType());
                record.Write(writer);
            }
        }

        // return last read record
        public TraceRecord ReadRecord()
        {
            TraceRecord record = TraceRecord.None;
            if (IsReading() && (reader.BaseStream.Position < fullStreamLength))
            {
                try
                {
                    // An unknown type byte maps to TraceRecord.None, whose Read consumes nothing,
                    // so iteration stops there.
                    TraceRecordType type = (TraceRecordType)reader.ReadByte();
                    record = type switch
                    {
                        TraceRecordType.Instant => new TraceRecordInstant(),
                        TraceRecordType.ProfileComplete => new TraceRecordProfileComplete(),
                        TraceRecordType.ProfileBeg => new TraceRecordProfileBeg(),
                        TraceRecordType.ProfileEnd => new TraceRecordProfileEnd(),
                        _ => TraceRecord.None,
                    };

                    record.Read(reader);
                }
                catch (EndOfStreamException)
                {
                    // A record cut short at the end of the file becomes None instead of throwing.
                    record = TraceRecord.None;
                }
            }
            return record;
        }

        public IEnumerable<TraceRecord> IterateRecords()
        {
            if (!IsReading())
                yield break;
            while (true)
            {
                TraceRecord record = this.ReadRecord();
                // Iteration ends at the first None record, whether it comes from the end of the
                // stream, a truncated record or an unknown type byte.
                if (record.GetTraceRecordType() == TraceRecordType.None)
                {
                    yield break;
                }
                yield return record;
            }
        }
    }
}
