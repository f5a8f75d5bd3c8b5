/*
 * Adds an Evaluate action, with the Control+Enter shortcut, to views of ObjectEvaluation objects,
 * and the controller reports OnlyForSysAdmin as true. With exactly one object selected, executing
 * the action calls EvaluateExpression on the current object and then refreshes the view.
 */
using System.ComponentModel;
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.Actions;
using DevExpress.ExpressApp.Editors;
using DevExpress.ExpressApp.Templates;
using DevExpress.ExpressApp.Xpo;
using DevExpress.Xpo;
using VELTETOR.Enterprise.Xaf;
using VELTETOR.Enterprise.BusinessModelling.DomainComponents;

namespace VELTETOR.Enterprise.Xaf.Controllers;

public class ObjectEvaluationViewController : ElrivioViewController
{
  private IContainer components = null!; 
  private SimpleAction EvaluateAction =null!;

  public override bool OnlyForSysAdmin => true;
 
  public ObjectEvaluationViewController()
  {
    InitializeComponent();
    RegisterActions(components);
  }

  protected override void OnActivated()
  {
    base.OnActivated();
  }
  protected override void OnViewControlsCreated()
  {
    base.OnViewControlsCreated();
  }
  protected override void OnDeactivated()
  {
    base.OnDeactivated();
  }

  private void EvaluateAction_Execute(object sender, SimpleActionExecuteEventArgs e)
  {
    ((ObjectEvaluation)e.CurrentObject).EvaluateExpression();
    // The refresh runs after EvaluateExpression, so the view redisplays the object in its
    // evaluated state.
    View.Refresh();
  }

  #region Component Designer generated code
  /// <summary> 
  /// Clean up any resources being used.
  /// </summary>
  protected override void Dispose(bool disposing)
  {
    // Disposing the container also disposes EvaluateAction, which was created with it.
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
    EvaluateAction = new SimpleAction(components);
    // 
    // EvaluateAction
    // 
    EvaluateAction.Caption = "Evaluate";
    EvaluateAction.Category = "PopupActions";
    EvaluateAction.ConfirmationMessage = null;
    EvaluateAction.Id = "EvaluateAction";
    EvaluateAction.ImageName = "Action_Evaluate";
    EvaluateAction.SelectionDependencyType = SelectionDependencyType.RequireSingleObject;
    EvaluateAction.Shortcut = "Control+Enter";
    EvaluateAction.Tag = "p";
    EvaluateAction.ToolTip = null;
    EvaluateAction.Execute += EvaluateAction_Execute;
    // 
    // ObjectEvaluationViewController
    // 
    TargetObjectType = typeof(ObjectEvaluation);

  }
  #endregion
}
