// Stands in for the XAF system module and its controllers (SystemModule, DialogController's actions, delete, new,
// save, process-current-object, window caption, navigation, object-method and data-locking controllers), written from this
// project's callers. The actions do their work on the frame's view and its object space; nothing is shown.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using DevExpress.ExpressApp.Actions;
using DevExpress.ExpressApp.Model;

namespace DevExpress.ExpressApp.SystemModule
{
    /// <summary>The system module every application requires.</summary>
    public sealed class SystemModule : ModuleBase
    {
        /// <summary>Declares the system controllers the project's code looks up in its frames.</summary>
        public SystemModule() => AdditionalControllerTypes.Add(typeof(RefreshController));

        /// <summary>Gives the application model its navigation.</summary>
        public override void ExtendModelInterfaces(ModelInterfaceExtenders extenders) => extenders.Add<IModelApplication, IModelApplicationNavigationItems>();
    }

    public static class PredefinedCategory
    {
        public const string Edit = "Edit";
        public const string Export = "Export";
        public const string PopupActions = "PopupActions";
        public const string Print = "Print";
        public const string RecordEdit = "RecordEdit";
        public const string Save = "Save";
        public const string Tools = "Tools";
        public const string View = "View";
    }

    public class DialogControllerAcceptingEventArgs : CancelEventArgs
    {
        public DialogControllerAcceptingEventArgs(SimpleActionExecuteEventArgs acceptActionArgs)
        {
            AcceptActionArgs = acceptActionArgs;
        }

        public SimpleActionExecuteEventArgs AcceptActionArgs { get; }
    }

    /// <summary>The controller of a popup window's frame, whose accept and cancel close it.</summary>
    public class DialogController : ViewController
    {
        public DialogController()
        {
            AcceptAction = new SimpleAction(this, "DialogOK", "PopupActions") { Caption = "OK" };
            CancelAction = new SimpleAction(this, "DialogCancel", "PopupActions") { Caption = "Cancel" };
            AcceptAction.Execute += (sender, e) => Accept(e);
            CancelAction.Execute += (sender, e) => Cancel(e);
        }

        public SimpleAction AcceptAction { get; }

        public SimpleAction CancelAction { get; }

        /// <summary>Whether accepting commits the popup view's object space.</summary>
        public bool SaveOnAccept { get; set; } = true;

        public bool CanCloseWindow { get; set; } = true;

        public event EventHandler<DialogControllerAcceptingEventArgs> Accepting;

        public event EventHandler Cancelling;

        public event EventHandler ViewClosed;

        protected virtual void Accept(SimpleActionExecuteEventArgs args)
        {
            var accepting = new DialogControllerAcceptingEventArgs(args);
            Accepting?.Invoke(this, accepting);
            if (accepting.Cancel)
            {
                return;
            }

            if (SaveOnAccept && View?.ObjectSpace?.IsModified == true)
            {
                View.ObjectSpace.CommitChanges();
            }

            Close();
        }

        protected virtual void Cancel(SimpleActionExecuteEventArgs args)
        {
            Cancelling?.Invoke(this, EventArgs.Empty);
            Close();
        }

        /// <summary>Raised before the dialog closes; a handler cancels to keep it open.</summary>
        public event EventHandler<System.ComponentModel.CancelEventArgs> ViewQueryCanClose;

        private void Close()
        {
            if (CanCloseWindow)
            {
                var args = new System.ComponentModel.CancelEventArgs();
                ViewQueryCanClose?.Invoke(this, args);
                if (!args.Cancel)
                {
                    ViewClosed?.Invoke(this, EventArgs.Empty);
                }
            }
        }
    }

    /// <summary>Deletes the selected objects of the view.</summary>
    public class DeleteObjectsViewController : ViewController
    {
        public DeleteObjectsViewController()
        {
            DeleteAction = new SimpleAction(this, "Delete", PredefinedCategory.Edit)
            {
                ConfirmationMessage = "You are about to delete the selected record(s). Do you want to proceed?",
                SelectionDependencyType = SelectionDependencyType.RequireMultipleObjects
            };
            DeleteAction.Execute += (sender, e) => Delete(e);
        }

        public SimpleAction DeleteAction { get; }

        protected virtual void Delete(SimpleActionExecuteEventArgs args)
        {
            var objectSpace = View?.ObjectSpace;
            if (objectSpace == null)
            {
                return;
            }

            objectSpace.Delete(args.SelectedObjects);
            if (View is DetailView || View?.IsRoot == true)
            {
                objectSpace.CommitChanges();
            }
        }
    }

    /// <summary>Creates a new object of the view's type in the view's object space.</summary>
    public class NewObjectViewController : ViewController
    {
        public NewObjectViewController()
        {
            NewObjectAction = new SingleChoiceAction(this, "New", PredefinedCategory.Edit) { ItemType = SingleChoiceActionItemType.ItemIsOperation };
            NewObjectAction.Execute += (sender, e) => New(e);
        }

        public SingleChoiceAction NewObjectAction { get; }

        public event EventHandler<ObjectCreatedEventArgs> ObjectCreated;

        /// <summary>Creates an object of the chosen type in an object space of <see cref="CreateObjectSpace"/> and shows its
        /// detail view; <see cref="OnObjectCreating"/> may cancel or supply the object, and a nested list view's collection
        /// gets it through <see cref="OnCustomAddObjectToCollection"/>.</summary>
        protected virtual void New(SingleChoiceActionExecuteEventArgs args)
        {
            var type = args.SelectedChoiceActionItem?.Data as Type ?? (View as ObjectView)?.ObjectTypeInfo?.Type;
            if (type == null || View?.ObjectSpace == null)
            {
                return;
            }

            var objectSpace = CreateObjectSpace(type) ?? View.ObjectSpace;
            var collectionSource = (View as ListView)?.CollectionSource;
            var creating = new ObjectCreatingEventArgs(type, objectSpace) { DisposeObjectSpaceOnCancel = objectSpace != View.ObjectSpace };
            OnObjectCreating(collectionSource, creating);
            if (creating.Cancel)
            {
                if (creating.DisposeObjectSpaceOnCancel) creating.ObjectSpace.Dispose();
                return;
            }

            var created = creating.NewObject ?? creating.ObjectSpace.CreateObject(type);
            OnObjectCreated(created, creating.ObjectSpace);
            if (collectionSource != null)
            {
                OnCustomAddObjectToCollection(new ProcessNewObjectEventArgs(created, creating.ObjectSpace, collectionSource, args.ShowViewParameters));
            }

            if (creating.ShowDetailView)
                args.ShowViewParameters.CreatedView = Application?.CreateDetailView(creating.ObjectSpace, Application.FindDetailViewId(type), true, created);
        }

        /// <summary>The object space the new object is made in; the view's own object space by default.</summary>
        protected virtual IObjectSpace CreateObjectSpace(Type objectType) => View?.ObjectSpace;

        public event EventHandler<ObjectCreatingEventArgs> ObjectCreating;

        protected virtual void OnObjectCreating(CollectionSourceBase currentCollectionSource, ObjectCreatingEventArgs queryNewObjectArgs) => ObjectCreating?.Invoke(this, queryNewObjectArgs);

        protected virtual void OnObjectCreated(object newObject, IObjectSpace objectSpace) => ObjectCreated?.Invoke(this, new ObjectCreatedEventArgs(newObject, objectSpace));

        /// <summary>Adds the new object to the nested list view's collection when it was made in that list's object space.</summary>
        protected virtual void OnCustomAddObjectToCollection(ProcessNewObjectEventArgs args)
        {
            if (args.ObjectSpace == args.CurrentCollectionSource?.ObjectSpace && args.CurrentCollectionSource?.List is System.Collections.IList list && !list.IsReadOnly && !list.Contains(args.NewObject))
            {
                list.Add(args.NewObject);
            }
        }

        /// <summary>Makes the action available only when the security allows creating objects of the view's type.</summary>
        public void SetSecurityAllowNewByPermissions() => SetSecurityAllowNewByPermissions(NewObjectAction);

        /// <summary>Makes the action available only when the security allows creating objects of the view's type.</summary>
        public void SetSecurityAllowNewByPermissions(ActionBase action)
        {
            var type = (View as ObjectView)?.ObjectTypeInfo?.Type;
            action.Active["Security"] = type == null || Application?.Security == null || Application.Security.IsGranted(new Security.PermissionRequest(type, Security.SecurityOperations.Create));
        }

        /// <summary>For a many-to-many nested view, the new object is linked to the master object (nothing to keep here).</summary>
        public void UpdateIsManyToManyKey()
        {
        }

        /// <summary>As <see cref="UpdateIsManyToManyKey()"/>, for another action (nothing to keep here).</summary>
        public void UpdateIsManyToManyKey(ActionBase action)
        {
        }
    }

    /// <summary>Before a new object is made: a handler may cancel or supply it.</summary>
    public class ObjectCreatingEventArgs : CancelEventArgs
    {
        public ObjectCreatingEventArgs(Type objectType, IObjectSpace objectSpace)
        {
            ObjectType = objectType;
            ObjectSpace = objectSpace;
        }

        public Type ObjectType { get; }
        public IObjectSpace ObjectSpace { get; set; }
        public object NewObject { get; set; }
        public bool DisposeObjectSpaceOnCancel { get; set; }
        public bool ShowDetailView { get; set; } = true;
    }

    /// <summary>A new object to be added to the collection of the list view it was made from.</summary>
    public class ProcessNewObjectEventArgs : HandledEventArgs
    {
        public ProcessNewObjectEventArgs(object newObject, IObjectSpace objectSpace, CollectionSourceBase currentCollectionSource, ShowViewParameters showViewParameters)
        {
            NewObject = newObject;
            ObjectSpace = objectSpace;
            CurrentCollectionSource = currentCollectionSource;
            ShowViewParameters = showViewParameters;
        }

        public object NewObject { get; }
        public IObjectSpace ObjectSpace { get; }
        public CollectionSourceBase CurrentCollectionSource { get; }
        public ShowViewParameters ShowViewParameters { get; }
    }

    public class ObjectCreatedEventArgs : EventArgs
    {
        public ObjectCreatedEventArgs(object createdObject, IObjectSpace objectSpace)
        {
            CreatedObject = createdObject;
            ObjectSpace = objectSpace;
        }

        public object CreatedObject { get; }

        public IObjectSpace ObjectSpace { get; }
    }

    /// <summary>Saves the view's changes (save, save and close, save and new) or drops them.</summary>
    public class ModificationsController : ViewController
    {
        public ModificationsController()
        {
            SaveAction = new SimpleAction(this, "Save", PredefinedCategory.Save);
            SaveAndCloseAction = new SimpleAction(this, "SaveAndClose", PredefinedCategory.Save);
            SaveAndNewAction = new SingleChoiceAction(this, "SaveAndNew", PredefinedCategory.Save);
            CancelAction = new SimpleAction(this, "Cancel", PredefinedCategory.Save);
            SaveAction.Execute += (sender, e) => Save(e);
            SaveAndCloseAction.Execute += (sender, e) => Save(e);
            SaveAndNewAction.Execute += (sender, e) => View?.ObjectSpace?.CommitChanges();
            CancelAction.Execute += (sender, e) => View?.ObjectSpace?.Rollback();
        }

        public SimpleAction SaveAction { get; }

        public SimpleAction SaveAndCloseAction { get; }

        public SingleChoiceAction SaveAndNewAction { get; }

        public SimpleAction CancelAction { get; }

        public ModificationsHandlingMode ModificationsHandlingMode { get; set; }

        protected virtual void Save(SimpleActionExecuteEventArgs args) => View?.ObjectSpace?.CommitChanges();
    }

    public class CustomProcessListViewSelectedItemEventArgs : HandledEventArgs
    {
        public CustomProcessListViewSelectedItemEventArgs(SimpleActionExecuteEventArgs innerArgs)
        {
            InnerArgs = innerArgs;
        }

        public SimpleActionExecuteEventArgs InnerArgs { get; }
    }

    /// <summary>Opens the current object of a list view (its detail view), unless a handler does it.</summary>
    public class ListViewProcessCurrentObjectController : ViewController<ListView>
    {
        public ListViewProcessCurrentObjectController()
        {
            ProcessCurrentObjectAction = new SimpleAction(this, "ListViewShowObject", "ListView") { SelectionDependencyType = SelectionDependencyType.RequireSingleObject };
            ProcessCurrentObjectAction.Execute += (sender, e) => ProcessCurrentObject(e);
            // the detail view of the current object is shown from the list view's frame
            ProcessCurrentObjectAction.ExecuteCompleted += (sender, e) =>
            {
                if (e.ShowViewParameters.CreatedView != null && Application?.ShowViewStrategy != null)
                {
                    Application.ShowViewStrategy.ShowView(e.ShowViewParameters, new ShowViewSource(Frame, ProcessCurrentObjectAction));
                    e.ShowViewParameters.CreatedView = null;
                }
            };
        }

        /// <summary>The list view's request to open its focused object runs the action.</summary>
        protected override void OnActivated()
        {
            base.OnActivated();
            View.ProcessSelectedItem += View_ProcessSelectedItem;
        }

        protected override void OnDeactivated()
        {
            View.ProcessSelectedItem -= View_ProcessSelectedItem;
            base.OnDeactivated();
        }

        private void View_ProcessSelectedItem(object sender, EventArgs e) => ProcessCurrentObjectAction.DoExecute();

        public SimpleAction ProcessCurrentObjectAction { get; }

        public event EventHandler<CustomProcessListViewSelectedItemEventArgs> CustomProcessSelectedItem;

        public event EventHandler<HandledEventArgs> CustomHandleProcessSelectedItem;

        protected virtual void ProcessCurrentObject(SimpleActionExecuteEventArgs args)
        {
            var handle = new HandledEventArgs();
            CustomHandleProcessSelectedItem?.Invoke(this, handle);
            var custom = new CustomProcessListViewSelectedItemEventArgs(args) { Handled = handle.Handled };
            CustomProcessSelectedItem?.Invoke(this, custom);
            if (custom.Handled || args.CurrentObject == null || Application == null)
            {
                return;
            }

            var objectSpace = Application.CreateObjectSpace(args.CurrentObject.GetType());
            var prefetchArgs = new ObjectsToPrefetchEventArgs(objectSpace, args.CurrentObject);
            OnGetObjectsToPrefetch(prefetchArgs);
            args.ShowViewParameters.CreatedView = ShowObjectCore(args.CurrentObject, Application, View, objectSpace, prefetchArgs.Objects);
            CustomizeShowViewParameters?.Invoke(this, new CustomizeShowViewParametersEventArgs(args.ShowViewParameters));
        }

        /// <summary>Raised with the parameters the current object's detail view is shown with.</summary>
        public event EventHandler<CustomizeShowViewParametersEventArgs> CustomizeShowViewParameters;

        /// <summary>Raised to collect the objects the detail view of the current object will need, so they are read at once.</summary>
        public event EventHandler<ObjectsToPrefetchEventArgs> GetObjectsToPrefetch;

        protected virtual void OnGetObjectsToPrefetch(ObjectsToPrefetchEventArgs args) => GetObjectsToPrefetch?.Invoke(this, args);

        /// <summary>The detail view of the object in the object space (the prefetched objects are read with it).</summary>
        private static DetailView ShowObjectCore(object obj, XafApplication application, ListView sourceView, IObjectSpace objectSpace, System.Collections.IList objectsToPrefetch)
        {
            if (objectsToPrefetch != null)
            {
                foreach (var prefetched in objectsToPrefetch)
                {
                    objectSpace.GetObject(prefetched);
                }
            }

            return application.CreateDetailView(objectSpace, sourceView?.DetailViewId, true, objectSpace.GetObject(obj));
        }
    }

    /// <summary>The objects to read together with the current object of a list view before its detail view opens.</summary>
    public class ObjectsToPrefetchEventArgs : EventArgs
    {
        public ObjectsToPrefetchEventArgs(IObjectSpace objectSpace, object currentObject)
        {
            ObjectSpace = objectSpace;
            CurrentObject = currentObject;
        }

        public IObjectSpace ObjectSpace { get; }

        public object CurrentObject { get; }

        public System.Collections.IList Objects { get; } = new List<object>();
    }

    /// <summary>Prints the selection of a list view as a report.</summary>
    public class PrintSelectionBaseController : ViewController
    {
        public PrintSelectionBaseController()
        {
            ShowInReportAction = new SingleChoiceAction(this, "ShowInReportV2", PredefinedCategory.Print) { SelectionDependencyType = SelectionDependencyType.RequireMultipleObjects, ItemType = SingleChoiceActionItemType.ItemIsOperation };
        }

        /// <summary>Its items are the reports that can show the selection.</summary>
        public SingleChoiceAction ShowInReportAction { get; }
    }

    public class CustomizeWindowStatusMessagesEventArgs : EventArgs
    {
        public CustomizeWindowStatusMessagesEventArgs(List<string> statusMessages) { StatusMessages = statusMessages; }
        public List<string> StatusMessages { get; }
    }

    public class CustomizeWindowCaptionEventArgs : EventArgs
    {
        public CustomizeWindowCaptionEventArgs(WindowTemplateController.WindowCaption windowCaption)
        {
            WindowCaption = windowCaption;
        }

        public WindowTemplateController.WindowCaption WindowCaption { get; }
    }

    /// <summary>Sets the caption of a window from its view and the application.</summary>
    public class WindowTemplateController : WindowController
    {
        public class WindowCaption
        {
            public string FirstPart { get; set; }

            public string SecondPart { get; set; }

            public string Separator { get; set; } = " - ";

            private string text;

            /// <summary>The parts joined by the separator, unless a text was set.</summary>
            public string Text
            {
                get => text ?? (string.IsNullOrEmpty(SecondPart) ? FirstPart : FirstPart + Separator + SecondPart);
                set => text = value;
            }
        }

        public event EventHandler<CustomizeWindowCaptionEventArgs> CustomizeWindowCaption;

        public event EventHandler<CustomizeWindowStatusMessagesEventArgs> CustomizeWindowStatusMessages;

        /// <summary>The status bar messages of the window as last calculated.</summary>
        public List<string> StatusMessages { get; } = new List<string>();

        public void UpdateWindowStatusMessages()
        {
            var args = new CustomizeWindowStatusMessagesEventArgs(new List<string>());
            CustomizeWindowStatusMessages?.Invoke(this, args);
            StatusMessages.Clear();
            StatusMessages.AddRange(args.StatusMessages);
        }

        /// <summary>The window's caption as last calculated.</summary>
        public string Caption { get; private set; }

        public void UpdateWindowCaption()
        {
            var caption = new WindowCaption { FirstPart = Window?.View?.Id, SecondPart = Application?.ApplicationName };
            CustomizeWindowCaption?.Invoke(this, new CustomizeWindowCaptionEventArgs(caption));
            Caption = caption.Text;
        }

        protected override void OnActivated()
        {
            base.OnActivated();
            UpdateWindowCaption();
            UpdateWindowStatusMessages();
        }
    }

    /// <summary>Resets the password of a selected user.</summary>
    public class ResetPasswordController : ViewController
    {
        public ResetPasswordController()
        {
            ResetPasswordAction = new PopupWindowShowAction(this, "ResetPassword", PredefinedCategory.Edit) { SelectionDependencyType = SelectionDependencyType.RequireSingleObject };
        }

        public PopupWindowShowAction ResetPasswordAction { get; }
    }

    /// <summary>Opens the views of the navigation items.</summary>
    public class ShowNavigationItemController : WindowController
    {
        public ShowNavigationItemController()
        {
            ShowNavigationItemAction = new SingleChoiceAction(this, "ShowNavigationItem", "ViewsNavigation") { ItemType = SingleChoiceActionItemType.ItemIsMode };
            ShowNavigationItemAction.Execute += (sender, e) => ShowNavigationItem(e);
        }

        public SingleChoiceAction ShowNavigationItemAction { get; }

        /// <summary>Raised when the action's items were built from the model's navigation items.</summary>
        public event EventHandler ItemsInitialized;

        public event EventHandler<CustomShowNavigationItemEventArgs> CustomShowNavigationItem;

        protected virtual void ShowNavigationItem(SingleChoiceActionExecuteEventArgs args)
        {
            var custom = new CustomShowNavigationItemEventArgs(args);
            CustomShowNavigationItem?.Invoke(this, custom);
            if (!custom.Handled && args.SelectedChoiceActionItem?.Data is ViewShortcut shortcut)
            {
                args.ShowViewParameters.CreatedView = ProcessShortcut(shortcut);
            }
        }

        /// <summary>The view of the shortcut: the list view, or the detail view of the object its key names.</summary>
        protected virtual View ProcessShortcut(ViewShortcut viewShortcut) => viewShortcut == null ? null : Application?.ProcessShortcut(viewShortcut);

        /// <summary>The views of the application model.</summary>
        protected IModelViews GetModelViews() => Application?.Model?.Views;

        /// <summary>Raised before the item of the window's new view is selected; a handler may change it or do it itself.</summary>
        public event EventHandler<CustomUpdateSelectedItemEventArgs> CustomUpdateSelectedItem;

        /// <summary>Selects the navigation item whose shortcut opens the shortcut's view, unless a handler handles it.</summary>
        public void UpdateSelectedItem(ViewShortcut viewShortcut)
        {
            var viewId = viewShortcut?.ViewId;
            var args = new CustomUpdateSelectedItemEventArgs(viewId == null ? null : FindItem(ShowNavigationItemAction.Items, viewId));
            CustomUpdateSelectedItem?.Invoke(this, args);
            if (!args.Handled && args.ProposedSelectedItem != null)
            {
                ShowNavigationItemAction.SelectedItem = args.ProposedSelectedItem;
            }
        }

        private static ChoiceActionItem FindItem(ChoiceActionItemCollection items, string viewId)
        {
            foreach (var item in items)
            {
                var found = (item.Data as ViewShortcut)?.ViewId == viewId ? item : FindItem(item.Items, viewId);
                if (found != null)
                {
                    return found;
                }
            }

            return null;
        }

        /// <summary>Builds the action's items from the model's navigation items.</summary>
        protected override void OnActivated()
        {
            base.OnActivated();
            Frame.ViewChanged -= Frame_ViewChanged;
            Frame.ViewChanged += Frame_ViewChanged;
            ShowNavigationItemAction.Items.Clear();
            var modelItems = (Application?.Model as IModelApplicationNavigationItems)?.NavigationItems?.Items;
            if (modelItems != null)
            {
                AddNavigationItems(modelItems, ShowNavigationItemAction.Items, GetModelViews());
                NavigationItemsInitializedHandler();
                ItemsInitialized?.Invoke(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Adds an item for each visible model item in index order: one with a view (a shortcut to it) when the user has
        /// rights to it, a group when any of its items was added.
        /// </summary>
        private void AddNavigationItems(IModelNavigationItems modelItems, ChoiceActionItemCollection items, IModelViews views)
        {
            foreach (var modelItem in modelItems.Where(i => i.Visible).OrderBy(i => i.Index ?? 0))
            {
                var view = modelItem.View;
                var shortcut = view == null ? null : new ViewShortcut((view as IModelObjectView)?.ModelClass?.TypeInfo?.Type, modelItem.ObjectKey, view.Id);
                var item = new ChoiceActionItem(modelItem.Id, modelItem.Caption, shortcut) { Model = modelItem, ImageName = modelItem.ImageName };
                if (modelItem.Items != null)
                {
                    AddNavigationItems(modelItem.Items, item.Items, views);
                }

                if (view != null ? HasRights(item, views) : item.Items.Count > 0)
                {
                    items.Add(item);
                    OnNavigationItemCreated(modelItem, item);
                }
            }
        }

        /// <summary>Whether the user may open the item's view.</summary>
        protected virtual bool HasRights(ChoiceActionItem item, IModelViews views) => IsGranted(item);

        protected virtual bool IsGranted(ChoiceActionItem item) => true;

        private void Frame_ViewChanged(object sender, ViewChangedEventArgs e) => UpdateSelectedItem(e.View?.CreateShortcut());

        protected virtual void OnNavigationItemCreated(IModelNavigationItem item, ChoiceActionItem navigationItem)
        {
        }

        protected virtual void NavigationItemsInitializedHandler()
        {
        }
    }

    public class CustomUpdateSelectedItemEventArgs : HandledEventArgs
    {
        public CustomUpdateSelectedItemEventArgs(ChoiceActionItem proposedSelectedItem)
        {
            ProposedSelectedItem = proposedSelectedItem;
        }

        public ChoiceActionItem ProposedSelectedItem { get; set; }
    }

    public class CustomShowNavigationItemEventArgs : HandledEventArgs
    {
        public CustomShowNavigationItemEventArgs(SingleChoiceActionExecuteEventArgs actionArguments)
        {
            ActionArguments = actionArguments;
        }

        public SingleChoiceActionExecuteEventArgs ActionArguments { get; }
    }

    /// <summary>Reads the view's objects again from the data store.</summary>
    public class RefreshController : ViewController
    {
        public RefreshController()
        {
            RefreshAction = new SimpleAction(this, "Refresh", PredefinedCategory.View);
            RefreshAction.Execute += (sender, e) =>
            {
                View?.ObjectSpace?.Refresh();
                View?.Refresh();
            };
        }

        public SimpleAction RefreshAction { get; }
    }

    /// <summary>Links existing objects to, and unlinks them from, the collection of a nested list view's master object.</summary>
    public class LinkUnlinkController : ViewController<ListView>
    {
        public LinkUnlinkController()
        {
            TargetViewNesting = Nesting.Nested;
            LinkAction = new PopupWindowShowAction(this, "Link", PredefinedCategory.Edit);
            UnlinkAction = new SimpleAction(this, "Unlink", PredefinedCategory.Edit) { SelectionDependencyType = SelectionDependencyType.RequireMultipleObjects };
            LinkAction.CustomizePopupWindowParams += (sender, e) => e.View = CreateLinkView();
            LinkAction.Execute += (sender, e) => LinkObjects(e.PopupWindowViewSelectedObjects);
            UnlinkAction.Execute += (sender, e) => UnlinkObjects(e.SelectedObjects);
        }

        public PopupWindowShowAction LinkAction { get; }

        public SimpleAction UnlinkAction { get; }

        /// <summary>The master object whose collection the nested list shows.</summary>
        protected object MasterObject => (View?.CollectionSource as PropertyCollectionSource)?.MasterObject;

        /// <summary>The list view the objects to link are chosen from: all objects of the list's type.</summary>
        protected virtual View CreateLinkView()
        {
            var type = View?.ObjectTypeInfo?.Type;
            return type == null || Application == null ? null : Application.CreateListView(Application.CreateObjectSpace(type), type, false);
        }

        /// <summary>Adds the objects (in the list's object space) to the master object's collection.</summary>
        protected virtual void LinkObjects(System.Collections.IList objects)
        {
            if (View?.CollectionSource is PropertyCollectionSource source && source.MasterObject != null
                && source.MemberInfo?.GetValue(source.MasterObject) is System.Collections.IList collection)
            {
                foreach (var obj in objects.Cast<object>().ToList())
                {
                    var own = View.ObjectSpace.GetObject(obj);
                    if (!collection.Contains(own))
                        collection.Add(own);
                }

                source.ResetCollection();
            }
        }

        /// <summary>Removes the objects from the master object's collection.</summary>
        protected virtual void UnlinkObjects(System.Collections.IList objects)
        {
            if (View?.CollectionSource is PropertyCollectionSource source && source.MasterObject != null
                && source.MemberInfo?.GetValue(source.MasterObject) is System.Collections.IList collection)
            {
                foreach (var obj in objects.Cast<object>().ToList())
                {
                    collection.Remove(obj);
                }

                source.ResetCollection();
            }
        }
    }

    /// <summary>Lets the user customize the navigation items.</summary>
    public class CustomizeNavigationItemsController : WindowController
    {
    }

    /// <summary>Runs the methods of business classes marked as actions.</summary>
    public class ObjectMethodActionsViewController : ViewController
    {
    }

    /// <summary>Shows the current user's own object.</summary>
    public class MyDetailsController : WindowController
    {
        public MyDetailsController()
        {
            MyDetailsAction = new SimpleAction(this, "MyDetails", "Security");
            MyDetailsAction.Execute += (sender, e) => e.ShowViewParameters.CreatedView = MyDetailsViewShortcut == null ? null : ProcessShortcut(MyDetailsViewShortcut);
        }

        public SimpleAction MyDetailsAction { get; }

        /// <summary>The shortcut of the current user's detail view, found among the navigation items.</summary>
        protected ViewShortcut MyDetailsViewShortcut { get; set; }

        /// <summary>The detail view of the current user's object: the view the shortcut names, as the navigation makes it.</summary>
        protected virtual View ProcessShortcut(ViewShortcut viewShortcut) => Application?.ProcessShortcut(viewShortcut);

        /// <summary>Takes the window's navigation items each time they are built (already, or later).</summary>
        protected override void OnActivated()
        {
            base.OnActivated();
            var navigation = Frame.GetController<ShowNavigationItemController>();
            if (navigation != null)
            {
                navigation.ItemsInitialized -= Navigation_ItemsInitialized;
                navigation.ItemsInitialized += Navigation_ItemsInitialized;
                if (navigation.IsActive)
                {
                    NavigationItemsInitializedHandler();
                }
            }
        }

        private void Navigation_ItemsInitialized(object sender, EventArgs e) => NavigationItemsInitializedHandler();

        /// <summary>The items of the window's navigation action; empty without one.</summary>
        protected ChoiceActionItemCollection GetShowNavigationItemActionItems() =>
            Frame?.GetController<ShowNavigationItemController>()?.ShowNavigationItemAction.Items ?? new ChoiceActionItemCollection();

        protected virtual void NavigationItemsInitializedHandler()
        {
        }
    }

    /// <summary>Resets or exports the user's model differences.</summary>
    public class ModelDifferenceViewController : ViewController
    {
        public ModelDifferenceViewController()
        {
            CreateModelDifferencesAction = new SimpleAction(this, "CreateModelDifferences", PredefinedCategory.Tools);
        }

        public SimpleAction CreateModelDifferencesAction { get; }
    }

    /// <summary>What the data-locking check reports for the view's objects.</summary>
    public class DataLockingInfo
    {
        public static readonly DataLockingInfo Empty = new DataLockingInfo(false, new object[0]);

        public DataLockingInfo(bool isLocked, IList<object> lockedObjects)
        {
            IsLocked = isLocked;
            LockedObjects = lockedObjects;
        }

        public bool IsLocked { get; }

        public IList<object> LockedObjects { get; }
    }

    /// <summary>Checks whether another user changed the view's objects meanwhile.</summary>
    public class ProcessDataLockingInfoController : ViewController
    {
        protected virtual DataLockingInfo GetDataLockingInfo() => DataLockingInfo.Empty;
    }
}

namespace DevExpress.ExpressApp
{
    /// <summary>What a navigation item opens: a view id, an object type and key.</summary>
    public class ViewShortcut : Dictionary<string, string>
    {
        public ViewShortcut()
        {
        }

        public ViewShortcut(string viewId, string objectKey)
        {
            ViewId = viewId;
            ObjectKey = objectKey;
        }

        public ViewShortcut(Type objectClass, string objectKey, string viewId)
            : this(viewId, objectKey)
        {
            ObjectClassName = objectClass?.FullName;
        }

        public string ViewId
        {
            get => TryGetValue("ViewId", out var value) ? value : null;
            set => this["ViewId"] = value;
        }

        public string ObjectKey
        {
            get => TryGetValue("ObjectKey", out var value) ? value : null;
            set => this["ObjectKey"] = value;
        }

        public string ObjectClassName
        {
            get => TryGetValue("ObjectClassName", out var value) ? value : null;
            set => this["ObjectClassName"] = value;
        }

        /// <summary>Copies the values of this shortcut into the other one.</summary>
        public void CopyTo(ViewShortcut target)
        {
            foreach (var pair in this)
            {
                target[pair.Key] = pair.Value;
            }
        }

        public override string ToString() => string.Join(", ", this.Select(pair => pair.Key + "=" + pair.Value));
    }
}

namespace DevExpress.ExpressApp
{
    /// <summary>The parameters a view is shown with, for handlers to change before it is shown.</summary>
    public class CustomizeShowViewParametersEventArgs : EventArgs
    {
        public CustomizeShowViewParametersEventArgs(ShowViewParameters showViewParameters)
        {
            ShowViewParameters = showViewParameters;
        }

        public ShowViewParameters ShowViewParameters { get; }
    }
}
