namespace LansaLix.ReplaySystem.IO
{
    /// <summary>
    /// Directory checks whose results go through the replay; during playback nothing is created.
    /// </summary>
    public static class Directory
    {
        public static bool Exists(string path)
        {
            bool result = System.IO.Directory.Exists(path);
            ReplayHelper.Replay.RecPlayDirectoryExists(ref result);
            return result;
        }

        public static void CreateDirectory(string path)
        {
            if (!ReplayHelper.Replay.IsPlaying())
            {
                System.IO.Directory.CreateDirectory(path);
            }
        }
    }
}
