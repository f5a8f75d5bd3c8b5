using System.ComponentModel;

using DevExpress.ExpressApp;
using DevExpress.ExpressApp.Actions;

namespace VELTETOR.Enterprise.Xaf.Controllers;

partial class SysAdminWindowController
{
    private IContainer components;

    private SimpleAction SerializeSystemRolesAction;
    private SimpleAction DeserializeSystemRolesAction;
    private SimpleAction GenerateNotificationsAction;
    private PopupWindowShowAction ShowElementsWithoutImageAction;
    private SimpleAction UpdateSchemaAction;
    private SimpleAction SaveApplicationModelToStoreAction;
    private SingleChoiceAction UpdateHierarchicalNamesOfCompleteTreeAction;
    private SimpleAction SendAllEmailMessagesAction;

    protected override void Dispose(bool disposing)
    {
        if (disposing && (components != null))
        {
            components.Dispose();
        }
        base.Dispose(disposing);
    }

    private void InitializeComponent()
    {
        this.components = new Container();
        this.SerializeSystemRolesAction = new SimpleAction(this.components);
        this.DeserializeSystemRolesAction = new SimpleAction(this.components);
        this.GenerateNotificationsAction = new SimpleAction();
        this.ShowElementsWithoutImageAction = new PopupWindowShowAction();
        this.UpdateSchemaAction = new SimpleAction();
        this.SaveApplicationModelToStoreAction = new SimpleAction();
        this.UpdateHierarchicalNamesOfCompleteTreeAction = new SingleChoiceAction();
        this.SendAllEmailMessagesAction = new SimpleAction();
        // 
        // SerializeSystemRolesAction
        // 
        this.SerializeSystemRolesAction.Caption = "Serialize System Roles";
        this.SerializeSystemRolesAction.Category = "SecurityModel";
        this.SerializeSystemRolesAction.ConfirmationMessage = "Do you really want serialize system user to file?";
        this.SerializeSystemRolesAction.Id = "SerializeSystemRolesAction";
        this.SerializeSystemRolesAction.ImageName = "Action_SerializeSystemRoles";
        this.SerializeSystemRolesAction.Tag = "";
        this.SerializeSystemRolesAction.TargetViewNesting = Nesting.Root;
        this.SerializeSystemRolesAction.ToolTip = null;
        this.SerializeSystemRolesAction.Execute += new SimpleActionExecuteEventHandler(this.SerializeSystemRolesAction_Execute);
        // 
        // DeserializeSystemRolesAction
        // 
        this.DeserializeSystemRolesAction.Caption = "Deserialize System Roles";
        this.DeserializeSystemRolesAction.Category = "SecurityModel";
        this.DeserializeSystemRolesAction.ConfirmationMessage = "Do you really want deserialize system roles from file?";
        this.DeserializeSystemRolesAction.Id = "DeserializeSystemRolesAction";
        this.DeserializeSystemRolesAction.ImageName = "Action_DeserializeSystemRoles";
        this.DeserializeSystemRolesAction.Tag = "";
        this.DeserializeSystemRolesAction.TargetViewNesting = Nesting.Root;
        this.DeserializeSystemRolesAction.ToolTip = null;
        this.DeserializeSystemRolesAction.Execute += new SimpleActionExecuteEventHandler(this.DeserializeSystemRolesAction_Execute);
        // 
        // GenerateNotificationsAction
        // 
        this.GenerateNotificationsAction.Caption = "Generate Notifications";
        this.GenerateNotificationsAction.Category = "TaskServer";
        this.GenerateNotificationsAction.ConfirmationMessage = null;
        this.GenerateNotificationsAction.Id = "GenerateNotificationsAction";
        this.GenerateNotificationsAction.ToolTip = null;
        this.GenerateNotificationsAction.Execute += new SimpleActionExecuteEventHandler(this.GenerateNotificationsAction_Execute);
        // 
        // ShowElementsWithoutImageAction
        // 
        this.ShowElementsWithoutImageAction.AcceptButtonCaption = null;
        this.ShowElementsWithoutImageAction.CancelButtonCaption = null;
        this.ShowElementsWithoutImageAction.Caption = "Show Elements Without Image";
        this.ShowElementsWithoutImageAction.Category = "GlobalLayout";
        this.ShowElementsWithoutImageAction.ConfirmationMessage = null;
        this.ShowElementsWithoutImageAction.Id = "ShowElementsWithoutImageAction";
        this.ShowElementsWithoutImageAction.ToolTip = null;
        this.ShowElementsWithoutImageAction.CustomizePopupWindowParams += new CustomizePopupWindowParamsEventHandler(this.ShowElementsWithoutImageAction_CustomizePopupWindowParams);
        // 
        // UpdateSchemaAction
        // 
        this.UpdateSchemaAction.Caption = "Update Schema Action";
        this.UpdateSchemaAction.Category = "Tools";
        this.UpdateSchemaAction.ConfirmationMessage = null;
        this.UpdateSchemaAction.Id = "UpdateSchemaAction";
        this.UpdateSchemaAction.ToolTip = null;
        this.UpdateSchemaAction.Execute += new SimpleActionExecuteEventHandler(this.UpdateSchemaAction_Execute);
        // 
        // SaveApplicationModelToStoreAction
        // 
        this.SaveApplicationModelToStoreAction.Caption = "Save Application Model To Store";
        this.SaveApplicationModelToStoreAction.Category = "GlobalLayout";
        this.SaveApplicationModelToStoreAction.ConfirmationMessage = null;
        this.SaveApplicationModelToStoreAction.Id = "SaveApplicationModelToStoreAction";
        this.SaveApplicationModelToStoreAction.ToolTip = null;
        this.SaveApplicationModelToStoreAction.Execute += new SimpleActionExecuteEventHandler(this.SaveApplicationModelToStoreAction_Execute);
        // 
        // UpdateHierarchicalNamesOfCompleteTreeAction
        // 
        this.UpdateHierarchicalNamesOfCompleteTreeAction.Caption = "Update Hierarchical Names Of Complete Tree";
        this.UpdateHierarchicalNamesOfCompleteTreeAction.Category = "TaskServer";
        this.UpdateHierarchicalNamesOfCompleteTreeAction.ConfirmationMessage = null;
        this.UpdateHierarchicalNamesOfCompleteTreeAction.Id = "UpdateHierarchicalNamesOfCompleteTreeAction";
        this.UpdateHierarchicalNamesOfCompleteTreeAction.ImageName = "Action_UpdateHierarchicalNamesOfCompleteTree";
        this.UpdateHierarchicalNamesOfCompleteTreeAction.ItemType = SingleChoiceActionItemType.ItemIsOperation;
        this.UpdateHierarchicalNamesOfCompleteTreeAction.ToolTip = null;
        this.UpdateHierarchicalNamesOfCompleteTreeAction.Execute += new SingleChoiceActionExecuteEventHandler(this.UpdateHierarchicalNamesOfCompleteTreeAction_Execute);
        // 
        // SendAllEmailMessagesAction
        // 
        this.SendAllEmailMessagesAction.ActionMeaning = ActionMeaning.Accept;
        this.SendAllEmailMessagesAction.Caption = "Send All Email Messages";
        this.SendAllEmailMessagesAction.Category = "TaskServer";
        this.SendAllEmailMessagesAction.ConfirmationMessage = "Chcete odeslat v�echny �ekaj�c� emailov� zpr�vy?";
        this.SendAllEmailMessagesAction.Id = "SendAllEmailMessagesAction";
        this.SendAllEmailMessagesAction.ImageName = "Action_SendAllEmailMessages";
        this.SendAllEmailMessagesAction.ToolTip = null;
        this.SendAllEmailMessagesAction.Execute += new SimpleActionExecuteEventHandler(this.SendAllEmailMessagesAction_Execute);
        // 
        // SysAdminWindowController
        // 
        this.Actions.Add(this.SerializeSystemRolesAction);
        this.Actions.Add(this.DeserializeSystemRolesAction);
        this.Actions.Add(this.GenerateNotificationsAction);
        this.Actions.Add(this.ShowElementsWithoutImageAction);
        this.Actions.Add(this.UpdateSchemaAction);
        this.Actions.Add(this.SaveApplicationModelToStoreAction);
        this.Actions.Add(this.UpdateHierarchicalNamesOfCompleteTreeAction);
        this.Actions.Add(this.SendAllEmailMessagesAction);
        this.TargetWindowType = WindowType.Main;
    }
}
