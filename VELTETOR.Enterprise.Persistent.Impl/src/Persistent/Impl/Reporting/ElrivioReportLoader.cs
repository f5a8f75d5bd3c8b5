using VELTETOR.Enterprise.BusinessModelling;
using VELTETOR.Enterprise.Xpo;

namespace VELTETOR.Enterprise.Persistent.Impl.Reporting
{
    /// <summary>
    /// Abstract report loader used for abstracting data model dependent reports into a common report catalog.
    /// </summary>
    public abstract class ElrivioReportLoader
    {
        /// <summary>
        /// Returns the queryable set of reports that make up the catalog for the given data
        /// accessor.
        /// </summary>
        public abstract IQueryable<BaseReport> CreateReportQuery(IElrivioDataAccessor accessor);
    }
}
