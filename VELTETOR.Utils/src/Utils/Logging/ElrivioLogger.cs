using VELTETOR.Utils.Configuration;
using Microsoft.Extensions.Logging;
using System;
using System.Linq;
using System.Net;

namespace VELTETOR.Utils.Logging
{
    public class ElrivioLogger : ILogger
    {
        /// <summary>
        /// Identifier of log sections using log events.
        /// </summary>
        private const int LogSectionEventId = -1000;
        /// <summary>
        /// ELRIVIO Logger configuration key [ElrivioLogger].
        /// </summary>
        public const string CONFIG_KEY = $"{nameof(ElrivioLogger)}";
        /// <summary>
        /// ELRIVIO Logger sinks configuration key [ElrivioLogger:Sinks].
        /// </summary>
        public const string CONFIG_SINKS_KEY = "Sinks";
        /// <summary>
        /// ELRIVIO Logger modules configuration key [ElrivioLogger:Modules].
        /// </summary>
        public const string CONFIG_MODULES_KEY = "Modules";
        private const string DEFAULT_CATEGORY = "default";

        /// <summary>
        /// Holds the value of the IP address of the machine for performance purposes.
        /// </summary>
        private static string? ipAddress;

        public ElrivioLoggerOptions Options { get; }
        public string Category { get; }
        public bool IsMicrosoftCategory { get; }

        internal ElrivioLogger(string category, ElrivioLoggerOptions options)
        {
            Category = category;
            Options = options;
            // A null category is treated as non-Microsoft.
            IsMicrosoftCategory = category?.StartsWith("Microsoft", StringComparison.OrdinalIgnoreCase) ?? false;
        }

        private static bool IsLoggingEnabled(LogLevel minimalLogLevel, LogLevel currentLogLevel)
        {
            // LogLevel.None is never logged, even when the minimum is None; for example, Warning
            // is logged only when the minimum is Trace through Warning.
            return currentLogLevel < LogLevel.None && currentLogLevel >= minimalLogLevel;
        }

        public static bool IsLoggingEnabled(LogLevel logLevel)
        {
            // Checks the current global factory's options, not those of any particular logger
            // instance.
            return ElrivioLoggerFactory.Instance.Options.IsEnabled && IsLoggingEnabled(ElrivioLoggerFactory.Instance.Options.MinimalLogLevel, logLevel);
        }

        public static ILogger Get<T>()
        {
            return ElrivioLoggerFactory.Instance.CreateLogger(typeof(T).FullName ?? DEFAULT_CATEGORY);
        }

        public static ILogger Get(Type type)
        {
            return ElrivioLoggerFactory.Instance.CreateLogger(type.FullName ?? DEFAULT_CATEGORY);
        }

        public static ILogger Get(object obj)
        {
            return ElrivioLoggerFactory.Instance.CreateLogger(obj.GetType().FullName ?? DEFAULT_CATEGORY);
        }

        public bool IsEnabled(LogLevel logLevel)
        {
            if (!Options.IsEnabled)
            {
                return false;
            }
            // Microsoft log are Information which might be too verbose,
            // so this trick allows to see Microsoft logs as debug level:
            if (IsMicrosoftCategory && logLevel == LogLevel.Information)
            {
                logLevel = LogLevel.Debug;
            }
            return IsEnabledCore(logLevel);
        }

        private bool IsEnabledCore(LogLevel logLevel)
        {
            return Options.IsEnabled && IsLoggingEnabled(Options.MinimalLogLevel, logLevel);
        }

        void ILogger.Log<TState>(LogLevel logLevel, EventId eventId, TState state, Exception exception, Func<TState, Exception, string> formatter)
        {
            // Microsoft log are Information which might be too verbose,
            // so this trick allows to see Microsoft logs as debug level:
            if (IsMicrosoftCategory && logLevel == LogLevel.Information)
            {
                logLevel = LogLevel.Debug;
            }
            if (IsEnabledCore(logLevel))
            {
                // The formatter runs only after the level check, so disabled levels pay no
                // formatting cost.
                string message = formatter(state, exception);
                if (exception != null)
                {
                    // "[null]" is the text produced for a null state; in that case only the
                    // exception is shown.
                    if (string.IsNullOrWhiteSpace(message) || message == "[null]")
                    {
                        message = exception.ToFullString();
                    }
                    else
                    {
                        message = $"{message}{Environment.NewLine}{Environment.NewLine}{exception.ToFullString()}";
                    }
                }
                // An event id of -1000 marks a section, and its name becomes the section; see
                // CreateLogSection.
                string? section = eventId.Id == LogSectionEventId ? eventId.Name : null;
                IElrivioLog log = new ElrivioLog(Environment.MachineName, Options.ApplicationName, Category, section, GetIpAddress(), message, logLevel, eventId, DateTimeOffset.Now);
                foreach (ILogSink sink in Options.Sinks)
                {
                    // The global minimum is the lowest sink level, so each sink still filters by
                    // its own level here.
                    if (IsLoggingEnabled(sink.Level, logLevel))
                    {
                        sink.Flush(log);
                    }
                }
            }
        }

        // Scopes are not supported:
        IDisposable ILogger.BeginScope<TState>(TState state)
        {
            // Callers that dispose the returned scope must tolerate null.
            return null!;
        }

        public static EventId CreateLogSection(string name)
        {
            return new EventId(LogSectionEventId, name);
        }

        public static string? GetIpAddress()
        {
            //
            // Check if IP address is already defined:
            //
            if (ipAddress != null)
            {
                return ipAddress;
            }
            try
            {
                //
                // Determine IP address of the current computer:
                //
                ipAddress = Dns.GetHostEntry(Dns.GetHostName())?
                    .AddressList.FirstOrDefault(address => address.AddressFamily == System.Net.Sockets.AddressFamily.InterNetwork)?
                    .ToString()?.TrimToNull();
            }
            catch
            {
                //
                // IP address is not available.
                //
            }
            finally
            {
                // An empty string is cached on failure, so the lookup is attempted only once per
                // process.
                if (ipAddress == null)
                {
                    ipAddress = string.Empty;
                }
            }
            return ipAddress;
        }

        /// <summary>
        /// Create dummy version of <see cref="ElrivioLogger"/> which do nothing.
        /// </summary>
        public static ElrivioLogger CreateDummyLogger()
        {
            // Default options have IsEnabled false, so this logger drops every entry.
            return new ElrivioLogger("Dummy logger (No sink is registered in the ElrivioLogger)", new ElrivioLoggerOptions());
        }
    }
}
