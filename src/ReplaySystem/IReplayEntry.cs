using System.IO;

namespace LansaLix.ReplaySystem
{
    /// <summary>
    /// An object that writes itself into a replay and reads itself back in the same layout.
    /// </summary>
    public interface IReplayEntry
    {
        void WriteToReplay(BinaryWriter writer);

        void ReadFromReplay(BinaryReader reader);
    }
}
