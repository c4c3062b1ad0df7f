// Stand-in for UnityEngine.Application (the engine is not rebuilt): never the Editor; batch mode when started with -batchmode, as Unity does; the persistent-data folder is set by the host (by default a folder in the user's local application data).
using System;

namespace UnityEngine
{
    public static partial class Application
    {
        public static bool isEditor => false;

        public static bool isBatchMode => Array.IndexOf(Environment.GetCommandLineArgs(), "-batchmode") >= 0;

        public static string persistentDataPath { get; set; } = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "LansaLix", "Ares");
    }
}
