/*
 * Report dialog that is initialized with the XAF application and a sub-report flag, shown, and
 * then exposes a ReportUrl.
 */
using DevExpress.ExpressApp;

namespace VELTETOR.Enterprise.BusinessModelling.Reporting
{
    public interface IOpenReportDialog
    {
        void Initialize(XafApplication application, bool isSubReportOpen);
        void ShowDialog();

        string ReportUrl { get; }
    }
}
