/*
 * Stores Unity display layouts in a replay, one display or the whole list. Both wrappers write
 * with the same field order through the shared static Write and Read pair. They define equality by
 * content, so two captures of an unchanged layout compare equal.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;

namespace LansaLix.ReplaySystem.UnityScreen
{
    /// <summary>
    /// One display as the replay stores it. Equal wrappers hold equal displays, so an unchanged
    /// display is not written again.
    /// </summary>
    public sealed class DisplayInfoWrapper : IReplayEntry
    {
        public DisplayInfo displayInfo;

        public void WriteToReplay(BinaryWriter writer)
        {
            Write(writer, displayInfo);
        }

        public void ReadFromReplay(BinaryReader reader)
        {
            displayInfo = Read(reader);
        }

        public override bool Equals(object obj)
        {
            // Compares the wrapped DisplayInfo values with DisplayInfo's own Equals, so a wrapper
            // read back from the replay equals one captured live only when every field DisplayInfo
            // compares matches.
            return obj is DisplayInfoWrapper other && displayInfo.Equals(other.displayInfo);
        }

        public override int GetHashCode()
        {
            return displayInfo.GetHashCode();
        }

        internal static void Write(BinaryWriter writer, DisplayInfo displayInfo)
        {
            // A null name is written as an empty string, so it reads back as "" rather than null.
            writer.Write(displayInfo.name ?? "");
            writer.Write(displayInfo.width);
            writer.Write(displayInfo.height);
        }

        /// <summary>
        /// Reads name, width, height in the order Write wrote them. Any other field of DisplayInfo
        /// stays at its default.
        /// </summary>
        internal static DisplayInfo Read(BinaryReader reader)
        {
            return new DisplayInfo() { name = reader.ReadString(), width = reader.ReadInt32(), height = reader.ReadInt32() };
        }
    }

    /// <summary>
    /// The layout of all displays, in the order the screen lists them.
    /// </summary>
    public sealed class DisplayInfoListWrapper : IReplayEntry
    {
        public List<DisplayInfo> displays = new List<DisplayInfo>();

        public void WriteToReplay(BinaryWriter writer)
        {
            writer.Write(displays.Count);
            foreach (DisplayInfo displayInfo in displays)
                DisplayInfoWrapper.Write(writer, displayInfo);
        }

        public void ReadFromReplay(BinaryReader reader)
        {
            int count = reader.ReadInt32();
            // The count written first sizes the list, and exactly that many displays follow it in
            // the stream.
            displays = new List<DisplayInfo>(count);
            for (int i = 0; i < count; i++)
                displays.Add(DisplayInfoWrapper.Read(reader));
        }

        public override bool Equals(object obj)
        {
            // SequenceEqual is order-sensitive: the same two displays listed in the other order
            // count as a different layout.
            return obj is DisplayInfoListWrapper other && displays.SequenceEqual(other.displays);
        }

        public override int GetHashCode()
        {
            // The hash is only the count. Lists that are equal under SequenceEqual always have
            // equal counts, so the hash stays consistent with Equals.
            return displays.Count;
        }
    }
}
