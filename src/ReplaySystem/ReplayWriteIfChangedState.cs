using System.IO;

namespace LansaLix.ReplaySystem
{
    /// <summary>
    /// Counts the calls of one "write if changed" entry type, so playback can tell which call a
    /// stored entry belongs to. Every call advances the id; an entry stores the id of the call
    /// that wrote it.
    /// </summary>
    public abstract class ReplayWriteIfChangedState
    {
        public ReplayEntryType Type { get; }

        protected int curId;
        /// <summary>Id of the last call written when recording, or read when playing.</summary>
        protected int lastId;

        protected ReplayWriteIfChangedState(ReplayEntryType type)
        {
            Type = type;
        }

        public void IncrCurId()
        {
            curId++;
        }

        public void SetLastIdWritten()
        {
            lastId = curId;
        }

        /// <summary>True when this call must be written even if the value did not change.</summary>
        public abstract bool IsMustWrite();

        public abstract void WriteToReplay(BinaryWriter writer);

        /// <summary>
        /// Reads the stored id and returns whether it is the current call's. On false the caller
        /// rewinds the reader; the entry belongs to a later call.
        /// </summary>
        public abstract bool ReadFromReplay(BinaryReader reader);
    }

    /// <summary>
    /// Stores the number of calls since the last written one in a byte, so a write is forced
    /// every 255 calls.
    /// </summary>
    public sealed class ReplayWriteIfChangedState8 : ReplayWriteIfChangedState
    {
        public ReplayWriteIfChangedState8(ReplayEntryType type) : base(type)
        {
        }

        public override bool IsMustWrite()
        {
            return curId - lastId >= byte.MaxValue;
        }

        public override void WriteToReplay(BinaryWriter writer)
        {
            writer.Write((byte)(curId - lastId));
        }

        public override bool ReadFromReplay(BinaryReader reader)
        {
            if (lastId + reader.ReadByte() != curId)
                return false;
            lastId = curId;
            return true;
        }
    }

    /// <summary>
    /// Stores the call's id as an int, so nothing ever forces a write.
    /// </summary>
    public sealed class ReplayWriteIfChangedState32 : ReplayWriteIfChangedState
    {
        public ReplayWriteIfChangedState32(ReplayEntryType type) : base(type)
        {
        }

        public override bool IsMustWrite()
        {
            return false;
        }

        public override void WriteToReplay(BinaryWriter writer)
        {
            writer.Write(curId);
        }

        public override bool ReadFromReplay(BinaryReader reader)
        {
            if (reader.ReadInt32() != curId)
                return false;
            lastId = curId;
            return true;
        }
    }
}
