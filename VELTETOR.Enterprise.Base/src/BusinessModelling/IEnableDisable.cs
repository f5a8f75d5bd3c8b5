using VELTETOR.Utils;

namespace VELTETOR.Enterprise.BusinessModelling
{
    /// <summary>
    /// Rozhrani definujici domenu s aktivaci/deaktivaci.
    /// </summary>
    public interface IEnableDisable
    {
        /// <summary>
        /// Aktivace položky.
        /// </summary>
        bool IsEnabled { get; set; }
    }
}
