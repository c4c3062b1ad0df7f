// Stand-in for the game's HTTP request interface (the backend is not here): what the client reads from the backend's replies.
using System;

namespace LansaLix
{
    public partial interface IHttpRequest
    {
        /// <summary>
        /// When a new daily challenge is available, as the backend last said; MaxValue when none
        /// is pending.
        /// </summary>
        DateTime GetNewDailyChallengeAvailableDateTimeUtc();

        void ResetNewDailyChallengeAvailableDateTimeUtc();
    }

    /// <summary>
    /// Requests to the backend stand-in; it announces no daily challenge.
    /// </summary>
    public sealed partial class BackendHttpRequest : IHttpRequest
    {
        private DateTime newDailyChallengeAvailableDateTimeUtc = DateTime.MaxValue;

        public DateTime GetNewDailyChallengeAvailableDateTimeUtc() => newDailyChallengeAvailableDateTimeUtc;

        public void ResetNewDailyChallengeAvailableDateTimeUtc() => newDailyChallengeAvailableDateTimeUtc = DateTime.MaxValue;
    }
}
