// Stands in for DevExpress.XtraReports.Native.Data.XRDataContextBase (the data context of a report), written from this
// project's callers.
using DevExpress.Data.Browsing;
using DevExpress.XtraReports.UI;

namespace DevExpress.XtraReports.Native.Data
{
    public class XRDataContextBase : DataContext
    {
        public XRDataContextBase(XtraReport report, DataContextOptions options)
            : base(options)
        {
            Report = report;
        }

        public XtraReport Report { get; }
    }
}
