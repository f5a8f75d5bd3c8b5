using Microsoft.Extensions.Logging;
using System;

namespace VELTETOR.Utils.Logging
{
    /// <summary>
    /// The ELRIVIO logger of the category <typeparamref name="T"/>, resolved by the DI container for <see cref="ILogger{T}"/>.
    /// </summary>
    public class ElrivioLogger<T> : ILogger<T>
    {
        private readonly ILogger logger = ElrivioLogger.Get<T>();

        public IDisposable? BeginScope<TState>(TState state) where TState : notnull => logger.BeginScope(state);

        public bool IsEnabled(LogLevel logLevel) => logger.IsEnabled(logLevel);

        public void Log<TState>(LogLevel logLevel, EventId eventId, TState state, Exception? exception, Func<TState, Exception?, string> formatter)
            => logger.Log(logLevel, eventId, state, exception, formatter);
    }
}
