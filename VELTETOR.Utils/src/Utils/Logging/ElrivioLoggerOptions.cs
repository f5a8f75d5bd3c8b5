using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;

namespace VELTETOR.Utils.Logging
{
    public class ElrivioLoggerOptions
    {
        /// <summary>
        /// Gets the minimal log level which is supported by the ELRIVIO Logger instance.
        /// Log entries which has lower level then this value are ignored.
        /// </summary>
        /// <value>
        /// Default value is <see cref="LogLevel.None" />.
        /// </value>
        public LogLevel MinimalLogLevel { get; }
        /// <summary>
        /// Gets the collection of registered <see cref="ILogSink"/> by <see cref="ElrivioLogger"/>.
        /// </summary>
        public IReadOnlyCollection<ILogSink> Sinks { get; }
        /// <summary>
        /// Gets the collection of file sinks file paths which are used as a source for the ExceptionReporter.
        /// </summary>
        public IReadOnlyCollection<string> ExceptionReporterFileSinkPaths { get; }
        public string ApplicationName { get; }
        /// <summary>
        /// Gets a value indicating whether the ELRIVIO Logger is configured and usable.
        /// </summary>
        internal bool IsEnabled { get; }

        /// <summary>
        /// The default options are disabled with no sinks; the dummy logger uses them.
        /// </summary>
        public ElrivioLoggerOptions()
        {
            MinimalLogLevel = LogLevel.None;
            IsEnabled = false;
            ApplicationName = "unknown";
            ExceptionReporterFileSinkPaths = Array.Empty<string>();
            Sinks = Array.Empty<ILogSink>();
        }

        public ElrivioLoggerOptions(LogLevel minimalLogLevel, IReadOnlyCollection<ILogSink> sinks, IReadOnlyCollection<string> fileSinkPaths, string applicationName)
        {
            MinimalLogLevel = minimalLogLevel;
            Sinks = sinks;
            ExceptionReporterFileSinkPaths = fileSinkPaths;
            ApplicationName = applicationName;
            // Logging is enabled only when at least one sink exists and the minimum level is below
            // None.
            IsEnabled = minimalLogLevel != LogLevel.None && sinks != null && sinks.Count > 0;
        }
    }
}
