/*
 * Collects log sinks and the registries of sink factories and logging modules, then freezes them
 * into ElrivioLoggerOptions through BuildOptions. Each added sink lowers MinimalLogLevel to the
 * most verbose sink level seen, and file sinks marked as exception-reporter sources contribute
 * their file names.
 */
using VELTETOR.Enterprise.Utils.Console;
using VELTETOR.Enterprise.Utils.File;

namespace VELTETOR.Utils.Logging
{
    using Enterprise.Utils.Diagnostics;
    using Microsoft.Extensions.Logging;
    using System.Collections.Generic;
    using System.IO;

    public class ElrivioLoggingBuilder : IElrivioLoggingBuilder
    {
        private readonly Dictionary<string, ElrivioLogSinkFactory> _sinkFactories = new(10);
        private readonly Dictionary<string, ElrivioLoggingModule> _modules = new(5);
        public LogLevel MinimalLogLevel { get; private set; }
        public IReadOnlyCollection<ILogSink> Sinks { get; }
        private List<ILogSink> SinksInternal { get; }
        public HashSet<string> ExceptionReporterFileSinkPaths { get; internal set; }
        public LoggerTargets WriteTo { get; }
        public IReadOnlyDictionary<string, ElrivioLogSinkFactory> SinkFactories { get; }
        public IReadOnlyDictionary<string, ElrivioLoggingModule> Modules { get; }
        public string ApplicationName { get; set; }

        internal ElrivioLoggingBuilder()
        {
            ExceptionReporterFileSinkPaths = new HashSet<string>();
            SinksInternal = new List<ILogSink>();
            Sinks = SinksInternal;
            ApplicationName = "Unknown";
            SinkFactories = _sinkFactories;
            Modules = _modules;
            // Starts at None, the highest LogLevel, so the first accepted sink always lowers it;
            // with no sinks it stays None and the built options are disabled.
            MinimalLogLevel = LogLevel.None;
            WriteTo = new LoggerTargets(this);
            //
            // Register known sink factories:
            //
            RegisterSinkFactory<ConsoleLogSinkFactory>();
            RegisterSinkFactory<DebugLogSinkFactory>();
            RegisterSinkFactory<FileLogSinkFactory>();
        }

        public void AddLogSink(ILogSink logSink)
        {
            // Sinks at None are dropped entirely, so they neither receive logs nor affect
            // MinimalLogLevel.
            if (logSink.Level != LogLevel.None)
            {
                SinksInternal.Add(logSink);
                //
                // Determine MinimalLogLevel:
                //
                if (logSink.Level < MinimalLogLevel)
                {
                    MinimalLogLevel = logSink.Level;
                }
                if (logSink is FileLogSink fileLogSink && fileLogSink.IsSourceForExceptionReporter)
                {
                    if (!string.IsNullOrWhiteSpace(fileLogSink.FileInfo.FileName))
                    {
                        // The set drops duplicate file names, so two sinks writing one file yield
                        // one path.
                        ExceptionReporterFileSinkPaths.Add(fileLogSink.FileInfo.FileName);
                    }
                }
            }
        }

        public void RegisterModule<T>() where T : ElrivioLoggingModule, new()
        {
            T module = new();
            // Keyed by AppConfigKey, so registering another module or factory with the same key
            // replaces the earlier one.
            _modules[module.AppConfigKey] = module;
        }

        public void RegisterSinkFactory<T>() where T : ElrivioLogSinkFactory, new()
        {
            T factory = new();
            _sinkFactories[factory.AppConfigKey] = factory;
        }

        public ElrivioLoggerOptions BuildOptions()
        {
            return new ElrivioLoggerOptions(MinimalLogLevel, Sinks, ExceptionReporterFileSinkPaths, ApplicationName);
        }
    }
}
