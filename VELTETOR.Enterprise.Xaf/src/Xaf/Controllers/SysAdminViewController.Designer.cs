namespace VELTETOR.Enterprise.Xaf.Controllers;

partial class SysAdminViewController
{
    private System.ComponentModel.IContainer components = null;
    private DevExpress.ExpressApp.Actions.SimpleAction SetObjectsAsTemporarilyUnlockedAction;
    public DevExpress.ExpressApp.Actions.SimpleAction SetDocumentationPageToViewAction;
    private DevExpress.ExpressApp.Actions.SingleChoiceAction SwitchMasterDetailModeAction;
    private DevExpress.ExpressApp.Actions.SimpleAction ShowObjectEvaluationResultAction;

    protected override void Dispose(bool disposing)
    {
        if (disposing && components != null)
        {
            components.Dispose();
        }
        base.Dispose(disposing);
    }

    private void InitializeComponent()
    {
            this.components = new System.ComponentModel.Container();
            this.SetObjectsAsTemporarilyUnlockedAction = new DevExpress.ExpressApp.Actions.SimpleAction(this.components);
            this.SetDocumentationPageToViewAction = new DevExpress.ExpressApp.Actions.SimpleAction(this.components);
            this.SwitchMasterDetailModeAction = new DevExpress.ExpressApp.Actions.SingleChoiceAction(this.components);
            DevExpress.ExpressApp.Actions.ChoiceActionItem choiceActionItem1 = new DevExpress.ExpressApp.Actions.ChoiceActionItem();
            DevExpress.ExpressApp.Actions.ChoiceActionItem choiceActionItem2 = new DevExpress.ExpressApp.Actions.ChoiceActionItem();
            DevExpress.ExpressApp.Actions.ChoiceActionItem choiceActionItem3 = new DevExpress.ExpressApp.Actions.ChoiceActionItem();
            this.ShowObjectEvaluationResultAction = new DevExpress.ExpressApp.Actions.SimpleAction(this.components);
            // 
            // SetObjectsAsTemporarilyUnlockedAction
            // 
            this.SetObjectsAsTemporarilyUnlockedAction.Caption = "Set Objects As Temporarily Unlocked";
            this.SetObjectsAsTemporarilyUnlockedAction.Category = "Tools";
            this.SetObjectsAsTemporarilyUnlockedAction.ConfirmationMessage = null;
            this.SetObjectsAsTemporarilyUnlockedAction.Id = "SetObjectsAsTemporarilyUnlockedAction";
            this.SetObjectsAsTemporarilyUnlockedAction.SelectionDependencyType = DevExpress.ExpressApp.Actions.SelectionDependencyType.RequireMultipleObjects;
            this.SetObjectsAsTemporarilyUnlockedAction.ToolTip = null;
            this.SetObjectsAsTemporarilyUnlockedAction.Execute += new DevExpress.ExpressApp.Actions.SimpleActionExecuteEventHandler(this.SetObjectsAsTemporarilyUnlockedAction_Execute);
            // 
            // SetDocumentationPageToViewAction
            // 
            this.SetDocumentationPageToViewAction.Caption = "Set Documentation Page To View Action";
            this.SetDocumentationPageToViewAction.Category = "ViewDesign";
            this.SetDocumentationPageToViewAction.ConfirmationMessage = null;
            this.SetDocumentationPageToViewAction.Id = "SetDocumentationPageToViewAction";
            this.SetDocumentationPageToViewAction.ImageName = "Action_SetDocumentationPageToView";
            this.SetDocumentationPageToViewAction.Shortcut = "Control+Alt+F1";
            this.SetDocumentationPageToViewAction.ToolTip = null;
            this.SetDocumentationPageToViewAction.Execute += new DevExpress.ExpressApp.Actions.SimpleActionExecuteEventHandler(this.SetDocumentationPageToViewAction_Execute);
            // 
            // SwitchMasterDetailModeAction
            // 
            this.SwitchMasterDetailModeAction.Caption = "Switch Detail Mode";
            this.SwitchMasterDetailModeAction.Category = "ViewLayout";
            this.SwitchMasterDetailModeAction.ConfirmationMessage = null;
            this.SwitchMasterDetailModeAction.Id = "SwitchMasterDetailModeAction";
            this.SwitchMasterDetailModeAction.ImageName = "Action_SwitchMasterDetailModeAction_ShowForm";
            choiceActionItem1.Caption = "Hide Form";
            choiceActionItem1.Data = "ListViewOnly";
            choiceActionItem1.Id = "Hide Form";
            choiceActionItem1.ImageName = "Action_SwitchMasterDetailModeAction_HideForm";
            choiceActionItem1.Shortcut = null;
            choiceActionItem1.ToolTip = null;
            choiceActionItem2.Caption = "Show Form Next To ListView";
            choiceActionItem2.Data = "Horizontal";
            choiceActionItem2.Id = "Show Form Next To ListView";
            choiceActionItem2.ImageName = "Action_SwitchMasterDetailLayoutDirection_Horizontal";
            choiceActionItem2.Shortcut = null;
            choiceActionItem2.ToolTip = null;
            choiceActionItem3.Caption = "Show Form Under ListView";
            choiceActionItem3.Data = "Vertical";
            choiceActionItem3.Id = "Show Form Under ListView";
            choiceActionItem3.ImageName = "Action_SwitchMasterDetailLayoutDirection_Vertical";
            choiceActionItem3.Shortcut = null;
            choiceActionItem3.ToolTip = null;
            this.SwitchMasterDetailModeAction.Items.Add(choiceActionItem1);
            this.SwitchMasterDetailModeAction.Items.Add(choiceActionItem2);
            this.SwitchMasterDetailModeAction.Items.Add(choiceActionItem3);
            this.SwitchMasterDetailModeAction.ItemType = DevExpress.ExpressApp.Actions.SingleChoiceActionItemType.ItemIsOperation;
            this.SwitchMasterDetailModeAction.TargetViewNesting = DevExpress.ExpressApp.Nesting.Root;
            this.SwitchMasterDetailModeAction.TargetViewType = DevExpress.ExpressApp.ViewType.ListView;
            this.SwitchMasterDetailModeAction.ToolTip = null;
            this.SwitchMasterDetailModeAction.TypeOfView = typeof(DevExpress.ExpressApp.ListView);
            this.SwitchMasterDetailModeAction.Execute += new DevExpress.ExpressApp.Actions.SingleChoiceActionExecuteEventHandler(this.SwitchMasterDetailModeAction_Execute);
            // 
            // ShowObjectEvaluationResultAction
            // 
            this.ShowObjectEvaluationResultAction.Caption = "Show Object Evaluation Result";
            this.ShowObjectEvaluationResultAction.Category = "ViewOperations";
            this.ShowObjectEvaluationResultAction.ConfirmationMessage = null;
            this.ShowObjectEvaluationResultAction.Id = "ShowObjectEvaluationResultAction";
            this.ShowObjectEvaluationResultAction.ImageName = "Action_ShowObjectEvaluationResult";
            this.ShowObjectEvaluationResultAction.SelectionDependencyType = DevExpress.ExpressApp.Actions.SelectionDependencyType.RequireMultipleObjects;
            this.ShowObjectEvaluationResultAction.Shortcut = "Control+Alt+E";
            this.ShowObjectEvaluationResultAction.Tag = "p";
            this.ShowObjectEvaluationResultAction.TargetObjectType = typeof(VELTETOR.Enterprise.BusinessModelling.ElrivioBaseObject);
            this.ShowObjectEvaluationResultAction.ToolTip = null;
            this.ShowObjectEvaluationResultAction.Execute += new DevExpress.ExpressApp.Actions.SimpleActionExecuteEventHandler(this.ShowObjectEvaluationResultAction_Execute);
            // 
            // SysAdminViewController
            // 
            this.Actions.Add(this.SetObjectsAsTemporarilyUnlockedAction);
            this.Actions.Add(this.SetDocumentationPageToViewAction);
            this.Actions.Add(this.SwitchMasterDetailModeAction);
            this.Actions.Add(this.ShowObjectEvaluationResultAction);

    }
  }
