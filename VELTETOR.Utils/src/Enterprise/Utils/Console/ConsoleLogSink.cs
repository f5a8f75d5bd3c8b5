/*
 * Writes each log entry as one colored line to the console. Flush picks a foreground color by
 * level, writes a pipe-separated line with level, date, logger name and message, then restores the
 * previous color. A per-instance lock keeps the color switch, write and restore together when the
 * same sink is flushed concurrently.
 */
using Microsoft.Extensions.Logging;
using VELTETOR.Utils.Logging;

namespace VELTETOR.Enterprise.Utils.Console
{
    internal sealed class ConsoleLogSink : ILogSink
    {
        public const string DEFAULT_CONFIG_KEY = "ConsoleSink";
        
        public LogLevel Level { get; }
        
        /// <summary>
        /// Guards the whole change-color, write, restore sequence in Flush, because the console
        /// color is process-wide state.
        /// </summary>
        private readonly object _lock = new object();

        public ConsoleColor ColorInfo { get; set; } = ConsoleColor.DarkGreen;
        public ConsoleColor ColorError { get; set; } = ConsoleColor.Red;
        public ConsoleColor ColorWarning { get; set; } = ConsoleColor.DarkYellow;
        public ConsoleColor ColorDebug { get; set; } = ConsoleColor.Gray;
        public ConsoleColor ColorTrace { get; set; } = ConsoleColor.DarkGray;
        /// <summary>
        /// Without an argument the sink's level is Trace.
        /// </summary>
        public ConsoleLogSink() : this(LogLevel.Trace) { }

        public ConsoleLogSink(LogLevel level) { Level = level; }

        public void Flush(IElrivioLog log)
        {
            lock (_lock)
            {
                ConsoleColor consoleColor = System.Console.ForegroundColor;

                // Critical and None also compare above Error and take this color; among the
                // defined levels only Trace reaches the final else.
                if (log.Level >= LogLevel.Error)
                {
                    System.Console.ForegroundColor = ColorError;
                }
                else if (log.Level == LogLevel.Warning)
                {
                    System.Console.ForegroundColor = ColorWarning;
                }
                else if (log.Level == LogLevel.Information)
                {
                    System.Console.ForegroundColor = ColorInfo;
                }

                else if (log.Level == LogLevel.Debug)
                {
                    System.Console.ForegroundColor = ColorDebug;
                }

                else
                {
                    System.Console.ForegroundColor = ColorTrace;
                }

                string date = log.DateOccurred.DateTime.ToString("G");
                string levelName = log.Level.ToString();
                System.Console.WriteLine($"Console log sink | {levelName} | {date} | {log.LoggerName} | {log.Message}");
                // Restores the color read before the write so that later console output keeps it.
                System.Console.ForegroundColor = consoleColor;
            }
        }
    }
}
