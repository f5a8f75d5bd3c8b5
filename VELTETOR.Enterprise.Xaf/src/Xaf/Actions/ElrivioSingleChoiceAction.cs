/*
 * Wraps a DevExpress SingleChoiceAction so that its lifecycle hooks call the callbacks in
 * Options.Events, each with a context object that carries the action and a per-run CustomMetadata.
 * It follows the same executing, execute, canceled, completed and executed sequence as the
 * object-space simple action, but RaiseExecute opens no object space and commits nothing. It only
 * runs the callback, refreshes the current view's object space if that option is set, and manages
 * the wait form. Helper methods look up, enable, activate and clear choice items by id. The
 * builder interfaces let setup code add items and set display options, and
 * ValidateAndRegisterEvents must run first to reject a missing Execute callback.
 */
using VELTETOR.Enterprise.Xaf.Actions.Options;
using DevExpress.ExpressApp.Actions;
using VELTETOR.Enterprise.Xaf.Actions.Build;
using DevExpress.ExpressApp.Templates;
using DevExpress.ExpressApp;
using System;
using VELTETOR.Utils.Metadata;
using VELTETOR.Enterprise.Xpo;

namespace VELTETOR.Enterprise.Xaf.Actions
{
    public class ElrivioSingleChoiceAction : SingleChoiceAction, IElrivioXafAction, IBuildXafAction, IGeneralActionOptionsOwner, IBuildXafSingleChoiceAction
    {
        /// <summary>
        /// Replaced at the start of each run in OnExecuting and passed to every context built
        /// during that run, so the handlers of one run see the same instance.
        /// </summary>
        private CustomMetadata _customMetadata;
        public ElrivioSingleChoiceActionOptions Options { get; }
        /// <summary>
        /// Prevents ValidateAndRegisterEvents from attaching the empty Execute handler more than
        /// once.
        /// </summary>
        private bool IsExecuteRegistered { get; set; }
        internal ElrivioSingleChoiceAction(ElrivioSingleChoiceActionOptions options, string id, string category)
            : base(options.Adapter.GetController(), id, category)
        {
            Options = options;
        }
        /// <summary>
        /// Returns null when no item has the given id; GetItemById is the variant that throws
        /// instead.
        /// </summary>
        public ChoiceActionItem? FindItemById(string id)
        {
            return Items.FindItemByID(id);
        }
        /// <summary>
        /// The exception message names both the missing item id and this action's Id, which tells
        /// apart several choice actions that share item ids.
        /// </summary>
        public ChoiceActionItem GetItemById(string id)
        {
            var item = FindItemById(id);
            if (item == null)
            {
                throw new InvalidOperationException($"ChoiceActionItem with Id '{id}' was not found in the '{Id}' SingleChoiceAction!");
            }
            return item;
        }
        /// <summary>
        /// Goes through GetItemById, so an unknown id throws. The flag is stored with message as
        /// its key, so a repeated call with the same message replaces that entry instead of adding
        /// a new one.
        /// </summary>
        public void SetItemEnabled(string itemId, string message, bool enabled)
        {
            GetItemById(itemId).Enabled.SetItemValue(message, enabled);
        }
        public void SetItemActive(string itemId, string message, bool active)
        {
            GetItemById(itemId).Active.SetItemValue(message, active);
        }
        /// <summary>
        /// Returns this, so the call can be chained while the items are being rebuilt.
        /// </summary>
        public ElrivioSingleChoiceAction ClearItems()
        {
            Items.Clear();
            return this;
        }
        /// <summary>
        /// Has an empty body. It is attached to Execute in ValidateAndRegisterEvents, while the
        /// actual work runs through Options.Events.Execute in RaiseExecute, which does not call the
        /// base.
        /// </summary>
        private static void ExecuteEventToTriggerRaiseExecuteMethod(object sender, SingleChoiceActionExecuteEventArgs e) { }
        protected override void OnExecuting(System.ComponentModel.CancelEventArgs e)
        {
            _customMetadata = new CustomMetadata();
            // The base runs first so that a cancel set by other subscribers skips the configured
            // Executing callback.
            base.OnExecuting(e);
            if (Options.Events.Executing != null && !e.Cancel)
            {
                SingleChoiceExecutingContext context = new SingleChoiceExecutingContext(this, e, _customMetadata);
                Options.Events.Executing(context);
            }
        }
        /// <summary>
        /// Throws before anything is shown when no callback is set. Everything after the wait form
        /// is inside the try, so HideWaitForm runs even if the callback throws or the early return
        /// is taken.
        /// </summary>
        protected override void RaiseExecute(ActionBaseEventArgs eventArgs)
        {
            if (Options.Events.Execute == null)
            {
                throw new InvalidOperationException("No execute handler! Call 'OnExecute' method on in the controller (CreateActionsCore override)!");
            }
            XafApplication application = Options.Adapter.GetApplication();
            try
            {
                if (Options.GeneralOptions.ShowWaitForm)
                {
                    application.ShowWaitForm();
                }
                // The arguments must be SingleChoiceActionExecuteEventArgs, which carry the
                // selected item; any other type throws InvalidCastException here.
                SingleChoiceExecuteContext context = new SingleChoiceExecuteContext(this, (SingleChoiceActionExecuteEventArgs)eventArgs, _customMetadata);
                Options.Events.Execute(context);
                // Refresh runs only after the callback succeeds. When the current view has no
                // object space, the method returns without refreshing.
                if (Options.GeneralOptions.RefreshObjectSpaceAfterExecution)
                {
                    IElrivioObjectSpace currentObjectSpace = Options.Adapter.GetObjectSpaceFromTheCurrentView();
                    if (currentObjectSpace == null)
                    {
                        return;
                    }
                    currentObjectSpace.Refresh();
                }
            }
            finally
            {
                application.HideWaitForm();
            }
        }
        protected override void OnExecuteCanceled(ActionBaseEventArgs e)
        {
            base.OnExecuteCanceled(e);
            if (Options.Events.ExecuteCanceled != null)
            {
                SingleChoiceExecuteCanceledContext context = new SingleChoiceExecuteCanceledContext(this, e, _customMetadata);
                Options.Events.ExecuteCanceled(context);
            }
            _customMetadata ??= null;
        }
        protected override void OnExecuteCompleted(ActionBaseEventArgs e)
        {
            base.OnExecuteCompleted(e);
            if (Options.Events.ExecuteCompleted != null)
            {
                SingleChoiceExecuteCompletedContext context = new SingleChoiceExecuteCompletedContext(this, e, _customMetadata);
                Options.Events.ExecuteCompleted(context);
            }
            _customMetadata ??= null;
        }
        /// <summary>
        /// The user callback runs before base.OnExecuted, which is the opposite order from the
        /// canceled and completed hooks.
        /// </summary>
        protected override void OnExecuted(ActionBaseEventArgs e)
        {
            if (Options.Events.Executed != null)
            {
                SingleChoiceExecutedContext context = new SingleChoiceExecutedContext(this, e, _customMetadata);
                Options.Events.Executed(context);
            }
            base.OnExecuted(e);
        }
        protected override void Dispose(bool disposing)
        {
            _customMetadata ??= null;
            base.Dispose(disposing);
        }
        ActionBase IElrivioXafAction.Action => this;
        /// <summary>
        /// These two values are stored on Options rather than on the inherited action, unlike the
        /// other builder members, which forward to base properties.
        /// </summary>
        int? IBuildXafSingleChoiceAction.DropDownRowsMaxCount { get => Options.DropDownRowsMaxCount; set => Options.DropDownRowsMaxCount = value; }
        bool IBuildXafSingleChoiceAction.ShowImageOnlyForSelectedItem { get => Options.ShowImageOnlyForSelectedItem; set => Options.ShowImageOnlyForSelectedItem = value; }
        ActionOptionsGeneral IGeneralActionOptionsOwner.GeneralOptions => Options.GeneralOptions;
        /// <summary>
        /// Throws when no Execute callback is configured. Otherwise it attaches the empty handler,
        /// and the IsExecuteRegistered flag makes repeated calls do nothing.
        /// </summary>
        void IElrivioXafAction.ValidateAndRegisterEvents()
        {
            if (Options.Events.Execute == null)
            {
                throw new InvalidOperationException($"Simple action '{Id}' does not have a execute handler! Call 'OnExecute' method in the controller (CreateActionsCore override)!");
            }
            if (!IsExecuteRegistered)
            {
                Execute += ExecuteEventToTriggerRaiseExecuteMethod;
                IsExecuteRegistered = true;
            }
        }
        /// <summary>
        /// The item is added before it is selected, so SelectedItem always points to an item
        /// already in Items. When select is false, the current selection is kept.
        /// </summary>
        void IBuildXafSingleChoiceAction.AddItem(ChoiceActionItem item, bool select)
        {
            Items.Add(item);
            if (select)
            {
                SelectedItem = item;
            }
        }
        /// <summary>
        /// These explicit members forward to the inherited SingleChoiceAction properties, so
        /// builder code can set the display options through the interface.
        /// </summary>
        SingleChoiceActionItemType IBuildXafSingleChoiceAction.ItemType { get => ItemType; set => ItemType = value; }
        bool IBuildXafSingleChoiceAction.ShowItemsOnClick { get => ShowItemsOnClick; set => ShowItemsOnClick = value; }
        DevExpress.ExpressApp.Actions.ImageMode IBuildXafSingleChoiceAction.ImageMode { get => ImageMode; set => ImageMode = value; }
        DefaultItemMode IBuildXafSingleChoiceAction.DefaultItemMode { get => DefaultItemMode; set => DefaultItemMode = value; }
        EmptyItemsBehavior IBuildXafSingleChoiceAction.EmptyItemsBehavior { get => EmptyItemsBehavior; set => EmptyItemsBehavior = value; }
        string IBuildXafAction.Caption { get => Caption; set => Caption = value; }
        string IBuildXafAction.ImageName { get => ImageName; set => ImageName = value; }
        string? IBuildXafAction.Category { get => Category; set => Category = value; }
        SelectionDependencyType IBuildXafAction.SelectionDependencyType { get => SelectionDependencyType; set => SelectionDependencyType = value; }
        string IBuildXafAction.ConfirmationMessage { get => ConfirmationMessage; set => ConfirmationMessage = value; }
        string? IBuildXafAction.Shortcut { get => Shortcut; set => Shortcut = value; }
        Nesting IBuildXafAction.TargetViewNesting { get => TargetViewNesting; set => TargetViewNesting = value; }
        Type? IBuildXafAction.TargetObjectType { get => TargetObjectType; set => TargetObjectType = value; }
        ViewType IBuildXafAction.TargetViewType { get => TargetViewType; set => TargetViewType = value; }
        DevExpress.ExpressApp.Templates.ActionItemPaintStyle IBuildXafAction.PaintStyle { get => PaintStyle; set => PaintStyle = value; }
        string IBuildXafAction.ToolTip { get => ToolTip; set => ToolTip = value; }
        TargetObjectsCriteriaMode IBuildXafAction.TargetObjectsCriteriaMode { get => TargetObjectsCriteriaMode; set => TargetObjectsCriteriaMode = value; }
    }
}
