using Microsoft.Extensions.Logging;
using System;

namespace VELTETOR.Utils.Logging
{
    /// <summary>
    /// One log entry of the ELRIVIO logger as the sinks read it.
    /// </summary>
    public interface IElrivioLog
    {
        DateTimeOffset DateOccurred { get; }
        string? HostName { get; }
        string? IpAddress { get; }
        string? ApplicationName { get; }
        string? LoggerName { get; }
        string? Section { get; }
        LogLevel Level { get; }
        string Message { get; }
    }
}
