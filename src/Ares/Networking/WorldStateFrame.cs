using System.Collections.Generic;

namespace LansaLix.Ares.Networking
{
    /// <summary>
    /// One simulated frame as the server ran it: every player's command frame (and the server's
    /// own, first) and the hash the world state had after it.
    /// </summary>
    public sealed class WorldStateFrame
    {
        private readonly int frame;
        private readonly List<CommandFrame> commandFrames;
        private readonly int expectedVerifyHash;
        private readonly string serverDebug;

        public WorldStateFrame(int setFrame, List<CommandFrame> setCommandFrames, int setExpectedVerifyHash, string setServerDebug)
        {
            frame = setFrame;
            commandFrames = new List<CommandFrame>(setCommandFrames);
            expectedVerifyHash = setExpectedVerifyHash;
            serverDebug = setServerDebug;
        }

        public int GetFrame() => frame;
        public List<CommandFrame> GetCommandFrames() => commandFrames;
        public int GetExpectedVerifyHash() => expectedVerifyHash;
        public string GetServerDebug() => serverDebug;
    }
}
