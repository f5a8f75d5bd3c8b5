/*
 * Keeps the in-place reports cache of the DevExpress Reports V2 module in step with saved report
 * objects, and limits other controllers depending on where the view is shown. While active, it
 * listens to the view's object space: a change to IsInplaceReport, or any modified report that is
 * in-place when a commit starts, raises a flag. After the commit succeeds, the flag is cleared and
 * the module's in-place cache is emptied. In lookup popups, cloning and new-object creation are
 * switched off; elsewhere, the process-current-object controller is.
 */
using System;
using System.Linq;
using System.ComponentModel;
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.Actions;
using VELTETOR.Enterprise.BusinessModelling;
using DevExpress.ExpressApp.ReportsV2;
using DevExpress.ExpressApp.SystemModule;

namespace VELTETOR.Enterprise.Xaf.Controllers;

public class ReportViewController : ElrivioViewController
{
    /// <summary>
    /// Shared by the three object-space handlers: set while editing or at commit start, then read
    /// and reset after the commit.
    /// </summary>
    private bool IsInplaceReportChanged = false;
    private System.ComponentModel.IContainer components;
    public DevExpress.ExpressApp.Actions.SimpleAction ExportReportToXmlAction;

    public ReportViewController()
        : base()
    {
        InitializeComponent();
    }

    protected override void OnActivated()
    {
        base.OnActivated();

        // These subscriptions are undone in OnDeactivated, so a reused controller does not attach
        // handlers twice.
        ObjectSpace.Committing += ObjectSpace_Committing;
        ObjectSpace.Committed += ObjectSpace_Committed;
        ObjectSpace.ObjectChanged += ObjectSpace_ObjectChanged;

        if (this.IsLookupPopupFrame())
        {
            var cloneController = Frame.GetController<ElrivioCloneObjectViewController>();
            if (cloneController != null)
            {
                // The text is a key in the Active list, and the controller stays off while any key
                // is false.
                cloneController.Active["Cloning is disabled in BaseReport lookup"] = false;
            }

            var newObjectController = Frame.GetController<NewObjectViewController>();
            if (newObjectController != null)
            {
                newObjectController.Active["Creating new object is disabled in BaseReport lookup"] = false;
            }
        }
        else
        {
            var processController = Frame.GetController<ListViewProcessCurrentObjectController>();
            if (processController != null)
            {
                processController.Active["Controller is disabled in BaseReport outside lookup"] = false;
            }
        }
    }

    protected override void OnDeactivated()
    {
        if (ObjectSpace != null)
        {
            ObjectSpace.Committing -= ObjectSpace_Committing;
            ObjectSpace.Committed -= ObjectSpace_Committed;
            ObjectSpace.ObjectChanged -= ObjectSpace_ObjectChanged;
        }

        // Only this key is removed on deactivation; Frame may already be null here.
        var processController = Frame?.GetController<ListViewProcessCurrentObjectController>();
        if (processController != null)
        {
            processController.Active.RemoveItem("Controller is disabled in BaseReport outside lookup");
        }

        base.OnDeactivated();
    }

    private void ObjectSpace_ObjectChanged(object sender, ObjectChangedEventArgs e)
    {
        if (e.PropertyName == nameof(BaseReport.IsInplaceReport) && e.OldValue != e.NewValue)
        {
            IsInplaceReportChanged = true;
        }
    }

    private void ObjectSpace_Committed(object sender, EventArgs e)
    {
        if (IsInplaceReportChanged)
        {
            // The flag is reset before refreshing, so a later save without in-place changes leaves
            // the cache alone.
            IsInplaceReportChanged = false;
            RefreshReportCache();
        }
    }

    private void ObjectSpace_Committing(object sender, CancelEventArgs e)
    {
        // This catches in-place reports that no IsInplaceReport change reported, as long as they
        // are among the modified objects.
        var modifiedReport = ObjectSpace.ModifiedObjects.OfType<BaseReport>().FirstOrDefault(x => x.IsInplaceReport);
        if (modifiedReport != null)
        {
            IsInplaceReportChanged = true;
        }
    }

    private void RefreshReportCache()
    {
        var reportsModule = ReportsModuleV2.FindReportsModule(Application.Modules);
        // If the reports module or its cache helper is absent, the refresh is skipped.
        if (reportsModule != null && reportsModule.InplaceReportsCacheHelper != null)
        {
            reportsModule.InplaceReportsCacheHelper.ClearInplaceReportsCache();
        }
    }
    protected override void Dispose(bool disposing)
    {
        if (disposing && (components != null))
        {
            components.Dispose();
        }

        base.Dispose(disposing);
    }


    #region Component Designer generated code

    /// <summary> 
    /// Required method for Designer support - do not modify 
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
            this.components = new System.ComponentModel.Container();
            this.ExportReportToXmlAction = new DevExpress.ExpressApp.Actions.SimpleAction(this.components);
            // 
            // ExportReportToXmlAction
            // 
            this.ExportReportToXmlAction.Caption = "Export Report To Xml";
            this.ExportReportToXmlAction.Category = "Reports";
            this.ExportReportToXmlAction.ConfirmationMessage = null;
            this.ExportReportToXmlAction.Id = "ExportReportToXmlAction";
            this.ExportReportToXmlAction.Tag = "P";
            this.ExportReportToXmlAction.ToolTip = null;
            this.Actions.Add(this.ExportReportToXmlAction);
            this.TargetObjectType = typeof(BaseReport);
    }

    #endregion
}
