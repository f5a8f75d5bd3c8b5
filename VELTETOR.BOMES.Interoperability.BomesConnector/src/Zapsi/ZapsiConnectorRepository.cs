/*
 * Zapsi variant of the connector repository: it builds ZapsiConnector instances, reinitializes an
 * existing one in place on update, and treats a device as in use when a ZapsiReader node
 * references it.
 */
#region Using directives

using System.Collections.Generic;
using System.Linq;

using VELTETOR.BOMES.Persistent;
using VELTETOR.BOMES.Persistent.Connectors;
using VELTETOR.Utils;

#endregion

namespace VELTETOR.BOMES.Interoperability.BomesConnector.Zapsi
{
public class ZapsiConnectorRepository : BaseConnectorRepository<ZapsiParameters, IZapsiConnector>, IZapsiConnectorRepository
{
    protected override IZapsiConnector CreateConnectorCore(ZapsiParameters device) => new ZapsiConnector(device);

    protected override void UpdateConnectorCore(ZapsiParameters device, IZapsiConnector connector) =>
        connector.ThrowIfNotType<ZapsiConnector>("connector").Reinit(device);

    protected override IEnumerable<string> GetDeviceIds(ProcessingNode[] nodes)
    {
        // The ids are Id.ToString() compared with keys taken from ZapsiParameters.DeviceId, so
        // both need the same text form; readers without a device are skipped.
        return
            from node in nodes.OfType<ZapsiReader>()
            where node.ZapsiDevice != null
            select node.ZapsiDevice.Id.ToString();
    }
}
} // namespace VELTETOR.BOMES.Interoperability.BomesConnector.Zapsi
