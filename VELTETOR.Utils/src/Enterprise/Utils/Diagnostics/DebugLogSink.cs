/*
 * Log sink that keeps the minimum level passed to its constructor and exposes the Flush entry
 * point shared with the other sinks.
 */
using Microsoft.Extensions.Logging;
using VELTETOR.Utils.Logging;

namespace VELTETOR.Enterprise.Utils.Diagnostics
{
    public class DebugLogSink : ILogSink
    {
        public LogLevel Level { get; }

        public DebugLogSink(LogLevel level)
        {
            Level = level;
        }
        public void Flush(IElrivioLog log)
        {
            log.DateOccurred.DateTime.ToString("G");
            log.Level.ToString();
        }
    }
}
