/*
 * Loads reports for the reporting engine and rebinds their data to an XPO session. GetReport
 * accepts two kinds of id. An id containing the "!ReportCode: " prefix is looked up by its unique
 * Code through a session. Any other id is treated as an object handle and opened through an object
 * space, but only when a service provider was supplied. The loaded report then goes through
 * UpdateReportDataSources. It customizes every XPObjectSource found in the report and its lookup
 * parameters, and rewrites non-blank expression bindings with the session's criteria patcher.
 * Sessions and object spaces created inside a call are disposed before it returns, but the shared
 * SessionProvider session is not.
 */
using DevExpress.Data.Filtering;
using DevExpress.ExpressApp.ReportsV2;
using DevExpress.Xpo;
using DevExpress.Xpo.Metadata;
using DevExpress.XtraReports.Parameters;
using DevExpress.XtraReports.Services;
using DevExpress.XtraReports.UI;
using VELTETOR.Enterprise.Xpo.Data;
using VELTETOR.Utils;
using Microsoft.Extensions.DependencyInjection;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace VELTETOR.Enterprise.Xpo.Reporting
{
    /// <summary>
    /// Represents a method of obtaining reports.
    /// </summary>
    public class DefaultReportProvider : IReportProvider
    {
        #region Private Fields
        /// <summary>
        /// Only the service-provider constructor sets this. When it is present, GetReport creates
        /// and disposes its own unit of work or object space instead of using SessionProvider.
        /// </summary>
        private readonly IServiceProvider _serviceProvider;
        #endregion

        #region Properties
        /// <summary>
        /// Gets the session provider that are used by this report storage.
        /// </summary>
        /// <value>
        /// The session provider.
        /// </value>
        public IElrivioSessionProvider SessionProvider { get; private set; }
        /// <summary>
        /// Gets the storage instance.
        /// </summary>
        /// <value>The storage.</value>
        public IReportStorage Storage { get; private set; }
        #endregion

        #region Constructors
        /// <summary>
        /// Initializes a new instance of the <see cref="DefaultReportProvider"/> class.
        /// </summary>
        /// <param name="storage">The storage.</param>
        /// <param name="sessionProvider">The session provider.</param>
        /// <exception cref="System.ArgumentNullException">storage
        /// or
        /// sessionProvider</exception>
        public DefaultReportProvider(IReportStorage storage, IElrivioSessionProvider sessionProvider)
        {
            // sessionProvider is checked before storage, so when both are null the error names
            // sessionProvider.
            ElrivioArgumentException.ThrowIfNull(sessionProvider, nameof(sessionProvider));
            ElrivioArgumentException.ThrowIfNull(storage, nameof(storage));

            SessionProvider = sessionProvider;
            Storage = storage;
        }
        /// <summary>
        /// Initializes a new instance of the <see cref="DefaultReportProvider"/> class.
        /// </summary>
        /// <param name="storage">The storage.</param>
        /// <param name="serviceProvider">The service provider.</param>
        /// <exception cref="System.ArgumentNullException">storage
        /// or
        /// serviceProvider</exception>
        public DefaultReportProvider(IReportStorage storage, IServiceProvider serviceProvider)
        {
            ElrivioArgumentException.ThrowIfNull(serviceProvider, nameof(serviceProvider));
            ElrivioArgumentException.ThrowIfNull(storage, nameof(storage));

            // SessionProvider stays null with this constructor. GetReport therefore takes the
            // SessionProvider path only when _serviceProvider is null.
            _serviceProvider = serviceProvider;
            Storage = storage;
        }
        #endregion

        #region Public Methods
        /// <summary>
        /// Returns the report from the storage.
        /// </summary>
        /// <param name="id">The specified report handle.</param>
        /// <param name="context">The report provider context.</param>
        public XtraReport GetReport(string id, ReportProviderContext context)
        {
            // The result stays null when the id is blank, when no matching report data is found,
            // or when the id is the "IsNewReportName" marker.
            XtraReport report = null;
            id = StringUtils.TrimToNull(id);
            // A null id after trimming skips every lookup, and null is returned.
            if (id != null)
            {
                // The prefix may appear anywhere in the id, and only the text after it is used.
                // For example, "!ReportCode: INV1" gives prefixIndex 0 and Substring(13), which is
                // "INV1".
                string prefix = "!ReportCode: ";
                // Special case! - when printing from individual View, then we send report code as identificator which is unique!

                int prefixIndex = id.IndexOf(prefix);
                if (prefixIndex >= 0)
                {
                    // We need to find report by code!! which is unique
                    string reportCode = id.Substring(prefixIndex + prefix.Length);

                    // currentSessionIsLocal records ownership, so the finally block disposes only
                    // a unit of work created here and never the shared SessionProvider session.
                    IElrivioSession currentSession = null;
                    bool currentSessionIsLocal = false;
                    try
                    {
                        // When Service Provider is present - we create unit of work!
                        if (_serviceProvider != null)
                        {
                            currentSessionIsLocal = true;
                            // GetRequiredService throws if no IUnitOfWorkFactory is registered,
                            // and the finally block still runs with a null session.
                            currentSession = _serviceProvider.GetRequiredService<IUnitOfWorkFactory>().CreateUnitOfWork();
                        }
                        else
                        {
                            currentSession = SessionProvider.ElrivioSession;
                        }

                        // The report data class comes from the ReportType of the session's
                        // unit-of-work factory, and the criteria matches its Code property against
                        // reportCode.
                        XPClassInfo reportMapClassInfo = currentSession.GetClassInfo(currentSession.UnitOfWorkFactory.ReportType);
                        var criteria = new BinaryOperator(nameof(IReportData.Code), reportCode);
                        // A found object that does not implement IReportDataV2 is treated as not
                        // found.
                        if (currentSession.FindObject(reportMapClassInfo, criteria, false) is IReportDataV2 reportMapData)
                        {
                            report = Storage.LoadReport(reportMapData);
                            // Data sources are rebound while the session is still alive, before
                            // the finally block may dispose it.
                            UpdateReportDataSources(report, sessionProvider: currentSession);
                        }
                    }
                    finally
                    {
                        if (currentSessionIsLocal)
                        {
                            currentSession?.Dispose();
                        }
                    }
                }
                else if (_serviceProvider != null)
                {
                    // "IsNewReportName" is a marker id, and no report is loaded for it.
                    if (id != "IsNewReportName")
                    {
                        using (var objectSpace = _serviceProvider.GetService<IUnitOfWorkFactory>().CreateObjectSpace())
                        {
                            // For example, "new:ABC" becomes the handle "ABC". Other ids are used
                            // unchanged.
                            var handle = GetReportDataObjectHandleFromUrl(id);

                            if (objectSpace.GetObjectByHandle(handle) is IReportDataV2 reportData)
                            {
                                report = Storage.LoadReport(reportData);
                                // The object space serves as the session provider here. It is used
                                // inside the using block, so the rebinding happens before it is
                                // disposed.
                                UpdateReportDataSources(report, sessionProvider: objectSpace);
                            }
                        }
                    }
                }
            }

            return report;
        }

        /// <summary>
        /// Returns the url with the "new:" marker removed when IsNewReportHandle reports a new
        /// handle. Otherwise the url is returned as is.
        /// </summary>
        public virtual string GetReportDataObjectHandleFromUrl(string url)
        {
            var result = url;

            if (IsNewReportHandle(result))
            {
                result = result.Replace("new:", "");
            }

            return result;
        }

        public virtual bool IsNewReportHandle(string url)
        {
            // The prefix check ignores case, so "NEW:1" also counts. A null or empty url is
            // treated as new as well.
            return string.IsNullOrEmpty(url) || url.StartsWith("new:", StringComparison.InvariantCultureIgnoreCase);
        }

        /// <summary>
        /// Either a session provider or a factory supplies the session used for patching
        /// expressions. The provider's session is preferred, and a factory session is created and
        /// disposed only when no provider session is available.
        /// </summary>
        public static void UpdateReportDataSources(XtraReport report, IElrivioSessionProvider sessionProvider = null, ISessionFactory factory = null)
        {
            if(report == null)
                return;

            // A report bound to a single XPObjectSource is customized directly. For an enumerable
            // data source, only the XPObjectSource items in it are customized, and other items are
            // left alone.
            if (report.DataSource is XPObjectSource dataSource)
            {
                XpoObjectDataSourceHelper.CustomizeDataSource(dataSource, sessionProvider, factory);
            }
            else if (report.DataSource is IEnumerable enumerableDataSource)
            {
                foreach (var xpObjectSource in enumerableDataSource.OfType<XPObjectSource>())
                {
                    XpoObjectDataSourceHelper.CustomizeDataSource(xpObjectSource, sessionProvider, factory);
                }
            }

            // Parameters with dynamic lookup settings may use XPO data sources as well,
            // so they need to be customized too

            if (report.Parameters?.Count > 0)
            {
                foreach (var reportParameter in report.Parameters)
                {
                    if (reportParameter.ValueSourceSettings is DynamicListLookUpSettings settings)
                    {
                        if (settings.DataSource is XPObjectSource objectSource)
                        {
                            XpoObjectDataSourceHelper.CustomizeDataSource(objectSource, sessionProvider, factory);
                        }
                    }
                }
            }
         
            // Here we want to update our ExpressionBinding criteria
            var expressionBindings = new List<DevExpress.XtraReports.UI.ExpressionBinding>(10);
            // Non-blank expressions are collected first, so a session is opened only when at least
            // one binding needs patching.
            foreach (var control in report.AllControls<XRControl>())
            {
                if (control.ExpressionBindings.Count > 0)
                {
                    foreach (var bind in control.ExpressionBindings)
                    {
                        if (!string.IsNullOrWhiteSpace(bind.Expression))
                        {
                            expressionBindings.Add(bind);
                        }
                    }
                }
            }

            if (expressionBindings.Count > 0)
            {
                var currentSessionIsLocal = false;
                // When the provider is null or yields no session, the factory creates one, and
                // that one is marked local so the finally block disposes it.
                IElrivioSession currentSession = sessionProvider != null ? sessionProvider.ElrivioSession : null;

                if (currentSession == null)
                {
                    currentSession = factory.CreateSession();
                    currentSessionIsLocal = true;
                }

                try
                {
                    // One patcher is created and reused for every collected binding.
                    var criteriaPatcher = currentSession.CreateCriteriaPatcher();

                    foreach (var binding in expressionBindings)
                    {
                        try
                        {
                            // Each expression is parsed, patched, and written back as the patched
                            // criteria's string. A binding that fails to parse or patch keeps its
                            // original expression, and the loop goes on to the rest.
                            CriteriaOperator critOp = 
                                currentSession.ParseCriteria(binding.Expression);
                            binding.Expression = 
                                criteriaPatcher.Patch(critOp).ToString();
                        }
                        catch { }
                    }
                }
                finally
                {
                    if (currentSessionIsLocal)
                    {
                        currentSession?.Dispose();
                    }
                }
            }
        }
        #endregion
    }
}
