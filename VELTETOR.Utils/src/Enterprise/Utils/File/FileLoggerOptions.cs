using Microsoft.Extensions.Logging;

namespace VELTETOR.Enterprise.Utils.File
{
    /// <summary>
    /// Container for various options used for file logging.
    /// </summary>
    public class FileLoggerOptions
    {
        /// <summary>
        /// Minimum level that option list represents
        /// </summary>
        public LogLevel LogLevel { get; set; }
                
        /// <summary>
        /// The full path of the log file
        /// </summary>
        public string Path { get; }

        /// <summary>
        /// The maximum size of a file
        /// </summary>
        public long MaxFileSizeInBytes { get; }

        /// <summary>
        /// The maximum number of version to use
        /// </summary>
        public int MaxRollingFiles { get; }

        /// <summary>
        /// Indicates whether this logger should be the source for an VELTETOR.Enterprise.Utils.ExceptionReporter.ExceptionReporter based on the settings in this logger
        /// </summary>
        public bool IsSourceForExceptionReporter { get; }
        /// <summary>
        /// If true input log file(s) will have exclussive lock i.e., only this application will be allowed to write input log files. Other processes will be blocked if needed.
        /// </summary>
        public bool ExclusiveLock { get;  }

        /// <summary>
        /// Nothing is checked here. An empty path fails in FileLogger. A MaxRollingFiles of zero or
        /// less means the file is only emptied on roll-over. MaxFileSizeInBytes is the size a file
        /// must exceed before it rolls. ExclusiveLock defaults to true, and FileLogSink then uses
        /// ExclusiveFileLogger.
        /// </summary>
        public FileLoggerOptions(LogLevel logLevel, string path, int maxRollingFiles, long maxFileSizeInBytes, bool isSourceForExceptionReporter = false, bool exclusiveLock = true)
        {
            LogLevel = logLevel;
            Path = path;
            MaxRollingFiles = maxRollingFiles;
            MaxFileSizeInBytes = maxFileSizeInBytes;
            IsSourceForExceptionReporter = isSourceForExceptionReporter;
            ExclusiveLock = exclusiveLock;
        }
    }
}
