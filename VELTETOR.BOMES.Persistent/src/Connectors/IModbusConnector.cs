/*
 * Modbus connector that reads by unit identifier and start address for a given IO type and data
 * type. Results come back in a SortedList keyed by timestamp, so each timestamp holds at most one
 * value.
 */
using VELTETOR.BOMES.Persistent.FactoryData.Interactions;

namespace VELTETOR.BOMES.Persistent.Connectors;
public interface IModbusConnector : IDeviceConnector<ModbusParameters>, IDisposable
{
    Task<SortedList<DateTime, ISignalValue>> ReadAsync(DateTime dateExecuted,
        ModbusIOType modbusIOType,
        ModbusDataType modbusDataType,
        int unitIdentifier,
        int startAddress,
        DataSourceAvailabilityManager manager,
        CancellationToken cancellationToken = default);
}
