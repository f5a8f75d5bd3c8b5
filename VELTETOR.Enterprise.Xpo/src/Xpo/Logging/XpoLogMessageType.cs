using System;


namespace VELTETOR.Enterprise.Xpo.Logging
{
    /// <summary>
    /// Types of log messages.
    /// </summary>
    [Flags]
    public enum XpoLogMessageType
    {
        /// <summary>
        /// Database command.
        /// </summary>
        DbCommand = 0x20,

        /// <summary>
        /// Logging event.
        /// </summary>
        LoggingEvent = 0x01,

        /// <summary>
        /// Statement
        /// </summary>
        Statement = 0x02,

        /// <summary>
        /// Session event.
        /// </summary>
        SessionEvent = 0x04,

        /// <summary>
        /// Exception
        /// </summary>
        Exception = 0x08,

        /// <summary>
        /// Simple text.
        /// </summary>
        Text = 0x10
    }

}
