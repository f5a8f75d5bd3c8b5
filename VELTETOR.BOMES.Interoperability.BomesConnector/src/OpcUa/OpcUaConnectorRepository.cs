/*
 * Supplies the OPC UA hooks for the shared connector repository. It builds an OpcUaConnector from
 * device parameters, reinitialises an existing one in place, and collects device ids from reader
 * nodes.
 */
using System.Collections.Generic;
using System.Linq;
using VELTETOR.BOMES.Persistent;
using VELTETOR.BOMES.Persistent.Connectors;
using VELTETOR.Utils;

namespace VELTETOR.BOMES.Interoperability.BomesConnector.OpcUa
{
    public class OpcUaConnectorRepository : BaseConnectorRepository<OpcUaParameters, IOpcUaConnector>, IOpcUaConnectorRepository
    {
        protected override IOpcUaConnector CreateConnectorCore(OpcUaParameters device)
        {
            return new OpcUaConnector(device);
        }

        protected override void UpdateConnectorCore(OpcUaParameters device, IOpcUaConnector connector)
        {
            // Throws if the connector is not an OpcUaConnector; otherwise the existing instance is
            // reinitialised rather than replaced.
            ElrivioArgumentException.ThrowIfNotType<OpcUaConnector>(connector, nameof(connector)).Reinit(device);
        }

        protected override IEnumerable<string> GetDeviceIds(ProcessingNode[] nodes)
        {
            // Readers without a device are skipped, and ids are returned as strings.
            return nodes.OfType<OpcUaReader>().Where(x => x.OpcUaDevice != null).Select(x => x.OpcUaDevice.Id.ToString());
        }
    }
}
