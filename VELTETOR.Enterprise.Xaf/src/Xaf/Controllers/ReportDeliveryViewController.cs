/*
 * Adds a confirmed "Deliver Now" action to ReportDelivery views that runs one delivery
 * immediately. The current delivery is loaded into a separate object space and handed to
 * ReportDeliveryManager, which either exports it to a file or generates emails. That space is then
 * committed and disposed.
 */
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.Actions;
using VELTETOR.Enterprise.BusinessModelling;
using VELTETOR.Enterprise.Xaf.Controllers;
using VELTETOR.Enterprise.Xaf.Localization;
using VELTETOR.Enterprise.Xpo;
using VELTETOR.Utils;
using System;
using System.ComponentModel;

namespace VELTETOR.Enterprise.Xaf.Controllers;

public class ReportDeliveryViewController : ElrivioViewController
{
    private System.ComponentModel.IContainer components;

    private SimpleAction DeliverNowAction;

    public ReportDeliveryViewController() : base()
    {
        InitializeComponent();
        RegisterActions(components);
        TargetObjectType = typeof(BusinessModelling.ReportDelivery);
    }

    /// <summary>
    /// A fresh object space is used and disposed by the using block. If the current object is not a
    /// ReportDelivery, a localized InvalidOperationException is thrown and nothing is committed.
    /// </summary>
    private void DeliverNowAction_Execute(object sender, SimpleActionExecuteEventArgs e)
    {
        using (IElrivioObjectSpace objectSpace = Application.CreateElrivioObjectSpace())
        {
            if (GetCurrentObject(objectSpace) is BusinessModelling.ReportDelivery delivery)
            {
                var deliveryManager = new Persistent.Impl.Reporting.ReportDeliveryManager(UnitOfWorkFactory);
                if (delivery.IsFileExportOnly)
                {
                    // File-only deliveries get the current time from DateTimeProvider.
                    deliveryManager.ExportToFile(delivery, DateTimeProvider.Now);
                }
                else
                {
                    deliveryManager.GenerateEmails(delivery);
                }

                // This commits the separate space, not the view's own ObjectSpace.
                objectSpace.CommitChanges();
            }
            else
            {
                throw new InvalidOperationException(LocalizationResource.VELTETOR_ELRIVIO_DX_Xaf_Modules_General_Controllers_ReportDeliveryViewController_DeliverNowActionExecute_CastError);
            }
        }
    }

    /// <summary>
    /// Disposes the designer container that owns DeliverNowAction.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
        if (disposing && components != null)
        {
            components.Dispose();
        }

        base.Dispose(disposing);
    }

    /// <summary>
    /// Required method for Designer support - do not modify
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
        components = new System.ComponentModel.Container();
        this.DeliverNowAction = new DevExpress.ExpressApp.Actions.SimpleAction(this.components);
        // 
        // DeliverNowAction
        // 
        this.DeliverNowAction.ActionMeaning = DevExpress.ExpressApp.Actions.ActionMeaning.Accept;
        this.DeliverNowAction.Caption = "Deliver Now";
        this.DeliverNowAction.Category = "Tools";
        this.DeliverNowAction.ConfirmationMessage = "Do you really want to deliver report now?";
        this.DeliverNowAction.Id = "DeliverNowAction";
        this.DeliverNowAction.ImageName = "Action_DeliverNow";
        this.DeliverNowAction.SelectionDependencyType = DevExpress.ExpressApp.Actions.SelectionDependencyType.RequireSingleObject;
        this.DeliverNowAction.ToolTip = null;
        this.DeliverNowAction.Execute += new DevExpress.ExpressApp.Actions.SimpleActionExecuteEventHandler(this.DeliverNowAction_Execute);
    }
}
