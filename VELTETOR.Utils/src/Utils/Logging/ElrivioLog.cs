using Microsoft.Extensions.Logging;
using System;

namespace VELTETOR.Utils.Logging
{
    /// <summary>
    /// Defines log object of ELRIVIO
    /// </summary>
    public class ElrivioLog : IElrivioLog
    {
        /// <summary>
        /// Gets or sets the creation date of log.
        /// </summary>
        public DateTimeOffset DateOccurred { get; set; }
        /// <summary>
        /// Gets or sets the host name.
        /// </summary>
        public string? HostName { get; set; }
        /// <summary>
        /// Gets or sets the IP address.
        /// </summary>
        public string? IpAddress { get; set; }
        /// <summary>
        /// Gets or sets the application name.
        /// </summary>
        public string? ApplicationName { get; set; }
        /// <summary>
        /// Gets or sets the logger name.
        /// </summary>
        public string? LoggerName { get; set; }
        /// <summary>
        /// Gets or sets the section name, if provided.
        /// </summary>
        public string? Section { get; set; }
        /// <summary>
        /// Gets or sets the event identificator.
        /// </summary>
        public EventId EventId { get; set; }
        /// <summary>
        /// Gets or sets the <see cref="LogLevel"/> level value.
        /// </summary>
        public LogLevel Level { get; set; }
        /// <summary>
        /// Gets or sets the message value.
        /// </summary>
        public string Message { get; set; }
        /// <summary>
        /// Initializes a new instance of the <see cref="ElrivioLog"/> class.
        /// </summary>
        /// <param name="hostName">The host name.</param>
        /// <param name="applicationName">The application name.</param>
        /// <param name="loggerName">The logger name.</param>
        /// <param name="section">The log section name, if applicable.</param>
        /// <param name="ipAddress">The IP address.</param>
        /// <param name="message">The message.</param>
        /// <param name="level">The <see cref="LogLevel"/> value.</param>
        /// <param name="eventId">The log event identificator value.</param>
        /// <param name="dateOccurred">The creation date.</param>
        public ElrivioLog(string? hostName, string? applicationName, string? loggerName, string? section, string? ipAddress, string message, LogLevel level, EventId eventId, DateTimeOffset dateOccurred)
        {
            HostName = hostName;
            ApplicationName = applicationName;
            LoggerName = loggerName;
            Section = section;
            IpAddress = ipAddress;
            Message = message;
            Level = level;
            EventId = eventId;
            DateOccurred = dateOccurred;
        }
    }
}
