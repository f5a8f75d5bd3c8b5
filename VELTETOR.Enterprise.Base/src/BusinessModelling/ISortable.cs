using VELTETOR.Utils;

namespace VELTETOR.Enterprise.BusinessModelling
{
    /// <summary>
    /// Pomocny index pro razeni dle kriteria OrderIndex
    /// </summary>
    public interface ISortable
    {
        /// <summary>
        /// Sort key, settable.
        /// </summary>
        int OrderIndex { get; set; }
    }
}
