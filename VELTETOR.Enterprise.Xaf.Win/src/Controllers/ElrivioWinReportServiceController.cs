/*
 * Customizes the Windows Forms report service in an XAF app. It turns off the master-detail option
 * in the new report wizard, hides the Export group in the print preview ribbon, and sets up the
 * report designer's SQL and data source wizards. Each override calls its base first, so these
 * changes sit on top of the default setup. The wizard handler is attached on activation and
 * detached on deactivation, so it only affects wizards shown while the controller is active.
 */
using System.ComponentModel.Design;
using DevExpress.DataAccess.UI.Wizard;
using DevExpress.DataAccess.Wizard;
using DevExpress.DataAccess.Wizard.Services;
using DevExpress.ExpressApp.ReportsV2.Win;
using DevExpress.XtraReports.UI;
using DevExpress.XtraReports.UserDesigner;
using VELTETOR.Enterprise.Xaf.Controllers;
using VELTETOR.Enterprise.Xaf.Win.Code.Dashboards;

namespace VELTETOR.Enterprise.Xaf.Win.Controllers;

/// <summary>
/// Beware: overriding default behavior w/r/t shown controllers and actions, needs cascade override in appropriate places (e.g. views, actions, etc).
/// </summary>
public class ElrivioWinReportServiceController : WinReportServiceController, IElrivioController
{
    /// <summary>
    /// Passed to the designer as the data source types its wizard offers; the value is cast from an
    /// integer, not built from named members.
    /// </summary>
    private const WizardDataSourceType AllowedDataSourceTypes = (WizardDataSourceType)913;

    public ElrivioWinReportServiceController()
    {
    }

    public bool ShowActionsInPermissionLookup => false;

    protected override void OnActivated()
    {
        base.OnActivated();
        NewXafReportWizardShowing += ElrivioWinReportServiceController_NewXafReportWizardShowing;
    }

    protected override void OnDeactivated()
    {
        // Removing the handler keeps subscriptions from piling up, since each activation adds
        // another one.
        NewXafReportWizardShowing -= ElrivioWinReportServiceController_NewXafReportWizardShowing;
        base.OnDeactivated();
    }

    protected override void OnCustomizePrintTool(CustomizePrintToolEventArgs args)
    {
        base.OnCustomizePrintTool(args);

        if (args.PrintTool is not null && args.PrintTool.PreviewRibbonForm?.PrintRibbonController is not null)
        {
            // Looks for the first ribbon page that holds an Export group, then for that group
            // itself; if either is missing, nothing is hidden.
            var smallExportPage = args.PrintTool.PreviewRibbonForm.PrintRibbonController.PreviewRibbonPages.FirstOrDefault(x =>
                x.PreviewRibbonPageGroups.Any(b =>
                    b.Kind is DevExpress.XtraPrinting.Preview.PrintPreviewRibbonPageGroupKind.Export));
            if (smallExportPage is not null)
            {
                var smallExportGroup = smallExportPage.PreviewRibbonPageGroups.FirstOrDefault(x =>
                    x.Kind is DevExpress.XtraPrinting.Preview.PrintPreviewRibbonPageGroupKind.Export);
                if (smallExportGroup is not null)
                {
                    smallExportGroup.Visible = false;
                }
            }
        }
    }

    protected override void OnDesignFormCreated(IDesignForm designForm, XtraReport report)
    {
        base.OnDesignFormCreated(designForm, report);
        // Null-conditional checks skip all designer changes when the form, its MDI controller or
        // the SQL settings are absent.
        if (designForm?.DesignMdiController?.SqlWizardSettings is not null)
        {
            designForm.DesignMdiController.SqlWizardSettings.EnableCustomSql = true;
            designForm.DesignMdiController.SqlWizardSettings.DisableNewConnections = false;
            designForm.DesignMdiController.SqlWizardSettings.DatabaseCredentialsSavingBehavior =
                SensitiveInfoSavingBehavior.Always;

            designForm.DesignMdiController.DataSourceWizardSettings.UseMergedConnectionTypePage = false;
            // After this, the controller's service container swaps in
            // ElrivioSqlConnectionStorageService, so the wizards read and store connections
            // through it.
            designForm.DesignMdiController.DataSourceWizardSettings.AvailableDataSourceTypes =
                AllowedDataSourceTypes;

            ((IServiceContainer)designForm.DesignMdiController).ReplaceService(typeof(IConnectionStorageService),
                new ElrivioSqlConnectionStorageService());
        }
    }

    #region Event Handlers

    private void ElrivioWinReportServiceController_NewXafReportWizardShowing(object sender,
        NewXafReportWizardShowingEventArgs e)
    {
        // With this flag cleared, the wizard has no master-detail report path.
        e.ReportWizardSettings.UseMasterDetailReportWizard = false;
    }

    #endregion
}
