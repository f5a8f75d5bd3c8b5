using VELTETOR.Utils;

namespace VELTETOR.Enterprise.BusinessModelling.General
{
    /// <summary>
    /// Rozhrani definujici domenu s aktivaci/deaktivaci.
    /// </summary>
    public interface IActivationSupported
    {
        /// <summary>
        /// Aktivace položky.
        /// </summary>
        bool IsActive { get; set; }
    }
}
