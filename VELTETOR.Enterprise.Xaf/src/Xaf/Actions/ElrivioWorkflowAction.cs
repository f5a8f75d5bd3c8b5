/*
 * Runs a workflow step as a simple action, either directly or through a modal popup created by the
 * CreatePopupWindow callback. The work runs in an Elrivio object space that the caller passes to
 * DoExecute(objectSpace) or that is created from the application. While DoExecute(objectSpace)
 * runs, _workflowExecuting and _customExecuteObjectSpace carry that call's state into RaiseExecute
 * and OnExecuted. _workflowExecuted carries back whether the Execute callback reported success.
 * Each lifecycle stage is forwarded to Options.Events with a context, and all contexts of one run
 * share a single CustomMetadata. The Execute callback must set context.ExecutedSuccessfully,
 * because the commit depends on it.
 */
using System.ComponentModel;
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.Actions;
using DevExpress.ExpressApp.SystemModule;
using VELTETOR.Enterprise.BusinessModelling;
using VELTETOR.Enterprise.Xaf.Actions.Build;
using VELTETOR.Enterprise.Xaf.Actions.Helpers;
using VELTETOR.Enterprise.Xaf.Actions.Options;
using VELTETOR.Enterprise.Xpo;
using VELTETOR.Utils;
using VELTETOR.Utils.Metadata;

namespace VELTETOR.Enterprise.Xaf.Actions;

public class ElrivioWorkflowAction : SimpleAction, IElrivioXafAction, IBuildXafAction
{
  private CustomMetadata? _customMetadata;
  /// <summary>
  /// Non-null only inside DoExecute(objectSpace). RaiseExecute then uses it instead of creating its
  /// own object space.
  /// </summary>
  private IElrivioObjectSpace? _customExecuteObjectSpace;
  /// <summary>
  /// True only inside DoExecute(objectSpace). It stops OnExecuted from raising the Executed
  /// callback; such callers can raise it themselves through InvokeOnExecuted.
  /// </summary>
  private bool _workflowExecuting;
  /// <summary>
  /// Reset in OnExecuting and set by CommitWorkflowObjectSpace. It stays false when the run is
  /// cancelled or never reaches the commit step.
  /// </summary>
  private bool _workflowExecuted;

  public ElrivioWorkflowActionOptions Options { get; }

  private bool IsExecuteRegistered { get; set; }

  internal ElrivioWorkflowAction(ElrivioWorkflowActionOptions options, string id, string? category)
    : base(options.Adapter.GetController(), id, category)
  {
    Options = options;
  }

  protected override void OnExecuting(CancelEventArgs e)
  {
    _customMetadata = new CustomMetadata();
    _workflowExecuted = false;

    base.OnExecuting(e);

    if (Options.Events.Executing != null && e.Cancel == false)
    {
      var context = new WorkflowExecutingContext(this, e, _customMetadata);
      Options.Events.Executing(context);
    }
  }

  protected override void OnExecuteCanceled(ActionBaseEventArgs e)
  {
    base.OnExecuteCanceled(e);

    if (Options.Events.ExecuteCanceled != null)
    {
      var context = new WorkflowExecuteCanceledContext(this, e, _customMetadata);
      Options.Events.ExecuteCanceled(context);
    }
  }

  protected override void OnExecuteCompleted(ActionBaseEventArgs e)
  {
    base.OnExecuteCompleted(e);

    if (Options.Events.ExecuteCompleted != null)
    {
      var context = new WorkflowExecuteCompletedContext(this, e, _customMetadata);
      Options.Events.ExecuteCompleted(context);
    }
  }

  /// <summary>
  /// Inside DoExecute(objectSpace) the Executed callback is suppressed, but base.OnExecuted still
  /// runs.
  /// </summary>
  protected override void OnExecuted(ActionBaseEventArgs e)
  {
    if (_workflowExecuting == false)
    {
      InvokeOnExecutedCore(e);
    }

    base.OnExecuted(e);
  }

  private void InvokeOnExecutedCore(ActionBaseEventArgs args)
  {
    if (Options.Events.Executed != null)
    {
      var context = new WorkflowExecutedContext(this, args, _customMetadata);
      Options.Events.Executed(context);
    }
  }

  /// <summary>
  /// Raises the Executed callback directly, outside the lifecycle. This is meant for code that ran
  /// the action through DoExecute(objectSpace), where OnExecuted skips it.
  /// </summary>
  [EditorBrowsable(EditorBrowsableState.Never)]
  public void InvokeOnExecuted(ActionBaseEventArgs args)
  {
    InvokeOnExecutedCore(args);
  }

  private static void ExecuteEventToTriggerRaiseExecuteMethod(object? sender, SimpleActionExecuteEventArgs e)
  {
  }

  /// <summary>
  /// Runs the normal XAF pipeline (OnExecuting, RaiseExecute, and so on) against the given object
  /// space and returns whether the handler reported success. The finally clears both fields even if
  /// execution throws, so a later ordinary run creates its own space again.
  /// </summary>
  public bool DoExecute(IElrivioObjectSpace objectSpace)
  {
    try
    {
      _workflowExecuting = true;
      _customExecuteObjectSpace = objectSpace;

      DoExecute();

      return _workflowExecuted;
    }
    finally
    {
      _customExecuteObjectSpace = null;
      _workflowExecuting = false;
    }
  }

  protected override void RaiseExecute(ActionBaseEventArgs eventArgs)
  {
    if (Options.Events.Execute is null)
    {
      throw new InvalidOperationException("No execute handler! Call 'OnExecute' method in the controller (CreateActionCore override)!");
    }

    var application = Options.Adapter.GetApplication();

    // Only a space created here counts as default. That choice decides how
    // CommitWorkflowObjectSpace commits and whether it refreshes the view.
    var isDefaultObjectSpace = false;
    var objectSpace = _customExecuteObjectSpace;
    if (objectSpace is null)
    {
      objectSpace = application.CreateElrivioObjectSpace();
      isDefaultObjectSpace = true;
    }

    // Called for both supplied and created spaces, before either execution path starts.
    objectSpace.AddNonPersistentObjectSpace();

    // Having a CreatePopupWindow callback is what selects the popup path. Without one, the Execute
    // callback runs at once with no view or dialog controller.
    if (Options.Events.CreatePopupWindow != null)
    {
      ExecutePopupWindowAction(application, objectSpace, isDefaultObjectSpace);
      return;
    }

    ExecuteSimpleAction(application, objectSpace, isDefaultObjectSpace);
  }

  private void ExecuteSimpleAction(XafApplication application, IElrivioObjectSpace objectSpace, bool isDefaultObjectSpace)
  {
    try
    {
      if (Options.General.ShowWaitForm)
      {
        application.ShowWaitForm();
      }

      var context = new WorkflowExecuteContext(this, null, objectSpace, null, _customMetadata);
      Options.Events.Execute?.Invoke(context);

      CommitWorkflowObjectSpace(objectSpace, isDefaultObjectSpace, context);
    }
    finally
    {
      application.HideWaitForm();
    }
  }

  private void ExecutePopupWindowAction(XafApplication application, IElrivioObjectSpace objectSpace, bool isDefaultObjectSpace)
  {
    // SaveOnAccept is off so the dialog does not commit on its own. Committing is left to
    // CommitWorkflowObjectSpace inside the Accepting handler.
    var dialogController = Application.CreateController<DialogController>();
    dialogController.SaveOnAccept = false;

    var context = new WorkflowCreatePopupWindowContext(this, dialogController, _customMetadata);
    // The object space is visible to the callback only while CreatePopupWindow runs; it is cleared
    // again after the view is built.
    context.SetupObjectSpace(objectSpace);

    Options.Events.CreatePopupWindow?.Invoke(context);

    View? viewToShow = null;
    // A View (a DetailView or ListView) is shown as it is. A persistent or non-persistent object
    // gets a detail view in the workflow object space. Null, or any other type, throws.
    switch (context.ObjectToShow)
    {
      case View view:
        viewToShow = view;
        break;
      case ElrivioBaseObject or BaseNonPersistentClass:
        viewToShow = application.CreateDetailView(objectSpace, context.ObjectToShow, false);
        break;
      case null:
        throw new InvalidOperationException($"WorkflowPopupActionCreateContext.ObjectToShow in the CreatePopupWindow handler must have a value! Check the OnCreatePopupWindow() method in the popup action with Id '{Id}'!");
      default:
        throw new InvalidOperationException($"WorkflowPopupActionCreateContext.ObjectToShow in the CreatePopupWindow handler must be persistent object" +
                                            $", non-persistent object, DetailView or ListView! Check the OnCreatePopupWindow() method in the popup action" +
                                            $" with Id '{Id}'! Provided ObjectToShow type: {context.ObjectToShow.GetType()}");
    }

    context.SetupObjectSpace(null);

    // Runs when the user accepts the popup. It validates the shown object, runs the Execute
    // callback with the popup view and dialog controller, and then commits.
    dialogController.Accepting += (_, _) =>
    {
      try
      {
        if (Options.General.ShowWaitForm)
        {
          application.ShowWaitForm();
        }

        // Only the detail view's current object is validated, and only when it is an IElrivioObject.
        if (viewToShow is DetailView { CurrentObject : IElrivioObject currentObject })
        {
          // Ignore non-persistent objects in the popup window!
          objectSpace.ElrivioUnitOfWork.ValidateTargetObjects(currentObject.ToEnumerable(), "Save", true);
        }

        var context = new WorkflowExecuteContext(this, viewToShow, objectSpace, dialogController, _customMetadata);
        Options.Events.Execute?.Invoke(context);

        CommitWorkflowObjectSpace(objectSpace, isDefaultObjectSpace, context);
      }
      finally
      {
        application.HideWaitForm();
      }
    };

    // The dialog controller is attached to the modal window so that its Accepting event reaches
    // the handler above.
    var showViewParameters = new ShowViewParameters(viewToShow)
    {
      TargetWindow = TargetWindow.NewModalWindow,
      Controllers = { dialogController }
    };

    // BUGFIX: Set null for ShowViewSource to PopupWindow works properly!
    Application.ShowViewStrategy.ShowView(showViewParameters, new ShowViewSource(null, null));
  }

  private void CommitWorkflowObjectSpace(IElrivioObjectSpace objectSpace, bool isDefaultObjectSpace, WorkflowExecuteContext context)
  {
    // A handler that leaves ExecutedSuccessfully null throws, so every Execute callback must
    // decide explicitly between true and false.
    if (context.ExecutedSuccessfully == null)
    {
      throw new InvalidOperationException("The implementation of ElrivioWorkflowAction '" + Id + "' is invalid. The 'Execute' handler completed without setting 'context.ExecutedSuccessfully' to true or false.");
    }

    if (context.ExecutedSuccessfully.Value)
    {
      // A created (default) space commits through all parent spaces, and the current view's space
      // is then refreshed when the adapter is a ViewActionAdapter. A space supplied by a caller
      // commits only itself.
      if (isDefaultObjectSpace)
      {
        objectSpace.CommitChangesIncludingAllParentObjectSpaces();

        // BUGFIX: Need to refresh a current object space!
        if (Options.Adapter is ViewActionAdapter actionAdapter)
        {
          actionAdapter.GetObjectSpaceFromTheCurrentView()?.Refresh();
        }
      }
      else
      {
        objectSpace.CommitChanges();
      }
    }

    // When the value is false nothing is committed, and DoExecute(objectSpace) returns false.
    _workflowExecuted = context.ExecutedSuccessfully.Value;
  }

  protected override void OnHandleException(Exception e)
  {
    base.OnHandleException(e);
  }

  protected override void Dispose(bool disposing)
  {
    if (disposing)
    {
      // Undoes the subscription made in ValidateAndRegisterEvents.
      Execute -= ExecuteEventToTriggerRaiseExecuteMethod;
    }

    base.Dispose(disposing);
  }

  /* IElrivioXafAction */
  ActionBase IElrivioXafAction.Action => this;

  /* IGeneralActionOptionsOwner */
  ActionOptionsGeneral IGeneralActionOptionsOwner.GeneralOptions => Options.General;

  void IElrivioXafAction.ValidateAndRegisterEvents()
  {
    if (Options.Events.Execute is null)
    {
      throw new InvalidOperationException("Workflow Popup action '" + Id + "' does not have a execute handler! Call 'OnExecute' method in the controller (CreateActionCore override)!");
    }

    // The flag keeps repeated validation from subscribing the empty handler more than once.
    if (IsExecuteRegistered == false)
    {
      this.Execute += ExecuteEventToTriggerRaiseExecuteMethod;
      IsExecuteRegistered = true;
    }
  }

  string? IBuildXafAction.Caption
  {
    get => Caption;
    set => Caption = value;
  }

  string? IBuildXafAction.ImageName
  {
    get => ImageName;
    set => ImageName = value;
  }

  string? IBuildXafAction.Category
  {
    get => Category;
    set => Category = value;
  }

  SelectionDependencyType IBuildXafAction.SelectionDependencyType
  {
    get => SelectionDependencyType;
    set => SelectionDependencyType = value;
  }

  string? IBuildXafAction.ConfirmationMessage
  {
    get => ConfirmationMessage;
    set => ConfirmationMessage = value;
  }

  string? IBuildXafAction.Shortcut
  {
    get => Shortcut;
    set => Shortcut = value;
  }

  Nesting IBuildXafAction.TargetViewNesting
  {
    get => TargetViewNesting;
    set => TargetViewNesting = value;
  }

  Type? IBuildXafAction.TargetObjectType
  {
    get => TargetObjectType;
    set => TargetObjectType = value;
  }

  ViewType IBuildXafAction.TargetViewType
  {
    get => TargetViewType;
    set => TargetViewType = value;
  }

  DevExpress.ExpressApp.Templates.ActionItemPaintStyle IBuildXafAction.PaintStyle
  {
    get => PaintStyle;
    set => PaintStyle = value;
  }

  string? IBuildXafAction.ToolTip
  {
    get => ToolTip;
    set => ToolTip = value;
  }

  TargetObjectsCriteriaMode IBuildXafAction.TargetObjectsCriteriaMode
  {
    get => TargetObjectsCriteriaMode;
    set => TargetObjectsCriteriaMode = value;
  }
}
