/*
 * Holds the data-source helper that report managers attach before printing.
 */
namespace VELTETOR.Enterprise.Persistent.Impl.Reporting
{
    public class XtraReportTag
    {
        public ElrivioReportDataSourceHelper DataSourceHelper { get; set; }
    }
}
