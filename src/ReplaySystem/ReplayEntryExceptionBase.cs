using System;
using System.IO;

namespace LansaLix.ReplaySystem
{
    /// <summary>
    /// An exception as the replay stores it: its message. Its type name is written before it, so
    /// playback builds an exception of that type when the type takes a message, else a plain
    /// Exception.
    /// </summary>
    public class ReplayEntryExceptionBase : IReplayEntry
    {
        private readonly Type exceptionType;

        public Exception Exception { get; private set; }

        private ReplayEntryExceptionBase(Type exceptionType, Exception exception)
        {
            this.exceptionType = exceptionType;
            Exception = exception;
        }

        public static ReplayEntryExceptionBase Create(Exception exception)
        {
            return new ReplayEntryExceptionBase(exception.GetType(), exception);
        }

        public static ReplayEntryExceptionBase Create(string assemblyQualifiedName)
        {
            Type type = Type.GetType(assemblyQualifiedName, false);
            return new ReplayEntryExceptionBase(type != null && typeof(Exception).IsAssignableFrom(type) ? type : typeof(Exception), null);
        }

        public void WriteToReplay(BinaryWriter writer)
        {
            writer.Write(Exception.Message);
        }

        public void ReadFromReplay(BinaryReader reader)
        {
            string message = reader.ReadString();
            try {
                Exception = (Exception)Activator.CreateInstance(exceptionType, message);
            } catch (MissingMethodException) {
                Exception = new Exception(message);
            }
        }
    }
}
