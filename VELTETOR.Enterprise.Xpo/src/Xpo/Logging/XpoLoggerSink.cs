/*
 * Implements XPO's logger interface by writing the text of selected messages to an
 * IStandardOutput, a trace output unless replaced. Each message's XPO type is mapped to an
 * XpoLogMessageType flag and written only if MessageTypes contains that flag. Unmapped types are
 * dropped.
 */
using VELTETOR.Utils;
using VELTETOR.Utils.IO;
using DevExpress.Xpo.Logger;

namespace VELTETOR.Enterprise.Xpo.Logging;

internal sealed class XpoLoggerSink : ILogger
{
    public bool Enabled { get; set; }
    
    public IStandardOutput Output { get; set; } = new StandardTraceOtutput();
    
    public XpoLogMessageType MessageTypes { get; set; }
    
    public void Log(LogMessage message)
    {
        XpoLogMessageType? type = message.MessageType switch
        {
            LogMessageType.DbCommand => XpoLogMessageType.DbCommand,
            LogMessageType.LoggingEvent => XpoLogMessageType.LoggingEvent,
            LogMessageType.Statement => XpoLogMessageType.Statement,
            LogMessageType.SessionEvent => XpoLogMessageType.SessionEvent,
            LogMessageType.Exception => XpoLogMessageType.Exception,
            LogMessageType.Text => XpoLogMessageType.Text,
            _ => null
        };

        // Enabled is not checked here; it only feeds IsServerActive.
        if (type is not null && MessageTypes.HasFlag(type.Value))
        {
            Output.WriteDebugLine(message.MessageText);
        }
    }

    public void Log(LogMessage[] messages)
    {
        foreach (var item in messages)
        {
            Log(item);
        }
    }

    /// <summary>
    /// Nothing is buffered, so counts and capacity report zero and ClearLog has nothing to clear.
    /// </summary>
    int ILogger.Count => 0;

    int ILogger.LostMessageCount => 0;

    bool ILogger.IsServerActive => Enabled;

    int ILogger.Capacity
    {
        get
        {
            return 0;
        }
    }
    
    void ILogger.ClearLog() { }
}
