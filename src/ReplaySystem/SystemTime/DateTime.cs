namespace LansaLix.ReplaySystem.SystemTime
{
    /// <summary>
    /// System.DateTime's clock read through the replay: a recording stores each reading and a
    /// playback returns the stored one in its place.
    /// </summary>
    public static class DateTime
    {
        public static System.DateTime UtcNow => RecPlay(System.DateTime.UtcNow);

        public static System.DateTime Now => RecPlay(System.DateTime.Now);

        private static System.DateTime RecPlay(System.DateTime dateTime)
        {
            System.DateTime value = dateTime;
            ReplayHelper.Replay.RecPlayDateTime(ref value);
            // The replay keeps only the ticks, so the kind of the live reading is put back.
            return System.DateTime.SpecifyKind(value, dateTime.Kind);
        }
    }
}
