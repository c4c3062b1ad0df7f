namespace LansaLix.ReplaySystem.UnityTime
{
    /// <summary>
    /// UnityEngine.Time's clock read through the replay: a recording stores each reading that
    /// changed and a playback returns the stored one in its place.
    /// </summary>
    public static class Time
    {
        private static float deltaTimePrev;
        private static float timePrev;

        public static float deltaTime
        {
            get
            {
                float result = UnityEngine.Time.deltaTime;
                ReplayHelper.Replay.RecPlayUnityDeltaTime(ref result, ref deltaTimePrev);
                return result;
            }
        }

        public static float time
        {
            get
            {
                float result = UnityEngine.Time.time;
                ReplayHelper.Replay.RecPlayUnityTime(ref result, ref timePrev);
                return result;
            }
        }

        public static float realtimeSinceStartup
        {
            get
            {
                float result = UnityEngine.Time.realtimeSinceStartup;
                ReplayHelper.Replay.RecPlayUnityRealtimeSinceStartup(ref result);
                return result;
            }
        }
    }
}
