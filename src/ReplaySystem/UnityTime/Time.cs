namespace LansaLix.ReplaySystem.UnityTime
{
    /// <summary>
    /// UnityEngine.Time's clock read through the replay: a recording stores each reading that
    /// changed and a playback returns the stored one in its place.
    /// </summary>
    public static class Time
    {
        private static float timePrev;
        private static float deltaTimePrev;

        public static float time
        {
            get
            {
                float value = UnityEngine.Time.time;
                ReplayHelper.Replay.RecPlayUnityTime(ref value, ref timePrev);
                return value;
            }
        }

        public static float deltaTime
        {
            get
            {
                float value = UnityEngine.Time.deltaTime;
                ReplayHelper.Replay.RecPlayUnityDeltaTime(ref value, ref deltaTimePrev);
                return value;
            }
        }
    }
}
