using UnityEngine;

namespace LansaLix
{
    /// <summary>
    /// A timer on the frame clock: started for a number of seconds, it is expired once that time
    /// has passed, until it is stopped or started again. A timer that is off never expires.
    /// </summary>
    public sealed class ExpirationTimer
    {
        private bool isOn;
        private float expirationTime;

        /// <summary>
        /// A timer created on runs for durationSecs from now.
        /// </summary>
        public ExpirationTimer(bool isOn, float durationSecs = -1f)
        {
            if (isOn)
            {
                StartTimer(durationSecs);
            }
        }

        public void StartTimer(float durationSecs)
        {
            isOn = true;
            expirationTime = Time.time + durationSecs;
        }

        public void StopTimer()
        {
            isOn = false;
        }

        public bool IsTimerOn()
        {
            return isOn;
        }

        public bool IsTimerExpired()
        {
            return isOn && Time.time >= expirationTime;
        }
    }
}
