namespace LansaLix.Ares
{
    /// <summary>
    /// The run's world generation: here only the parts the action-graph nodes read.
    /// </summary>
    public class WorldGenerationDB : WorldGenerationDB.IReadonly
    {
        public interface IReadonly
        {
            public int GetMaxPlayerCount();
            public int GetCurrentTier();
        }

        private int currentTier;
        private int maxPlayerCount = 1;

        public int GetMaxPlayerCount()
        {
            return maxPlayerCount;
        }

        public int GetCurrentTier()
        {
            return currentTier;
        }
    }
}
