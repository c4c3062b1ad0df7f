/*
 * Each result is passed by reference to the process-wide replay, which records it or, during
 * playback, supplies the stored value.
 */
namespace LansaLix.ReplaySystem.IO
{
    /// <summary>
    /// File reads whose results go through the replay.
    /// </summary>
    public static class File
    {
        public static bool Exists(string path)
        {
            bool result = System.IO.File.Exists(path);
            ReplayHelper.Replay.RecPlayFileExists(ref result);
            return result;
        }

        public static byte[] ReadAllBytes(string path)
        {
            // During playback the disk is never read; the bytes start as null and come only from
            // the replay.
            byte[] bytes = ReplayHelper.Replay.IsPlaying() ? null : System.IO.File.ReadAllBytes(path);
            ReplayHelper.Replay.RecPlayFileReadAllBytes(ref bytes);
            return bytes;
        }
    }
}
