// Stands in for DevExpress.ExpressApp.Actions (actions, their choice items and the arguments their events get), written
// from this project's callers. An action belongs to a controller; DoExecute raises Executing, Execute and Executed.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using DevExpress.Data.Filtering;
using DevExpress.ExpressApp.Templates;

namespace DevExpress.ExpressApp.Actions
{
    public enum SelectionDependencyType
    {
        Independent,
        RequireSingleObject,
        RequireMultipleObjects
    }

    public enum TargetObjectsCriteriaMode
    {
        TrueAtLeastForOne,
        TrueForAll
    }

    public enum SingleChoiceActionItemType
    {
        ItemIsMode,
        ItemIsOperation
    }

    public enum DefaultItemMode
    {
        FirstActiveItem,
        LastExecutedItem
    }

    public enum EmptyItemsBehavior
    {
        None,
        Disable,
        Deactivate,
        DoNothing
    }

    public enum ImageMode
    {
        UseActionImage,
        UseItemImage
    }

    /// <summary>What an action means in a dialog (its accept or cancel button).</summary>
    public enum ActionMeaning
    {
        Unknown,
        Accept,
        Cancel
    }

    /// <summary>A command the user runs on a view.</summary>
    public abstract partial class ActionBase : Component
    {
        private string caption;

        protected ActionBase()
        {
        }

        protected ActionBase(IContainer container)
        {
            container?.Add(this);
        }

        protected ActionBase(string id)
        {
            Id = id;
        }

        protected ActionBase(Controller owner, string id, string category)
        {
            Id = id;
            Category = category;
            owner?.Actions.Add(this);
        }

        public string Id { get; set; }

        /// <summary>The caption set, else the id with spaces before its inner capitals.</summary>
        public string Caption
        {
            get => caption ?? (Id == null ? null : DevExpress.ExpressApp.Model.ModelBuilder.Caption(Id));
            set => caption = value;
        }

        public string Category { get; set; }

        public string ImageName { get; set; }

        public string ToolTip { get; set; }

        public string Shortcut { get; set; }

        public string ConfirmationMessage { get; set; }

        public object Tag { get; set; }

        public ActionItemPaintStyle PaintStyle { get; set; }

        public BoolList Active { get; } = new BoolList();

        public BoolList Enabled { get; } = new BoolList();

        public Controller Controller { get; internal set; }

        public XafApplication Application => Controller?.Application;

        public SelectionDependencyType SelectionDependencyType { get; set; }

        public Type TargetObjectType { get; set; }

        public ViewType TargetViewType { get; set; }

        public Nesting TargetViewNesting { get; set; }

        public string TargetViewId { get; set; }

        public ActionMeaning ActionMeaning { get; set; }

        /// <summary>The type of the views the action targets (ListView, DetailView...); null: all.</summary>
        public Type TypeOfView { get; set; }

        /// <summary>The action's node in the application model; null before the model is built.</summary>
        public DevExpress.ExpressApp.Model.IModelAction Model => Application?.Model?.ActionDesign?.Actions?[Id];

        /// <summary>Raised when a control that shows the action has been made, so handlers can adjust it.</summary>
        public event EventHandler<CustomizeControlEventArgs> CustomizeControl;

        /// <summary>Hands a control made to show the action to the CustomizeControl handlers.</summary>
        public void OnCustomizeControl(object control) => CustomizeControl?.Invoke(this, new CustomizeControlEventArgs(control));

        private int updateCount;

        public bool IsUpdating => updateCount > 0;

        /// <summary>Suspends the action's change notifications until EndUpdate.</summary>
        public void BeginUpdate() => updateCount++;

        public void EndUpdate()
        {
            if (updateCount > 0)
            {
                updateCount--;
            }
        }

        public string TargetObjectsCriteria { get; set; }

        public TargetObjectsCriteriaMode TargetObjectsCriteriaMode { get; set; }

        /// <summary>The view the action works on: its controller's frame's view.</summary>
        public View SelectionContext => Controller?.Frame?.View;

        public event CancelEventHandler Executing;

        public event EventHandler<ActionBaseEventArgs> Executed;

        public event EventHandler<ActionBaseEventArgs> ExecuteCompleted;

        /// <summary>Whether the action is active and enabled and its view's selection fits it.</summary>
        public bool Available => Active && Enabled;

        /// <summary>Updates Enabled from the selection of the view (SelectionDependencyType and TargetObjectsCriteria).</summary>
        public void UpdateState()
        {
            var view = SelectionContext;
            var selected = view?.SelectedObjects ?? new object[0];
            Enabled["ByContext_RequireSingleObject"] = SelectionDependencyType != SelectionDependencyType.RequireSingleObject || selected.Count == 1;
            Enabled["ByContext_RequireMultipleObjects"] = SelectionDependencyType != SelectionDependencyType.RequireMultipleObjects || selected.Count > 0;
            if (!string.IsNullOrEmpty(TargetObjectsCriteria) && view?.ObjectSpace != null && selected.Count > 0)
            {
                var criteria = CriteriaOperator.Parse(TargetObjectsCriteria);
                var fits = selected.Cast<object>().Select(o => view.ObjectSpace.GetExpressionEvaluator(o.GetType(), criteria).Fit(o));
                Enabled["ByCriteria"] = TargetObjectsCriteriaMode == TargetObjectsCriteriaMode.TrueForAll ? fits.All(f => f) : fits.Any(f => f);
            }
        }

        /// <summary>Raised with an exception the work threw; the exception then goes on to the caller.</summary>
        public event EventHandler<HandleExceptionEventArgs> HandleException;

        public event EventHandler<ActionBaseEventArgs> ExecuteCanceled;

        /// <summary>
        /// Runs the action when it is available: OnExecuting (may cancel: OnExecuteCanceled), RaiseExecute (the
        /// subclass raises its Execute event there), OnExecuted, OnExecuteCompleted.
        /// </summary>
        protected void ExecuteCore(ActionBaseEventArgs args)
        {
            if (!Active || !Enabled)
            {
                return;
            }

            var cancel = new CancelEventArgs();
            OnExecuting(cancel);
            if (cancel.Cancel)
            {
                OnExecuteCanceled(args);
                return;
            }

            try
            {
                RaiseExecute(args);
            }
            catch (Exception e)
            {
                OnHandleException(e);
                throw;
            }

            OnExecuted(args);
            OnExecuteCompleted(args);
            // a view the work made is shown from the action's frame (unless a handler of ExecuteCompleted showed it)
            if (args.ShowViewParameters.CreatedView != null && Application?.ShowViewStrategy != null)
            {
                Application.ShowViewStrategy.ShowView(args.ShowViewParameters, new ShowViewSource(Controller.Frame, this));
                args.ShowViewParameters.CreatedView = null;
            }
        }

        protected virtual void OnExecuting(CancelEventArgs e) => Executing?.Invoke(this, e);

        protected virtual void OnExecuteCanceled(ActionBaseEventArgs e) => ExecuteCanceled?.Invoke(this, e);

        /// <summary>Raises the action's Execute event.</summary>
        protected abstract void RaiseExecute(ActionBaseEventArgs eventArgs);

        protected virtual void OnExecuted(ActionBaseEventArgs e) => Executed?.Invoke(this, e);

        protected virtual void OnExecuteCompleted(ActionBaseEventArgs e) => ExecuteCompleted?.Invoke(this, e);

        protected virtual void OnHandleException(Exception e) => HandleException?.Invoke(this, new HandleExceptionEventArgs(e));

        protected IList SelectedObjects => SelectionContext?.SelectedObjects ?? new object[0];

        protected object CurrentObject => SelectionContext?.CurrentObject;
    }

    public class HandleExceptionEventArgs : HandledEventArgs
    {
        public HandleExceptionEventArgs(Exception exception)
        {
            Exception = exception;
        }

        public Exception Exception { get; }
    }

    public class ActionList : List<ActionBase>
    {
        private readonly Controller owner;

        public ActionList(Controller owner)
        {
            this.owner = owner;
        }

        public new void Add(ActionBase action)
        {
            if (Contains(action))
            {
                return;
            }

            action.Controller = owner;
            base.Add(action);
        }

        public ActionBase this[string id] => this.FirstOrDefault(a => a.Id == id);
    }

    public class ActionBaseEventArgs : EventArgs
    {
        public ActionBaseEventArgs(ActionBase action)
        {
            Action = action;
        }

        public ActionBase Action { get; }

        public ShowViewParameters ShowViewParameters { get; } = new ShowViewParameters();
    }

    /// <summary>What a simple action works on: the objects selected in the view.</summary>
    public class SimpleActionExecuteEventArgs : ActionBaseEventArgs
    {
        public SimpleActionExecuteEventArgs(ActionBase action, IList selectedObjects)
            : this(action, selectedObjects, null)
        {
        }

        public SimpleActionExecuteEventArgs(ActionBase action, IList selectedObjects, object currentObject)
            : base(action)
        {
            SelectedObjects = selectedObjects ?? new object[0];
            CurrentObject = currentObject ?? (SelectedObjects.Count > 0 ? SelectedObjects[0] : null);
        }

        public IList SelectedObjects { get; }

        public object CurrentObject { get; }
    }

    public delegate void SimpleActionExecuteEventHandler(object sender, SimpleActionExecuteEventArgs e);

    /// <summary>An action that runs at once.</summary>
    public class SimpleAction : ActionBase
    {
        public SimpleAction()
        {
        }

        public SimpleAction(IContainer container)
            : base(container)
        {
        }

        public SimpleAction(Controller owner, string id, string category)
            : base(owner, id, category)
        {
        }

        public event SimpleActionExecuteEventHandler Execute;

        public void DoExecute()
        {
            ExecuteCore(new SimpleActionExecuteEventArgs(this, SelectedObjects, CurrentObject));
        }

        protected override void RaiseExecute(ActionBaseEventArgs eventArgs) => Execute?.Invoke(this, (SimpleActionExecuteEventArgs)eventArgs);
    }

    /// <summary>An item of a choice action: an id, a caption and the data it stands for; it may have sub-items.</summary>
    public class ChoiceActionItem
    {
        private string caption;

        public ChoiceActionItem()
        {
            Items = new ChoiceActionItemCollection(this);
        }

        public ChoiceActionItem(string caption, object data)
            : this(caption, caption, data)
        {
        }

        public ChoiceActionItem(string id, string caption, object data)
            : this()
        {
            Id = id;
            this.caption = caption;
            Data = data;
        }

        public string Id { get; set; }

        public string Caption
        {
            get => caption ?? Id;
            set => caption = value;
        }

        public object Data { get; set; }

        public string ImageName { get; set; }

        public string Shortcut { get; set; }

        public string ToolTip { get; set; }

        public bool BeginGroup { get; set; }

        public BoolList Active { get; } = new BoolList();

        public BoolList Enabled { get; } = new BoolList();

        public ChoiceActionItem ParentItem { get; internal set; }

        public ChoiceActionItemCollection Items { get; }

        /// <summary>The model node the item was made from (a navigation item's node); null for items made in code.</summary>
        public Model.IModelBaseChoiceActionItem Model { get; set; }

        public override string ToString() => Caption;
    }

    public class ChoiceActionItemCollection : List<ChoiceActionItem>
    {
        private readonly ChoiceActionItem parent;

        public ChoiceActionItemCollection()
        {
        }

        internal ChoiceActionItemCollection(ChoiceActionItem parent)
        {
            this.parent = parent;
        }

        public new void Add(ChoiceActionItem item)
        {
            item.ParentItem = parent;
            base.Add(item);
        }

        public ChoiceActionItem FindItemByID(string id) => this.FirstOrDefault(i => i.Id == id);

        /// <summary>The first item, at any depth, whose data equals the given data.</summary>
        public ChoiceActionItem Find(object data) =>
            this.Select(i => Equals(i.Data, data) ? i : i.Items.Find(data)).FirstOrDefault(i => i != null);

        /// <summary>The first item with the id, among the top items or at any depth, that is a leaf, a node or any item.</summary>
        public ChoiceActionItem Find(string id, ChoiceActionItemFindType findType, ChoiceActionItemFindTarget findTarget)
        {
            foreach (var item in this)
            {
                var fits = findTarget == ChoiceActionItemFindTarget.Any
                    || (findTarget == ChoiceActionItemFindTarget.Leaf) == (item.Items.Count == 0);
                if (item.Id == id && fits)
                {
                    return item;
                }

                var found = findType == ChoiceActionItemFindType.Recursive ? item.Items.Find(id, findType, findTarget) : null;
                if (found != null)
                {
                    return found;
                }
            }

            return null;
        }
    }

    /// <summary>An action that offers items.</summary>
    public abstract class ChoiceActionBase : ActionBase
    {
        protected ChoiceActionBase()
        {
        }

        protected ChoiceActionBase(IContainer container)
            : base(container)
        {
        }

        protected ChoiceActionBase(Controller owner, string id, string category)
            : base(owner, id, category)
        {
        }

        public ChoiceActionItemCollection Items { get; } = new ChoiceActionItemCollection();

        /// <summary>Whether an item has sub-items.</summary>
        public bool IsHierarchical() => Items.Any(item => item.Items.Count > 0);

        public event EventHandler<ItemsChangedEventArgs> ItemsChanged;

        protected void OnItemsChanged() => ItemsChanged?.Invoke(this, new ItemsChangedEventArgs(new Dictionary<object, ChoiceActionItemChangesType> { [this] = ChoiceActionItemChangesType.Items }));
    }

    /// <summary>What changed on an action or an item.</summary>
    [Flags]
    public enum ChoiceActionItemChangesType
    {
        None = 0,
        Items = 1,
        Caption = 2,
        Active = 4,
        Enabled = 8,
        Add = 16,
        Change = 32,
        Replace = 64
    }

    public class ItemsChangedEventArgs : EventArgs
    {
        public ItemsChangedEventArgs(IDictionary<object, ChoiceActionItemChangesType> changedItemsInfo)
        {
            ChangedItemsInfo = changedItemsInfo;
        }

        /// <summary>The changed actions or items and what changed on each.</summary>
        public IDictionary<object, ChoiceActionItemChangesType> ChangedItemsInfo { get; }
    }

    /// <summary>How deep a search of choice items goes.</summary>
    public enum ChoiceActionItemFindType
    {
        NonRecursive,
        Recursive
    }

    /// <summary>Which items a search of choice items returns.</summary>
    public enum ChoiceActionItemFindTarget
    {
        Any,
        Leaf,
        Node
    }

    public class SingleChoiceActionExecuteEventArgs : ActionBaseEventArgs
    {
        public SingleChoiceActionExecuteEventArgs(ActionBase action, IList selectedObjects, ChoiceActionItem selectedChoiceActionItem)
            : base(action)
        {
            SelectedObjects = selectedObjects ?? new object[0];
            SelectedChoiceActionItem = selectedChoiceActionItem;
        }

        public IList SelectedObjects { get; }

        public object CurrentObject => SelectedObjects.Count > 0 ? SelectedObjects[0] : null;

        public ChoiceActionItem SelectedChoiceActionItem { get; }
    }

    public delegate void SingleChoiceActionExecuteEventHandler(object sender, SingleChoiceActionExecuteEventArgs e);

    /// <summary>An action whose items are modes (one stays selected) or operations.</summary>
    public class SingleChoiceAction : ChoiceActionBase
    {
        public SingleChoiceAction()
        {
        }

        public SingleChoiceAction(IContainer container)
            : base(container)
        {
        }

        public SingleChoiceAction(Controller owner, string id, string category)
            : base(owner, id, category)
        {
        }

        public SingleChoiceActionItemType ItemType { get; set; }

        public DefaultItemMode DefaultItemMode { get; set; }

        public EmptyItemsBehavior EmptyItemsBehavior { get; set; }

        public ImageMode ImageMode { get; set; }

        public bool ShowItemsOnClick { get; set; }

        public ChoiceActionItem SelectedItem { get; set; }

        /// <summary>The index of the selected item among the top items; -1 when none is selected.</summary>
        public int SelectedIndex
        {
            get => SelectedItem == null ? -1 : Items.IndexOf(SelectedItem);
            set => SelectedItem = value >= 0 && value < Items.Count ? Items[value] : null;
        }

        public event SingleChoiceActionExecuteEventHandler Execute;

        public void DoExecute(ChoiceActionItem item)
        {
            ExecuteCore(new SingleChoiceActionExecuteEventArgs(this, SelectedObjects, item));
        }

        protected override void RaiseExecute(ActionBaseEventArgs eventArgs)
        {
            var args = (SingleChoiceActionExecuteEventArgs)eventArgs;
            if (ItemType == SingleChoiceActionItemType.ItemIsMode)
            {
                SelectedItem = args.SelectedChoiceActionItem;
            }

            Execute?.Invoke(this, args);
        }
    }

    /// <summary>What an action's popup window shows: the view (set by the handler), its dialog controller.</summary>
    public class CustomizePopupWindowParamsEventArgs : EventArgs
    {
        public CustomizePopupWindowParamsEventArgs(XafApplication application, PopupWindowShowAction action)
        {
            Application = application;
            Action = action;
        }

        public XafApplication Application { get; }

        public PopupWindowShowAction Action { get; }

        public View View { get; set; }

        /// <summary>The popup's dialog controller; a plain one unless a handler sets another.</summary>
        public SystemModule.DialogController DialogController { get; set; } = new SystemModule.DialogController();

        public TemplateContext Context { get; set; }

        public bool IsSizeable { get; set; } = true;

        public bool Maximized { get; set; }
    }

    public delegate void CustomizePopupWindowParamsEventHandler(object sender, CustomizePopupWindowParamsEventArgs e);

    /// <summary>The view the popup window of an action showed.</summary>
    public class PopupWindowShowActionExecuteEventArgs : ActionBaseEventArgs
    {
        public PopupWindowShowActionExecuteEventArgs(ActionBase action, View popupWindowView)
            : this(action, popupWindowView == null ? null : new Window(action?.Application, null, popupWindowView))
        {
        }

        public PopupWindowShowActionExecuteEventArgs(ActionBase action, Window popupWindow)
            : base(action)
        {
            PopupWindow = popupWindow;
        }

        public Window PopupWindow { get; }

        public View PopupWindowView => PopupWindow?.View;

        public object PopupWindowViewCurrentObject => PopupWindowView?.CurrentObject;

        public IList PopupWindowViewSelectedObjects => PopupWindowView?.SelectedObjects ?? new object[0];
    }

    public delegate void PopupWindowShowActionExecuteEventHandler(object sender, PopupWindowShowActionExecuteEventArgs e);

    /// <summary>
    /// An action that shows a view in a popup window; the stand-in has no windows: ShowPopupWindow asks for the view,
    /// and Accept (as the popup's accept button would) raises Execute with it.
    /// </summary>
    public class PopupWindowShowAction : ActionBase
    {
        public PopupWindowShowAction()
        {
        }

        public PopupWindowShowAction(IContainer container)
            : base(container)
        {
        }

        public PopupWindowShowAction(Controller owner, string id, string category)
            : base(owner, id, category)
        {
        }

        public string AcceptButtonCaption { get; set; }

        public string CancelButtonCaption { get; set; }

        public event CustomizePopupWindowParamsEventHandler CustomizePopupWindowParams;

        public event PopupWindowShowActionExecuteEventHandler Execute;

        public event EventHandler Cancel;

        /// <summary>Asks the handlers for the popup's view and returns it in a window.</summary>
        public Window ShowPopupWindow()
        {
            var args = new CustomizePopupWindowParamsEventArgs(Application, this);
            CustomizePopupWindowParams?.Invoke(this, args);
            return new Window(Application, args.DialogController == null ? null : new Controller[] { args.DialogController }, args.View);
        }

        /// <summary>
        /// Asks the handlers for the popup's view and dialog controller, for a caller that shows them itself: accepting
        /// that dialog runs the action with the dialog's window (unless an Accepting handler cancelled), cancelling it cancels the action.
        /// </summary>
        public CustomizePopupWindowParamsEventArgs GetPopupWindowParams()
        {
            var args = new CustomizePopupWindowParamsEventArgs(Application, this);
            CustomizePopupWindowParams?.Invoke(this, args);
            var dialogController = args.DialogController;
            if (dialogController != null)
            {
                dialogController.Accepting += (sender, e) => { if (!e.Cancel) DoExecute(dialogController.Frame as Window ?? new Window(Application, null, args.View)); };
                dialogController.Cancelling += (sender, e) => DoCancel();
            }

            return args;
        }

        /// <summary>Runs the action as when its popup is accepted.</summary>
        public void DoExecute(Window popupWindow)
        {
            ExecuteCore(new PopupWindowShowActionExecuteEventArgs(this, popupWindow));
        }

        protected override void RaiseExecute(ActionBaseEventArgs eventArgs) => Execute?.Invoke(this, (PopupWindowShowActionExecuteEventArgs)eventArgs);

        public void DoCancel() => Cancel?.Invoke(this, EventArgs.Empty);
    }
}
