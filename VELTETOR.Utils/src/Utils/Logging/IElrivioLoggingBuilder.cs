using System.Collections.Generic;

namespace VELTETOR.Utils.Logging
{
    /// <summary>
    /// Configures the ELRIVIO logger: sinks added directly or through <see cref="WriteTo"/>, and the
    /// sink factories and modules that <c>LoadFromAppSettings</c> looks up by their configuration keys.
    /// </summary>
    public interface IElrivioLoggingBuilder
    {
        IReadOnlyDictionary<string, ElrivioLogSinkFactory> SinkFactories { get; }

        IReadOnlyDictionary<string, ElrivioLoggingModule> Modules { get; }

        LoggerTargets WriteTo { get; }

        void AddLogSink(ILogSink logSink);

        void RegisterSinkFactory<T>() where T : ElrivioLogSinkFactory, new();

        void RegisterModule<T>() where T : ElrivioLoggingModule, new();
    }
}
