using VELTETOR.Enterprise.Net.AsyncTcp.Types;
using System;

namespace VELTETOR.Enterprise.Net.AsyncTcp.EventArguments
{
    /// <summary>
    /// Arguments of the LogMessage event of the asynchronous TCP client and server.
    /// </summary>
    public class LogMessageArgs : EventArgs
    {
        /// <summary>
        /// Severity of the entry.
        /// </summary>
        public LogType LogType { get; }

        /// <summary>
        /// The exception the entry reports; null for plain messages.
        /// </summary>
        public Exception? Exception { get; }

        /// <summary>
        /// The custom message, already formatted with its arguments; null when only an exception
        /// was given.
        /// </summary>
        public string? CustomMessage { get; }

        public LogMessageArgs(LogType logType, Exception? exception)
            : this(logType, exception, null)
        {
        }

        public LogMessageArgs(LogType logType, string? customMessage)
            : this(logType, null, customMessage)
        {
        }

        public LogMessageArgs(LogType logType, Exception? exception, string? customMessage)
        {
            LogType = logType;
            Exception = exception;
            CustomMessage = customMessage;
        }

        /// <summary>
        /// The custom message is formatted with its arguments when there are any.
        /// </summary>
        public LogMessageArgs(LogType logType, Exception? exception, string? customMessage, params object[] customMessageArgs)
            : this(logType, exception, customMessage != null && customMessageArgs != null && customMessageArgs.Length > 0 ? string.Format(customMessage, customMessageArgs) : customMessage)
        {
        }    }
}
