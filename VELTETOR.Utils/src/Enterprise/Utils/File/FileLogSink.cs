/*
 * Turns each log entry into one text line and hands it to a FileLogger, which does the writing and
 * the size-based rollover. The constructor picks ExclusiveFileLogger or SharedFileLogger from the
 * options' ExclusiveLock flag and copies the level and the exception-reporter flag. A static
 * IsEnabled switch lets every instance drop entries at once, and Dispose releases the underlying
 * logger.
 */
using System.ComponentModel;
using System.Text;
using Microsoft.Extensions.Logging;
using VELTETOR.Utils;
using VELTETOR.Utils.Logging;

namespace VELTETOR.Enterprise.Utils.File
{
    /// <summary>
    /// Receives log entries and stores them in a file
    /// </summary>
    public class FileLogSink : ILogSink, IDisposable
    {
        /// <summary>
        /// Process-wide switch read by every instance's Flush; the attribute hides it from editor
        /// completion.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        #region Statics
        public static bool IsEnabled { get; set; } = true;

        #endregion
        #region ILogProvider implementation

        /// <summary>
        /// Level setting
        /// </summary>
        public LogLevel Level {get; }
        
        #endregion

        #region Fields

        /// <summary>
        /// The logger implementation. Performs the actual write-calls to the input log
        /// </summary>
        private FileLogger FileLogger { get; }
            
        /// <summary>
        /// Indicates whether the <see cref="ILogSink"/> should be the source for an exception reporter based on a logger's settings
        /// </summary>
        public bool IsSourceForExceptionReporter { get; }

        #endregion

        #region Properties

        /// <summary>
        /// Current live-file info of the underlying logger: version 0 at the file's full path.
        /// </summary>
        public FileInfoWithVersion FileInfo => FileLogger.File;

        #endregion


        #region Construction

        public FileLogSink(FileLoggerOptions options)
        {
            ElrivioArgumentException.ThrowIfNull(options, nameof(options));
            IsSourceForExceptionReporter = options.IsSourceForExceptionReporter;
            Level = options.LogLevel;
            // True selects the logger that keeps one writer open between lines; false selects the
            // one that reopens the file under a named mutex for each line.
            if (options.ExclusiveLock)
                FileLogger = new ExclusiveFileLogger(options);
            else
                FileLogger = new SharedFileLogger(options);
        }
        #endregion

        #region ILogProvider implementation
        public void Flush(IElrivioLog log)
        {
            if (!IsEnabled)
                return;
            
            var buffer = new StringBuilder();

            // Produces lines shaped like '[Info] dd.MM.yyyy HH:mm:ss.fff (+hh:mm) LoggerName |
            // Message: text'; a null message appends nothing after the label.
            buffer.Append(FormatLevel(log.Level));
            buffer.Append(' ');
            FillDateTime(buffer, log.DateOccurred);
            buffer.Append(' ');
            buffer.Append(log.LoggerName);
            buffer.Append(" | Message: ");
            buffer.Append(log.Message?.TrimEnd(Environment.NewLine));

            var flushMessage = buffer.ToString();

            FileLogger.WriteLine(flushMessage);
        }

        #region Private methods
        
        private string FormatLevel(LogLevel level)
        {
            // LogLevel.None and any undefined value throw, so such entries must not reach Flush.
            return level switch
            {
                LogLevel.Trace => "[Trace]",
                LogLevel.Debug =>"[Debug]",
                LogLevel.Information =>"[Info]",
                LogLevel.Warning =>"[Warning]",
                LogLevel.Error =>"[Error]",
                LogLevel.Critical =>"[Critical]",
                _ => throw ElrivioNotSupportedException.Create(level)
            };
        }
        
        /// <summary>
        /// Appends a representation of the date and time to the input buffer
        /// </summary>
        private void FillDateTime(StringBuilder builder, DateTimeOffset date)
        {
            builder.Append(date.Day.ToString("00"));
            builder.Append('.');
            builder.Append(date.Month.ToString("00"));
            builder.Append('.');
            builder.Append(date.Year.ToString("0000"));
            builder.Append(' ');
            builder.Append(date.Hour.ToString("00"));
            builder.Append(':');
            builder.Append(date.Minute.ToString("00"));
            builder.Append(':');
            builder.Append(date.Second.ToString("00"));
            builder.Append('.');
            builder.Append(date.Millisecond.ToString("000"));
            builder.Append(' ');
            builder.Append('(');
            // For a −05:30 offset both Hours (−5) and Minutes (−30) are negative, so the sign is
            // written once here and Math.Abs makes the rest read '(-05:30)'.
            if (date.Offset < TimeSpan.Zero)
                builder.Append('-');
            else
                builder.Append('+');
            builder.Append(Math.Abs(date.Offset.Hours).ToString("00"));
            builder.Append(':');
            builder.Append(Math.Abs(date.Offset.Minutes).ToString("00"));
            builder.Append(')');
        }

        #endregion

        #endregion

        #region IDisposable implementation

        public void Dispose()
        {
            // Skips a logger that is already disposed, so calling Dispose twice does not dispose
            // the FileLogger again.
            if (FileLogger != null && !FileLogger.IsDisposed)
                FileLogger.Dispose();

            GC.SuppressFinalize(this);
        }
        #endregion
    }
}
