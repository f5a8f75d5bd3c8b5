using Microsoft.Extensions.Logging;

using VELTETOR.Utils.Logging;

namespace VELTETOR.BOMES
{
    /// <summary>
    /// Log sections.
    /// </summary>
    public static class LogSections
    {
        //---------------------------------------------------------------------------------------------------
        //---------------------------------------------------------------------------------------------------
        /// <summary>
        /// The MQTT.
        /// </summary>
        public static EventId MQTT { get { return ElrivioLogger.CreateLogSection("MQTT"); } }


        //---------------------------------------------------------------------------------------------------
        //---------------------------------------------------------------------------------------------------
        /// <summary>
        /// The monitoring runner.
        /// </summary>
        public static EventId MONITORING_RUNNER { get { return ElrivioLogger.CreateLogSection("Monitoring-Runner"); } }


        //---------------------------------------------------------------------------------------------------
        //---------------------------------------------------------------------------------------------------
        /// <summary>
        /// The IEC104
        /// </summary>
        public static EventId IEC104 { get { return ElrivioLogger.CreateLogSection("DataSource-IEC104"); } }
    }
}
