/*
 * Handles the views that list conditional appearance rules, as the controller's TargetObjectType
 * is ConditionalAppearanceRule. Opening a list item is intercepted: the rule is cloned into a new
 * object space and shown in a modal dialog, whose accept updates the rule's existing model node
 * and whose close rebuilds the list. The clone action creates a new node from a copy whose id gets
 * a "_Clone" suffix, and the delete action removes the matching model node or throws when none is
 * found. Every change ends in the same refresh, which refills the hosting
 * ConditionalAppearanceRulesList from the application model.
 */
using System;
using System.ComponentModel;
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.Actions;
using DevExpress.ExpressApp.SystemModule;
using DevExpress.ExpressApp.ConditionalAppearance;

using VELTETOR.Enterprise.Xaf;
using VELTETOR.Enterprise.Xpo;
using VELTETOR.Enterprise.Xaf.Localization;
using VELTETOR.Enterprise.BusinessModelling.DomainComponents;

using VELTETOR.Enterprise.Xaf.Code;



namespace VELTETOR.Enterprise.Xaf.Controllers
{
  /// <summary>
  /// ConditionalAppearanceRuleViewController is used for editing and creating Conditional Appearance Rules of a Business Object. 
  /// </summary>
  public class ConditionalAppearanceRuleViewController : ElrivioViewController
  {
    /// <summary>
    /// Cached by the property below; null until first read.
    /// </summary>
    private ListViewProcessCurrentObjectController listViewProcessCurrentObjectController;

    private IContainer components = null!;
    private SimpleAction DeleteConditionalAppearanceAction = null!;
    private PopupWindowShowAction CloneConditionalAppearanceAction = null!;

    public override bool OnlyForSysAdmin => true;

    internal ListViewProcessCurrentObjectController ListViewProcessCurrentObjectController
    {
      get
      {
        // Looked up from the frame on first access; while the frame returns null, the lookup
        // repeats on every read.
        if (listViewProcessCurrentObjectController == null)
        {
          listViewProcessCurrentObjectController = Frame.GetController<ListViewProcessCurrentObjectController>();
        }
        return listViewProcessCurrentObjectController;
      }
    }

    public ConditionalAppearanceRuleViewController()
    {
      InitializeComponent();
      RegisterActions(components);
    }

    protected override void OnActivated()
    {
      base.OnActivated();
      // The handler added here is removed again in OnDeactivated, and the same controller is also
      // passed to EnableEditActionInNonPersistentView.
      if (ListViewProcessCurrentObjectController != null)
      {
        ListViewProcessCurrentObjectController.CustomProcessSelectedItem += processCurrentObjectController_CustomProcessSelectedItem;
        ViewControllerExtension.EnableEditActionInNonPersistentView(this, ListViewProcessCurrentObjectController);
      }
    }
    protected override void OnDeactivated()
    {
      if (ListViewProcessCurrentObjectController != null)
      {
        ListViewProcessCurrentObjectController.CustomProcessSelectedItem -= processCurrentObjectController_CustomProcessSelectedItem;
      }
      base.OnDeactivated();
    }

    private void processCurrentObjectController_CustomProcessSelectedItem(object? sender, CustomProcessListViewSelectedItemEventArgs e)
    {
      // Marking the event handled stops the default processing, so the current rule opens in the
      // custom modal dialog instead of the standard detail view.
      e.Handled = true;
      ConditionalAppearanceRule boRule = (ConditionalAppearanceRule)  View.CurrentObject;
      OpenConditionalAppearanceRule(boRule);
    }


    private void dc_Accepting(object sender, DialogControllerAcceptingEventArgs e)
    {
      // The dialog's current object is the clone made in OpenConditionalAppearanceRule; after
      // CheckModel it updates the existing node in the model class of its criteria type, and a
      // non-rule object leaves the model unchanged.
      ConditionalAppearanceRule boRule = e.AcceptActionArgs.CurrentObject as ConditionalAppearanceRule;
      if (boRule != null)
      {
        boRule.CheckModel();
        ConditionalAppearanceHelper.UpdateAppearanceRuleNodeInApplicationModel(Application.FindModelClass(boRule.CriteriaObjectType), boRule);
      }
    }

    private void dc_ViewClosed(object sender, EventArgs e)
    {
      // Runs whenever the dialog's view closes, so the list is rebuilt from the model after both
      // Apply and Cancel.
      RefreshConditionalAppearanceListViewFromApplicationModel();
    }
    private void CloneConditionalAppearanceAction_Execute(object sender, PopupWindowShowActionExecuteEventArgs e)
    {
      ConditionalAppearanceRule boRule = e.PopupWindowViewCurrentObject as ConditionalAppearanceRule;
      if (boRule != null)
      {
        boRule.CheckModel();
        // Uses Create rather than Update, so the clone is added as a new node beside the rule it
        // was copied from.
        ConditionalAppearanceHelper.CreateAppearanceRuleNodeInApplicationModel(Application.FindModelClass(boRule.CriteriaObjectType), boRule);
        RefreshConditionalAppearanceListViewFromApplicationModel();
      }
    }

    private void CloneConditionalAppearanceAction_CustomizePopupWindowParams(object sender, CustomizePopupWindowParamsEventArgs e)
    {
      IObjectSpace os = Application.CreateObjectSpace();
      ConditionalAppearanceRule rule = (ConditionalAppearanceRule)View.CurrentObject;
      ConditionalAppearanceRule bovc = os.CreateObject<ConditionalAppearanceRule>();
      bovc.SetPropertiesFromBORule(rule);
      // For example, a rule with id "Rule1" yields "Rule1_Clone", and cloning that copy yields
      // "Rule1_Clone_Clone".
      bovc.RuleId = rule.RuleId + "_Clone";

      DetailView dv = Application.CreateDetailView(os, bovc);
      dv.ViewEditMode = DevExpress.ExpressApp.Editors.ViewEditMode.Edit;
      e.View = dv;
    }

    private void DeleteConditionalAppearanceAction_Execute(object sender, SimpleActionExecuteEventArgs e)
    {
      ConditionalAppearanceRule boRule = e.CurrentObject as ConditionalAppearanceRule;
      if (boRule != null)
      {
        // The node is found by the rule's criteria type and id; when it exists it is removed and
        // the list refreshed, otherwise a localized error naming the class and the rule id is
        // thrown.
        DevExpress.ExpressApp.Model.IModelClass criteriaObjectType = Application.FindModelClass(boRule.CriteriaObjectType);
        IModelAppearanceRule rule = ConditionalAppearanceHelper.GetConditionalAppearanceRule(criteriaObjectType, boRule.RuleId);
        if (rule != null)
        {
          rule.Remove();
          RefreshConditionalAppearanceListViewFromApplicationModel();
        }
        else
        {
          throw new InvalidOperationException(string.Format(
            LocalizationResource
            .VELTETOR_ELRIVIO_DX_Xaf_Modules_General_Controllers_ConditionalAppearanceRuleViewController_DeleteConditionalAppearanceAction_Execute_ErrorMessage,
            criteriaObjectType.Name,
            boRule.RuleId));
        }
      }
    }

    private void OpenConditionalAppearanceRule(ConditionalAppearanceRule boRule)
    {
      if (boRule != null)
      {
        using(IElrivioObjectSpace os = Application.CreateElrivioObjectSpace())
        {
          // Editing a clone in its own unit of work keeps changes made in the dialog away from the
          // object shown in the list.
          boRule = boRule.Clone(os.ElrivioUnitOfWork);
          DetailView dv = Application.CreateDetailView(os, boRule);
          ShowViewParameters svp = new ShowViewParameters();
          DialogController dc = Application.CreateController<DialogController>();
          dc.Accepting += dc_Accepting;
          dc.ViewClosed += dc_ViewClosed;

          dv.ViewEditMode = DevExpress.ExpressApp.Editors.ViewEditMode.Edit;
          svp.CreatedView = dv;
          svp.TargetWindow = TargetWindow.NewModalWindow;
          svp.CreateAllControllers = true;
          svp.Context = TemplateContext.PopupWindow;
          // Clearing the list first leaves the dialog controller as the only controller passed in
          // explicitly, while CreateAllControllers still lets the usual controllers be created.
          svp.Controllers.Clear();
          svp.Controllers.Add(dc);
          Application.ShowViewStrategy.ShowView(svp, new ShowViewSource(null, null));
        }
      }
    }

    private void RefreshConditionalAppearanceListViewFromApplicationModel()
    {
      // The list is rebuilt only when this controller runs in a nested frame inside a detail view;
      // that view's current object must be a ConditionalAppearanceRulesList, otherwise the cast
      // throws. The rules are cleared and refilled from the model class of its TargetType using
      // the list's own session, and View.Refresh runs in every case.
      if (Frame is NestedFrame nestedFrame)
      {
        if (nestedFrame.ViewItem?.View is DetailView dv)
        {
          ConditionalAppearanceRulesList boObject = (ConditionalAppearanceRulesList)dv.CurrentObject;
          Type targetType = boObject.TargetType;
          DevExpress.ExpressApp.Model.IModelClass classInfo = Application.Model.BOModel.GetClass(targetType);
          boObject.ConditionalAppearanceRules.Clear();
          ConditionalAppearanceHelper.CreateConditionalAppearancesListFromApplicationModel(ref boObject, classInfo, boObject.ElrivioSession);
        }
      }
      View.Refresh();
    }

    #region Component Designer generated code

    /// <summary> 
    /// Clean up any resources being used.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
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
      DeleteConditionalAppearanceAction = new SimpleAction(components);
      CloneConditionalAppearanceAction = new PopupWindowShowAction(components);
      // 
      // DeleteConditionalAppearanceAction
      // 
      DeleteConditionalAppearanceAction.Caption = "Delete Conditional Appearance";
      DeleteConditionalAppearanceAction.Category = "Edit";
      DeleteConditionalAppearanceAction.ConfirmationMessage = "Do you really want to delete this appearance rule?";
      DeleteConditionalAppearanceAction.Id = "DeleteConditionalAppearanceAction";
      DeleteConditionalAppearanceAction.ImageName = "Action_DeleteConditionalAppearance";
      DeleteConditionalAppearanceAction.SelectionDependencyType = SelectionDependencyType.RequireSingleObject;
      DeleteConditionalAppearanceAction.TargetObjectType = typeof(ConditionalAppearanceRule);
      DeleteConditionalAppearanceAction.ToolTip = null;
      DeleteConditionalAppearanceAction.Execute += DeleteConditionalAppearanceAction_Execute;
      // 
      // CloneConditionalAppearanceAction
      // 
      CloneConditionalAppearanceAction.AcceptButtonCaption = null;
      CloneConditionalAppearanceAction.CancelButtonCaption = null;
      CloneConditionalAppearanceAction.Caption = "Clone Conditional Appearance";
      CloneConditionalAppearanceAction.Category = "Edit";
      CloneConditionalAppearanceAction.ConfirmationMessage = null;
      CloneConditionalAppearanceAction.Id = "CloneConditionalAppearanceAction";
      CloneConditionalAppearanceAction.ImageName = "Action_CloneConditionalAppearance";
      CloneConditionalAppearanceAction.SelectionDependencyType = SelectionDependencyType.RequireSingleObject;
      CloneConditionalAppearanceAction.TargetObjectType = typeof(ConditionalAppearanceRule);
      CloneConditionalAppearanceAction.ToolTip = null;
      CloneConditionalAppearanceAction.CustomizePopupWindowParams += CloneConditionalAppearanceAction_CustomizePopupWindowParams;
      CloneConditionalAppearanceAction.Execute += CloneConditionalAppearanceAction_Execute;
      // 
      // ConditionalAppearanceRuleViewController
      // 
      TargetObjectType = typeof(ConditionalAppearanceRule);
    }
    #endregion
  }
}
