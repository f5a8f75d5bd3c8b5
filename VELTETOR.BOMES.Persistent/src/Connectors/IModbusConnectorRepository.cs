namespace VELTETOR.BOMES.Persistent.Connectors;
/// <summary>
/// The Modbus connectors, one per device; the implementation is registered through ConnectorRepository.Set.
/// </summary>
public interface IModbusConnectorRepository : IBaseConnectorRepository<ModbusParameters, IModbusConnector>
{
}
