/*
 * Supplies the MTConnect hooks for the shared connector repository. It builds an MTConnector from
 * device parameters, reinitialises an existing one in place, and collects device ids from reader
 * nodes.
 */
using System.Collections.Generic;
using System.Linq;
using VELTETOR.BOMES.Persistent;
using VELTETOR.BOMES.Persistent.Connectors;
using VELTETOR.Utils;

namespace VELTETOR.BOMES.Interoperability.BomesConnector.MTConnect
{
	public class MTConnectConnectorRepository : BaseConnectorRepository<MTConnectParameters, IMTConnectConnector>, IMTConnectConnectorRepository
	{
		protected override IMTConnectConnector CreateConnectorCore(MTConnectParameters device)
		{
			return new MTConnector(device);
		}

		protected override void UpdateConnectorCore(MTConnectParameters device, IMTConnectConnector connector)
		{
			// Throws if the connector is not an MTConnector; otherwise the existing instance is
			// reinitialised rather than replaced.
			ElrivioArgumentException.ThrowIfNotType<MTConnector>(connector, nameof(connector)).Reinit(device);
		}

		protected override IEnumerable<string> GetDeviceIds(ProcessingNode[] nodes)
		{
			// Readers without a device are skipped, and ids are returned as strings.
			return nodes.OfType<MTConnectReader>().Where(x => x.MTConnectDevice != null).Select(x => x.MTConnectDevice.Id.ToString());
		}
	}
}
