/*
 * Wraps Unity's PlayerPrefs: each read takes the live stored value and hands it by ref to the
 * replay, which may replace it. Writes are skipped during playback, so a replay never changes the
 * saved preferences.
 */
namespace LansaLix.ReplaySystem.UnityPlayerPrefs
{
    /// <summary>
    /// Unity's PlayerPrefs, with the values read going through the replay.
    /// </summary>
    public static class PlayerPrefs
    {
        public static bool HasKey(string key)
        {
            bool result = UnityEngine.PlayerPrefs.HasKey(key);
            ReplayHelper.Replay.RecPlayPlayerPrefsHasKey(ref result);
            return result;
        }

        public static int GetInt(string key)
        {
            // For a missing key Unity's GetInt gives 0, and that 0 is what goes through the
            // replay.
            int result = UnityEngine.PlayerPrefs.GetInt(key);
            ReplayHelper.Replay.RecPlayPlayerPrefsGetInt(ref result);
            return result;
        }

        public static void SetInt(string key, int value)
        {
            if (!ReplayHelper.Replay.IsPlaying())
            {
                UnityEngine.PlayerPrefs.SetInt(key, value);
            }
        }
    }
}
