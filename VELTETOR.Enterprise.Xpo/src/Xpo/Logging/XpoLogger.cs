/*
 * Exposes static switches over one shared XpoLoggerSink: Enabled, the message-type filter and the
 * output target. The sink is set as XPO's log transport the first time Enabled becomes true.
 */
using VELTETOR.Utils;
using VELTETOR.Utils.IO;

namespace VELTETOR.Enterprise.Xpo.Logging;

public static class XpoLogger
{
    public static bool Enabled 
    { 
        get => _sink.Enabled;
        set
        {
            // Setting false only disables the sink, which stays the registered transport.
            _sink.Enabled = value;

            if (_registeredInXpoTransport == false && value == true)
            {
                lock (_lock)
                {
                    DevExpress.Xpo.Logger.LogManager.SetTransport(_sink);
                    _registeredInXpoTransport = true;
                }
            }
        }
    }

    public static void SetOutput(IStandardOutput output)
    {
        ElrivioArgumentException.ThrowIfNull(output);
        _sink.Output = output;
    }

    public static XpoLogMessageType MessageTypes
    { 
        get => _sink.MessageTypes;
        set => _sink.MessageTypes = value;
    }
    
    private static readonly XpoLoggerSink _sink = new XpoLoggerSink();
    private static readonly object _lock = new object();
    private static bool _registeredInXpoTransport = false;
}
