/*
 * One log record; Timestamp is local time taken at construction, the other fields are set
 * in-assembly through initializers, and Message defaults to an empty string.
 */
namespace VELTETOR.Ecdac.Logging;

public class EcdacLog
{
    public DateTime Timestamp { get; }
    public string Message { get; internal init; } = String.Empty;
    public LoggingLevel Level { get; internal init; }
    public LoggingSource Source { get; internal init; }
    public EcdacConnection? Connection { get; internal init; }
    public Exception? Exception { get; internal init; }


    public EcdacLog()
    {
        Timestamp = DateTime.Now;
    }
}
