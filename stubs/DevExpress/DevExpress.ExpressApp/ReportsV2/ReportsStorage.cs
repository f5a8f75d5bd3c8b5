// Stands in for DevExpress.ExpressApp.ReportsV2 (report data, report storages and the application's storage), written
// from this project's callers. A report is loaded from the layout bytes its report data holds.
using System;
using System.Collections.Generic;
using DevExpress.XtraReports.UI;

namespace DevExpress.ExpressApp.ReportsV2
{
    /// <summary>A stored report: its name, the type of its data and its layout.</summary>
    public interface IReportDataV2
    {
        string DisplayName { get; }

        Type DataType { get; }

        byte[] Content { get; }

        bool IsPredefined { get; }

        Type PredefinedReportType { get; }
    }

    /// <summary>A report known by its code.</summary>
    public interface IReportData
    {
        string Code { get; }
    }

    /// <summary>A report loaded from a handle.</summary>
    public interface IReportContainer
    {
        XtraReport Report { get; }
    }

    /// <summary>Stored report data that a designer's changes are written back to.</summary>
    public interface IReportDataV2Writable : IReportDataV2
    {
        void SetContent(byte[] content);

        void SetPredefinedReportType(Type reportType);
    }

    /// <summary>A report shown among the reports of the objects of its data type.</summary>
    public interface IInplaceReportV2 : IReportDataV2
    {
        string DataTypeName { get; }
    }

    public interface IReportStorage
    {
        XtraReport LoadReport(IReportDataV2 reportData);

        /// <summary>The handle a report of the report data is later found by.</summary>
        string CreateReportHandle(IReportDataV2 reportData, IObjectSpace objectSpace);
    }

    /// <summary>
    /// Loads reports from their report data and gives out handles for them. A handle names report data this storage
    /// has loaded or handed out a handle for.
    /// </summary>
    public abstract class ReportStorageBase : IReportStorage
    {
        private readonly object sync = new object();
        private readonly Dictionary<string, WeakReference> reportDataByHandle = new Dictionary<string, WeakReference>();

        /// <summary>A report whose layout is the report data's content.</summary>
        public virtual XtraReport LoadReport(IReportDataV2 reportData)
        {
            if (reportData == null)
            {
                throw new ArgumentNullException(nameof(reportData));
            }

            Remember(reportData);
            var report = new XtraReport();
            report.LoadLayoutData(reportData.Content);
            return report;
        }

        /// <summary>Writes the report's layout to the report data.</summary>
        public virtual void SaveReport(IReportDataV2Writable reportData, XtraReport report)
        {
            if (reportData == null)
            {
                throw new ArgumentNullException(nameof(reportData));
            }

            reportData.SetContent(report.GetLayoutData());
        }

        /// <summary>The report data's handle; it does not depend on the object space the report data was read in.</summary>
        public virtual string CreateReportHandle(IReportDataV2 reportData, IObjectSpace objectSpace) => GetReportContainerHandle(reportData);

        /// <summary>"Full.Type.Name(key)", the key being the report data's key member value.</summary>
        public virtual string GetReportContainerHandle(IReportDataV2 reportData)
        {
            if (reportData == null)
            {
                throw new ArgumentNullException(nameof(reportData));
            }

            var handle = reportData.GetType().FullName + "(" + BaseObjectSpace.GetKeyValueAsString(XafTypesInfo.Instance, reportData) + ")";
            lock (sync)
            {
                reportDataByHandle[handle] = new WeakReference(reportData);
            }

            return handle;
        }

        /// <summary>The report of a handle this storage gave out or of report data it loaded.</summary>
        public virtual IReportContainer GetReportContainerByHandle(string handle)
        {
            IReportDataV2 reportData = null;
            lock (sync)
            {
                if (handle != null && reportDataByHandle.TryGetValue(handle, out var reference))
                {
                    reportData = reference.Target as IReportDataV2;
                }
            }

            if (reportData == null)
            {
                throw new ArgumentException($"The report handle '{handle}' names no report this storage knows.", nameof(handle));
            }

            return new ReportContainer(LoadReport(reportData));
        }

        /// <summary>The layout of the report a handle names.</summary>
        public virtual byte[] GetData(string url)
        {
            using (var report = GetReportContainerByHandle(url).Report)
            {
                return report.GetLayoutData();
            }
        }

        private void Remember(IReportDataV2 reportData)
        {
            string handle;
            try
            {
                handle = GetReportContainerHandle(reportData);
            }
            catch (Exception)
            {
                // Report data a derived storage gives no handle for is loaded all the same; only its handle is unknown.
                return;
            }

            lock (sync)
            {
                reportDataByHandle[handle] = new WeakReference(reportData);
            }
        }

        private sealed class ReportContainer : IReportContainer
        {
            public ReportContainer(XtraReport report)
            {
                Report = report;
            }

            public XtraReport Report { get; }
        }
    }

    /// <summary>The storage of reports kept as report data objects.</summary>
    public class ReportsStorage : ReportStorageBase
    {
        public ReportsStorage()
        {
        }
    }

    /// <summary>The application's report storage.</summary>
    public static class ReportDataProvider
    {
        /// <summary>The handle of the report data in the application's report storage.</summary>
        public static string GetReportContainerHandle(this IReportDataV2 reportData) => ReportsStorage.GetReportContainerHandle(reportData);

        private static ReportsStorage reportsStorage;

        public static ReportsStorage ReportsStorage
        {
            get => reportsStorage ??= new ReportsStorage();
            set => reportsStorage = value;
        }
    }
}
