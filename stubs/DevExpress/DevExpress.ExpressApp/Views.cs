// Stands in for DevExpress.ExpressApp's views, frames, controllers and collection sources (View, ObjectView,
// CompositeView, DetailView, ListView, DashboardView, Frame, Window, NestedFrame, Controller, ViewController, BoolList,
// CollectionSourceBase, CollectionSource, PropertyCollectionSource), written from this project's callers. Nothing is
// shown: a view holds its object space, its objects and its model node; a frame holds a view and its controllers.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using DevExpress.Data.Filtering;
using DevExpress.ExpressApp.DC;
using DevExpress.ExpressApp.Editors;
using DevExpress.ExpressApp.Model;
using DevExpress.ExpressApp.Templates;

namespace DevExpress.ExpressApp
{
    /// <summary>Whether a list view shows the detail of its current object beside it.</summary>
    public enum MasterDetailMode
    {
        ListViewOnly,
        ListViewAndDetailView
    }

    /// <summary>How a collection source reads its objects.</summary>
    public enum CollectionSourceDataAccessMode
    {
        Client,
        Server,
        DataView
    }

    /// <summary>Whether a property collection source works on the member's collection itself or on a copy of it.</summary>
    public enum CollectionSourceMode
    {
        Normal,
        Proxy
    }

    /// <summary>
    /// A set of named reasons that together give a value: true while no reason is false. Controllers, actions and
    /// views are active or allow an operation as long as nothing set a reason against it.
    /// </summary>
    public class BoolList
    {
        private readonly Dictionary<string, bool> items = new Dictionary<string, bool>();

        public bool this[string key]
        {
            get => !items.TryGetValue(key, out var value) || value;
            set => SetItemValue(key, value);
        }

        /// <summary>Raised when a reason is set or removed.</summary>
        public event EventHandler Changed;

        private int updateCount;
        private bool changedWhileLocked;

        public void SetItemValue(string key, bool value)
        {
            items[key] = value;
            OnChanged();
        }

        public void RemoveItem(string key)
        {
            if (items.Remove(key))
            {
                OnChanged();
            }
        }

        public bool Contains(string key) => items.ContainsKey(key);

        /// <summary>Removes every reason.</summary>
        public void Clear()
        {
            if (items.Count > 0)
            {
                items.Clear();
                OnChanged();
            }
        }

        /// <summary>The keys of the reasons set.</summary>
        public IEnumerable<string> GetKeys() => items.Keys.ToList();

        /// <summary>The value the reasons give together: true while none is false.</summary>
        public bool ResultValue => items.Values.All(v => v);

        /// <summary>Holds back Changed until the matching EndUpdate, which raises it once if anything changed.</summary>
        public void BeginUpdate() => updateCount++;

        public void EndUpdate()
        {
            if (updateCount > 0 && --updateCount == 0 && changedWhileLocked)
            {
                changedWhileLocked = false;
                Changed?.Invoke(this, EventArgs.Empty);
            }
        }

        private void OnChanged()
        {
            if (updateCount > 0)
                changedWhileLocked = true;
            else
                Changed?.Invoke(this, EventArgs.Empty);
        }

        public static implicit operator bool(BoolList list) => list == null || list.items.Values.All(v => v);
    }

    /// <summary>A record that stands for an object in a data view: its type and its key.</summary>
    public class ObjectRecord : IObjectRecord
    {
        public ObjectRecord(Type objectType, object objectKeyValue)
        {
            ObjectType = objectType;
            ObjectKeyValue = objectKeyValue;
        }

        public Type ObjectType { get; }

        public object ObjectKeyValue { get; }
    }

    /// <summary>The messages of a view's validation, shown beside its items.</summary>
    public class ErrorMessages
    {
        private readonly List<KeyValuePair<string, string>> messages = new List<KeyValuePair<string, string>>();
        private int lockCount;

        public event EventHandler MessagesChanged;

        public int Count => messages.Count;

        public void AddMessage(string propertyName, object target, string message, object image = null)
        {
            messages.Add(new KeyValuePair<string, string>(propertyName, message));
            Changed();
        }

        public void Clear()
        {
            messages.Clear();
            Changed();
        }

        public void LockEvents() => lockCount++;

        public void UnlockEvents()
        {
            lockCount--;
            Changed();
        }

        private void Changed()
        {
            if (lockCount == 0)
            {
                MessagesChanged?.Invoke(this, EventArgs.Empty);
            }
        }
    }

    /// <summary>A view of business objects: its id, the object space it works in and the objects it shows.</summary>
    public abstract partial class View : IDisposable
    {
        private object currentObject;

        protected View(IObjectSpace objectSpace)
            : this(objectSpace, null, true)
        {
        }

        protected View(IObjectSpace objectSpace, string id, bool isRoot)
        {
            ObjectSpace = objectSpace;
            Id = id;
            IsRoot = isRoot;
            if (objectSpace != null && objectSpace.Owner == null)
            {
                objectSpace.Owner = this;
            }
        }

        /// <summary>Raised before the view is disposed.</summary>
        public event CancelEventHandler Disposing;

        public string Id { get; }

        public string Caption { get; set; }

        /// <summary>Any data the caller keeps with the view.</summary>
        public object Tag { get; set; }

        /// <summary>The view's node of the application model.</summary>
        public IModelView Model => ModelCore;

        protected virtual IModelView ModelCore => null;

        /// <summary>The type of the view's objects; null for views of no one type.</summary>
        public virtual ITypeInfo ObjectTypeInfo => null;

        public BoolList AllowEdit { get; } = new BoolList();

        public BoolList AllowNew { get; } = new BoolList();

        public BoolList AllowDelete { get; } = new BoolList();

        public ErrorMessages ErrorMessages { get; } = new ErrorMessages();

        public event EventHandler CurrentObjectChanging;

        public event EventHandler CurrentObjectChanged;

        public event EventHandler SelectionChanged;

        public event EventHandler AllowNewChanged;

        public event EventHandler Closing;

        public event EventHandler Closed;

        /// <summary>Raises SelectionChanged (the stand-in's views have no controls that would).</summary>
        protected void OnSelectionChanged() => SelectionChanged?.Invoke(this, EventArgs.Empty);

        protected void OnAllowNewChanged() => AllowNewChanged?.Invoke(this, EventArgs.Empty);

        /// <summary>Keeps the view's settings in its model node (the stand-in's views have none of their own); a
        /// CustomModelSaving handler that sets Handled saves them itself.</summary>
        public virtual void SaveModel()
        {
            CustomModelSaving?.Invoke(this, new HandledEventArgs());
        }

        /// <summary>Raised when the view saves its settings to its model node.</summary>
        public event EventHandler<HandledEventArgs> CustomModelSaving;

        public virtual void LoadModel(bool setAsCurrent = true)
        {
        }

        /// <summary>Raised when the view is asked whether it may close; a handler cancels to keep it open.</summary>
        public event EventHandler<System.ComponentModel.CancelEventArgs> QueryCanClose;

        /// <summary>Whether the view may close: no QueryCanClose handler cancels.</summary>
        public bool CanClose()
        {
            var args = new System.ComponentModel.CancelEventArgs();
            QueryCanClose?.Invoke(this, args);
            return !args.Cancel;
        }

        /// <summary>Reads the view's objects again from its object space (a nested view shares it with its master: only its data source).</summary>
        public virtual void Refresh()
        {
            if (IsRoot)
            {
                ObjectSpace?.Refresh();
            }
            else
            {
                RefreshDataSource();
            }
        }

        public virtual void RefreshDataSource()
        {
        }

        /// <summary>Closes the view: Closing, Closed, then disposes it.</summary>
        public bool Close()
        {
            Closing?.Invoke(this, EventArgs.Empty);
            Closed?.Invoke(this, EventArgs.Empty);
            Dispose();
            return true;
        }

        /// <summary>Closes the view (the stand-in has no message loop to delay the close to, so it closes at once).</summary>
        public bool Close(bool isDelayed) => Close();

        /// <summary>The frame that shows the view.</summary>
        public Frame Frame { get; internal set; }

        public IObjectSpace ObjectSpace { get; protected set; }

        /// <summary>Whether the view owns its object space (a root view disposes it with itself).</summary>
        public bool IsRoot { get; set; }

        public bool IsDisposed { get; private set; }

        public virtual object CurrentObject
        {
            get => currentObject;
            set
            {
                if (!ReferenceEquals(currentObject, value))
                {
                    CurrentObjectChanging?.Invoke(this, EventArgs.Empty);
                    currentObject = value;
                    CurrentObjectChanged?.Invoke(this, EventArgs.Empty);
                    SelectionChanged?.Invoke(this, EventArgs.Empty);
                }
            }
        }

        /// <summary>The objects selected in the view: the current object, if any.</summary>
        public virtual IList SelectedObjects => CurrentObject == null ? new object[0] : new[] { CurrentObject };

        public virtual void Dispose()
        {
            if (IsDisposed)
            {
                return;
            }

            var args = new CancelEventArgs();
            Disposing?.Invoke(this, args);
            if (args.Cancel)
            {
                return;
            }

            IsDisposed = true;
            if (IsRoot && ObjectSpace != null && ObjectSpace.Owner == this)
            {
                ObjectSpace.Dispose();
            }
        }
    }

    /// <summary>A view of the objects of one type.</summary>
    public abstract class ObjectView : View
    {
        protected ObjectView(IObjectSpace objectSpace, ITypeInfo objectTypeInfo, string id, bool isRoot)
            : base(objectSpace, id, isRoot)
        {
            this.objectTypeInfo = objectTypeInfo;
        }

        private readonly ITypeInfo objectTypeInfo;

        public override ITypeInfo ObjectTypeInfo => objectTypeInfo;
    }

    /// <summary>A view made of view items.</summary>
    public abstract class CompositeView : ObjectView
    {
        private readonly List<ViewItem> items = new List<ViewItem>();

        protected CompositeView(IObjectSpace objectSpace, ITypeInfo objectTypeInfo, string id, bool isRoot)
            : base(objectSpace, objectTypeInfo, id, isRoot)
        {
        }

        public IList<ViewItem> Items => items;

        public IEnumerable<T> GetItems<T>() => items.OfType<T>();

        public void AddItem(ViewItem item)
        {
            items.Add(item);
            item.View = this;
            CurrentObjectChanging += (sender, e) => item.RaiseCurrentObjectChanging();
            CurrentObjectChanged += (sender, e) => item.RaiseCurrentObjectChanged();
        }
    }

    /// <summary>The view of one object.</summary>
    public partial class DetailView : CompositeView
    {
        public DetailView(IModelDetailView model, IObjectSpace objectSpace, object obj, bool isRoot)
            : base(objectSpace, model?.ModelClass?.TypeInfo ?? (obj == null ? null : XafTypesInfo.Instance.FindTypeInfo(obj.GetType())), model?.Id, isRoot)
        {
            Model = model;
            CurrentObject = obj;
        }

        /// <summary>What lays out the view's items; the application gives it when it makes the view.</summary>
        public Layout.LayoutManager LayoutManager { get; set; }

        public new IModelDetailView Model { get; }

        protected override IModelView ModelCore => Model;

        public ViewEditMode ViewEditMode { get; set; } = ViewEditMode.Edit;

        /// <summary>The item of the id; null when the view has none.</summary>
        public ViewItem FindItem(string id) => Items.FirstOrDefault(i => i.Id == id);

        /// <summary>Runs the action on the control of each item of the type: now for the items whose control exists,
        /// later for the others when their control is created.</summary>
        public void CustomizeViewItemControl<T>(Controller controller, Action<T> customizeAction) where T : ViewItem
        {
            foreach (var item in GetItems<T>().ToList())
            {
                if (item.Control != null)
                {
                    customizeAction(item);
                }
                else
                {
                    void OnControlCreated(object sender, EventArgs e)
                    {
                        item.ControlCreated -= OnControlCreated;
                        customizeAction(item);
                    }

                    item.ControlCreated += OnControlCreated;
                }
            }
        }
    }

    /// <summary>The view of a collection of objects.</summary>
    public partial class ListView : ObjectView
    {
        public ListView(IModelListView model, CollectionSourceBase collectionSource, bool isRoot)
            : base(collectionSource?.ObjectSpace, collectionSource?.ObjectTypeInfo, model?.Id, isRoot)
        {
            Model = model;
            CollectionSource = collectionSource;
            // the detail view beside the list shows the list's current object
            CurrentObjectChanged += (sender, e) => { if (EditView != null) EditView.CurrentObject = CurrentObject; };
        }

        public new IModelListView Model { get; }

        protected override IModelView ModelCore => Model;

        public CollectionSourceBase CollectionSource { get; }

        /// <summary>The id of the detail view that shows the list's objects; the model's detail view unless set.</summary>
        public string DetailViewId
        {
            get => detailViewId ?? Model?.DetailView?.Id;
            set => detailViewId = value;
        }

        private string detailViewId;

        /// <summary>The detail view shown beside the list (list and detail mode); null when the list shows none.</summary>
        public DetailView EditView { get; set; }

        /// <summary>Lays out the list and its detail view; null when the list shows no detail view beside it.</summary>
        public Layout.LayoutManager LayoutManager { get; set; }

        /// <summary>Makes the detail view beside the list while its model's mode is list and detail (the model's master
        /// detail view of the current object, in the list's object space, laid out with the list by the application's
        /// simple layout manager), else drops it; whether that changed.</summary>
        internal bool UpdateEditView(XafApplication application)
        {
            var show = application != null && Model?.MasterDetailMode == MasterDetailMode.ListViewAndDetailView;
            if (show == (EditView != null))
                return false;
            EditView?.Dispose();
            EditView = show ? application.CreateDetailView(ObjectSpace, Model.MasterDetailView?.Id ?? DetailViewId, false, CurrentObject) : null;
            LayoutManager = show ? application.CreateLayoutManager(true) : null;
            return true;
        }

        private ListEditor editor;

        /// <summary>The editor that shows the list; setting another raises EditorChanged.</summary>
        public ListEditor Editor
        {
            get => editor;
            set
            {
                if (ReferenceEquals(editor, value))
                    return;
                if (editor != null)
                    editor.ProcessSelectedItem -= Editor_ProcessSelectedItem;
                editor = value;
                if (editor != null)
                    editor.ProcessSelectedItem += Editor_ProcessSelectedItem;
                EditorChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        public event EventHandler EditorChanged;

        /// <summary>Raised when the editor asks to open its focused object.</summary>
        public event EventHandler ProcessSelectedItem;

        private void Editor_ProcessSelectedItem(object sender, EventArgs e) => ProcessSelectedItem?.Invoke(this, e);

        public BoolList AllowLink { get; } = new BoolList();

        /// <summary>The objects selected in the list editor.</summary>
        public override IList SelectedObjects => Editor?.GetSelectedObjects() ?? base.SelectedObjects;

        /// <summary>The view items of the type the list shows: those of the detail view shown beside it (its list editor's
        /// columns are no view items); none while it shows no detail view.</summary>
        public IEnumerable<T> GetItems<T>() => EditView?.GetItems<T>() ?? Enumerable.Empty<T>();

        public BoolList AllowUnlink { get; } = new BoolList();

        /// <summary>Reads the list's objects again from its object space.</summary>
        public override void RefreshDataSource() => CollectionSource?.Reload();

        public override void Dispose()
        {
            base.Dispose();
            if (IsDisposed)
            {
                CollectionSource?.Dispose();
            }
        }
    }

    /// <summary>A view that arranges other views.</summary>
    public class DashboardView : CompositeView
    {
        public DashboardView(IObjectSpace objectSpace, string id, bool isRoot)
            : base(objectSpace, null, id, isRoot)
        {
        }
    }

    /// <summary>A source of the objects of a list view, with the criteria that filter them.</summary>
    public abstract partial class CollectionSourceBase : IDisposable
    {
        private object collection;
        private bool applyingCriteria;

        protected CollectionSourceBase(IObjectSpace objectSpace, CollectionSourceMode mode)
        {
            ObjectSpace = objectSpace;
            Mode = mode;
            Criteria.Changed += (sender, e) => ResetCollection();
            // the objects the object space read anew are shown anew
            if (objectSpace != null) objectSpace.Reloaded += (sender, e) => Reload();
        }

        /// <summary>Raised before the criteria are applied to the collection.</summary>
        public event EventHandler CriteriaApplying;

        public event EventHandler Disposed;

        public IObjectSpace ObjectSpace { get; }

        public CollectionSourceMode Mode { get; }

        public abstract ITypeInfo ObjectTypeInfo { get; }

        public CriteriaDictionary Criteria { get; } = new CriteriaDictionary();

        /// <summary>Whether the objects are read page by page from the data store (the stand-in reads them all at once).</summary>
        public bool IsServerMode { get; protected set; }

        /// <summary>Whether the list view's sorting is applied to the collection.</summary>
        public bool CanApplySorting { get; set; } = true;

        /// <summary>The objects as a list; null when the collection is no list.</summary>
        public IList List => Collection as IList;

        /// <summary>Sets the criteria of the key from a criteria string (null removes it).</summary>
        public void SetCriteria(string key, string criteria)
        {
            if (string.IsNullOrEmpty(criteria))
            {
                if (Criteria.Remove(key))
                {
                    ResetCollection();
                }
            }
            else
            {
                Criteria[key] = CriteriaOperator.Parse(criteria);
            }
        }

        /// <summary>The objects, read when first asked for after a change of the criteria (null while CriteriaApplying's
        /// handlers run: they are read after them).</summary>
        public object Collection
        {
            get
            {
                if (collection == null && !applyingCriteria)
                {
                    applyingCriteria = true;
                    try { CriteriaApplying?.Invoke(this, EventArgs.Empty); } finally { applyingCriteria = false; }
                    ApplyCriteriaCore(CriteriaOperator.And(Criteria.Values.ToArray()));
                    collection = CreateCollection();
                }

                return collection;
            }
        }

        /// <summary>Takes the criteria the collection is then created with.</summary>
        protected abstract void ApplyCriteriaCore(CriteriaOperator criteria);

        protected abstract object CreateCollection();

        public void ResetCollection() => ResetCollection(true);

        /// <summary>Drops the read objects, so the next use reads them again; while the criteria are being updated
        /// (BeginUpdateCriteria) this waits for EndUpdateCriteria.</summary>
        public void ResetCollection(bool resetCriteria)
        {
            if (criteriaUpdateCount > 0)
            {
                criteriaChangedWhileUpdating = true;
                return;
            }

            collection = null;
            CollectionChanged?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>Reads the objects again and tells that they were reloaded.</summary>
        public void Reload()
        {
            // a binding list is filled again in place (as XPO reloads its collection), so its users keep it
            if (collection is System.ComponentModel.BindingList<object> list && criteriaUpdateCount == 0)
            {
                collection = null;
                var objects = ((IEnumerable)Collection)?.Cast<object>().ToList() ?? new List<object>();
                list.RaiseListChangedEvents = false;
                list.Clear();
                objects.ForEach(list.Add);
                list.RaiseListChangedEvents = true;
                collection = list;
                list.ResetBindings();
                CollectionChanged?.Invoke(this, EventArgs.Empty);
            }
            else
            {
                ResetCollection();
            }

            CollectionReloaded?.Invoke(this, EventArgs.Empty);
        }

        public event EventHandler CollectionReloaded;

        private int criteriaUpdateCount;
        private bool criteriaChangedWhileUpdating;

        /// <summary>Starts changing several criteria: the collection is read again once, at EndUpdateCriteria.</summary>
        public void BeginUpdateCriteria() => criteriaUpdateCount++;

        public void EndUpdateCriteria()
        {
            if (criteriaUpdateCount > 0 && --criteriaUpdateCount == 0 && criteriaChangedWhileUpdating)
            {
                criteriaChangedWhileUpdating = false;
                ResetCollection();
            }
        }

        /// <summary>The number of objects in the collection.</summary>
        public int GetCount() => Collection is ICollection items ? items.Count : (Collection as IEnumerable)?.Cast<object>().Count() ?? 0;

        /// <summary>Whether objects may be added to the collection (by its editors).</summary>
        public bool AllowAdd { get; private set; } = true;

        /// <summary>Whether objects may be removed from the collection (by its editors).</summary>
        public bool AllowRemove { get; private set; } = true;

        public void SetAllowAdd(bool value) => AllowAdd = value;

        public void SetAllowRemove(bool value) => AllowRemove = value;

        public event EventHandler CollectionChanged;

        /// <summary>Adds an object to the collection (to the list it keeps).</summary>
        public virtual void Add(object obj)
        {
            if (Collection is IList list)
            {
                list.Add(obj);
                CollectionChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        public virtual void Dispose()
        {
            collection = null;
            Disposed?.Invoke(this, EventArgs.Empty);
        }
    }

    /// <summary>The criteria of a collection source by name.</summary>
    public class CriteriaDictionary : Dictionary<string, CriteriaOperator>
    {
        internal event EventHandler Changed;

        public new CriteriaOperator this[string key]
        {
            get => base[key];
            set
            {
                base[key] = value;
                Changed?.Invoke(this, EventArgs.Empty);
            }
        }
    }

    /// <summary>The objects of a type in an object space.</summary>
    public class CollectionSource : CollectionSourceBase
    {
        private CriteriaOperator criteria;

        public CollectionSource(IObjectSpace objectSpace, Type objectType)
            : base(objectSpace, CollectionSourceMode.Normal)
        {
            ObjectType = objectType;
            ObjectTypeInfo = (objectSpace?.TypesInfo ?? XafTypesInfo.Instance).FindTypeInfo(objectType);
        }

        public CollectionSource(IObjectSpace objectSpace, Type objectType, bool isServerMode)
            : this(objectSpace, objectType, isServerMode, CollectionSourceMode.Normal)
        {
        }

        public CollectionSource(IObjectSpace objectSpace, Type objectType, bool isServerMode, CollectionSourceMode mode)
            : base(objectSpace, mode)
        {
            ObjectType = objectType;
            ObjectTypeInfo = (objectSpace?.TypesInfo ?? XafTypesInfo.Instance).FindTypeInfo(objectType);
            IsServerMode = isServerMode;
        }

        public Type ObjectType { get; }

        public override ITypeInfo ObjectTypeInfo { get; }

        protected override void ApplyCriteriaCore(CriteriaOperator criteria) => this.criteria = criteria;

        protected override object CreateCollection() => ObjectSpace.GetObjects(ObjectType, criteria);
    }

    /// <summary>The objects of a collection member of a master object.</summary>
    public class PropertyCollectionSource : CollectionSourceBase
    {
        private CriteriaOperator criteria;

        public PropertyCollectionSource(IObjectSpace objectSpace, Type masterObjectType, object masterObject, IMemberInfo memberInfo, CollectionSourceMode mode)
            : base(objectSpace, mode)
        {
            MasterObjectType = masterObjectType;
            this.masterObject = masterObject;
            MemberInfo = memberInfo;
        }

        /// <summary>In server mode the objects are read from the data store by the criteria (and the association's
        /// reference to the master), not from the member.</summary>
        public PropertyCollectionSource(IObjectSpace objectSpace, Type masterObjectType, object masterObject, IMemberInfo memberInfo, bool isServerMode, CollectionSourceMode mode)
            : this(objectSpace, masterObjectType, masterObject, memberInfo, mode)
        {
            IsServerMode = isServerMode;
        }

        public Type MasterObjectType { get; }

        private object masterObject;

        public object MasterObject => masterObject;

        public event EventHandler MasterObjectChanged;

        /// <summary>Shows the member's collection of another master object.</summary>
        public void SetMasterObject(object value)
        {
            masterObject = value;
            ResetCollection();
            MasterObjectChanged?.Invoke(this, EventArgs.Empty);
        }

        public IMemberInfo MemberInfo { get; }

        public override ITypeInfo ObjectTypeInfo => MemberInfo?.ListElementTypeInfo;

        protected override void ApplyCriteriaCore(CriteriaOperator criteria) => this.criteria = criteria;

        protected override object CreateCollection()
        {
            if (IsServerMode)
            {
                var owner = MemberInfo.IsAssociation && MemberInfo.AssociatedMemberInfo != null ? new BinaryOperator(MemberInfo.AssociatedMemberInfo.Name, MasterObject) : null;
                return MasterObject == null ? null : ObjectSpace.GetObjects(MemberInfo.ListElementType, CriteriaOperator.And(owner, criteria));
            }

            var items = MasterObject == null ? null : MemberInfo.GetValue(MasterObject) as IEnumerable;
            var evaluator = items == null || ReferenceEquals(criteria, null) ? null : ObjectSpace.GetExpressionEvaluator(MemberInfo.ListElementType, criteria);
            if (Mode == CollectionSourceMode.Proxy && items != null)
            {
                return new ProxyCollection(items, evaluator);
            }

            return evaluator == null ? items : items.Cast<object>().Where(evaluator.Fit).ToList();
        }
    }
}


namespace DevExpress.ExpressApp.Editors
{
    public enum ViewEditMode
    {
        View,
        Edit
    }

    /// <summary>An item of a composite view.</summary>
    public abstract partial class ViewItem
    {
        protected ViewItem(string id)
        {
            Id = id;
        }

        public string Id { get; }

        public CompositeView View { get; internal set; }

        /// <summary>The control that shows the item; the stand-in's items have none unless a subclass makes one.</summary>
        public object Control { get; protected set; }

        public object CurrentObject => View?.CurrentObject;

        public ITypeInfo ObjectTypeInfo => View?.ObjectTypeInfo;
    }

    /// <summary>A view item that shows a member of the view's object.</summary>
    public abstract partial class PropertyEditor : ViewItem
    {
        protected PropertyEditor(IMemberInfo memberInfo)
            : base(memberInfo?.Name)
        {
            MemberInfo = memberInfo;
        }

        public IMemberInfo MemberInfo { get; }

        public BoolList AllowEdit { get; } = new BoolList();

        /// <summary>The member's type, a nullable type's underlying type.</summary>
        public Type GetUnderlyingType() => MemberInfo == null ? null : Nullable.GetUnderlyingType(MemberInfo.MemberType) ?? MemberInfo.MemberType;

        private bool? immediatePostData;

        /// <summary>Whether an edited value is posted to the object at once; unless set, as the model member or the member's
        /// ImmediatePostData attribute says.</summary>
        public bool ImmediatePostData
        {
            get => immediatePostData ?? (Model?.ModelMember?.ImmediatePostData == true || MemberInfo?.FindAttribute<DevExpress.Persistent.Base.ImmediatePostDataAttribute>()?.Value == true);
            set => immediatePostData = value;
        }

        protected override void OnControlCreated()
        {
            ReadValue();
            base.OnControlCreated();
        }
    }

    /// <summary>Shows a collection member as a nested list view.</summary>
    public class ListPropertyEditor : PropertyEditor, IComplexViewItem
    {
        private XafApplication application;

        public ListPropertyEditor(IMemberInfo memberInfo)
            : base(memberInfo)
        {
        }

        public ListPropertyEditor(Type objectType, Model.IModelMemberViewItem model)
            : base(objectType, model)
        {
        }

        public void Setup(IObjectSpace objectSpace, XafApplication application) => this.application = application;

        public ListView ListView { get; private set; }

        /// <summary>The frame of the nested list view, with the application's controllers (made with the control).</summary>
        public NestedFrame Frame { get; private set; }

        /// <summary>The nested frame's template showing the list view (its actions above it), else the list view's control.</summary>
        protected override object CreateControlCore()
        {
            Frame = application?.CreateNestedFrame(this, TemplateContext.NestedFrame);
            RecreateView();
            ListView?.CreateControls();
            return (object)Frame?.Template ?? ListView?.Control;
        }

        /// <summary>Builds the nested list view again over the member's collection of the view's current object.</summary>
        public void RecreateView()
        {
            var oldView = ListView;
            var objectSpace = View?.ObjectSpace;
            // the nested list view of the item's model, else the element type's default one (none without one in the model)
            var listViewId = Model?.View?.Id ?? application?.FindListViewId(MemberInfo.ListElementType);
            var model = listViewId == null ? null : application?.FindModelView(listViewId) as Model.IModelListView;
            var source = objectSpace == null ? null : new PropertyCollectionSource(objectSpace, View.ObjectTypeInfo?.Type, View.CurrentObject, MemberInfo, model?.DataAccessMode == CollectionSourceDataAccessMode.Server, CollectionSourceMode.Normal);
            ListView = source == null
                ? null
                : application == null ? new ListView(null, source, false)
                : model == null ? null
                : application.CreateListView(model, source, false);
            if (Frame != null) Frame.SetView(ListView);
            else oldView?.Dispose();
            if (Control == null) return;
            ListView?.CreateControls();
            Control = (object)Frame?.Template ?? ListView?.Control;
            OnControlCreated();
        }

        /// <summary>The nested list shows the member's collection of the view's new current object.</summary>
        protected override void OnCurrentObjectChanged()
        {
            base.OnCurrentObjectChanged();
            if (ListView?.CollectionSource is PropertyCollectionSource source)
            {
                source.SetMasterObject(CurrentObject);
                ListView.Editor?.SetDataSource(source.List);
            }
        }

        /// <summary>Reads the nested list's objects again.</summary>
        public void Refresh()
        {
            ListView?.CollectionSource?.ResetCollection();
            ListView?.Refresh();
        }
    }

    /// <summary>What shows the objects of a list view.</summary>
    public abstract partial class ListEditor
    {
    }
}
