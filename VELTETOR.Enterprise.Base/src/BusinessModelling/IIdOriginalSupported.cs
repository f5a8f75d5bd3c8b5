/*
 * Exposes a settable string IdOriginal on the implementing object.
 */
using VELTETOR.Utils;

namespace VELTETOR.Enterprise.BusinessModelling
{
    public interface IIdOriginalSupported
    {
        string IdOriginal { get; set; }
    }
}
