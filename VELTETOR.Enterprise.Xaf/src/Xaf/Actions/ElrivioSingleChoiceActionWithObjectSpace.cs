/*
 * A single-choice XAF action that hands each stage of its execute lifecycle to optional callbacks
 * in Options.Events, wrapping the stage in a context object. OnExecuting creates a new
 * CustomMetadata for every run and passes it to every later context, so callbacks of one run can
 * share data. RaiseExecute gets an object space from the adapter, runs the required Execute
 * callback, commits, then disposes and refreshes as the options say, with the wait form shown and
 * hidden around it. The explicit interface members let builders set base-class properties and
 * Options values through IBuildXafSingleChoiceAction and IBuildXafAction.
 */
using System.ComponentModel;
using DevExpress.ExpressApp.Actions;
using VELTETOR.Enterprise.Xaf.Actions.Build;
using VELTETOR.Enterprise.Xaf.Actions.Helpers;
using VELTETOR.Enterprise.Xaf.Actions.Options;
using VELTETOR.Enterprise.Xaf.Controllers.Base;
using VELTETOR.Enterprise.Xpo;
using VELTETOR.Utils.Metadata;

namespace VELTETOR.Enterprise.Xaf.Actions;

public class ElrivioSingleChoiceActionWithObjectSpace : SingleChoiceAction, IElrivioXafAction, IBuildXafSingleChoiceAction
{
  /// <summary>
  /// Replaced in OnExecuting at the start of every run and handed to the contexts of that run's
  /// later stages. It stays null until the first OnExecuting.
  /// </summary>
  private CustomMetadata customMetadata;

  public ElrivioSingleChoiceActionWithObjectSpaceOptions Options { get; }

  /// <summary>
  /// Makes ValidateAndRegisterEvents subscribe the empty Execute handler at most once, however
  /// often validation is called.
  /// </summary>
  private bool IsExecuteRegistered { get; set; }

  /// <summary>
  /// The base controller comes from options.Adapter, so the adapter has to be set before the action
  /// is constructed.
  /// </summary>
  internal ElrivioSingleChoiceActionWithObjectSpace(ElrivioSingleChoiceActionWithObjectSpaceOptions options, string id, string category)
    : base(options.Adapter.GetController(), id, category)
  {
    Options = options;
  }

  /// <summary>
  /// Returns null when no item has that id. GetItemById is the variant that throws instead.
  /// </summary>
  public ChoiceActionItem? FindItemById(string id)
  {
    return Items.FindItemByID(id);
  }

  public ChoiceActionItem GetItemById(string id)
  {
    var item = FindItemById(id);
    if (item is null)
    {
      throw new InvalidOperationException($"ChoiceActionItem with Id '{id}' was not found in the '{Id}' SingleChoiceAction!");
    }

    return item;
  }

  public void SetItemEnabled(string itemId, string message, bool enabled)
  {
    // The message is the key in the item's Enabled list, so different callers can switch the item
    // independently. Setting the same message again overwrites that caller's earlier value.
    GetItemById(itemId).Enabled.SetItemValue(message, enabled);
  }

  public void SetItemActive(string itemId, string message, bool active)
  {
    GetItemById(itemId).Active.SetItemValue(message, active);
  }

  /// <summary>
  /// Returns the action itself so calls can be chained.
  /// </summary>
  public ElrivioSingleChoiceActionWithObjectSpace ClearItems()
  {
    Items.Clear();
    return this;
  }

  /// <summary>
  /// The body is empty. It only has to be subscribed to Execute; the real work happens in the
  /// RaiseExecute override.
  /// </summary>
  private static void ExecuteEventToTriggerRaiseExecuteMethod(object? sender, SingleChoiceActionExecuteEventArgs e)
  {
  }

  protected override void OnExecuting(CancelEventArgs e)
  {
    // A fresh metadata object is created before base.OnExecuting, so nothing from an earlier run
    // leaks into this one.
    customMetadata = new CustomMetadata();

    base.OnExecuting(e);

    // The callback is skipped when the base call or an earlier subscriber has already set
    // e.Cancel.
    if (Options.Events.Executing != null && e.Cancel == false)
    {
      var context = new SingleChoiceExecutingContext(this, e, customMetadata);
      Options.Events.Executing(context);
    }
  }

  protected override void RaiseExecute(ActionBaseEventArgs eventArgs)
  {
    // This repeats the check in ValidateAndRegisterEvents, so a run fails here if validation was
    // never called.
    if (Options.Events.Execute is null)
    {
      throw new InvalidOperationException("No execute handler! Call 'OnExecute' method on in the controller (CreateActionsCore override)!");
    }

    var application = Options.Adapter.GetApplication();
    try
    {
      if (Options.GeneralOptions.ShowWaitForm)
      {
        application.ShowWaitForm();
      }

      // The modified flag is read before the object space is fetched and the handler runs.
      // CommitObjectSpace then knows whether the space already held changes.
      var objectSpaceWasModified = Options.Adapter.IsObjectSpaceModified();
      var objectSpace = Options.Adapter.GetObjectSpace(Options.ObjectSpaceOptions);
      try
      {
        // The cast holds because a SingleChoiceAction raises SingleChoiceActionExecuteEventArgs.
        // Through it the context can reach the selected item.
        var context = new SingleChoiceExecuteWithObjectSpaceContext(this, objectSpace, (SingleChoiceActionExecuteEventArgs)eventArgs, customMetadata);
        Options.Events.Execute(context);

        // The commit only runs when the Execute callback returns normally. If the callback throws,
        // the inner finally still disposes the space and the outer one hides the wait form.
        ActionAdapter.CommitObjectSpace(objectSpace, Options.ObjectSpaceOptions, objectSpaceWasModified);
      }
      finally
      {
        // The adapter decides from the object-space options whether this action owns the space.
        // The null check covers an adapter that returned no space.
        if (Options.Adapter.ShouldDisposeObjectSpace(Options.ObjectSpaceOptions) && objectSpace is not null)
        {
          objectSpace.Dispose();
        }
      }

      // The refresh comes after the commit and any disposal. It targets the current view's object
      // space, not the one the handler used.
      if (Options.GeneralOptions.RefreshObjectSpaceAfterExecution)
      {
        var actionObjectSpace = Options.Adapter.GetObjectSpaceFromTheCurrentView();
        actionObjectSpace?.Refresh();
      }
    }
    finally
    {
      // HideWaitForm runs even when ShowWaitForm was never called.
      application.HideWaitForm();
    }
  }

  protected override void OnExecuteCanceled(ActionBaseEventArgs e)
  {
    base.OnExecuteCanceled(e);

    if (Options.Events.ExecuteCanceled != null)
    {
      var context = new SingleChoiceExecuteCanceledContext(this, e, customMetadata);
      Options.Events.ExecuteCanceled?.Invoke(context);
    }
  }

  protected override void OnExecuteCompleted(ActionBaseEventArgs e)
  {
    base.OnExecuteCompleted(e);

    if (Options.Events.ExecuteCompleted != null)
    {
      var context = new SingleChoiceExecuteCompletedContext(this, e, customMetadata);
      Options.Events.ExecuteCompleted(context);
    }
  }

  /// <summary>
  /// Unlike the other lifecycle hooks, the callback runs before the base call here.
  /// </summary>
  protected override void OnExecuted(ActionBaseEventArgs e)
  {
    if (Options.Events.Executed != null)
    {
      var context = new SingleChoiceExecutedContext(this, e, customMetadata);
      Options.Events.Executed(context);
    }

    base.OnExecuted(e);
  }

  protected override void Dispose(bool disposing)
  {
    base.Dispose(disposing);
  }

  /* IElrivioXafAction */
  ActionBase IElrivioXafAction.Action => this;

  /* IBuildXafSingleChoiceAction */
  int? IBuildXafSingleChoiceAction.DropDownRowsMaxCount
  {
    // The value lives in Options, not on the action. It is read from there wherever the options
    // are used.
    get => Options.DropDownRowsMaxCount;
    set => Options.DropDownRowsMaxCount = value;
  }

  bool IBuildXafSingleChoiceAction.ShowImageOnlyForSelectedItem
  {
    get => Options.ShowImageOnlyForSelectedItem;
    set => Options.ShowImageOnlyForSelectedItem = value;
  }

  void IElrivioXafAction.ValidateAndRegisterEvents()
  {
    if (Options.Events.Execute is null)
    {
      throw new InvalidOperationException("Simple action '" + Id + "' does not have a execute handler! Call 'OnExecute' method in the controller (CreateActionsCore override)!");
    }

    if (IsExecuteRegistered == false)
    {
      this.Execute += ExecuteEventToTriggerRaiseExecuteMethod;
      IsExecuteRegistered = true;
    }
  }

  /// <summary>
  /// When select is true the new item becomes SelectedItem. If several items are added with select
  /// set, the last one wins.
  /// </summary>
  void IBuildXafSingleChoiceAction.AddItem(ChoiceActionItem item, bool select)
  {
    Items.Add(item);

    if (select)
    {
      SelectedItem = item;
    }
  }

  /* IGeneralActionOptionsOwner */
  ActionOptionsGeneral IGeneralActionOptionsOwner.GeneralOptions => Options.GeneralOptions;

  /* IBuildXafSingleChoiceAction */
  SingleChoiceActionItemType IBuildXafSingleChoiceAction.ItemType
  {
    get => ItemType;
    set => ItemType = value;
  }

  bool IBuildXafSingleChoiceAction.ShowItemsOnClick
  {
    get => ShowItemsOnClick;
    set => ShowItemsOnClick = value;
  }

  ImageMode IBuildXafSingleChoiceAction.ImageMode
  {
    get => ImageMode;
    set => ImageMode = value;
  }

  DefaultItemMode IBuildXafSingleChoiceAction.DefaultItemMode
  {
    get => DefaultItemMode;
    set => DefaultItemMode = value;
  }

  EmptyItemsBehavior IBuildXafSingleChoiceAction.EmptyItemsBehavior
  {
    get => EmptyItemsBehavior;
    set => EmptyItemsBehavior = value;
  }

  /* IBuildXafAction */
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
