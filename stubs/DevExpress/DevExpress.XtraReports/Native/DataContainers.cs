// Stands in for DevExpress.XtraReports.Native (the data container contracts of report parts and the service that makes
// a report's data context), written from this project's callers.
using DevExpress.Data.Browsing;
using DevExpress.XtraReports.Native.Data;
using DevExpress.XtraReports.UI;

namespace DevExpress.XtraReports.Native
{
    /// <summary>A report part with its own data source and data member.</summary>
    public interface IDataContainerBase
    {
        object DataSource { get; set; }

        string DataMember { get; set; }
    }

    /// <summary>A band or report that repeats over the rows of its data source.</summary>
    public interface IDataContainer : IDataContainerBase
    {
        /// <summary>Its data source, else the data source of the nearest parent that has one.</summary>
        object GetEffectiveDataSource();
    }

    public interface IEffectiveDataContainer
    {
        object GetEffectiveDataSource();

        string GetEffectiveDataMember();
    }

    /// <summary>Makes the data context a report's bindings and data members are checked against.</summary>
    public class XRDataContextServiceBase
    {
        private readonly XtraReport report;

        public XRDataContextServiceBase(XtraReport report)
        {
            this.report = report;
        }

        public DataContext CreateDataContext(DataContextOptions options) => new XRDataContextBase(report, options);
    }
}
