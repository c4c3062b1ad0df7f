namespace LansaLix.ReplaySystem
{
    public static class ReplayHelper
    {
        /// <summary>
        /// The replay the game records to or plays from; one for the whole process.
        /// </summary>
        public static Replay Replay { get; } = new Replay();
    }
}
