/*
 * Supplies the XAF reports module with the list of in-place reports, and picks the in-place
 * reports that apply to a set of business objects. CollectAllInplaceReportsData opens an object
 * space or a session, depending on whether a service provider was given, and hands it to
 * GetAllInPlaceReportsData. That method queries reports through the loader registered on
 * ElrivioReportStorage and wraps each in-place report that has a data type into an
 * ElrivioReportDataInfo. GetInPlaceReportsByObjects reuses that list, keeps the entries whose data
 * type fits the objects' class, reloads each report by Guid and filters it through
 * IsObjectInReportCriteria.
 */
using DevExpress.Data.Filtering;
using DevExpress.ExpressApp.ReportsV2;
using DevExpress.ExpressApp.Utils;
using VELTETOR.Enterprise.BusinessModelling;
using VELTETOR.Enterprise.Xpo;
using VELTETOR.Enterprise.Xpo.Reporting;
using VELTETOR.Utils;
using Microsoft.Extensions.DependencyInjection;

namespace VELTETOR.Enterprise.Persistent.Impl.Reporting
{
    public class ElrivioInPlaceReportsCacheHelper : InplaceReportsCacheHelper
    {
        /// <summary>
        /// When set, report handles are built by the registered IReportStorage; when null, the
        /// session path and the data provider's handle are used instead.
        /// </summary>
        private readonly IServiceProvider _serviceProvider;

        public IUnitOfWorkFactory UnitOfWorkFactory { get; }

        public ElrivioInPlaceReportsCacheHelper(
            IUnitOfWorkFactory unitOfWorkFactory,
            IServiceProvider serviceProvider = null
        ) 
        {
            UnitOfWorkFactory = unitOfWorkFactory;
            _serviceProvider = serviceProvider;
        }

        protected override IList<ReportDataInfo> CollectAllInplaceReportsData()
        {
            IList<ReportDataInfo> reports;

            // With a service provider, an object space is opened, because the storage-based handle
            // needs an IElrivioObjectSpace; without one, a plain session is enough. In both cases
            // the result is copied into a list before the accessor is disposed.
            if (_serviceProvider != null)
            {
                using (var elrivioObjectSpace = UnitOfWorkFactory.CreateObjectSpace())
                {
                    reports = GetAllInPlaceReportsData(elrivioObjectSpace, _serviceProvider).Cast<ReportDataInfo>().ToList();
                }
            }
            else
            {
                using (var elrivioSession = UnitOfWorkFactory.CreateSession())
                {
                    reports = GetAllInPlaceReportsData(elrivioSession).Cast<ReportDataInfo>().ToList();
                }
            }

            return reports;
        }

        /// <summary>
        /// Returns true only when the criteria string parses to a non-null operator and every
        /// object fits it. A string that parses to null yields false. An empty object collection
        /// with valid criteria yields true, because All over no items is true.
        /// </summary>
        public static bool IsObjectInReportCriteria(IElrivioDataAccessor accessor, ICollection<ElrivioBaseObject> objects, string stringCriteria)
        {
            bool inReportCriteria = false;
            var criteria = accessor.ParseCriteria(stringCriteria);
            if (criteria != null)
            {
                inReportCriteria = objects.All(x => x.Fit(criteria));
            }
            return inReportCriteria;
        }


        // In-Place report implementation
        // 1) https://docs.devexpress.com/eXpressAppFramework/DevExpress.ExpressApp.ReportsV2.InplaceReportsCacheHelper.CollectAllInplaceReportsData
        // 2) https://docs.devexpress.com/eXpressAppFramework/CustomDocument112720_ReportsModule#production-example-p40549
        public static List<ElrivioReportDataInfo> GetAllInPlaceReportsData(IElrivioDataAccessor accessor, IServiceProvider serviceProvider = null)
        {
            var returnValue = new List<ElrivioReportDataInfo>();
            ElrivioReportDataInfo reportDataInfo = null;
            Type assignableToObjectType = null;
            // ToArray runs the loader query once, before the loop. Reports whose GetDataType
            // returns null are skipped, so they never reach the cache.
            foreach (var report in ElrivioReportStorage.GetReportLoader().CreateReportQuery(accessor).Where(x => x.IsInplaceReport).ToArray())
            {
                assignableToObjectType = report.GetDataType();
                if (assignableToObjectType != null)
                {
                    string reportContainerHandle;
                    if (serviceProvider != null)
                    {
                        // The storage path requires the accessor to be an IElrivioObjectSpace;
                        // ThrowIfNotType checks this and supplies the typed accessor for
                        // CreateReportHandle.
                        var elrivioAccessor = ElrivioArgumentException.ThrowIfNotType<IElrivioObjectSpace>(accessor, nameof(accessor));
                        
                        reportContainerHandle = serviceProvider
                            .GetRequiredService<IReportStorage>()
                            .CreateReportHandle(report, elrivioAccessor);
                    }
                    else
                    {
                        reportContainerHandle = ElrivioReportDataProvider.GetReportContainerHandle(report);
                    }
                    
                    reportDataInfo = new ElrivioReportDataInfo(report.Guid, reportContainerHandle, report.Name, assignableToObjectType, report.Criteria, report.IsInplaceReport);
                    returnValue.Add(reportDataInfo);
                }
            }

            return returnValue;
        }

        /// <summary>
        /// Only the class of the first object decides which report data types apply, so the list is
        /// expected to hold objects of one class. An empty list returns no reports.
        /// </summary>
        public static List<BaseReport> GetInPlaceReportsByObjects(IElrivioDataAccessor accessor, List<ElrivioBaseObject> objects)
        {
            var returnValue = new List<BaseReport>();

            if (objects.Count > 0)
            {
                var objType = objects[0].ClassInfo.ClassType;
                // Called without a service provider, so handles come from
                // ElrivioReportDataProvider; entries with a blank handle are ignored.
                foreach (var reportData in GetAllInPlaceReportsData(accessor).OfType<ElrivioReportDataInfo>())
                {
                    if (!string.IsNullOrWhiteSpace(reportData.ReportContainerHandle))
                    {
                        if (reportData.DataType.IsAssignableFrom(objType))
                        {
                            // The BaseReport itself is reloaded by Guid and in-place flag; if none
                            // matches, the entry is skipped.
                            var reportDesigner = accessor.Query<BaseReport>().FirstOrDefault(x => x.Guid == reportData.Guid && x.IsInplaceReport);
                            if (reportDesigner != null)
                            {
                                // A blank criteria makes the report apply to any object of a
                                // fitting type. Otherwise all objects must satisfy it: with two
                                // selected objects where one fails, the report is left out.
                                if (!string.IsNullOrWhiteSpace(reportDesigner.Criteria))
                                {
                                    if (IsObjectInReportCriteria(accessor, objects, reportDesigner.Criteria))
                                    {
                                        returnValue.Add(reportDesigner);
                                    }
                                }
                                else
                                {
                                    returnValue.Add(reportDesigner);
                                }
                            }
                        }
                    }
                }
            }
            return returnValue;
        }
    }
}
