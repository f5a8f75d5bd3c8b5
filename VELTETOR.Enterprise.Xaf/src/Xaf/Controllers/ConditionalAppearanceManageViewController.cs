/*
 * Lets a system administrator edit and create conditional appearance rules for the object type
 * shown in the current view, through two popup actions. For editing, a rules-list object is built
 * in a fresh object space from the application model's class node and shown in a detail view whose
 * Apply button does not save that object space. For creating, a new rule with a generated id is
 * shown in edit mode, and on accept it is checked and written as a node into the application
 * model. Both paths end by saving the view model and making the frame's AppearanceController drop
 * its cached rules and re-apply them.
 */
using System;
using System.ComponentModel;
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.Actions;
using DevExpress.ExpressApp.SystemModule;
using DevExpress.ExpressApp.ConditionalAppearance;
using VELTETOR.Enterprise.Xaf;
using VELTETOR.Enterprise.Xpo;
using VELTETOR.Enterprise.BusinessModelling.DomainComponents;

using VELTETOR.Enterprise.Xaf.Code;

namespace VELTETOR.Enterprise.Xaf.Controllers;

/// <summary>
/// ConditionalAppearanceManageViewController provides functionality to Edit and Create a Conditional Appearance of a BusinessClass
/// </summary>
public class ConditionalAppearanceManageViewController : ElrivioViewController
{
  /// <summary>
  /// Set when the edit popup is customized and read again in its Execute handler, so the popup must
  /// have been shown before Execute runs.
  /// </summary>
  private DialogController dialogController;

  private IContainer components = null!;
  private PopupWindowShowAction EditConditionalAppearanceAction = null!;
  private PopupWindowShowAction CreateConditionalAppearanceAction = null!;

  public override bool OnlyForSysAdmin => true;

  public ConditionalAppearanceManageViewController()
  {
    InitializeComponent();
    RegisterActions(components);
  }

  /// <summary>
  /// Creates a ConditionalAppearancRulesList-Object that contains a List of Conditional Appearance Rules for the Type of the View
  /// </summary>
  public ConditionalAppearanceRulesList CreateConditionalAppearanceRulesList(IElrivioObjectSpace objectSpace)
  {
    // The list is created in the caller's object space and bound to the view's type before the
    // helper fills it from the model class node; it is passed by ref, so the helper may replace
    // the instance that is returned.
    ConditionalAppearanceRulesList list = objectSpace.CreateObject<ConditionalAppearanceRulesList>();
    Type targetType = View.ObjectTypeInfo.Type;
    list.SetTargetType(targetType);
    DevExpress.ExpressApp.Model.IModelClass classInfo = Application.Model.BOModel.GetClass(targetType);
    ConditionalAppearanceHelper.CreateConditionalAppearancesListFromApplicationModel(ref list, classInfo, objectSpace.ElrivioUnitOfWork);
    return list;
  }

  /// <summary>
  /// Refreshes the current Conditional Appearance from Application Model. 
  /// </summary>
  private void RefrestCondtionalAppearanceFromApplicationModel()
  {
    // The model is saved before the rules cache is reset, so the reset and refresh work against
    // the current application model; if the frame has no AppearanceController, only the save
    // happens.
    View.SaveModel();
    AppearanceController appearanceController = Frame.GetController<AppearanceController>();
    if (appearanceController != null)
    {
      appearanceController.ResetRulesCache();
      appearanceController.Refresh();
    }
  }

  /// <summary>
  /// Create a PopupView on execution that contains the Conditional Appearance Rules of the current View. 
  /// </summary>
  private void EditConditionalAppearanceAction_CustomizePopupWindowParams(object sender, CustomizePopupWindowParamsEventArgs e)
  {
    IElrivioObjectSpace os = Application.CreateElrivioObjectSpace();
    ConditionalAppearanceRulesList list = CreateConditionalAppearanceRulesList(os);
    dialogController = e.DialogController;
    e.View = Application.CreateDetailView(os, list);
    // With SaveOnAccept off, accepting does not commit the popup's object space, and the accept
    // button reads Apply instead of its default caption.
    e.DialogController.SaveOnAccept = false;
    e.DialogController.CanCloseWindow = true;
    e.DialogController.AcceptAction.Caption = "Apply";
  }

  private void EditConditionalAppearanceAction_Execute(object sender, PopupWindowShowActionExecuteEventArgs e)
  {
    dialogController.CanCloseWindow = true;
    RefrestCondtionalAppearanceFromApplicationModel();
  }

  /// <summary>
  /// Creates a new Conditional Appearance Rule. 
  /// </summary>
  private void CreateConditionalAppearanceAction_CustomizePopupWindowParams(object sender, CustomizePopupWindowParamsEventArgs e)
  {
    IObjectSpace os = Application.CreateObjectSpace();
    ConditionalAppearanceRule bcar = os.CreateObject<ConditionalAppearanceRule>();
    // The criteria type is the view's object type, and the id combines the view id with a new
    // GUID, so two created rules never share an id.
    bcar.SetCriteriaObjectType(View.ObjectTypeInfo.Type);

    bcar.SetRuleId(View.Id, System.Guid.NewGuid().ToString());
    DetailView dv = Application.CreateDetailView(os, bcar);

    dv.ViewEditMode = DevExpress.ExpressApp.Editors.ViewEditMode.Edit;
    e.View = dv;
  }

  private void CreateConditionalAppearanceAction_Execute(object sender, PopupWindowShowActionExecuteEventArgs e)
  {
    Type type = View.ObjectTypeInfo.Type;
    DevExpress.ExpressApp.Model.IModelClass modelClass = Application.Model.BOModel.GetClass(type);
    ConditionalAppearanceRule bovc = (ConditionalAppearanceRule)e.PopupWindowViewCurrentObject;
    // If CheckModel throws, no node is created and no refresh happens.
    bovc.CheckModel();
    ConditionalAppearanceHelper.CreateAppearanceRuleNodeInApplicationModel(modelClass, bovc);
    RefrestCondtionalAppearanceFromApplicationModel();
  }

  #region Component Designer generated code

  /// <summary> 
  /// Clean up any resources being used.
  /// </summary>
  protected override void Dispose(bool disposing)
  {
    // Disposing the container also disposes both actions, since they were created with it.
    if (disposing && (components != null))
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
    EditConditionalAppearanceAction = new PopupWindowShowAction(components);
    CreateConditionalAppearanceAction = new PopupWindowShowAction(components);
    // 
    // EditConditionalAppearanceAction
    // 
    EditConditionalAppearanceAction.AcceptButtonCaption = null;
    EditConditionalAppearanceAction.CancelButtonCaption = null;
    EditConditionalAppearanceAction.Caption = "Edit Conditional Appearance";
    EditConditionalAppearanceAction.Category = "SystemAppearance";
    EditConditionalAppearanceAction.ConfirmationMessage = null;
    EditConditionalAppearanceAction.Id = "EditConditionalAppearanceAction";
    EditConditionalAppearanceAction.ImageName = "Action_EditConditionalAppearance";
    EditConditionalAppearanceAction.ToolTip = null;
    EditConditionalAppearanceAction.CustomizePopupWindowParams += EditConditionalAppearanceAction_CustomizePopupWindowParams;
    EditConditionalAppearanceAction.Execute += EditConditionalAppearanceAction_Execute;
    // 
    // CreateConditionalAppearanceAction
    // 
    CreateConditionalAppearanceAction.AcceptButtonCaption = null;
    CreateConditionalAppearanceAction.CancelButtonCaption = null;
    CreateConditionalAppearanceAction.Caption = "Create Conditional Appearance";
    CreateConditionalAppearanceAction.Category = "SystemAppearance";
    CreateConditionalAppearanceAction.ConfirmationMessage = null;
    CreateConditionalAppearanceAction.Id = "CreateConditionalAppearanceAction";
    CreateConditionalAppearanceAction.ImageName = "Action_CreateConditionalAppearance";
    CreateConditionalAppearanceAction.ToolTip = null;
    CreateConditionalAppearanceAction.CustomizePopupWindowParams += CreateConditionalAppearanceAction_CustomizePopupWindowParams;
    CreateConditionalAppearanceAction.Execute += CreateConditionalAppearanceAction_Execute;

  }
  #endregion
}
