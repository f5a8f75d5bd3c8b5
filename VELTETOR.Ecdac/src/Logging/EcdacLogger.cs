/*
 * Forwards log entries to a caller-supplied action: Log builds an EcdacLog, stamped at creation,
 * and invokes the action, with the source defaulting to ELRIVIO. Any exception from building the
 * record or from the action is swallowed, so logging does not propagate errors into the code that
 * logs.
 */
namespace VELTETOR.Ecdac.Logging;

internal sealed class EcdacLogger
{
    private Action<EcdacLog> LoggingAction { get; }

    public EcdacLogger(Action<EcdacLog> action)
    {
        LoggingAction = action;
    }

    public void Log(LoggingLevel level, string message, EcdacConnection? connection, Exception? exception = null,
        LoggingSource source = LoggingSource.ELRIVIO)
    {
        try
        {
            var log = new EcdacLog
            {
                Message = message,
                Source = source,
                Level = level,
                Connection = connection,
                Exception = exception
            };

            LoggingAction.Invoke(log);
        }
        catch
        {
            // ignored
        }
    }
}
