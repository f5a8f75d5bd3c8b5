/*
 * Builds an ElrivioSingleChoiceActionWithObjectSpace. It follows the same steps as the plain
 * single-choice builder but also carries an ActionOptionsObjectSpace. The On methods store
 * callbacks, and the explicit interface members store display settings and items.
 * IObjectSpaceActionOptionsOwner exposes the builder's ObjectSpaceOptions instance, so callers
 * configure the same object that Build later passes into
 * ElrivioSingleChoiceActionWithObjectSpaceOptions, together with Adapter, GeneralOptions and the
 * events. Build calls FillActionBase, which registers the action, and then FillSingleChoiceAction.
 */
using VELTETOR.Enterprise.Xaf.Actions.Events;
using VELTETOR.Enterprise.Xaf.Actions.Options;
using VELTETOR.Utils;
using DevEx = DevExpress.ExpressApp.Actions;

namespace VELTETOR.Enterprise.Xaf.Actions.Build;

public class ElrivioSingleChoiceActionWithObjectSpaceBuilder : XafActionBuilder, IBuildXafSingleChoiceAction, IObjectSpaceActionOptionsOwner
{
    /// <summary>
    /// Only the Execute callback differs from the plain builder: it receives a context type that is
    /// specific to object spaces. The other four callbacks use the shared single-choice context
    /// types.
    /// </summary>
    private Action<SingleChoiceExecuteWithObjectSpaceContext>? Execute { get; set; }
    private Action<SingleChoiceExecutedContext>? Executed { get; set; }
    private Action<SingleChoiceExecutingContext>? Executing { get; set; }
    private Action<SingleChoiceExecuteCanceledContext>? ExecuteCanceled { get; set; }
    private Action<SingleChoiceExecuteCompletedContext>? ExecuteCompleted { get; set; }

    private DevEx.SingleChoiceActionItemType ItemType { get; set; }
    private bool ShowItemsOnClick { get; set; } = false;
    private int ? DropDownRowsMaxCount { get; set; }
    private bool ShowImageOnlyForSelectedItem { get; set; } = false;
    private DevEx.ImageMode ImageMode { get; set; }
    private DevEx.DefaultItemMode DefaultItemMode { get; set; }
    private DevEx.EmptyItemsBehavior EmptyItemsBehavior { get; set; }
    /// <summary>
    /// Holds the last item added with select set to true. If it is null, Build leaves the action's
    /// selection as it is.
    /// </summary>
    private DevEx.ChoiceActionItem? SelectedItem { get; set; }
    /// <summary>
    /// Keeps items in insertion order. The capacity of 5 is only an initial size.
    /// </summary>
    private List<DevEx.ChoiceActionItem> Items { get; } = new(capacity: 5);
    /// <summary>
    /// Created once per builder and never replaced. Changes made through the interface property
    /// change this same instance, which Build hands to the action options.
    /// </summary>
    private ActionOptionsObjectSpace ObjectSpaceOptions { get; } = new ActionOptionsObjectSpace();
    
    public ElrivioSingleChoiceActionWithObjectSpaceBuilder(
        XafActionFactory    factory
      , string              rawId
      , SecurityMode        securityMode
    ) : base(factory, rawId, securityMode) { }

    public ElrivioSingleChoiceActionWithObjectSpaceBuilder OnExecute(
        Action<SingleChoiceExecuteWithObjectSpaceContext> action
    )
    {
        // Null is rejected so the stored callback is never cleared. A later call replaces the
        // earlier callback.
        ElrivioArgumentException.ThrowIfNull(action);
        Execute = action;
        return this;
    }
    public ElrivioSingleChoiceActionWithObjectSpaceBuilder OnExecuted(Action<SingleChoiceExecutedContext> action)
    {
        ElrivioArgumentException.ThrowIfNull(action);
        Executed = action;
        return this;
    }
    public ElrivioSingleChoiceActionWithObjectSpaceBuilder OnExecuting(Action<SingleChoiceExecutingContext> action)
    {
        ElrivioArgumentException.ThrowIfNull(action);
        Executing = action;
        return this;
    }
    public ElrivioSingleChoiceActionWithObjectSpaceBuilder OnExecuteCanceled(Action<SingleChoiceExecuteCanceledContext> action)
    {
        ElrivioArgumentException.ThrowIfNull(action);
        ExecuteCanceled = action;
        return this;
    }
    public ElrivioSingleChoiceActionWithObjectSpaceBuilder OnExecuteCompleted(Action<SingleChoiceExecuteCompletedContext> action)
    {
        ElrivioArgumentException.ThrowIfNull(action);
        ExecuteCompleted = action;
        return this;
    }

    /// <summary>
    /// Each call makes a new action from the current builder state, and ObjectSpaceOptions is
    /// passed to each of those actions.
    /// </summary>
    public ElrivioSingleChoiceActionWithObjectSpace Build()
    {
        var eventsHandler = new ElrivioSingleChoiceActionWithObjectSpaceEvents
        {
            Execute = Execute
          , ExecuteCanceled = ExecuteCanceled
          , ExecuteCompleted = ExecuteCompleted
          , Executed = Executed
          , Executing = Executing
        };

        // The object-space options are passed between GeneralOptions and the events object,
        // matching the options constructor's parameter order.
        var action = new ElrivioSingleChoiceActionWithObjectSpace(
            new ElrivioSingleChoiceActionWithObjectSpaceOptions(
                Adapter,
                GeneralOptions,
                ObjectSpaceOptions,
                eventsHandler
            )
            , this.ActionId
            , this.Category
        );
        // Registration with the factory happens inside FillActionBase, before the single-choice
        // settings and items are applied.
        this.FillActionBase(action);
        this.FillSingleChoiceAction(action);

        return action;
    }
    private void FillSingleChoiceAction(ElrivioSingleChoiceActionWithObjectSpace action)
    {
        action.ItemType = ItemType;
        action.ShowItemsOnClick     = ShowItemsOnClick;
        // DropDownRowsMaxCount and ShowImageOnlyForSelectedItem are set on action.Options, not on
        // the action itself.
        action.Options.DropDownRowsMaxCount = DropDownRowsMaxCount;
        action.Options.ShowImageOnlyForSelectedItem  = ShowImageOnlyForSelectedItem;
        action.ImageMode  = ImageMode;
        action.DefaultItemMode   = DefaultItemMode;
        action.EmptyItemsBehavior    = EmptyItemsBehavior;
        // Items are copied in the order of the AddItem calls, before SelectedItem is assigned, so
        // the selection refers to an item that is already in the list.
        foreach (var item in Items)
        {
            action.Items.Add(item);
        }
        // When nothing was selected, the action keeps its default selection.
        if (SelectedItem is not null)
        {
            action.SelectedItem = SelectedItem;
        }
    }

    /// <inheritdoc/>
    DevEx.SingleChoiceActionItemType IBuildXafSingleChoiceAction.ItemType
    {
        get => this.ItemType;
        set => this.ItemType = value;
    }
    /// <inheritdoc/>
    bool IBuildXafSingleChoiceAction.ShowItemsOnClick
    {
        get => this.ShowItemsOnClick;
        set => this.ShowItemsOnClick = value;
    }
    /// <inheritdoc/>
    int? IBuildXafSingleChoiceAction.DropDownRowsMaxCount
    {
        get => this.DropDownRowsMaxCount;
        set => this.DropDownRowsMaxCount = value;
    }
    /// <inheritdoc/>
    bool IBuildXafSingleChoiceAction.ShowImageOnlyForSelectedItem
    {
        get => this.ShowImageOnlyForSelectedItem;
        set => this.ShowImageOnlyForSelectedItem = value;
    }
    /// <inheritdoc/>
    DevEx.ImageMode IBuildXafSingleChoiceAction.ImageMode
    {
        get => this.ImageMode;
        set => this.ImageMode = value;
    }
    /// <inheritdoc/>
    DevEx.DefaultItemMode IBuildXafSingleChoiceAction.DefaultItemMode
    {
        get => this.DefaultItemMode;
        set => this.DefaultItemMode = value;
    }
    /// <inheritdoc/>
    DevEx.EmptyItemsBehavior IBuildXafSingleChoiceAction.EmptyItemsBehavior
    {
        get => this.EmptyItemsBehavior;
        set => this.EmptyItemsBehavior = value;
    }
    /// <summary>
    /// Returns the builder's single instance, so settings written through this property reach the
    /// action at Build.
    /// </summary>
    ActionOptionsObjectSpace IObjectSpaceActionOptionsOwner.ObjectSpaceOptions => this.ObjectSpaceOptions;
    /// <summary>
    /// With select set to true, this item replaces any earlier selection. Duplicate items are not
    /// filtered out.
    /// </summary>
    void IBuildXafSingleChoiceAction.AddItem(DevEx.ChoiceActionItem item, bool select)
    {
        this.Items.Add(item);
        if (select)
        {
            this.SelectedItem = item;
        }
    }
}
