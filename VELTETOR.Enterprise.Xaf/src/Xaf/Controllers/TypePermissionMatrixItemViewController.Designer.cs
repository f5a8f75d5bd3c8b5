namespace VELTETOR.Enterprise.Xaf.Controllers;


partial class TypePermissionMatrixItemViewController
{
    /// <summary>
    /// Required designer variable.
    /// </summary>
    private System.ComponentModel.IContainer? components = null;

    /// <summary>
    /// Clean up any resources being used.
    /// </summary>
    /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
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
        DevExpress.ExpressApp.Actions.ChoiceActionItem choiceActionItem1 = new DevExpress.ExpressApp.Actions.ChoiceActionItem();
        DevExpress.ExpressApp.Actions.ChoiceActionItem choiceActionItem2 = new DevExpress.ExpressApp.Actions.ChoiceActionItem();
        DevExpress.ExpressApp.Actions.ChoiceActionItem choiceActionItem3 = new DevExpress.ExpressApp.Actions.ChoiceActionItem();
        DevExpress.ExpressApp.Actions.ChoiceActionItem choiceActionItem4 = new DevExpress.ExpressApp.Actions.ChoiceActionItem();
        DevExpress.ExpressApp.Actions.ChoiceActionItem choiceActionItem5 = new DevExpress.ExpressApp.Actions.ChoiceActionItem();
        DevExpress.ExpressApp.Actions.ChoiceActionItem choiceActionItem6 = new DevExpress.ExpressApp.Actions.ChoiceActionItem();
        DevExpress.ExpressApp.Actions.ChoiceActionItem choiceActionItem7 = new DevExpress.ExpressApp.Actions.ChoiceActionItem();
        DevExpress.ExpressApp.Actions.ChoiceActionItem choiceActionItem8 = new DevExpress.ExpressApp.Actions.ChoiceActionItem();
        DevExpress.ExpressApp.Actions.ChoiceActionItem choiceActionItem9 = new DevExpress.ExpressApp.Actions.ChoiceActionItem();
        DevExpress.ExpressApp.Actions.ChoiceActionItem choiceActionItem10 = new DevExpress.ExpressApp.Actions.ChoiceActionItem();
        DevExpress.ExpressApp.Actions.ChoiceActionItem choiceActionItem11 = new DevExpress.ExpressApp.Actions.ChoiceActionItem();
        DevExpress.ExpressApp.Actions.ChoiceActionItem choiceActionItem12 = new DevExpress.ExpressApp.Actions.ChoiceActionItem();
        DevExpress.ExpressApp.Actions.ChoiceActionItem choiceActionItem13 = new DevExpress.ExpressApp.Actions.ChoiceActionItem();
        DevExpress.ExpressApp.Actions.ChoiceActionItem choiceActionItem14 = new DevExpress.ExpressApp.Actions.ChoiceActionItem();
        this.DenyPermissionsAction = new DevExpress.ExpressApp.Actions.SingleChoiceAction(this.components);
        this.AllowPermissionsAction = new DevExpress.ExpressApp.Actions.SingleChoiceAction(this.components);
        this.ClearPermissionsAction = new DevExpress.ExpressApp.Actions.SimpleAction(this.components);
        //
        // DenyPermissionsAction
        //
        this.DenyPermissionsAction.Caption = "Deny";
        this.DenyPermissionsAction.Category = "Link";
        this.DenyPermissionsAction.ConfirmationMessage = null;
        this.DenyPermissionsAction.Id = "DenyPermissionsAction";
        this.DenyPermissionsAction.ImageName = "Action_DenyPermissions";
        choiceActionItem1.Caption = "All";
        choiceActionItem1.Id = "All";
        choiceActionItem1.ImageName = null;
        choiceActionItem1.Shortcut = null;
        choiceActionItem1.ToolTip = null;
        choiceActionItem2.Caption = "Modification";
        choiceActionItem2.Id = "Modification";
        choiceActionItem2.ImageName = null;
        choiceActionItem2.Shortcut = null;
        choiceActionItem2.ToolTip = null;
        choiceActionItem3.BeginGroup = true;
        choiceActionItem3.Caption = "Create";
        choiceActionItem3.Id = "Create";
        choiceActionItem3.ImageName = null;
        choiceActionItem3.Shortcut = null;
        choiceActionItem3.ToolTip = null;
        choiceActionItem4.Caption = "Read";
        choiceActionItem4.Id = "Read";
        choiceActionItem4.ImageName = null;
        choiceActionItem4.Shortcut = null;
        choiceActionItem4.ToolTip = null;
        choiceActionItem5.Caption = "Write";
        choiceActionItem5.Id = "Write";
        choiceActionItem5.ImageName = null;
        choiceActionItem5.Shortcut = null;
        choiceActionItem5.ToolTip = null;
        choiceActionItem6.Caption = "Delete";
        choiceActionItem6.Id = "Delete";
        choiceActionItem6.ImageName = null;
        choiceActionItem6.Shortcut = null;
        choiceActionItem6.ToolTip = null;
        choiceActionItem7.Caption = "Navigate";
        choiceActionItem7.Id = "Navigate";
        choiceActionItem7.ImageName = null;
        choiceActionItem7.Shortcut = null;
        choiceActionItem7.ToolTip = null;
        this.DenyPermissionsAction.Items.Add(choiceActionItem1);
        this.DenyPermissionsAction.Items.Add(choiceActionItem2);
        this.DenyPermissionsAction.Items.Add(choiceActionItem3);
        this.DenyPermissionsAction.Items.Add(choiceActionItem4);
        this.DenyPermissionsAction.Items.Add(choiceActionItem5);
        this.DenyPermissionsAction.Items.Add(choiceActionItem6);
        this.DenyPermissionsAction.Items.Add(choiceActionItem7);
        this.DenyPermissionsAction.ItemType = DevExpress.ExpressApp.Actions.SingleChoiceActionItemType.ItemIsOperation;
        this.DenyPermissionsAction.PaintStyle = DevExpress.ExpressApp.Templates.ActionItemPaintStyle.CaptionAndImage;
        this.DenyPermissionsAction.SelectionDependencyType = DevExpress.ExpressApp.Actions.SelectionDependencyType.RequireMultipleObjects;
        this.DenyPermissionsAction.ToolTip = null;
        this.DenyPermissionsAction.Execute += new DevExpress.ExpressApp.Actions.SingleChoiceActionExecuteEventHandler(this.DenyPermissionAction_Execute);
        //
        // AllowPermissionsAction
        //
        this.AllowPermissionsAction.Caption = "Allow";
        this.AllowPermissionsAction.Category = "Link";
        this.AllowPermissionsAction.ConfirmationMessage = null;
        this.AllowPermissionsAction.Id = "AllowPermissionsAction";
        this.AllowPermissionsAction.ImageName = "Action_AllowPermissions";
        choiceActionItem8.Caption = "Full Access";
        choiceActionItem8.Id = "All";
        choiceActionItem8.ImageName = null;
        choiceActionItem8.Shortcut = null;
        choiceActionItem8.ToolTip = null;
        choiceActionItem9.Caption = "Read Only";
        choiceActionItem9.Id = "ReadOnlyAccess";
        choiceActionItem9.ImageName = null;
        choiceActionItem9.Shortcut = null;
        choiceActionItem9.ToolTip = null;
        choiceActionItem10.BeginGroup = true;
        choiceActionItem10.Caption = "Create";
        choiceActionItem10.Id = "Create";
        choiceActionItem10.ImageName = null;
        choiceActionItem10.Shortcut = null;
        choiceActionItem10.ToolTip = null;
        choiceActionItem11.Caption = "Read";
        choiceActionItem11.Id = "Read";
        choiceActionItem11.ImageName = null;
        choiceActionItem11.Shortcut = null;
        choiceActionItem11.ToolTip = null;
        choiceActionItem12.Caption = "Write";
        choiceActionItem12.Id = "Write";
        choiceActionItem12.ImageName = null;
        choiceActionItem12.Shortcut = null;
        choiceActionItem12.ToolTip = null;
        choiceActionItem13.Caption = "Delete";
        choiceActionItem13.Id = "Delete";
        choiceActionItem13.ImageName = null;
        choiceActionItem13.Shortcut = null;
        choiceActionItem13.ToolTip = null;
        choiceActionItem14.Caption = "Navigate";
        choiceActionItem14.Id = "Navigate";
        choiceActionItem14.ImageName = null;
        choiceActionItem14.Shortcut = null;
        choiceActionItem14.ToolTip = null;
        this.AllowPermissionsAction.Items.Add(choiceActionItem8);
        this.AllowPermissionsAction.Items.Add(choiceActionItem9);
        this.AllowPermissionsAction.Items.Add(choiceActionItem10);
        this.AllowPermissionsAction.Items.Add(choiceActionItem11);
        this.AllowPermissionsAction.Items.Add(choiceActionItem12);
        this.AllowPermissionsAction.Items.Add(choiceActionItem13);
        this.AllowPermissionsAction.Items.Add(choiceActionItem14);
        this.AllowPermissionsAction.ItemType = DevExpress.ExpressApp.Actions.SingleChoiceActionItemType.ItemIsOperation;
        this.AllowPermissionsAction.PaintStyle = DevExpress.ExpressApp.Templates.ActionItemPaintStyle.CaptionAndImage;
        this.AllowPermissionsAction.SelectionDependencyType = DevExpress.ExpressApp.Actions.SelectionDependencyType.RequireMultipleObjects;
        this.AllowPermissionsAction.ToolTip = null;
        this.AllowPermissionsAction.Execute += new DevExpress.ExpressApp.Actions.SingleChoiceActionExecuteEventHandler(this.AllowPermissionsAction_Execute);
        //
        // ClearPermissionsAction
        //
        this.ClearPermissionsAction.Caption = "Clear";
        this.ClearPermissionsAction.Category = "Link";
        this.ClearPermissionsAction.ConfirmationMessage = null;
        this.ClearPermissionsAction.Id = "ClearPermissionsAction";
        this.ClearPermissionsAction.ImageName = "Action_ClearPermissions";
        this.ClearPermissionsAction.SelectionDependencyType = DevExpress.ExpressApp.Actions.SelectionDependencyType.RequireMultipleObjects;
        this.ClearPermissionsAction.ToolTip = null;
        this.ClearPermissionsAction.Execute += new DevExpress.ExpressApp.Actions.SimpleActionExecuteEventHandler(this.ClearPermissionsAction_Execute);
        // 
        // TypePermissionMatrixItemViewController
        // 
        this.Actions.Add(this.DenyPermissionsAction);
        this.Actions.Add(this.AllowPermissionsAction);
        this.Actions.Add(this.ClearPermissionsAction);
        this.TargetObjectType = typeof(VELTETOR.Enterprise.BusinessModelling.DomainComponents.TypePermissionMatrixItem);
        this.TargetViewNesting = DevExpress.ExpressApp.Nesting.Nested;
        this.TargetViewType = DevExpress.ExpressApp.ViewType.ListView;

    }

    #endregion

    private DevExpress.ExpressApp.Actions.SingleChoiceAction DenyPermissionsAction;
    private DevExpress.ExpressApp.Actions.SingleChoiceAction AllowPermissionsAction;
    private DevExpress.ExpressApp.Actions.SimpleAction ClearPermissionsAction;
}
