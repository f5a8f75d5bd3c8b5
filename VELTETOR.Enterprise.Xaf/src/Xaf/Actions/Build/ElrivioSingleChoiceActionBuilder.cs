/*
 * Builds an ElrivioSingleChoiceAction step by step. The On methods each store one event callback,
 * and the explicit IBuildXafSingleChoiceAction members store the display settings and the items.
 * Build then wraps the callbacks in an ElrivioSingleChoiceActionEvents object and combines it with
 * the base class's Adapter and GeneralOptions to make the options. It creates the action, calls
 * FillActionBase, which copies the common settings and registers the action with the factory, and
 * then calls FillSingleChoiceAction. Each Build call creates a new action from the builder's
 * current state.
 */
using VELTETOR.Enterprise.Xaf.Actions.Events;
using VELTETOR.Enterprise.Xaf.Actions.Options;
using VELTETOR.Utils;
using DevEx = DevExpress.ExpressApp.Actions;

namespace VELTETOR.Enterprise.Xaf.Actions.Build;

public class ElrivioSingleChoiceActionBuilder : XafActionBuilder, IBuildXafSingleChoiceAction
{
    /// <summary>
    /// Each callback stays null until its On method is called, and Build passes null callbacks on
    /// to the events object unchanged.
    /// </summary>
    private Action<SingleChoiceExecuteContext>? Execute { get; set; }
    private Action<SingleChoiceExecutedContext>? Executed { get; set; }
    private Action<SingleChoiceExecutingContext>? Executing { get; set; }
    private Action<SingleChoiceExecuteCanceledContext>? ExecuteCanceled { get; set; }
    private Action<SingleChoiceExecuteCompletedContext>? ExecuteCompleted { get; set; }

    /// <summary>
    /// Unless set through the interface, each enum setting keeps its default value, the enum's zero
    /// value.
    /// </summary>
    private DevEx.SingleChoiceActionItemType ItemType { get; set; }
    private bool ShowItemsOnClick { get; set; } = false;
    private int ? DropDownRowsMaxCount { get; set; }
    private bool ShowImageOnlyForSelectedItem { get; set; } = false;
    private DevEx.ImageMode ImageMode { get; set; }
    private DevEx.DefaultItemMode DefaultItemMode { get; set; }
    private DevEx.EmptyItemsBehavior EmptyItemsBehavior { get; set; }
    /// <summary>
    /// Holds the last item added with select set to true. If it is null, Build leaves the action's
    /// own selection untouched.
    /// </summary>
    private DevEx.ChoiceActionItem? SelectedItem { get; set; }
    /// <summary>
    /// Keeps items in the order they were added. The capacity of 5 only sets the initial size and
    /// does not limit the count.
    /// </summary>
    private List<DevEx.ChoiceActionItem> Items { get; } = new(capacity: 5);

    public ElrivioSingleChoiceActionBuilder(
        XafActionFactory    factory
      , string              rawId
      , SecurityMode        securityMode
    ) : base(factory, rawId, securityMode) { }

    public ElrivioSingleChoiceActionBuilder OnExecute(Action<SingleChoiceExecuteContext> action)
    {
        // Null is rejected here, so a stored callback is never cleared. A second call replaces the
        // earlier callback; it does not chain onto it.
        ElrivioArgumentException.ThrowIfNull(action);
        Execute = action;
        return this;
    }
    public ElrivioSingleChoiceActionBuilder OnExecuted(Action<SingleChoiceExecutedContext> action)
    {
        ElrivioArgumentException.ThrowIfNull(action);
        Executed = action;
        return this;
    }
    public ElrivioSingleChoiceActionBuilder OnExecuting(Action<SingleChoiceExecutingContext> action)
    {
        ElrivioArgumentException.ThrowIfNull(action);
        Executing = action;
        return this;
    }
    public ElrivioSingleChoiceActionBuilder OnExecuteCanceled(Action<SingleChoiceExecuteCanceledContext> action)
    {
        ElrivioArgumentException.ThrowIfNull(action);
        ExecuteCanceled = action;
        return this;
    }
    public ElrivioSingleChoiceActionBuilder OnExecuteCompleted(Action<SingleChoiceExecuteCompletedContext> action)
    {
        ElrivioArgumentException.ThrowIfNull(action);
        ExecuteCompleted = action;
        return this;
    }

    /// <summary>
    /// All five callbacks are copied into the events object, null or not, before the action exists,
    /// because the action receives them through its constructor options.
    /// </summary>
    public ElrivioSingleChoiceAction Build()
    {
        var eventsHandler = new ElrivioSingleChoiceActionEvents
        {
            Execute = Execute
          , ExecuteCanceled = ExecuteCanceled
          , ExecuteCompleted = ExecuteCompleted
          , Executed = Executed
          , Executing = Executing
        };

        var action = new ElrivioSingleChoiceAction(
            new ElrivioSingleChoiceActionOptions(
                Adapter,
                GeneralOptions,
                eventsHandler
            )
            , this.ActionId
            , this.Category
        );
        // FillActionBase runs first and registers the action with the factory, so registration
        // happens before the items and single-choice settings are filled in.
        this.FillActionBase(action);
        this.FillSingleChoiceAction(action);

        return action;
    }
    private void FillSingleChoiceAction(ElrivioSingleChoiceAction action)
    {
        action.ItemType = ItemType;
        action.ShowItemsOnClick     = ShowItemsOnClick;
        // These two settings go onto action.Options instead of the action itself. A null row count
        // is passed on as null.
        action.Options.DropDownRowsMaxCount = DropDownRowsMaxCount;
        action.Options.ShowImageOnlyForSelectedItem  = ShowImageOnlyForSelectedItem;
        action.ImageMode  = ImageMode;
        action.DefaultItemMode   = DefaultItemMode;
        action.EmptyItemsBehavior    = EmptyItemsBehavior;
        // Items are added before the selection is assigned, so the selected item is already in
        // action.Items when it is set.
        foreach (var item in Items)
        {
            action.Items.Add(item);
        }
        // When no item was added with select set to true, this is skipped.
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
    /// With select set to true, this item replaces any earlier selection. Adding the same item
    /// twice puts it in the list twice.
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
