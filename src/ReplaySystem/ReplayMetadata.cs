namespace LansaLix.ReplaySystem
{
    /// <summary>
    /// What a replay tells about itself: its header, the build that recorded it and how many
    /// simulations a client entered.
    /// </summary>
    public sealed class ReplayMetadata
    {
        public ReplayHeader Header = new ReplayHeader();
        public string BuildNumber = "";
        public string CommitHash = "";
        public string LogFileName = "";
        public int NumClientEnterWorlds;
        public bool IsFullReplayDisabledRightAway;

        /// <summary>
        /// The header is copied too, so the copy does not change with the replay's own header.
        /// </summary>
        public ReplayMetadata Copy()
        {
            var copy = (ReplayMetadata)MemberwiseClone();
            copy.Header = new ReplayHeader() { Version = Header.Version, AppType = Header.AppType };
            return copy;
        }
    }
}
