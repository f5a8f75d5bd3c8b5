using VELTETOR.BOMES.Persistent;
using VELTETOR.BOMES.Persistent.Connectors;
using VELTETOR.Utils;
using System.Collections.Generic;
using System.Linq;

namespace VELTETOR.BOMES.Interoperability.BomesConnector.Modbus
{
    /// <summary>
    /// Хранилище за инстанциите на модула за връзка с модбус съответстващи на 
    /// регистрираните модбус устфойства в настройков модел.
    /// </summary>
    public class ModbusConnectorRepository :
        BaseConnectorRepository<ModbusParameters, IModbusConnector>,
        IModbusConnectorRepository
    {
        /// <summary>
        /// Създава инстанция на обект за конкретно Модбус устфойство.
        /// </summary>
        /// <param name="device">
        /// Модбус устфойство в настройков модел.
        /// </param>
        /// <returns>Инстанция на обект за достъп до модбус устройство.</returns>
        protected override IModbusConnector CreateConnectorCore(ModbusParameters device)
        {
            // One connector is created per configured device; its parameters are fixed at creation
            // until Reinit is called.
            return new ModbusConnector(device);
        }

        /// <summary>
        /// Актуализира инстанция на обект за конкретно Модбус устфойство.
        /// </summary>
        /// <param name="device">
        /// Модбус устфойство в настройков модел.
        /// </param>
        /// <param name="connector">
        /// Инстанция на обекта за достъп до модбус устройство.
        /// </param>
        protected override void UpdateConnectorCore(
            ModbusParameters device, IModbusConnector connector)
        {
            // Reinit exists only on the concrete ModbusConnector, so a connector of any other
            // implementation is rejected with an argument exception instead of being silently
            // skipped.
            var modbusConnector = ElrivioArgumentException.ThrowIfNotType<ModbusConnector>(
                connector, nameof(connector));

            // The connector instance is updated in place and not recreated, so references held by
            // callers stay valid.
            modbusConnector.Reinit(device);
        }

        protected override IEnumerable<string> GetDeviceIds(ProcessingNode[] nodes)
        {
            // Only Modbus reader nodes that have a device assigned produce an id; other node types
            // and unassigned readers are ignored. The ids are strings so they match the repository
            // keys.
            return nodes.OfType<ModbusReader>()
                .Where(x=> x.ModbusDevice != null)
                .Select(x=>x.ModbusDevice.Id.ToString());
        }
    }
}
