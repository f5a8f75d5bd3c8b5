/*
 * Supplies the shared connector repository with SNMP connectors: a new device gets a fresh
 * SnmpConnector, a changed device reinitializes its existing connector in place, and the devices
 * in use are listed from SnmpReader nodes.
 */
using VELTETOR.BOMES.Persistent;
using VELTETOR.BOMES.Persistent.Connectors;
using VELTETOR.Utils;

namespace VELTETOR.BOMES.Interoperability.BomesConnector.Snmp
{
    public class SnmpConnectorRepository : BaseConnectorRepository<SnmpParameters, ISnmpConnector>, ISnmpConnectorRepository
    {
        protected override ISnmpConnector CreateConnectorCore(SnmpParameters device)
            => new SnmpConnector(device);

        protected override void UpdateConnectorCore(SnmpParameters device, ISnmpConnector connector)
        {
            // Only the concrete SnmpConnector exposes Reinit, so any other ISnmpConnector makes
            // the update throw.
            var snmpConnector = ElrivioArgumentException.ThrowIfNotType<SnmpConnector>(connector);
            snmpConnector.Reinit(device);
        }

        protected override IEnumerable<string> GetDeviceIds(ProcessingNode[] nodes)
        {
            // Readers with no assigned device are skipped and contribute no id.
            return nodes.OfType<SnmpReader>()
                        .Where(x => x.SnmpDevice != null)
                        .Select(x => x.SnmpDevice!.Id.ToString());
        }

    }
}
