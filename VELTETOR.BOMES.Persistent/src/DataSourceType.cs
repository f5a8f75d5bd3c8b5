namespace VELTETOR.BOMES.Persistent;

/// <summary>
/// Kind of a data source.
/// </summary>
public enum DataSourceType : byte
{
    IEC104 = 0,
    MqttBroker = 1,
    Modbus = 2,
    MTConnect = 3,
    OpcUa = 4,
    Snap7 = 5,
    Snmp = 6,
    SqlDataSource = 7,
    Zapsi = 8,
}
