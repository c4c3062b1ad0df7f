using System;
using System.IO;
using LansaLix.ReplaySystem;

namespace LansaLix
{
    /// <summary>
    /// The arguments the program was started with, recorded so a playback runs with the same.
    /// </summary>
    public sealed class CommandLineArgs : IReplayEntry
    {
        public string[] args = Array.Empty<string>();

        public void WriteToReplay(BinaryWriter writer)
        {
            writer.Write(args.Length);
            foreach (string arg in args)
                writer.Write(arg);
        }

        public void ReadFromReplay(BinaryReader reader)
        {
            args = new string[reader.ReadInt32()];
            for (int i = 0; i < args.Length; i++)
                args[i] = reader.ReadString();
        }
    }
}
