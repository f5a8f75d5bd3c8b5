using Microsoft.Extensions.Logging;
using VELTETOR.Utils.Logging;

namespace VELTETOR.Enterprise.General.Trace;

/// <summary>
/// Diagnostic messages written to the log of the type that reports them.
/// </summary>
public static class Log
{
    /// <summary>
    /// Writes the message at the given level, by default Debug.
    /// </summary>
    public static void DebugInfo(Type source, string message, LogLevel level = LogLevel.Debug)
    {
        ElrivioLogger.Get(source).Log(level, message);
    }
}
