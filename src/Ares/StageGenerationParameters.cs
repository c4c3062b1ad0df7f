namespace LansaLix.Ares
{
    /// <summary>
    /// What the server generates its stage from: the game parameters, or the defaults it names.
    /// </summary>
    public struct StageGenerationParameters
    {
        public string stageGuid;
        public int challengeRating;
        public int teamRank;
        public int seed;
        public int tier;
        public bool isRanked;
    }
}
