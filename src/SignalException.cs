/*
 * Exception that carries a SignalExceptionType category, set by the two-argument constructor.
 */
using System;

namespace LansaLix
{
    public class SignalException : Exception
    {
        public SignalExceptionType type { get; set; }

        /// <summary>
        /// Here type keeps its default value.
        /// </summary>
        public SignalException() { }

        public SignalException(string message, SignalExceptionType exceptionType) : base(message)
        {
            type = exceptionType;
        }
    }
}
