// Stands in for DevExpress.ExpressApp.ReportsV2's module and helpers (ReportsModuleV2, the cache of in-place reports,
// ReportDataInfo, ReportDataSourceHelper, ReportParametersObjectBase and its type converter), written from this
// project's callers.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using DevExpress.Data.Filtering;
using DevExpress.Persistent.Base.ReportsV2;
using DevExpress.XtraReports.UI;

namespace DevExpress.ExpressApp.ReportsV2
{
    /// <summary>How report layouts are stored.</summary>
    public enum ReportStoreModes
    {
        XML
    }

    /// <summary>The reports module of an application.</summary>
    public class ReportsModuleV2 : ModuleBase
    {
        public InplaceReportsCacheHelper InplaceReportsCacheHelper { get; set; }

        public ReportStoreModes ReportStoreMode { get; set; }

        /// <summary>Whether reports are also offered from the views of their data type (in-place reports).</summary>
        public bool EnableInplaceReports { get; set; }

        /// <summary>The persistent class the application's reports are stored as.</summary>
        public Type ReportDataType { get; set; }

        /// <summary>Sets reports' data sources up before printing; made for the application the module is set up with.</summary>
        public ReportDataSourceHelper ReportsDataSourceHelper { get; set; }

        public override void Setup(XafApplication application)
        {
            base.Setup(application);
            ReportsDataSourceHelper ??= new ReportDataSourceHelper(application);
        }

        /// <summary>The reports module among the modules; null when there is none.</summary>
        public static ReportsModuleV2 FindReportsModule(ModuleList modules) => modules?.OfType<ReportsModuleV2>().FirstOrDefault();
    }

    /// <summary>What the list of in-place reports shows of a report.</summary>
    public class ReportDataInfo
    {
        public ReportDataInfo(string reportContainerHandle, string displayName, Type dataType)
        {
            ReportContainerHandle = reportContainerHandle;
            DisplayName = displayName;
            DataType = dataType;
        }

        public string ReportContainerHandle { get; }

        public string DisplayName { get; }

        public Type DataType { get; }
    }

    /// <summary>Keeps the in-place reports, collected when first asked for after a clear.</summary>
    public abstract class InplaceReportsCacheHelper
    {
        private readonly object sync = new object();
        private IList<ReportDataInfo> reports;

        /// <summary>The in-place reports of objects of the type (reports of its base types included).</summary>
        public IEnumerable<ReportDataInfo> GetReportsData(Type objectType)
        {
            lock (sync)
            {
                reports ??= CollectAllInplaceReportsData();
                return reports.Where(r => r.DataType != null && objectType != null && r.DataType.IsAssignableFrom(objectType)).ToList();
            }
        }

        public void ClearInplaceReportsCache()
        {
            lock (sync)
            {
                reports = null;
            }
        }

        protected abstract IList<ReportDataInfo> CollectAllInplaceReportsData();
    }

    /// <summary>Sets the data sources of a report up to read their objects before it is printed or exported.</summary>
    public class ReportDataSourceHelper
    {
        public ReportDataSourceHelper(XafApplication application)
        {
            Application = application;
        }

        public XafApplication Application { get; }

        /// <summary>
        /// Gives each data source of the report the object space provider to read from and the criteria (of the objects
        /// the report is printed for) to add to its own.
        /// </summary>
        public void SetupBeforePrint(XtraReport report, object parametersObject = null, CriteriaOperator criteria = null)
        {
            if (report == null)
            {
                throw new ArgumentNullException(nameof(report));
            }

            var provider = CreateReportObjectSpaceProvider();
            foreach (var dataSource in new[] { report.DataSource }.Concat(report.ComponentStorage).OfType<DataSourceBase>().Distinct())
            {
                dataSource.ObjectSpaceProvider = provider;
                if (!ReferenceEquals(criteria, null))
                {
                    dataSource.AdditionalCriteria = criteria;
                }

                dataSource.Refresh();
            }
        }

        /// <summary>
        /// As <see cref="SetupBeforePrint(XtraReport, object, CriteriaOperator)"/>, adding the criteria only when it may be
        /// applied, and sorting the data sources by the sort properties when they may be applied.
        /// </summary>
        public void SetupBeforePrint(XtraReport report, object parametersObject, CriteriaOperator criteria, bool canApplyCriteria, DevExpress.Xpo.SortProperty[] sortProperty, bool canApplySortProperty)
        {
            SetupBeforePrint(report, parametersObject, canApplyCriteria ? criteria : null);
            if (canApplySortProperty && sortProperty != null && sortProperty.Length > 0)
            {
                foreach (var dataSource in new[] { report.DataSource }.Concat(report.ComponentStorage).OfType<DataSourceBase>().Distinct())
                {
                    dataSource.Sorting.Clear();
                    dataSource.Sorting.AddRange(sortProperty);
                    dataSource.Refresh();
                }
            }
        }

        protected virtual IReportObjectSpaceProvider CreateReportObjectSpaceProvider() => new ApplicationObjectSpaceProvider(Application);

        /// <summary>Object spaces of the application, one per type, disposed together.</summary>
        private sealed class ApplicationObjectSpaceProvider : IReportObjectSpaceProvider
        {
            private readonly XafApplication application;
            private readonly Dictionary<Type, IObjectSpace> objectSpaces = new Dictionary<Type, IObjectSpace>();

            public ApplicationObjectSpaceProvider(XafApplication application)
            {
                this.application = application ?? throw new InvalidOperationException("The report data source helper has no application to read objects through.");
            }

            public IObjectSpace GetObjectSpace(Type type)
            {
                if (!objectSpaces.TryGetValue(type, out var objectSpace))
                {
                    objectSpace = CreateObjectSpace(type);
                    objectSpaces[type] = objectSpace;
                }

                return objectSpace;
            }

            public IObjectSpace CreateObjectSpace(Type objectType) => application.CreateObjectSpace(objectType);

            public void DisposeObjectSpaces()
            {
                foreach (var objectSpace in objectSpaces.Values)
                {
                    objectSpace.Dispose();
                }

                objectSpaces.Clear();
            }
        }
    }

    /// <summary>The base of the objects whose properties are a report's parameters.</summary>
    public abstract class ReportParametersObjectBase
    {
    }

    /// <summary>Shows a report parameters object type by its full name and finds it again by that name.</summary>
    public class ReportParametersObjectTypeConverter : TypeConverter
    {
        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType) => sourceType == typeof(string) || base.CanConvertFrom(context, sourceType);

        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            if (value is string name)
            {
                var type = string.IsNullOrEmpty(name) ? null : XafTypesInfo.Instance.FindTypeInfo(name)?.Type;
                return type != null && typeof(ReportParametersObjectBase).IsAssignableFrom(type) ? type : null;
            }

            return base.ConvertFrom(context, culture, value);
        }

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            if (destinationType == typeof(string))
            {
                return (value as Type)?.FullName ?? string.Empty;
            }

            return base.ConvertTo(context, culture, value, destinationType);
        }
    }
}
