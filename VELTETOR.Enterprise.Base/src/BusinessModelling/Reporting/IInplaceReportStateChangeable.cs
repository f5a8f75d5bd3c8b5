/*
 * Exposes a settable flag saying whether a report is in-place.
 */
namespace VELTETOR.Enterprise.BusinessModelling.Reporting
{
    public interface IInplaceReportStateChangeable
    {
        bool IsInplaceReport
        {
            get; set;
        }
    }
}
