using System;
using System.IO;
using System.Linq;
using UnityEngine;

namespace LansaLix.ReplaySystem.UnityScreen
{
    /// <summary>
    /// The screen's resolutions as the replay stores them. Two wrappers are equal when their
    /// resolutions are, so an unchanged list is not written again.
    /// </summary>
    public sealed class ResolutionArrayWrapper : IReplayEntry
    {
        public Resolution[] resolutions = Array.Empty<Resolution>();

        public void WriteToReplay(BinaryWriter writer)
        {
            writer.Write(resolutions.Length);
            foreach (Resolution resolution in resolutions)
            {
                writer.Write(resolution.width);
                writer.Write(resolution.height);
            }
        }

        public void ReadFromReplay(BinaryReader reader)
        {
            resolutions = new Resolution[reader.ReadInt32()];
            for (int i = 0; i < resolutions.Length; i++)
            {
                resolutions[i].width = reader.ReadInt32();
                resolutions[i].height = reader.ReadInt32();
            }
        }

        public override bool Equals(object obj)
        {
            return obj is ResolutionArrayWrapper other && resolutions.SequenceEqual(other.resolutions);
        }

        public override int GetHashCode()
        {
            return resolutions.Length;
        }
    }
}
