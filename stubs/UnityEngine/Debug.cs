// Stand-in for UnityEngine.Debug (the engine is not rebuilt): Break does nothing outside the Editor; an exception is written to the console.
namespace UnityEngine
{
    public static partial class Debug
    {
        public static void Break()
        {
        }

        public static void LogException(System.Exception exception) => System.Console.WriteLine(exception);
    }
}
