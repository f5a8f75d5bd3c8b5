/*
 * Stores report layouts for the DevExpress report designer in database report objects. A URL is
 * either an object handle built by ObjectHandleHelper or the prefix "!ReportCode: " followed by a
 * subreport code. DecodeReportUrl turns either form into a handle plus the report id, and SetData,
 * GetData and GetStandardUrls all go through it or produce URLs it understands. Object spaces come
 * from an object space provider when the standalone constructor was used, otherwise from the XAF
 * application. GetNewUrl needs SetOpenReportDialogType to have been called beforehand, because it
 * uses a dialog that is created lazily and then reused.
 */
using System.ComponentModel;
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.Xpo;
using DevExpress.Persistent.Base.Security;
using DevExpress.Persistent.Base.ReportsV2;
using static DevExpress.Persistent.Base.Tracing;
using DevExpress.XtraReports.Extensions;
using DevExpress.XtraReports.UI;
using VELTETOR.Enterprise.BusinessModelling;
using VELTETOR.Enterprise.BusinessModelling.Reporting;
using VELTETOR.Enterprise.Xaf;
using VELTETOR.Enterprise.Xpo;
using VELTETOR.Enterprise.Xpo.Reporting;
using VELTETOR.Utils;
using ReportBase = VELTETOR.Enterprise.BusinessModelling.BaseReport;

namespace VELTETOR.Enterprise.Xaf.Win.ReportsV2;

public class CustomReportStorageExtension : ReportStorageExtension
{
    #region Fields
    /// <summary>
    /// Prefix of code-based URLs. GetStandardUrls prepends it to subreport codes and
    /// DecodeReportUrl strips it again, e.g. "!ReportCode: INV" resolves to the report whose Code
    /// is "INV".
    /// </summary>
    private const string CUSTOM_REPORT_URL_DEFINITION = "!ReportCode: ";     

    private IOpenReportDialog openReportDialog;  
    private IObjectSpaceProvider ObjectSpaceProvider;
    private XafApplication XafApplication;
    #endregion Fields
    #region Properties
    private IOpenReportDialog OpenReportDialog
    {
        get
        {
            // The dialog is created on first access from the configured type and initialized with
            // the application and the subreport flag; the same instance is returned afterwards.
            if (openReportDialog == null)
            {
                if (OpenReportDialogType == null) 
                    throw new InvalidOperationException("OpenReportDialogType cannot be NULL! Call 'SetOpenReportDialog' method on application startup.");
                
                openReportDialog = (IOpenReportDialog)Activator.CreateInstance(OpenReportDialogType);
                openReportDialog.Initialize(XafApplication, IsSubReportOpen);
            }
            return openReportDialog;
        }
    }


    private Type OpenReportDialogType { get; set; }

    private bool IsSubReportOpen { get; }

    #endregion Properties

    #region Constructors
    /// <summary>
    /// Application-based construction leaves ObjectSpaceProvider null, so CreateObjectSpace falls
    /// back to the application.
    /// </summary>
    public CustomReportStorageExtension(XafApplication xafApplication,  bool IsSubreportOpen  = false)
    {
        XafApplication = xafApplication;
        IsSubReportOpen = IsSubreportOpen;
    }

    /// <summary>
    /// Constructor for standalone report server.
    /// </summary>
    /// <param name="objectSpaceProvider"><see cref="IObjectSpaceProvider"/></param>
    public CustomReportStorageExtension(IObjectSpaceProvider objectSpaceProvider)
    {
        // Standalone construction leaves XafApplication null and IsSubReportOpen false.
        ObjectSpaceProvider = objectSpaceProvider;
    }
    #endregion Constructors

    #region Methods
    IElrivioObjectSpace CreateObjectSpace()
    {
        IElrivioObjectSpace objectSpace = null;
        // The provider takes precedence. Without a provider the application must be set, otherwise
        // ThrowIfNull throws. Either result is cast to IElrivioObjectSpace.
        if (ObjectSpaceProvider != null)
        {
            objectSpace = (IElrivioObjectSpace)ObjectSpaceProvider.CreateObjectSpace();
        }
        else
        {
            ElrivioInvalidOperationException.ThrowIfNull(XafApplication, nameof(XafApplication));
            objectSpace = XafApplication.CreateElrivioObjectSpace();
        }

        return objectSpace;
    }
    public void SetOpenReportDialogType<T>() where T : IOpenReportDialog, new()
    {
        OpenReportDialogType = typeof(T);
    }
    #region Overrides
    public override bool CanSetData(string url)
    {
        // Every URL is accepted for saving. SetData resolves unknown URLs by name or creates a new
        // report record.
        return true;
    }
    public override bool GetStandardUrlsSupported(ITypeDescriptorContext context)
    {
        return true;
    }
    public override bool IsValidUrl(string url)
    {
        return !string.IsNullOrEmpty(url);
    }
    public override string GetNewUrl()
    {
        string newUrl = null;
        // Reading OpenReportDialog throws when no dialog type was registered. Otherwise the dialog
        // is shown modally and whatever URL it reports is returned.
        if (OpenReportDialog != null)
        {
            OpenReportDialog.ShowDialog();
            newUrl = OpenReportDialog.ReportUrl;
        }
        else
        {
            throw new InvalidOperationException("OpenReportDialog is not set ! Use SetOpenReportDialog method.");
        }

        return newUrl;
    }

    public override void SetData(XtraReport report, string url)
    {
        using (IElrivioObjectSpace objectSpace = this.CreateObjectSpace())
        {
            try
            {
                ReportBase reportData = null;
                string idString;
                // For a code URL, decoding opens its own object space to look up the report by
                // code. The handle it returns is not used further here; only the id output
                // matters.
                string savedReportUrl = DecodeReportUrl(url, out idString);


                //pokud se jedná o URL dané aplikace načti report pomocí identifikátoru IDReportu
                //z databáze, jinak, (používáme principal DisplayName/DataTypeInfo) se pokusíme najít
                //report v databázi se shodným DisplayName a DataTypeInfo.
                if (idString != null)
                {
                    int idReport;
                    // An id that is present but not an integer aborts the save. An id of zero or
                    // below skips the id lookup and falls through to the name search.
                    if (!int.TryParse(idString, out idReport))
                    {
                        throw new InvalidOperationException("Report ID is not a integer! ReportId: " + idString);
                    }
                    
                    if (idReport > 0)
                    {
                        reportData = GetReportFromDatabase(objectSpace, idReport);
                    }
                }
               
                // Fallback lookup by the report's display name, narrowed by data type when the
                // report is bound to a CollectionDataSource.
                if (reportData == null) 
                {
                    string dataTypeName = this.GetXtraReportDataType(report);
                    reportData = GetReportFromDatabase(objectSpace, report.DisplayName, dataTypeName);
                }

                if (reportData == null)
                    reportData = (ReportBase)objectSpace.ElrivioUnitOfWork.GetClassInfo(objectSpace.ElrivioUnitOfWork.UnitOfWorkFactory.ReportType).CreateNewObject(objectSpace.ElrivioUnitOfWork.Session);

                // Layout XML, display name and data type are overwritten together and committed in
                // a single CommitChanges.
                reportData.Content = GetContent(report);
                reportData.SetDisplayName(report.DisplayName);
                UpdateDataType(reportData, report);
                objectSpace.CommitChanges();
            }
            catch (Exception e)
            {
                // The error is logged and rethrown unchanged; the using block still disposes the
                // object space.
                Tracer.LogError(e);
                throw;
            }
        }
    }
    public override byte[] GetData(string url)
    {
        string reportIdString = null;
        // The code form is first converted to an object handle, so the data provider only ever
        // receives handle URLs; the id output is discarded.
        return ElrivioReportDataProvider.GetData(DecodeReportUrl(url, out reportIdString));
    }

    public override string[] GetStandardUrls(ITypeDescriptorContext context)
    {
        List<string> urls = new List<string>();
        using (IElrivioObjectSpace objectSpace = CreateObjectSpace())
        {
            // Only subreports that have a code are offered. They are listed sorted by code, each
            // with the prefix so that GetData and SetData can resolve them later.
            var customUrls = objectSpace.Query<ReportBase>().Where(x => x.IsSubReport == true && x.Code != null).Select(x => x.Code)
                    .ToArray();

            if (customUrls != null)
            {
                foreach (string customUrl in customUrls.OrderBy(x => x))
                {
                    string url = CUSTOM_REPORT_URL_DEFINITION + customUrl;
                    urls.Add(url);
                }
            }
        }
        
        return urls.ToArray();
    }
    #endregion Overrides
    #endregion Methods

    #region RepositoryMethods
    /// <summary>
    /// Pokud vstupem je pod-report, pak se vyhledá ve vlastním zobrazení seznamu reportů.
    /// </summary>
    /// <param name="urlOrCode">URL repotu nebo uživatelský kód</param>
    /// <returns></returns>
    private string DecodeReportUrl(string urlOrCode, out string idReport)
    {
        string url = urlOrCode;
        // A code URL must match an existing report, otherwise this throws. It is rewritten to an
        // object handle for that report, and its id is returned as text.
        if (urlOrCode.StartsWith(CUSTOM_REPORT_URL_DEFINITION))
        {
            using (IElrivioObjectSpace objectSpace = CreateObjectSpace())
            {
                var customCode = urlOrCode.Replace(CUSTOM_REPORT_URL_DEFINITION, null);

                ReportBase report = objectSpace.ElrivioUnitOfWork.Query<ReportBase>().FirstOrDefault(x => x.Code == customCode);
                if (report == null)
                     throw new InvalidOperationException($"ReportData by Code {customCode} does not exist in database !");
                                
                url = ObjectHandleHelper.CreateObjectHandle(XpoTypesInfoHelper.GetTypesInfo(), typeof(ReportBase), report.Id.ToString());
                idReport = report.Id.ToString();
            }
        }
        else
        {
            Type classType;
            // Any other URL is treated as an object handle, and the id is taken from it. The
            // handle itself is returned unchanged.
            ObjectHandleHelper.TryParseObjectHandle(XpoTypesInfoHelper.GetTypesInfo(), url, out classType, out idReport);
        }

        return url;
    }
    private ReportBase GetReportFromDatabase(IElrivioObjectSpace objectSpace, string displayName, string dataTypeName)
    {
        // The display name is compared to the Name column. The data type filter is added only when
        // a type name is known, so an unbound report matches by name alone and the first match
        // wins.
        IQueryable<ReportBase> reports = objectSpace.ElrivioUnitOfWork.Query<ReportBase>().Where(x => x.Name == displayName);

        if (!string.IsNullOrWhiteSpace(dataTypeName))
        {
            reports = reports.Where(x => x.ReportObjectType == BusinessModelType.Get(dataTypeName));
        }
        return reports.FirstOrDefault();
    }
    private ReportBase GetReportFromDatabase(IElrivioObjectSpace objectSpace, int idReport )
    {
        return objectSpace.GetObjectByIdentifier<ReportBase>(idReport);
    }
    #endregion RepositoryMethods
    #region Helpers
    private byte[] GetContent(XtraReport report)
    {
        using (MemoryStream stream = new MemoryStream())
        {
            // The report layout is serialized as XML into memory, and those bytes become the
            // stored Content.
            report.SaveLayoutToXml(stream);
            return stream.ToArray();
        }
    }
    private void UpdateDataType(ReportBase reportData, XtraReport report)
    {
        CollectionDataSource collectionDataSource = report.DataSource as CollectionDataSource;
        // Only a CollectionDataSource carries a type; any other or missing data source clears the
        // stored data type to null.
        if (collectionDataSource != null)
            reportData.SetDataType(collectionDataSource.DataType);
        
        else
            reportData.SetDataType((Type)null);
    }
    private string GetXtraReportDataType(DevExpress.XtraReports.UI.XtraReport report )
    {
        string dataTypeName = null;
        if (report.DataSource != null && report.DataSource is CollectionDataSource)
        {
            // Returns the bound type's full name, or null when the report has no
            // CollectionDataSource. Null disables the type filter in the name lookup.
            dataTypeName = ((CollectionDataSource)report.DataSource).DataType.FullName;
        }
        return dataTypeName;
    }
    #endregion Helpers

}
