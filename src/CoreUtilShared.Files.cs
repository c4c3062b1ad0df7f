using System;
using System.IO;
using System.Linq;

namespace LansaLix
{
    public static partial class CoreUtilShared
    {
        /// <summary>
        /// The name with each character a file name cannot hold replaced by '_'.
        /// </summary>
        public static string MakeFileNameValid(string name)
        {
            char[] invalid = Path.GetInvalidFileNameChars();
            return new string(name.Select(c => Array.IndexOf(invalid, c) >= 0 ? '_' : c).ToArray());
        }

        /// <summary>
        /// Deletes the oldest files matching the pattern until at most maxNumFiles are left.
        /// </summary>
        public static void DeleteExcessFilesInDir(string dir, string searchPattern, int maxNumFiles)
        {
            FileInfo[] files = new DirectoryInfo(dir).GetFiles(searchPattern)
                .OrderByDescending(file => file.LastWriteTimeUtc)
                .ThenByDescending(file => file.Name, StringComparer.Ordinal)
                .ToArray();
            foreach (FileInfo file in files.Skip(Math.Max(maxNumFiles, 0)))
            {
                file.Delete();
            }
        }
    }
}
