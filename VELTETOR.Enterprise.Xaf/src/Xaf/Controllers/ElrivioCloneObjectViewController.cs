/*
 * Adds a single-selection "Clone object" action to views whose business class model is flagged
 * cloneable. It keeps the action's Active and Enabled keys in step with the view's AllowNew flag,
 * the object space's modified state, create permission, nesting, popup context and, for property
 * collections, write permission on the master object. OnActivated hooks view, object space,
 * collection and NewObjectViewController events that feed UpdateActionsState, and OnDeactivated
 * unhooks them. On execute, CustomCloneObject handlers may supply the clone; otherwise an instance
 * of ClonerType copies the object as loaded into the target object space. CustomShowClonedObject
 * handlers may then display it before the default modal detail view or list insertion.
 */
using System.ComponentModel;
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.Actions;
using DevExpress.ExpressApp.Security;
using DevExpress.ExpressApp.SystemModule;
using DevExpress.ExpressApp.Utils;
using DevExpress.ExpressApp.Utils.Reflection;
using DevExpress.ExpressApp.Xpo;
using DevExpress.Persistent.Base;
using VELTETOR.Enterprise.BusinessModelling;
using VELTETOR.Enterprise.Persistent.Impl;
using VELTETOR.Enterprise.Xaf.ApplicationModelSettings;
using VELTETOR.Enterprise.Xaf.Code.Cloning;
using DevExpress.ExpressApp.Editors;
using VELTETOR.Enterprise.Xaf.Actions;
using VELTETOR.Enterprise.Xpo;
using VELTETOR.Enterprise.Xaf.Code.Tags;

namespace VELTETOR.Enterprise.Xaf.Controllers
{
    public class ElrivioCloneObjectViewController : ElrivioViewController
    {
        /// <summary>
        /// Shared by every instance of this controller. CloneObject creates a fresh instance of it
        /// on each default clone and casts it to ICloner, so any type assigned here must implement
        /// that interface and be constructible by TypeHelper.CreateInstance.
        /// </summary>
        public static Type ClonerType { get; internal set; } = typeof(XpoCloner);

        public event EventHandler<CustomCloneObjectEventArgs>? CustomCloneObject;

        public event EventHandler<CustomShowClonedObjectEventArgs>? CustomShowClonedObject;

        public ElrivioSimpleAction CloneObjectAction { get; private set; }

        /// <summary>
        /// When false, the IsNotModifiedEnabledKey item disables the action while the view's object
        /// space holds unsaved changes.
        /// </summary>
        [DefaultValue(false)]
        public bool AllowCloneWhenModified { get; set; }

        /// <summary>
        /// Despite its name, this key is driven by create permission on the current object's type,
        /// and it hides the action rather than disabling it.
        /// </summary>
        public const string CurrentObjectDoesNotHaveWritePermissionKey = "CurrentObjectDoesNotHaveWritePermission";
        public const string IsNotModifiedEnabledKey = "NotModified";
        const string AllowNewActiveKey = "AllowNew";

        /// <summary>
        /// Kept from OnActivated so that OnDeactivated unhooks the same instance it hooked.
        /// </summary>
        private NewObjectViewController? NewObjectViewController { get; set; }

        public ElrivioCloneObjectViewController()
        {
        }

        protected override void CreateActionsCore(XafActionFactory factory)
        {
            base.CreateActionsCore(factory);
            CloneObjectAction = factory
                .CreateSimpleAction(nameof(CloneObjectAction), SecurityMode.Public)
                .SetCategory("ObjectsCreation")
                .SetCaption("Clone object")
                .SetTooltip("Clone")
                .SetSelectionDependency(SelectionDependencyType.RequireSingleObject)
                .OnExecute(CloneObjectActionOnExecute)
                .Build();
        }

        protected override void OnActivated()
        {
            base.OnActivated();
            // Computed once before any event fires, so the action reflects the view as soon as the
            // controller activates.
            UpdateActionsState();

            View.AllowNewChanged += View_AllowNewChanged;
            View.ObjectSpace.ModifiedChanged += ObjectSpace_ModifiedChanged;

            // Null when the frame has no such controller; the Activated hook and the extra
            // adjustments in UpdateActionsState are then skipped.
            NewObjectViewController = Frame.GetController<NewObjectViewController>();
            if (NewObjectViewController != null)
            {
                NewObjectViewController.Activated += NewObjectViewController_Activated;
            }

            if (IsListView(out var listView))
            {
                // Only collections that belong to a master object's property get the write check,
                // and it is recomputed whenever the master object changes after activation.
                if (listView.CollectionSource is PropertyCollectionSource propertyCollectionSource)
                {
                    UpdateActionState(propertyCollectionSource);
                    propertyCollectionSource.MasterObjectChanged += CollectionSource_MasterObjectChanged;
                }
                listView.CollectionSource.CollectionChanged += CollectionSource_CollectionChanged;
            }
        }
        protected override void OnDeactivated()
        {
            // Mirrors the subscriptions in OnActivated, with null guards, so no handler stays
            // attached to the view, its object space or its collection source.
            if (View != null)
            {
                View.AllowNewChanged -= View_AllowNewChanged;
                if (View.ObjectSpace != null)
                {
                    View.ObjectSpace.ModifiedChanged -= ObjectSpace_ModifiedChanged;
                }

                if (IsListView(out var listView))
                {
                    if (listView.CollectionSource is PropertyCollectionSource collectionSource)
                    {
                        collectionSource.MasterObjectChanged -= CollectionSource_MasterObjectChanged;
                    }
                    listView.CollectionSource.CollectionChanged -= CollectionSource_CollectionChanged;
                }
            }
            if (NewObjectViewController != null)
            {
                NewObjectViewController.Activated -= NewObjectViewController_Activated;
            }
            base.OnDeactivated();
        }

        private void CloneObjectActionOnExecute(SimpleExecuteContext context)
        {
            CloneObject(context.Args);
        }

        private void View_AllowNewChanged(object? sender, EventArgs e)
        {
            UpdateActionsState();
        }

        private void ObjectSpace_ModifiedChanged(object? sender, EventArgs e)
        {
            UpdateActionsState();
        }
        private void CollectionSource_CollectionChanged(object? sender, EventArgs e)
        {
            UpdateActionsState();
        }

        private void NewObjectViewController_Activated(object? sender, EventArgs e)
        {
            UpdateActionsState();
        }
        private void CollectionSource_MasterObjectChanged(object? sender, EventArgs e)
        {
            // The cast holds because this handler is only attached to a PropertyCollectionSource.
            UpdateActionState((PropertyCollectionSource)sender!);
        }

        /// <summary>
        /// This only compares object spaces: the result is true whenever the given space is not the
        /// view's own, such as the default separate target space. It does not inspect View.IsRoot.
        /// </summary>
        private bool IsRootDetailView(IObjectSpace objectSpace)
        {
            if (View.ObjectSpace == objectSpace)
            {
                return false;
            }
            return true;
        }
        protected override void UpdateActionAvailability(ChangeActionAvailabilityInvoker changeInvoker)
        {
            base.UpdateActionAvailability(changeInvoker);
            UpdateActionsState();
        }
        protected virtual void UpdateActionsState()
        {
            // A detail view embedded inside another view is not root; the "IsRootDetailView" key
            // below hides the action there.
            var isNestedDetailView = IsDetailView() && !View.IsRoot;

            // In a list view with no current object, the first selected object is used instead;
            // null here hides the action.
            var currentObject = GetCurrentObject() ?? GetSelectedObjects()?.FirstOrDefault();
            // Only ElrivioBaseObject instances whose type the user may create keep the action
            // visible.
            if (currentObject is ElrivioBaseObject baseObject && PermissionHelper.HasCreatePermission(baseObject.GetType()))
            {
                CloneObjectAction.Active[CurrentObjectDoesNotHaveWritePermissionKey] = true;
            }
            else
            {
                CloneObjectAction.Active[CurrentObjectDoesNotHaveWritePermissionKey] = false;
            }

            // AllowNew drives both an Enabled and an Active item, so when it is false the action
            // is hidden, not merely greyed out.
            CloneObjectAction.Enabled["ViewIsNotReadOnly"] = View.AllowNew;
            CloneObjectAction.Active.SetItemValue(AllowNewActiveKey, View.AllowNew);
            // For example, with AllowCloneWhenModified false and an edited but unsaved object, the
            // action stays disabled until the changes are saved or cancelled.
            CloneObjectAction.Enabled[IsNotModifiedEnabledKey] = AllowCloneWhenModified || !View.ObjectSpace.IsModified;
            CloneObjectAction.Active["IsRootDetailView"] = !isNestedDetailView;
            CloneObjectAction.Active["PopupWindowContext"] = Frame.Context != TemplateContext.PopupWindow;

            // NewObjectViewController applies its many-to-many and permission rules to this action
            // as well, but only while it is active. Its Activated event reruns this method so
            // those rules still apply when it activates later.
            if (NewObjectViewController != null && NewObjectViewController.Active)
            {
                NewObjectViewController.UpdateIsManyToManyKey(CloneObjectAction);
                NewObjectViewController.SetSecurityAllowNewByPermissions(CloneObjectAction);
            }
        }
        private void UpdateActionState(PropertyCollectionSource collectionSource)
        {
            // The write check needs a request-based security system and a master object. Otherwise
            // the key is removed so a result from an earlier master cannot keep the action hidden.
            if (SecuritySystem.Instance != null && SecuritySystem.Instance is IRequestSecurity && collectionSource.MasterObject != null)
            {
                // The permission is checked on the master object's member that holds this
                // collection, not on the listed objects.
                CloneObjectAction.Active["IsGranted - WritePermission"] = SecuritySystem.IsGranted(new PermissionRequest(collectionSource.ObjectSpace, collectionSource.MasterObjectType, SecurityOperations.Write, collectionSource.MasterObject, collectionSource.MemberInfo.Name));
            }
            else
            {
                CloneObjectAction.Active.RemoveItem("IsGranted - WritePermission");
            }
        }
        protected virtual void CloneObject(SimpleActionExecuteEventArgs args)
        {
            ElrivioBaseObject currentObject = GetCurrentObject<ElrivioBaseObject>();
            // Throws when there is no current object of type ElrivioBaseObject.
            ArgumentNullException.ThrowIfNull(currentObject, nameof(currentObject));

            CustomCloneObjectEventArgs cloneObjectArgs = new CustomCloneObjectEventArgs(currentObject, TypeInfo.Type, Application, Frame, View);
            // A handler that sets ClonedObject must also set TargetObjectSpace, or the next check
            // throws.
            OnCustomCloneObject(cloneObjectArgs);
            object? clonedObject = null;
            IObjectSpace targetObjectSpace = null;
            if (cloneObjectArgs.ClonedObject != null)
            {
                ArgumentNullException.ThrowIfNull(cloneObjectArgs.TargetObjectSpace, "cloneObjectArgs.TargetObjectSpace");
                clonedObject = cloneObjectArgs.ClonedObject;
                targetObjectSpace = cloneObjectArgs.TargetObjectSpace;
            }
            else
            {
                // The ??= operator keeps a handler-supplied space and otherwise writes the default
                // one back into the args.
                targetObjectSpace = cloneObjectArgs.TargetObjectSpace ??= cloneObjectArgs.CreateDefaultTargetObjectSpace();
                Guard.ArgumentNotNull(targetObjectSpace, "targetObjectSpace");
                // Loads the source into the target space so the copy is made from that space's
                // instance; a null result fails the Guard check.
                var objectFromTargetObjectSpace = targetObjectSpace.GetObject(currentObject);
                if (objectFromTargetObjectSpace == null)
                {
                    Guard.ArgumentNotNull(objectFromTargetObjectSpace, "objectFromTargetObjectSpace");
                }
                clonedObject = ((ICloner)TypeHelper.CreateInstance(ClonerType)).CloneTo(objectFromTargetObjectSpace, currentObject.TypeInfo.Type);
            }
            // Handler-made and default clones share the same display path.
            ShowClonedObject(args, currentObject, targetObjectSpace, clonedObject);
        }

        protected void ShowClonedObject(SimpleActionExecuteEventArgs args, object currentObject, IObjectSpace objectSpace, object clonedObj)
        {
            CustomShowClonedObjectEventArgs showClonedObjectArgs = new CustomShowClonedObjectEventArgs(objectSpace, currentObject, clonedObj, args.ShowViewParameters);
            OnCustomShowClonedObject(showClonedObjectArgs);
            // A handler that sets Handled replaces all of the default display logic below.
            if (!showClonedObjectArgs.Handled)
            {
                // Needs a detail view id for the source type and an object space other than the
                // view's. The clone is marked modified so the new view treats it as unsaved, and
                // it opens modally with this view passed as its source.
                if (!string.IsNullOrWhiteSpace(Application.FindDetailViewId(currentObject.GetType())) && IsRootDetailView(objectSpace))
                {
                    objectSpace.SetModified(clonedObj);
                    args.ShowViewParameters.CreatedView = Application.CreateDetailView(objectSpace, clonedObj, View);
                    args.ShowViewParameters.TargetWindow = TargetWindow.NewModalWindow;
                }
                else if (IsListView(out var listView) && View.ObjectSpace == objectSpace)
                {
                    // Reached when the clone sits in the list view's own object space, for example
                    // when a handler reused View.ObjectSpace. The clone is appended to the list
                    // and no view is opened.
                    listView.CollectionSource.Add(clonedObj);
                }
                else
                {
                    // Every other case throws, including a list view whose clone is in a separate
                    // space. The message mentions only the detail view even then.
                    throw new InvalidOperationException($"Cannot find the default Detail View for the '{currentObject.GetType()}' type.");
                }
            }
        }
        protected virtual void OnCustomCloneObject(CustomCloneObjectEventArgs args)
        {
            // Overrides should call base, or subscribers to the event stop being notified.
            CustomCloneObject?.Invoke(this, args);
        }
        protected virtual void OnCustomShowClonedObject(CustomShowClonedObjectEventArgs showClonedObjectArgs)
        {
            CustomShowClonedObject?.Invoke(this, showClonedObjectArgs);
        }
        /// <summary>
        /// A type is cloneable only when its model class is an IElrivioModelClass flagged IsCloneable;
        /// without a model it never is.
        /// </summary>
        private bool IsCloneable(XafApplication application, Type type)
        {
            if (application.Model != null && application.Model.BOModel != null)
            {
                // A class that is missing from the model, or is not an IElrivioModelClass, counts
                // as not cloneable.
                var model = application.Model.BOModel.GetClass(type);
                if (model is IElrivioModelClass modelClass)
                {
                    return modelClass.IsCloneable;
                }
            }
            return false;
        }

        protected override bool IsRelevant(XafApplication application, IViewTag viewTag)
        {
            // The controller is excluded from views without type info and from the view with the
            // id "DashboardViewer_DetailView".
            return base.IsRelevant(application, viewTag) && viewTag?.TypeInfo != null && viewTag.View.Id != "DashboardViewer_DetailView" && IsCloneable(application, viewTag.TypeInfo.Type);
        }
    }
}
