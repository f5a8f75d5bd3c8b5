using Microsoft.Extensions.Logging;

namespace VELTETOR.Utils.Logging
{
    /// <summary>
    /// A target of the ELRIVIO logger (console, file, database...). <see cref="ElrivioLogger"/> hands
    /// every entry at or above <see cref="Level"/> to <see cref="Flush(IElrivioLog)"/>.
    /// </summary>
    public interface ILogSink
    {
        /// <summary>
        /// Gets the minimal level of the entries this sink writes.
        /// </summary>
        LogLevel Level { get; }

        /// <summary>
        /// Writes one log entry.
        /// </summary>
        void Flush(IElrivioLog log);
    }
}
