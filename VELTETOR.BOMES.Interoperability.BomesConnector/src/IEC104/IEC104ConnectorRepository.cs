using System.Collections.Generic;
using System.Linq;
using VELTETOR.BOMES.Persistent;
using VELTETOR.BOMES.Persistent.Connectors;
using VELTETOR.Utils;

namespace VELTETOR.BOMES.Interoperability.BomesConnector.IEC104
{
    /// <summary>
    /// Provides IEC60870-5-104 connectors from the configuration from BOMES.
    /// </summary>
    public class IEC104ConnectorRepository : BaseConnectorRepository<IEC104Parameters, IIEC104Connector>, IIEC104ConnectorRepository
    {
        #region Methods

        /// <summary>
        /// Creates a sensor connector.
        /// </summary>
        /// <param name="device">The device definition.</param>
        /// <returns>The connector.</returns>
        protected override IIEC104Connector CreateConnectorCore(IEC104Parameters device)
        {
            return new IEC104Connector(device);
        }

        /// <summary>
        /// Updates a sensor connector.
        /// </summary>
        /// <param name="device">The device definition.</param>
        /// <param name="connector">The connector.</param>
        protected override void UpdateConnectorCore(IEC104Parameters device, IIEC104Connector connector)
        {
            // Only checks the connector's concrete type; it throws when the connector is not an
            // IEC104Connector, and no device settings are applied to it here.
            ElrivioArgumentException.ThrowIfNotType<IEC104Connector>(connector, nameof(connector));
        }

        /// <inheritdoc />
        protected override IEnumerable<string> GetDeviceIds(ProcessingNode[] nodes)
        {
            // The device id joins host, port and address with '|'; the host is trimmed and
            // lower-cased so listeners that spell the same host differently map to one id.
            // Listeners without a device are skipped.
            return nodes
                .OfType<IEC104Listener>()
                .Where(x => x.IEC104Device != null)
                .Select(x => $"{x.IEC104Device.Host.TrimToEmptyString().ToLowerInvariant()}|{x.IEC104Device.Port}|{x.IEC104Device.Address}");
        }

        #endregion
    }
}
