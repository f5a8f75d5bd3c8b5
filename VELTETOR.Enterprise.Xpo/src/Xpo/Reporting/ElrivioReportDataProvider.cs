/*
 * Routes report lookups through the global XAF report storage, so every accessor reads
 * ReportDataProvider.ReportsStorage and casts it to ReportStorageBase. The static constructor runs
 * once, before any member is first used. It installs a DefaultReportsStorage, sets report scripts
 * to Deny globally and switches on design analyzer output. A storage that is not a
 * ReportStorageBase makes every lookup throw InvalidCastException.
 */
using DevExpress.ExpressApp.ReportsV2;
using DevExpress.XtraReports.Security;

namespace VELTETOR.Enterprise.Xpo.Reporting
{
    public static class ElrivioReportDataProvider
    {
        /// <summary>
        /// Settings are global and process-wide, so the Deny script mode applies to every report,
        /// not only those loaded here.
        /// </summary>
        static ElrivioReportDataProvider()
        {
            // Init Defaults
            SetReportStorage(new DefaultReportsStorage());

            // .. change your report rule global security configuration here  ..
            ScriptPermissionManager.GlobalInstance = new ScriptPermissionManager(DevExpress.XtraReports.Security.ExecutionMode.Deny);

            //Turn On Code Analyzing (https://docs.devexpress.com/XtraReports/403290/)
            DevExpress.XtraReports.Configuration.DesignAnalyzerOptions options = DevExpress.XtraReports.Configuration.Settings.Default.DesignAnalyzerOptions;
            // Turns on analyzer reporting for creation, export, layout and script problems, and
            // shows errors, warnings and messages with a notification popup.
            options.EnableErrorCodeLinks = true;
            options.EnableReportCreationErrorSource = true;
            options.EnableReportExportErrorSource = true;
            options.EnableReportLayoutErrorSource = true;
            options.EnableReportScriptsErrorSource = true;
            options.ShowErrors = true;
            options.ShowWarnings = true;
            options.ShowMessages = true;
            options.ShowNotificationPopup = true;

            DevExpress.XtraReports.Configuration.Settings.Default.UserDesignerOptions.ShowDesignAnalyzerNotificationPopup = true;
        }

        /// <summary>
        /// Gets the report data.
        /// </summary>
        /// <param name="url">The URL.</param>
        public static byte[] GetData(string url) => ((ReportStorageBase)ElrivioReportDataProvider.GetReportStorage()).GetData(url);

        /// <summary>
        /// Returns the report container for the specified <paramref name="reportContainerHandle"/>.
        /// </summary>
        /// <param name="reportContainerHandle">A <see cref="System.Guid.ToString()"/>.</param>
        /// <returns></returns>
        public static IReportContainer GetReportContainerByHandle(string reportContainerHandle) => ((ReportStorageBase)ElrivioReportDataProvider.GetReportStorage()).GetReportContainerByHandle(reportContainerHandle);

        /// <summary>Returns Guid for the specified report as String.</summary>
        /// <param name="report"></param>
        /// <returns></returns>
        public static string GetReportContainerHandle(IReportDataV2 report) => ((ReportStorageBase)ElrivioReportDataProvider.GetReportStorage()).GetReportContainerHandle(report);

        /// <summary>
        /// Uses the same cast as the other lookups, so it fails the same way when the storage is
        /// not a ReportStorageBase.
        /// </summary>
        public static DevExpress.XtraReports.UI.XtraReport LoadReport(IReportDataV2 report) => ((ReportStorageBase)ElrivioReportDataProvider.GetReportStorage()).LoadReport(report);

        /// <summary>
        /// The first external call triggers the static constructor, which installs the default
        /// storage; the given storage then replaces it.
        /// </summary>
        public static void SetReportStorage(ReportsStorage reportsStorage) => ReportDataProvider.ReportsStorage = reportsStorage;

        /// <summary>
        /// Reads the shared XAF property, so a storage set elsewhere through ReportDataProvider is
        /// used here too.
        /// </summary>
        private static ReportsStorage GetReportStorage() => ReportDataProvider.ReportsStorage;
    }
}
