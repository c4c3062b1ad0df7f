using System.IO;
using LansaLix.ReplaySystem;

namespace LansaLix.Ares.Networking
{
    /// <summary>
    /// The header read from a save file. Only what the replay calls is here: its fields and their
    /// replay layout come with the save files, so for now a replay records only whether a header
    /// was read.
    /// </summary>
    public sealed class PlayerSaveFileHeader : IReplayEntry
    {
        public void WriteToReplay(BinaryWriter writer)
        {
        }

        public void ReadFromReplay(BinaryReader reader)
        {
        }
    }
}
