/*
 * Supplies the shared connector repository with Snap7 connectors: a new device gets a fresh
 * S7Connector, a changed device reinitializes its existing connector in place, and the devices in
 * use are listed from Snap7Reader nodes.
 */
using VELTETOR.BOMES.Persistent;
using VELTETOR.BOMES.Persistent.Connectors;
using VELTETOR.Utils;

namespace VELTETOR.BOMES.Interoperability.BomesConnector.Snap7
{
    public class S7ConnectorRepository : BaseConnectorRepository<Snap7Parameters, ISnap7Connector>, ISnap7ConnectorRepository
    {
        protected override ISnap7Connector CreateConnectorCore(Snap7Parameters device)
            => new S7Connector(device);

        protected override void UpdateConnectorCore(Snap7Parameters device, ISnap7Connector connector)
        {
            // Only the concrete S7Connector exposes Reinit, so any other ISnap7Connector
            // implementation makes the update throw.
            var s7Connector = ElrivioArgumentException.ThrowIfNotType<S7Connector>(connector);
            s7Connector.Reinit(device);
        }

        protected override IEnumerable<string> GetDeviceIds(ProcessingNode[] nodes)
        {
            // Readers with no assigned device are skipped and contribute no id.
            return nodes.OfType<Snap7Reader>()
                        .Where(x => x.Snap7Device != null)
                        .Select(x => x.Snap7Device!.Id.ToString());
        }
    }
}
