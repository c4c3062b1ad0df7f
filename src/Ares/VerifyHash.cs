using System.Collections.Generic;
using System.IO;
using FixedPointy;
using LansaLix.Ares.WorldHandle;

namespace LansaLix.Ares
{
    /// <summary>
    /// A state container that folds its state into a VerifyHash, so peers can compare states.
    /// </summary>
    public interface IVerifyHash
    {
        int GetVerifyHash(VerifyHash hash);
    }

    /// <summary>
    /// An order-dependent hash that the state containers advance value by value.
    /// </summary>
    public sealed class VerifyHash
    {
        public int hash;
        private readonly TextWriter debugLog;

        public VerifyHash()
        {
        }

        /// <summary>
        /// A hash that starts from salt, so it differs from the plain hash of the same state; with no
        /// salt it starts as the plain hash does. With a debug log, each value advanced is written to it.
        /// </summary>
        public VerifyHash(TextWriter debugLog, int? salt)
        {
            this.debugLog = debugLog;
            hash = salt ?? 0;
        }

        public void Advance(int value)
        {
            debugLog?.WriteLine(value);
            hash = unchecked(hash * 31 + value);
        }

        public void Advance(string value)
        {
            Advance((int)CoreCRC.GenerateCRC(value));
        }

        public void Advance(long value)
        {
            Advance((int)value);
            Advance((int)(value >> 32));
        }

        public void Advance(bool value)
        {
            Advance(value ? 1 : 0);
        }

        public void Advance(Fix value)
        {
            Advance(value.Raw);
        }

        public void Advance(FixVec2 value)
        {
            Advance(value.X);
            Advance(value.Y);
        }

        public void Advance(EntityHandle value)
        {
            Advance(value.id);
        }

        public void Advance<T>(Handle<T> value)
        {
            Advance(value.id);
        }

        public void Advance(IVerifyHash value)
        {
            value.GetVerifyHash(this);
        }

        public void AdvanceStruct<T>(T value) where T : struct, IVerifyHash
        {
            value.GetVerifyHash(this);
        }

        /// <summary>
        /// The count goes in first, so moving an item from one list to the next changes the hash.
        /// </summary>
        public void AdvanceList(List<string> values)
        {
            Advance(values.Count);
            foreach (string value in values)
                Advance(value);
        }

        public void AdvanceStructList<T>(IReadOnlyList<T> values) where T : struct, IVerifyHash
        {
            Advance(values.Count);
            foreach (T value in values)
                value.GetVerifyHash(this);
        }

        public void AdvanceList<T>(List<T> values) where T : IVerifyHash
        {
            Advance(values.Count);
            foreach (T value in values)
                value.GetVerifyHash(this);
        }
    }
}
