/*
 * Serializable suspension record for a player, holding status text, end time, duration, reason and
 * cheater and name-change-ban flags.
 */
using System;

namespace LansaLix.Ares.Networking
{
    [Serializable]
    public sealed class PlayerSuspension
    {
        public enum SuspensionStatus
        {
            None,
            Permanent,
            TimeScoped,
            DisconnectOnly
        }

        public bool suspensionChecked;
        public string suspension      = "";
        /// <summary>
        /// Stored as a string; the default is the text form of DateTime.MinValue, which
        /// suspensionEndDateTimeUtc parses back.
        /// </summary>
        public string suspensionEndUtc = DateTime.MinValue.ToString();

        public DateTime suspensionEndDateTimeUtc
        {
            get
            {
                // RoundtripKind keeps the Kind of a trailing Z or offset; null provider means
                // current culture parsing; empty or unparsable text yields DateTime.MinValue
                // instead of throwing.
                if (DateTime.TryParse(suspensionEndUtc, null, System.Globalization.DateTimeStyles.RoundtripKind, out var endsAtUtc))
                {
                    return endsAtUtc;
                }
                return DateTime.MinValue;
            }
        }

        public long durationSeconds;
        public string reason    = "";
        public bool   isCheater;

        public bool isNameChangeBanned;
    }
}
