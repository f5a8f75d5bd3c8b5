/*
 * Default loader that ElrivioReportStorage falls back to; it exposes all stored BaseReport records
 * from the accessor, unfiltered.
 */
using VELTETOR.Enterprise.BusinessModelling;
using VELTETOR.Enterprise.Xpo;

namespace VELTETOR.Enterprise.Persistent.Impl.Reporting
{
    /// <summary>
    /// Default implementation of report loader.
    /// </summary>
    internal sealed class InternalReportLoader : ElrivioReportLoader
    {
        public override IQueryable<BaseReport> CreateReportQuery(IElrivioDataAccessor accessor)
        {
            return accessor.Query<BaseReport>();
        }
    }
}
