/*
 * Ids pair a method type with a counter kept per type. ReplayAsyncMethodIdProvider hands the ids
 * out, and each id writes itself as a type byte followed by an Int32. Equality compares both
 * fields, so an id read back matches the recorded one when ids were requested in the same order.
 */
using System;
using System.IO;
using LansaLix.ReplaySystem;

namespace LansaLix.Queue
{
    public enum ReplayAsyncMethodType : byte
    {
        /// <summary>
        /// None is value 0, so the default id has type None and instance 0.
        /// </summary>
        None,
        Await,
        Callback,
        FxController,
    }

    /// <summary>
    /// Names one await, callback or effect controller, so playback can invoke queued methods in
    /// the recorded order. Ids are handed out per type, from 1; Invalid is the default.
    /// </summary>
    public struct ReplayAsyncMethodId : IReplayEntry, IEquatable<ReplayAsyncMethodId>
    {
        /// <summary>
        /// The provider pre-increments from 0, so no id it returns has instance 0 and none equals
        /// Invalid.
        /// </summary>
        public static readonly ReplayAsyncMethodId Invalid = default;

        public ReplayAsyncMethodType Type { get; private set; }
        public int InstId { get; private set; }

        public ReplayAsyncMethodId(ReplayAsyncMethodType type, int instId)
        {
            Type = type;
            InstId = instId;
        }

        public void WriteToReplay(BinaryWriter writer)
        {
            writer.Write((byte)Type);
            writer.Write(InstId);
        }

        public void ReadFromReplay(BinaryReader reader)
        {
            // Reads the byte and then the Int32 in the order WriteToReplay writes them, five bytes
            // in all.
            Type = (ReplayAsyncMethodType)reader.ReadByte();
            InstId = reader.ReadInt32();
        }

        public bool Equals(ReplayAsyncMethodId other)
        {
            return Type == other.Type && InstId == other.InstId;
        }

        public override bool Equals(object obj)
        {
            return obj is ReplayAsyncMethodId other && Equals(other);
        }

        public override int GetHashCode()
        {
            return HashCode.Combine(Type, InstId);
        }

        public static bool operator ==(ReplayAsyncMethodId a, ReplayAsyncMethodId b)
        {
            return a.Equals(b);
        }

        public static bool operator !=(ReplayAsyncMethodId a, ReplayAsyncMethodId b)
        {
            return !a.Equals(b);
        }

        public override string ToString()
        {
            return $"{Type} {InstId}";
        }
    }

    public sealed class ReplayAsyncMethodIdProvider
    {
        /// <summary>
        /// There is one counter per enum value, indexed by the value, so the values must run 0 to 3
        /// without gaps. For example, calling Callback twice yields Callback 1 and then Callback 2,
        /// while Await still starts at 1.
        /// </summary>
        private readonly int[] lastInstIds = new int[Enum.GetValues(typeof(ReplayAsyncMethodType)).Length];

        public ReplayAsyncMethodId GetNextId(ReplayAsyncMethodType type)
        {
            return new ReplayAsyncMethodId(type, ++lastInstIds[(int)type]);
        }
    }
}
