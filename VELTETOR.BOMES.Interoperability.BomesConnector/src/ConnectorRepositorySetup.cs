/*
 * Registers one repository instance per supported protocol (SNMP, S7, IEC 104, MQTT, Modbus,
 * MTConnect, OPC UA, Zapsi) with ConnectorRepository.
 */
#region Using directives

using VELTETOR.BOMES.Interoperability.BomesConnector.IEC104;
using VELTETOR.BOMES.Interoperability.BomesConnector.Modbus;
using VELTETOR.BOMES.Interoperability.BomesConnector.MQTT;
using VELTETOR.BOMES.Interoperability.BomesConnector.MTConnect;
using VELTETOR.BOMES.Interoperability.BomesConnector.OpcUa;
using VELTETOR.BOMES.Interoperability.BomesConnector.Snap7;
using VELTETOR.BOMES.Interoperability.BomesConnector.Snmp;
using VELTETOR.BOMES.Interoperability.BomesConnector.Zapsi;
using VELTETOR.BOMES.Persistent.Connectors;

#endregion

namespace VELTETOR.BOMES.Interoperability.BomesConnector
{
public static class ConnectorRepositorySetup
{
    /// <summary>
    /// Every call creates fresh repository instances, each starting with an empty connector
    /// dictionary.
    /// </summary>
    public static void Init()
    {
        // Each cast sets the static type passed to ConnectorRepository.Set to the repository
        // interface instead of the concrete class.
        ConnectorRepository.Set((ISnmpConnectorRepository)new SnmpConnectorRepository());
        ConnectorRepository.Set((ISnap7ConnectorRepository)new S7ConnectorRepository());
        ConnectorRepository.Set((IIEC104ConnectorRepository)new IEC104ConnectorRepository());
        ConnectorRepository.Set((IMQTTConnectorRepository)new MQTTConnectorRepository());
        ConnectorRepository.Set((IModbusConnectorRepository)new ModbusConnectorRepository());
        ConnectorRepository.Set((IMTConnectConnectorRepository)new MTConnectConnectorRepository());
        ConnectorRepository.Set((IOpcUaConnectorRepository)new OpcUaConnectorRepository());
        ConnectorRepository.Set((IZapsiConnectorRepository)new ZapsiConnectorRepository());
    }
}
} // namespace VELTETOR.BOMES.Interoperability.BomesConnector
