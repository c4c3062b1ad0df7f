// Stand-in for UnityEngine.Application (the engine is not rebuilt): never the Editor; batch mode when started with -batchmode, as Unity does.
using System;

namespace UnityEngine
{
    public static class Application
    {
        public static bool isEditor => false;

        public static bool isBatchMode => Array.IndexOf(Environment.GetCommandLineArgs(), "-batchmode") >= 0;
    }
}
