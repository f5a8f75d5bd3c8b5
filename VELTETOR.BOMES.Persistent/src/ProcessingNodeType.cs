namespace VELTETOR.BOMES.Persistent;

/// <summary>
/// One member per processing node class, named exactly as the class: ProcessingNodeSetup finds the
/// member by the class name when it registers the node kinds.
/// </summary>
public enum ProcessingNodeType : byte
{
    SnmpReader = 0,
    ZapsiReader = 1,
    MTConnectReader = 2,
    OpcUaReader = 3,
    Snap7Reader = 4,
    ModbusReader = 5,
    SqlReader = 6,
    HttpReader = 7,
    SunriseSunsetProvider = 8,
    SineSignalProvider = 9,
    IEC104Listener = 10,
    MqttListener = 11,
    MqttPublisher = 12,
    FunctionNode = 13,
    FilterNode = 14,
    RangeNode = 15,
    DigitalSignalTransformation = 16,
    RateLimitNode = 17,
    NotificationNode = 18,
    SignalStorage = 19,
    RunnerHealthNode = 20,
    PerformanceCounterProvider = 21,
    SignalForwarder = 22,
}
