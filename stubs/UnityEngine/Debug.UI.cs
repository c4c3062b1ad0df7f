// Stand-in for UnityEngine.Debug (the engine is not rebuilt): a warning is written to the console.
namespace UnityEngine
{
    public static partial class Debug
    {
        public static void LogWarning(object message) => System.Console.WriteLine(message);
    }
}
