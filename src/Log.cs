using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using LansaLix.Logging;

namespace LansaLix
{
    public enum LogGroups
    {
        Engine,
        Gameplay,
        Gameflow,
        GameData,
        Networking,
        Replay,
        Party,
        Save,
        AssetLoading,
        UI,
        ActionStack,
        Voting,
        Analytics,
        Tools,
        Animation,
    }

    /// <summary>
    /// The game's logger: every line goes to the console, tagged with its level and group.
    /// Warnings are also collected until FlushCollectedWarnings, unless the caller says not to.
    /// </summary>
    public static class Log
    {
        public static string LogPath { get; set; }

        private static readonly List<string> collectedWarnings = new List<string>();

        private static IMaliciousBytesHandler maliciousBytesHandler;

        public static void Info(LogGroups group, string message)
        {
            Write(LogType.Log, group, message);
        }

        public static void Warning(LogGroups group, string message, LogOptions options = LogOptions.None)
        {
            Write(LogType.Warning, group, message);
            if ((options & LogOptions.DontCollectWarning) == 0)
            {
                lock (collectedWarnings)
                    collectedWarnings.Add(message);
            }
        }

        public static void Error(LogGroups group, string message, LogOptions options = LogOptions.None,
            [CallerMemberName] string methodName = "", [CallerFilePath] string sourceFile = "", [CallerLineNumber] int lineNumber = 0)
        {
            Write(LogType.Error, group, $"{message} ({methodName} at {sourceFile}:{lineNumber})");
        }

        public static void Assert(LogGroups group, bool condition, string message = "", LogOptions options = LogOptions.None,
            [CallerMemberName] string methodName = "", [CallerFilePath] string sourceFile = "", [CallerLineNumber] int lineNumber = 0)
        {
            if (!condition)
                Write(LogType.Assert, group, $"Assert failed: {message} ({methodName} at {sourceFile}:{lineNumber})");
        }

        public static void AssertWarning(LogGroups group, bool condition, string message = "")
        {
            if (!condition)
                Warning(group, $"Assert failed: {message}");
        }

        /// <summary>
        /// Writes the warnings collected since the last flush as one summary and forgets them.
        /// </summary>
        public static void FlushCollectedWarnings()
        {
            lock (collectedWarnings)
            {
                if (collectedWarnings.Count > 0)
                    Write(LogType.Warning, LogGroups.Engine, $"{collectedWarnings.Count} warning(s) since the last flush");
                collectedWarnings.Clear();
            }
        }

        public static void NoOp()
        {
        }

        public static void SetMaliciousBytesHandler(IMaliciousBytesHandler handler)
        {
            maliciousBytesHandler = handler;
        }

        /// <summary>
        /// Logs bad bytes received from the network and reports them to the handler, which blames
        /// the sender. With no handler set there is no one to blame, which is an error too.
        /// </summary>
        public static void MaliciousBytesError(LogType type, string message)
        {
            Write(type, LogGroups.Networking, message);
            if (maliciousBytesHandler != null)
                maliciousBytesHandler.HandleMaliciousBytesError(message);
            else
                Error(LogGroups.Engine, "Log.MaliciousBytesError called without a client to blame");
        }

        private static void Write(LogType type, LogGroups group, string message)
        {
            string line = $"{DateTime.UtcNow:HH:mm:ss.fff} [{type}] [{group}] {message}";
            if (type == LogType.Log)
                Console.Out.WriteLine(line);
            else
                Console.Error.WriteLine(line);
        }
    }
}
