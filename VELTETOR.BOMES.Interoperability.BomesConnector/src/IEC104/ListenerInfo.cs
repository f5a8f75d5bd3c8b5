using VELTETOR.BOMES.Persistent.Connectors;
using VELTETOR.BOMES.Persistent.FactoryData;

namespace VELTETOR.BOMES.Interoperability.BomesConnector.IEC104
{
    /// <summary>
    /// Provides information about an IEC60870-5-104 listener.
    /// </summary>
    internal sealed class ListenerInfo
    {
        /// <summary>
        /// Gets the availability manager.
        /// </summary>
        /// <value>The availability manager.</value>
        public DataSourceAvailabilityManager AvailabilityManager { get; set; }

        /// <summary>
        /// Gets the board diagnostics.
        /// </summary>
        /// <value>The board diagnostics.</value>
        public IBoardDiagnostics BoardDiagnostics { get; set; }
    }
}
