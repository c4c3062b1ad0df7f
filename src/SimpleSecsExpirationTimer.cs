using LansaLix.ReplaySystem;

namespace LansaLix
{
    /// <summary>
    /// A timer in whole seconds: restarted for a number of seconds, it is expired once they have
    /// passed, until it is cleared or restarted. A cleared timer is not running and never expires.
    /// Its readings go through the replay under the two entry types it is given. On the unix clock
    /// its stop time is a unix time in seconds; otherwise it counts seconds since the program
    /// started.
    /// </summary>
    public sealed class SimpleSecsExpirationTimer
    {
        private static readonly System.Diagnostics.Stopwatch sinceStartup = System.Diagnostics.Stopwatch.StartNew();

        private readonly bool useUnixTime;
        private readonly ReplayEntryType recPlayIsExpiredCommandType;
        private readonly ReplayEntryType recPlayStopTimeCommandType;
        private bool isRunning;
        private long stopTimeSecs;
        private bool isExpiredPrev;
        private long stopTimeSecsPrev;

        public SimpleSecsExpirationTimer(bool useUnixTime = false, ReplayEntryType recPlayIsExpiredCommandType = default, ReplayEntryType recPlayStopTimeCommandType = default)
        {
            this.useUnixTime = useUnixTime;
            this.recPlayIsExpiredCommandType = recPlayIsExpiredCommandType;
            this.recPlayStopTimeCommandType = recPlayStopTimeCommandType;
        }

        private long NowSecs()
        {
            return useUnixTime ? ReplaySystem.SystemTime.DateTimeOffset.UtcNow.ToUnixTimeSeconds() : (long)sinceStartup.Elapsed.TotalSeconds;
        }

        public void Restart(int seconds)
        {
            isRunning = true;
            stopTimeSecs = NowSecs() + seconds;
        }

        public void SetExpired()
        {
            Restart(0);
        }

        public void Clear()
        {
            isRunning = false;
        }

        public bool IsRunning()
        {
            return isRunning;
        }

        public bool IsExpired()
        {
            bool isExpired = isRunning && NowSecs() >= stopTimeSecs;
            ReplayHelper.Replay.RecPlaySimpleSecsExpirationTimerExpired(recPlayIsExpiredCommandType, ref isExpired, ref isExpiredPrev);
            return isExpired;
        }

        public long GetStopTimeInSecs()
        {
            long stopTime = stopTimeSecs;
            ReplayHelper.Replay.RecPlaySimpleSecsExpirationTimerStopTime(recPlayStopTimeCommandType, ref stopTime, ref stopTimeSecsPrev);
            return stopTime;
        }
    }
}
