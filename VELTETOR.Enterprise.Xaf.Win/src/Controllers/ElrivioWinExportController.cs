/*
 * Limits the list-view export action to users whose security account grants it, and writes grid
 * and tree list exports itself. OnActivated reads the permission once, sets whether the action is
 * active, and attaches the two handlers only when the permission is granted. OnDeactivated
 * detaches them under the same flag. The custom export handler writes PDF, HTML and text directly
 * and passes grid Excel exports to a separate exporter when a static switch asks for it; all other
 * targets go to the base class. The report item in the export list is further limited to system or
 * administrator accounts.
 */
#nullable enable
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.SystemModule;
using DevExpress.ExpressApp.Win.SystemModule;
using DevExpress.XtraGrid;
using DevExpress.XtraPrinting;
using DevExpress.XtraTreeList;
using VELTETOR.Enterprise.BusinessModelling.Security;
using VELTETOR.Enterprise.Persistent.Impl;
using VELTETOR.Enterprise.Xaf.Controllers;
using VELTETOR.Enterprise.Xaf.Win.Code.Export;
using GridListViewControllerExporter = VELTETOR.Enterprise.Xaf.Win.Code.Export.GridListViewControllerExporter;
using VELTETOR.Enterprise.Xaf.Win.Localization;
using VELTETOR.Enterprise.Xpo.Export;
using System;
using System.IO;


#pragma warning disable DX9101 // Do not use obfuscation attribute
namespace VELTETOR.Enterprise.Xaf.Win.Controllers
{
  /// <summary>
  /// A custom <see cref="WinExportController"/>.
  /// </summary>
  /// <remarks>
  ///   <para>
  ///   The export is only available for users with the permission for the export action. A <see cref="GridControl"/>
  ///   or a <see cref="TreeList"/> is exported to PDF, HTML or text; a <see cref="GridControl"/> is exported to the
  ///   ms Excel formats by the optimized exporter if the optimized export is enabled.
  ///   </para>
  /// </remarks>
  public class ElrivioWinExportController : WinExportController, IElrivioController
  {
    #region Fields

    /// <summary>
    /// Written only in OnActivated and read again in OnDeactivated, so the handlers are detached
    /// exactly when they were attached.
    /// </summary>
    private bool _hasExportActionPermission;

    #endregion

    /// <summary>
    /// Creates a new <see cref="ElrivioWinExportController"/>.
    /// </summary>
    public ElrivioWinExportController()
    {
      TargetViewType = ViewType.ListView;
    }

    #region Methods

    protected override void OnActivated()
    {
      base.OnActivated();
      // The as-cast yields null for a user without IUserWithActionPermissions, and such a user
      // counts as having no permission.
      var user = ((ICurrentUserProvider)ObjectSpace.ToElrivioDataAccessor()).GetCurrentUserFromSecurity() as IUserWithActionPermissions;
      _hasExportActionPermission = user != null && user.HasActionPermission(ExportAction.Id);
      PermissionHelper.SetActiveByActionPermissions(ExportAction, _hasExportActionPermission);
      if (_hasExportActionPermission)
      {
        // Without the permission neither the report item adjustment nor the custom stream writing
        // runs.
        ExportActionItemsCreated += ExportController_ExportActionItemsCreated;
        CustomExport += CustomizeExportController_CustomExport;
      }
    }

    protected override void OnDeactivated()
    {
      if (_hasExportActionPermission)
      {
        CustomExport -= CustomizeExportController_CustomExport;
        ExportActionItemsCreated -= ExportController_ExportActionItemsCreated;
      }
      base.OnDeactivated();
    }

    protected override void Export(ExportTarget exportTarget)
    {
      try
      {
        // An IOException from the base export, for example when the target file cannot be written,
        // is shown as a warning instead of propagating; other exceptions still propagate.
        base.Export(exportTarget);
      }
      catch (IOException)
      {
        Application.ShowWarning(LocalizationResource.VELTETOR_ELRIVIO_DX_Xaf_Modules_General_Win_Controllers_CustomizeExportController_Export_FileAlreadyUsed, nameof(Export));
      }
    }

    private void CustomizeExportController_CustomExport(object sender, CustomExportEventArgs e)
    {
      // Setting Handled tells the base controller the stream is already written. Targets with no
      // matching case, such as Xlsx or Xls while the optimized export is off, leave Handled false,
      // so the base export runs.
      if (e.Printable is GridControl gridControl)
      {
        gridControl.MainView.OptionsPrint.ShowPrintExportProgress = true;
               
        switch (e.ExportTarget)
        {
          case ExportTarget.Pdf:
            gridControl.ExportToPdf(e.Stream);
            e.Handled = true;
            break;

          case ExportTarget.Html:
            gridControl.ExportToHtml(e.Stream);
            e.Handled = true;
            break;

          case ExportTarget.Text:
            gridControl.ExportToText(e.Stream);
            e.Handled = true;
            break;

          // The Excel cases match only while the static OptimizedExportSettings.UseOptimizedExport
          // is on; the exporter is given this controller, not the grid.
          case ExportTarget.Xlsx when OptimizedExportSettings.UseOptimizedExport:
            var optimizedXlsxExporter = new GridListViewControllerExporter(this);
            optimizedXlsxExporter.ExportToXlsx(e.Stream);            
            e.Handled = true;
            break;

          case ExportTarget.Xls when OptimizedExportSettings.UseOptimizedExport:
            var optimizedXlsExporter = new GridListViewControllerExporter(this);
            optimizedXlsExporter.ExportToXls(e.Stream);
            e.Handled = true;
            break;
        }
      }
      else if (e.Printable is TreeList treeList)
      {
        // Tree lists have no Excel cases, so their Excel exports always go through the base class.
        treeList.OptionsPrint.ShowPrintExportProgress = true;
        
        switch (e.ExportTarget)
        {
          case ExportTarget.Pdf:
            treeList.ExportToPdf(e.Stream);
            e.Handled = true;
            break;

          case ExportTarget.Html:
            treeList.ExportToHtml(e.Stream);
            e.Handled = true;
            break;

          case ExportTarget.Text:
            treeList.ExportToText(e.Stream);
            e.Handled = true;
            break;
        }
      }
    }

    private void ExportController_ExportActionItemsCreated(object sender, EventArgs e)
    {
      //
      // Adjust 'exportToReport' activation
      //
      if (ExportAction != null)
      {
        var actionItem = ExportAction.Items.FindItemByID("exportToReport");
        if (actionItem != null)
        {
          actionItem.Active.BeginUpdate();
          // Active is a keyed set of flags that must all be true. The item therefore shows only
          // for a system or administrator account and only while ShowNewReportInExportActionGroup
          // is true. BeginUpdate and EndUpdate apply both keys as one change.
          actionItem.Active["Only for sysadmin or admin"] = ((ICurrentUserProvider)ObjectSpace.ToElrivioObjectSpace()).HasCurrentUserSystemAccount() || ((ICurrentUserProvider)ObjectSpace.ToElrivioDataAccessor()).HasCurrentUserAdministratorAccount();
          actionItem.Active["CustomizeExportController.ShowNewReportInExportActionGroup"] = ShowNewReportInExportActionGroup;
          actionItem.Active.EndUpdate();
          actionItem.Caption = LocalizationResource.VELTETOR_ELRIVIO_Xaf_Modules_General_Win_Controllers_CustomizeExportController_ExportController_ExportActionItemsCreated_NewReport;
        }
      }
    }

    #endregion

    #region Properties

    /// <summary>
    /// Static, so it is shared by every instance; it is read each time the export items are
    /// created, so a change affects items created afterwards.
    /// </summary>
    public static bool ShowNewReportInExportActionGroup { get; set; } = true;

    #endregion
  }
}
#pragma warning restore DX9101 // Do not use obfuscation attribute
