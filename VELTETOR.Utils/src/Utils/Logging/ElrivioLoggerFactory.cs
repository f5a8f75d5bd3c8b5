/*
 * Holds one process-wide logger factory in a static field and swaps it when logging is configured.
 * CreateFactory runs the builder action, disposes the previous factory, and installs either a
 * dummy factory or a normal one: the dummy's single logger never reports itself enabled, and the
 * normal factory caches one logger per category over shared options. ElrivioLoggerFactory
 * instances hold no loggers themselves. CreateLogger and Dispose forward to whichever factory is
 * current at the time of the call, so disposing any wrapper disposes the shared factory.
 */
using VELTETOR.Utils.Configuration;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Concurrent;
using System.Linq;

namespace VELTETOR.Utils.Logging
{
    public interface IElrivioLoggerFactory : ILoggerFactory
    {
        ElrivioLoggerOptions Options { get; }
    }

    public class ElrivioLoggerFactory : ILoggerFactory
    {
        /// <summary>
        /// Starts as a dummy so loggers requested before CreateFactory runs are valid but write
        /// nothing.
        /// </summary>
        private static IElrivioLoggerFactory _instance = new ElrivioLoggerFactoryDummy();

        private bool _isDisposed;

        internal static IElrivioLoggerFactory Instance => _instance;

        public static ElrivioLoggerOptions Options => Instance.Options;

        public void AddProvider(ILoggerProvider provider)
        {
        }

        public ILogger CreateLogger(string categoryName)
        {
            return _instance!.CreateLogger(categoryName);
        }

        public void Dispose()
        {
            // Guarded so a second Dispose on the same wrapper does not dispose the shared factory
            // again.
            if (!_isDisposed)
            {
                Disposing();
                GC.SuppressFinalize(this);
                _isDisposed = true;
            }
        }

        protected virtual void Disposing()
        {
            _instance?.Dispose();
        }

        /// <summary>
        /// Creates new instance of <see cref="ILoggerFactory"/> using <paramref name="action"/> as a configuration source.
        /// </summary>
        /// <param name="action">Builder action that configures the logger.</param>
        /// <returns>New instance of <see cref="ILoggerFactory"/>.</returns>
        public static ILoggerFactory CreateFactory(Action<IElrivioLoggingBuilder> action)
        {
            ElrivioLoggingBuilder builder = new()
            {
                ApplicationName = AppConfigManager.GetApplicationName()
            };
            // ApplicationName is set before the action runs, so the action may override it; a null
            // action leaves the builder with no sinks and ends in the dummy factory.
            action?.Invoke(builder);
            // The old factory is disposed before the new one is installed, which for a normal
            // factory disposes its IDisposable sinks and empties its logger cache.
            _instance?.Dispose();
            ElrivioLoggerOptions options = builder.BuildOptions();
            if (options.Sinks == null || options.Sinks.Count == 0)
            {
                _instance = new ElrivioLoggerFactoryDummy();
            }
            else
            {
                _instance = new ElrivioLoggerFactoryNormal(options);
            }
            return _instance;
        }
    }

    internal sealed class ElrivioLoggerFactoryDummy : IElrivioLoggerFactory
    {
        private readonly ILogger _dummyLogger;

        public ElrivioLoggerOptions Options { get; }

        public ElrivioLoggerFactoryDummy()
        {
            var logger = ElrivioLogger.CreateDummyLogger();
            // These options are the parameterless defaults: disabled, MinimalLogLevel None and no
            // sinks.
            Options = logger.Options;
            _dummyLogger = logger;
        }

        public void AddProvider(ILoggerProvider provider)
        {
        }

        public ILogger CreateLogger(string categoryName)
        {
            return _dummyLogger;
        }

        public void Dispose()
        {
            //
            // No operations to dispose.
            //
        }
    }

    internal sealed class ElrivioLoggerFactoryNormal : IElrivioLoggerFactory
    {
        private readonly ConcurrentDictionary<string, ElrivioLogger> _loggers;

        public ElrivioLoggerOptions Options { get; }

        public ElrivioLoggerFactoryNormal(ElrivioLoggerOptions options)
        {
            // Categories are compared ignoring case, so "App.Service" and "app.service" share one
            // logger.
            _loggers = new(StringComparer.OrdinalIgnoreCase);
            Options = options;
        }

        public void AddProvider(ILoggerProvider provider)
        {
        }

        public ILogger CreateLogger(string categoryName)
        {
            // The fast path avoids allocating a new ElrivioLogger when the category already exists;
            // GetOrAdd may still build an unused one under a race.
            if (_loggers.TryGetValue(categoryName, out ElrivioLogger? logger))
            {
                return logger;
            }
            return _loggers.GetOrAdd(categoryName, new ElrivioLogger(categoryName, Options));
        }

        public void Dispose()
        {
            if (Options.Sinks != null)
            {
                foreach (var item in Options.Sinks.OfType<IDisposable>())
                {
                    item.Dispose();
                }
            }
            if (!_loggers.IsEmpty)
            {
                // https://learn.microsoft.com/en-us/dotnet/api/system.collections.concurrent.concurrentdictionary-2.foreach?view=net-5.0
                foreach (var item in _loggers.Values.OfType<IDisposable>())
                {
                    item.Dispose();
                }
            }
            // Clearing the cache means loggers requested after disposal are new instances rather
            // than the cached ones.
            _loggers.Clear();
        }

        public static void InitFactory(Action<ElrivioLoggerOptions> action)
        {
        }
    }
}
