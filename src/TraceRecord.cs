/*
 * Defines the trace record types that the tracer fills and consumers serialize. Each concrete
 * record carries a name and a microsecond timestamp, plus either a float value, a duration and
 * data string, or a data string alone. Every record writes and reads those fields in one fixed
 * order with BinaryWriter and BinaryReader. The type tag is not part of Write, so a caller must
 * store and read it separately. TraceRecordNone writes nothing and, through the shared
 * TraceRecord.None instance, marks an end or a failure.
 */
using System.IO;

namespace LansaLix
{
    public sealed class TraceRecordNone : TraceRecord
    {
        public override TraceRecordType GetTraceRecordType() => TraceRecordType.None;
        public override void Write(BinaryWriter writer)
        {
        }
        public override void Read(BinaryReader reader)
        {
        }
    }
    public sealed class TraceRecordInstant : TraceRecord
    {
        public string name = "";
        /// <summary>
        /// In microseconds. Tracer's frame values advance this by 33000 per frame.
        /// </summary>
        public long timeUs;
        public float value;

        public override TraceRecordType GetTraceRecordType() => TraceRecordType.Instant;

        public void Set(string name, long timeUs, float value)
        {
            Log.Assert(LogGroups.Engine, timeUs >= 0);

            this.name = name;
            this.timeUs = timeUs;
            this.value = value;
        }
        public override void Write(BinaryWriter writer)
        {
            // Field order here must mirror Read exactly. The name is written length-prefixed by
            // BinaryWriter.Write(string), the timestamp as 8 bytes and the value as 4.
            writer.Write(name);
            writer.Write(timeUs);
            writer.Write(value);
        }
        public override void Read(BinaryReader reader)
        {
            name = reader.ReadString();
            timeUs = reader.ReadInt64();
            value = reader.ReadSingle();
        }
    }
    public sealed class TraceRecordProfileComplete : TraceRecord
    {
        public string name = "";
        /// <summary>
        /// Both time fields are in microseconds, and Set asserts that each is non-negative.
        /// </summary>
        public long timeUs;
        public long durationUs;
        public string data = "";

        public override TraceRecordType GetTraceRecordType() => TraceRecordType.ProfileComplete;

        public void Set(string name, long timeUs, long duration, string data)
        {
            Log.Assert(LogGroups.Engine, timeUs >= 0);
            Log.Assert(LogGroups.Engine, duration >= 0);

            this.name = name;
            this.timeUs = timeUs;
            this.durationUs = duration;
            this.data = data;
        }

        /// <summary>
        /// Layout is name, start time, duration, then data. Read consumes the same four fields in
        /// the same order.
        /// </summary>
        public override void Write(BinaryWriter writer)
        {
            writer.Write(name);
            writer.Write(timeUs);
            writer.Write(durationUs);
            writer.Write(data);
        }

        public override void Read(BinaryReader reader)
        {
            name = reader.ReadString();
            timeUs = reader.ReadInt64();
            durationUs = reader.ReadInt64();
            data = reader.ReadString();
        }
    }

    public sealed class TraceRecordProfileBeg : TraceRecord
    {
        public string name = "";
        public long timeUs;
        public string data = "";

        public override TraceRecordType GetTraceRecordType() => TraceRecordType.ProfileBeg;

        public void Set(string name, long timeUs, string data)
        {
            Log.Assert(LogGroups.Engine, timeUs >= 0);

            this.name = name; this.timeUs = timeUs; this.data = data;
        }

        /// <summary>
        /// Same layout as TraceRecordProfileEnd; in a file only the type byte written by the
        /// consumer tells them apart.
        /// </summary>
        public override void Write(BinaryWriter writer)
        {
            writer.Write(name);
            writer.Write(timeUs);
            writer.Write(data);
        }

        public override void Read(BinaryReader reader)
        {
            name = reader.ReadString();
            timeUs = reader.ReadInt64();
            data = reader.ReadString();
        }
    }
    public sealed class TraceRecordProfileEnd : TraceRecord
    {
        public string name = "";
        public long timeUs;
        public string data = "";

        public override TraceRecordType GetTraceRecordType() => TraceRecordType.ProfileEnd;

        public void Set(string name, long timeUs, string data)
        {
            Log.Assert(LogGroups.Engine, timeUs >= 0);

            this.name = name; this.timeUs = timeUs; this.data = data;
        }

        public override void Write(BinaryWriter writer)
        {
            writer.Write(name);
            writer.Write(timeUs);
            writer.Write(data);
        }

        public override void Read(BinaryReader reader)
        {
            name = reader.ReadString();
            timeUs = reader.ReadInt64();
            data = reader.ReadString();
        }
    }

    /// <summary>
    /// Base for every record kind. Consumers recognise the end marker by its type, not by comparing
    /// against the None instance.
    /// </summary>
    public abstract class TraceRecord
    {
        public static readonly TraceRecordNone None = new TraceRecordNone();

        public abstract TraceRecordType GetTraceRecordType();

        public abstract void Write(BinaryWriter writer);

        public abstract void Read(BinaryReader reader);

    }
}
