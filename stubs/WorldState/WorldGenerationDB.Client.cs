// Stand-in, until the world-state issue brings src/Ares/WorldGenerationDB.cs into the build, for the part of the world-generation DB the client reads (its names as that file has them): no run is generated here, so there is no stage, no daily challenge and no layer counted.
namespace LansaLix.Ares
{
    public partial class WorldGenerationDB : WorldGenerationDB.IReadonly
    {
        private string stageGuid = string.Empty;
        private bool isDailyChallenge;
        private int absoluteLayerCounter;

        public string GetStageGuid() => stageGuid;
        public bool GetIsDailyChallenge() => isDailyChallenge;
        public int GetAbsoluteLayerCounter() => absoluteLayerCounter;

        public partial interface IReadonly
        {
            string GetStageGuid();
            bool GetIsDailyChallenge();
            int GetAbsoluteLayerCounter();
        }
    }
}
