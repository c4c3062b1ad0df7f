/*
 * Takes the live UTC reading and passes it by ref to the replay, which may replace it, then
 * returns whatever value it holds afterwards.
 */
namespace LansaLix.ReplaySystem.SystemTime
{
    /// <summary>
    /// System.DateTimeOffset's clock read through the replay.
    /// </summary>
    public static class DateTimeOffset
    {
        public static System.DateTimeOffset UtcNow
        {
            get
            {
                System.DateTimeOffset value = System.DateTimeOffset.UtcNow;
                ReplayHelper.Replay.RecPlayDateTimeOffset(ref value);
                return value;
            }
        }
    }
}
