/*
 * Holds a report's resource name and file path together with the report entity it gets matched to.
 */
using VELTETOR.Enterprise.BusinessModelling;

namespace VELTETOR.Enterprise.DatabaseBuilder.Impl.DataImport.Reporting
{
    public class ReportInfo
    {
        public string ResourceName { get; set; }
        public string FilePath { get; set; }
        public BaseReport Report { get; set; }
    }
}
