/*
 * Builds log sinks and adds them to the builder passed to the constructor. Each public method
 * creates one console, debug or file sink from its arguments and hands it to that builder through
 * AddLogSink.
 */
using Microsoft.Extensions.Logging;
using System;

namespace VELTETOR.Utils.Logging
{
    using Enterprise.Utils.Console;
    using Enterprise.Utils.Diagnostics;
    using Enterprise.Utils.File;
    public class LoggerTargets
    {
        public IElrivioLoggingBuilder Builder { get; }

        /// <summary>
        /// Every sink created through this object goes to this one builder.
        /// </summary>
        public LoggerTargets(IElrivioLoggingBuilder builder)
        {
            Builder = builder;
        }

        /// <summary>
        /// Each call creates a new sink, with the given level as its argument.
        /// </summary>
        public void Console(LogLevel level)
        {
            Builder.AddLogSink(new ConsoleLogSink(level));
        }

        public void Debug(LogLevel level)
        {
            Builder.AddLogSink(new DebugLogSink(level));
        }

        public void File(LogLevel logLevel, string path, int maxRollingFiles, long maxFileSizeInBytes, bool isSourceForExceptionReporter = false, bool exclusiveLock = true)
        {
            // Rolling count, size limit and locking are passed through to FileLoggerOptions
            // without checks here.
            FileLoggerOptions fileOptions = new(logLevel, path, maxRollingFiles, maxFileSizeInBytes, isSourceForExceptionReporter, exclusiveLock);
            Builder.AddLogSink(new FileLogSink(fileOptions));
        }
    }
}
