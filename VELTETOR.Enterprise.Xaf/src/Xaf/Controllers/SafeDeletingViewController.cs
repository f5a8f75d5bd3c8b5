/*
 * Provides soft delete and restore for objects implementing IBaseSafeDeleting, plus a list-view
 * switch between valid and soft-deleted records. On activation it sets the actions' Active flags
 * from the view model's AllowDelete, the Delete permission, nested-view rules and the view kind.
 * For users without a system account it deactivates the standard DeleteObjectsViewController
 * unless the type implements IRemovableBaseSafeDeleting. The list model's
 * SafeDeletedObjectVisibility drives both the selected choice item and a collection criterion;
 * picking another item writes the value back and recreates the frame view. Delete and restore
 * change objects in a nested object space, commit it, and then commit the parent space.
 */
using VELTETOR.Enterprise.BusinessModelling;
using VELTETOR.Enterprise.BusinessModelling.General;
using VELTETOR.Enterprise.BusinessModelling.Security;
using VELTETOR.Enterprise.Persistent.Impl;
using VELTETOR.Enterprise.UI.Alert;
using VELTETOR.Enterprise.UI.Dialogs;
using VELTETOR.Enterprise.Xaf.Actions;
using VELTETOR.Enterprise.Xaf.Actions.Build;
using VELTETOR.Enterprise.Xaf.ApplicationModelSettings;
using VELTETOR.Enterprise.Xaf.Code;
using VELTETOR.Enterprise.Xaf.Localization;
using VELTETOR.Enterprise.Xaf.Logic;
using VELTETOR.Enterprise.Xpo;
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.Actions;
using DevExpress.ExpressApp.SystemModule;
using DevExpress.ExpressApp.Utils;
using System.Linq;

namespace VELTETOR.Enterprise.Xaf.Controllers
{
    /// <summary>
    /// The actions are enabled or disabled from each selected object's DateSafelyDeleted: a null
    /// value means valid, and a value means soft-deleted.
    /// </summary>
    public class SafeDeletingViewController : ElrivioViewController
    {
        /// <summary>
        /// Key of the Active entry set on the standard delete controller; OnDeactivated removes the
        /// entry by this same key.
        /// </summary>
        private const string IS_REPLACED_BY_SAFE_DELETING_VIEW_CONTROLLER = "Is replaced by SafeDeletingViewController";

        /// <summary>
        /// Fixed key under which ApplyCriteria stores its filter in the collection source, so each
        /// call targets the same criteria entry.
        /// </summary>
        private const string SHOW_HIDE_SAFELY_DELETED_OBJECT_CRITERIA_ID = "ShowHideSafelyDeletedObject";

        /// <summary>
        /// Cached by the DeleteObjectsViewController property. UpdateActionAvailability and
        /// OnDeactivated read this field directly, so it stays null there until that property has
        /// been read, as OnActivated does.
        /// </summary>
        private DeleteObjectsViewController deleteObjectsViewController;

        internal static string IS_USED_GRID_OR_TREELIST_EDITOR_MESSAGE => "Is used grid or tree list editor.";

        public static string ALREADY_DELETED_OBJECT_MESSAGE => LocalizationResource.VELTETOR_ELRIVIO_DX_Xaf_Modules_General_Controllers_SafeDeletingViewController_OnActivated_ObjectAlreadyDeletedMessage;

        public static string OBJECT_IS_NOT_DELETED => LocalizationResource.VELTETOR_ELRIVIO_DX_Xaf_Modules_General_Controllers_SafeDeletingViewController_OnActivated_ObjectIsNotDeletedMessage;

        public static string ARE_SHOW_DELETED_OBJECT_WARNING_MESSAGE => LocalizationResource.VELTETOR_ELRIVIO_DX_Xaf_Modules_General_Controllers_SafeDeletingViewController_WarningMessage;

        public static string ARE_SHOW_DELETED_OBJECT_WARNING_MESSAGE_CAPTION => LocalizationResource.VELTETOR_ELRIVIO_DX_Xaf_Modules_General_Controllers_SafeDeletingViewController_WarningMessageCaption;

        internal DeleteObjectsViewController DeleteObjectsViewController
        {
            get
            {
                // If the frame has no such controller, the field stays null and the lookup is
                // repeated on every access.
                if (deleteObjectsViewController == null)
                {
                    deleteObjectsViewController = base.Frame.GetController<DeleteObjectsViewController>();
                }
                return deleteObjectsViewController;
            }
        }

        public ElrivioSimpleAction SafeDeleteAction { get; private set; }

        public ElrivioSimpleAction RestoreSafelyDeletedObjectAction { get; private set; }

        public ElrivioSingleChoiceAction ShowSafelyDeletedObjectsAction { get; private set; }

        public SafeDeletingViewController()
        {
            // Only views of IBaseSafeDeleting types activate this controller; the two simple
            // actions narrow their target further to ISafeDeleting.
            base.TargetObjectType = typeof(IBaseSafeDeleting);
        }

        protected override void CreateActionsCore(XafActionFactory factory)
        {
            base.CreateActionsCore(factory);
            // RequireMultipleObjects keeps the action available when one or more objects are
            // selected. The Executing handler can cancel the run before Execute is called.
            SafeDeleteAction = factory.CreateSimpleAction("SafeDeleteAction", SecurityMode.Public)
                .SetCategory("ObjectsManipulation")
                .SetTargetObjectType(typeof(ISafeDeleting))
                .SetSelectionDependency(SelectionDependencyType.RequireMultipleObjects)
                .OnExecute(SafeDeleteActionOnExecute)
                .OnExecuting(SafeDeleteActionOnExecuting)
                .Build();

            RestoreSafelyDeletedObjectAction = factory.CreateSimpleAction("RestoreSafelyDeletedObjectAction", SecurityMode.SecuritySystem)
                .SetCategory("ObjectsManipulation")
                .SetTargetObjectType(typeof(ISafeDeleting))
                .SetSelectionDependency(SelectionDependencyType.RequireMultipleObjects)
                .OnExecute(RestoreSafelyDeletedObjectActionOnExecute)
                .OnExecuting(RestoreSafelyDeletedObjectActionExecuting)
                .Build();

            // Each item carries a SafeDeleteObjectVisibility value as Data.
            // OnViewControllersActivated matches items by that value and replaces their captions
            // with localized text.
            ShowSafelyDeletedObjectsAction = factory.CreateSingleChoiceAction("ShowSafelyDeletedObjectsAction", SecurityMode.SecuritySystem)
                .SetCategory("ViewOperations")
                .SetTargetViewType(ViewType.ListView)
                .AddItem("ShowValidRecords", "Show Valid Records", SafeDeleteObjectVisibility.ValidObjects)
                .AddItem("ShowDeletedRecords", "Show Deleted Records", SafeDeleteObjectVisibility.DeletedObjects)
                .OnExecute(ShowSafelyDeletedObjectsActionOnExecute)
                .Build();
        }

        /// <summary>
        /// Runs after all view controllers are activated, so the list editor type is known when it
        /// is checked here.
        /// </summary>
        protected override void OnViewControllersActivated()
        {
            base.OnViewControllersActivated();

            ListView listView;
            if (IsListView(out listView))
            {
                IElrivioModelListView modelSafeDeleting = (IElrivioModelListView)listView.Model;
                // Deleted records can only be shown in a grid or tree list editor. If another
                // editor is used, the model is reset to ValidObjects and the view is rebuilt. The
                // return skips the rest of the setup for the view that is being replaced.
                if (modelSafeDeleting.SafeDeletedObjectVisibility == SafeDeleteObjectVisibility.DeletedObjects
                    && !IsGridListEditor()
                    && !IsTreeListEditor())
                {
                    modelSafeDeleting.SafeDeletedObjectVisibility = SafeDeleteObjectVisibility.ValidObjects;
                    base.Frame.RecreateFrameView();
                    return;
                }
                // Selects the choice item whose Data equals the model's current visibility; if no
                // item matches, the selection is left unchanged.
                ChoiceActionItem safeDeletedObjectItem = ShowSafelyDeletedObjectsAction.Items.FirstOrDefault((ChoiceActionItem item) => item.Data is SafeDeleteObjectVisibility visibility && visibility == modelSafeDeleting.SafeDeletedObjectVisibility);
                if (safeDeletedObjectItem != null)
                {
                    ShowSafelyDeletedObjectsAction.SelectedIndex = ShowSafelyDeletedObjectsAction.Items.IndexOf(safeDeletedObjectItem);
                }
                ChoiceActionItem validObjectItem = ShowSafelyDeletedObjectsAction.Items.FirstOrDefault((ChoiceActionItem item) => item.Data is SafeDeleteObjectVisibility visibility && visibility == SafeDeleteObjectVisibility.ValidObjects);
                if (validObjectItem != null)
                {
                    validObjectItem.Caption = LocalizationResource.VELTETOR_ELRIVIO_DX_Xaf_Modules_General_Controllers_SafeDeletingViewController_OnActivated_ShowValidRecordsCaption;
                }
                ChoiceActionItem deletedObjectItem = ShowSafelyDeletedObjectsAction.Items.FirstOrDefault((ChoiceActionItem item) => item.Data is SafeDeleteObjectVisibility visibility && visibility == SafeDeleteObjectVisibility.DeletedObjects);
                if (deletedObjectItem != null)
                {
                    deletedObjectItem.Caption = LocalizationResource.VELTETOR_ELRIVIO_DX_Xaf_Modules_General_Controllers_SafeDeletingViewController_OnActivated_ShowDeletedRecordsCaption;
                }
                // Hides the switch for editors other than grid or tree list, matching the reset
                // done above.
                ShowSafelyDeletedObjectsAction.Active.SetItemValue("Safely deleted objects can be shown only in Grid or Tree", IsGridListEditor() || IsTreeListEditor());
                ApplyCriteria(modelSafeDeleting);
            }
        }

        protected override void OnActivated()
        {
            base.OnActivated();
            try
            {
                SafeDeleteAction.BeginUpdate();
                RestoreSafelyDeletedObjectAction.BeginUpdate();

                // Deactivates safe delete when the view's model disallows deleting.
                SafeDeleteAction.Active.SetItemValue("ALLOW DELETE", base.View.Model.AllowDelete);

                if (base.View != null && base.View.ObjectTypeInfo != null && !PermissionHelper.HasPermission(base.View.ObjectTypeInfo.Type, "Delete"))
                {
                    SafeDeleteAction.Active.SetItemValue("Security permission", false);
                }
                // For users without a system account, hard deletion is removed unless the type
                // implements IRemovableBaseSafeDeleting. Such users can then only soft-delete
                // through SafeDeleteAction.
                if (DeleteObjectsViewController != null && !ObjectSpace.HasCurrentUserSystemAccount() && !typeof(IRemovableBaseSafeDeleting).IsAssignableFrom(base.View.ObjectTypeInfo.Type))
                {
                    DeleteObjectsViewController.Active.SetItemValue(IS_REPLACED_BY_SAFE_DELETING_VIEW_CONTROLLER, false);
                }
                ListView listView;
                // For nested list views shown to users without a system account, a collection
                // backed by a non-aggregated property allows safe delete only once its master
                // object is saved. An unsaved master deactivates the action.
                if (IsListView(out listView) && !base.View.IsRoot && !ObjectSpace.HasCurrentUserSystemAccount())
                {
                    PropertyCollectionSource propertyCollectionSource = listView.CollectionSource as PropertyCollectionSource;
                    if (propertyCollectionSource != null && !propertyCollectionSource.MemberInfo.IsAggregated)
                    {
                        SafeDeleteAction.Active.SetItemValue(GeneralNestedListViewLogic.AGGREAGTED_TYPE_IN_NESTED_VIEW_OR_SYSADMIN_LOGGED, !ObjectSpace.IsNewObject(propertyCollectionSource.MasterObject));
                    }
                }

                // Both actions need a list or detail view; any other view kind deactivates them.
                SafeDeleteAction.Active.SetItemValue("View is not ListView or DetailView", IsListView() || IsDetailView());
                RestoreSafelyDeletedObjectAction.Active.SetItemValue("View is not ListView or DetailView", IsListView() || IsDetailView());
            }
            finally
            {
                // EndUpdate runs in finally and in reverse order of BeginUpdate, so both actions
                // leave update mode even if a check above throws.
                RestoreSafelyDeletedObjectAction.EndUpdate();
                SafeDeleteAction.EndUpdate();
            }
        }

        protected override void OnDeactivated()
        {
            // Removes only this controller's entry, so the standard delete controller's own Active
            // items decide its state again. Nothing happens if the controller was never resolved.
            deleteObjectsViewController?.Active.RemoveItem(IS_REPLACED_BY_SAFE_DELETING_VIEW_CONTROLLER);
            base.OnDeactivated();
        }

        protected override void UpdateActionAvailability(ChangeActionAvailabilityInvoker changeInvoker)
        {
            try
            {
                SafeDeleteAction.BeginUpdate();
                RestoreSafelyDeletedObjectAction.BeginUpdate();

                // The selection is read once so that all checks below work on the same set.
                IBaseSafeDeleting[] selectedObjects = GetSelectedObjects<IBaseSafeDeleting>().ToArray();
                DetailView detailView;
                if (IsDetailView(out detailView))
                {
                    // In a detail view, restore is active only when exactly one object is shown
                    // and it is already soft-deleted.
                    RestoreSafelyDeletedObjectAction.Active["Detail view object must be deleted"] = selectedObjects.Length == 1 && selectedObjects[0].DateSafelyDeleted.HasValue;
                }
                else
                {
                    ListView listView;
                    if (IsListView(out listView))
                    {
                        // In a list view, restore is active only in DeletedObjects mode; a model
                        // that is not IElrivioModelListView makes the comparison false.
                        RestoreSafelyDeletedObjectAction.Active["List view must be in DeletedObjects mode (SafeDeleteObjectVisibility.DeletedObjects)"] = (listView.Model as IElrivioModelListView)?.SafeDeletedObjectVisibility == SafeDeleteObjectVisibility.DeletedObjects;
                    }
                }

                // Delete is enabled only when no selected object is deleted, and restore only when
                // all are deleted. For example, with two selected objects where only one has
                // DateSafelyDeleted, both delete actions and restore are disabled.
                if (selectedObjects.Length != 0)
                {
                    if (deleteObjectsViewController != null && deleteObjectsViewController.Active && deleteObjectsViewController.DeleteAction != null)
                    {
                        deleteObjectsViewController.DeleteAction.Enabled[ALREADY_DELETED_OBJECT_MESSAGE] = selectedObjects.All((IBaseSafeDeleting x) => !x.DateSafelyDeleted.HasValue);
                    }
                    SafeDeleteAction.Enabled[ALREADY_DELETED_OBJECT_MESSAGE] = selectedObjects.All((IBaseSafeDeleting x) => !x.DateSafelyDeleted.HasValue);
                    RestoreSafelyDeletedObjectAction.Enabled[OBJECT_IS_NOT_DELETED] = selectedObjects.All((IBaseSafeDeleting x) => x.DateSafelyDeleted.HasValue);
                    return;
                }

                // With an empty selection the Enabled entries are reset to true. Availability is
                // then left to the actions' selection dependency and other entries.
                SafeDeleteAction.Enabled[ALREADY_DELETED_OBJECT_MESSAGE] = true;
                RestoreSafelyDeletedObjectAction.Enabled[OBJECT_IS_NOT_DELETED] = true;
                if (deleteObjectsViewController != null && deleteObjectsViewController.Active && deleteObjectsViewController.DeleteAction != null)
                {
                    deleteObjectsViewController.DeleteAction.Enabled[ALREADY_DELETED_OBJECT_MESSAGE] = true;
                }
            }
            finally
            {
                RestoreSafelyDeletedObjectAction.EndUpdate();
                SafeDeleteAction.EndUpdate();
            }
        }

        /// <summary>
        /// Builds the visibility filter from the model. ValidObjects keeps rows with a null
        /// DateSafelyDeleted; for a scheduler editor it also keeps rows with Type = 4.
        /// DeletedObjects keeps only rows with a date. Any other value sets no filter, so an
        /// earlier entry under the key stays.
        /// </summary>
        private void ApplyCriteria(IElrivioModelListView modelSafeDeleting)
        {
            ListView listView;
            if (IsListView(out listView))
            {
                string criteria = null;
                if (modelSafeDeleting.SafeDeletedObjectVisibility == SafeDeleteObjectVisibility.ValidObjects)
                {
                    criteria = (IsSchedulerListEditor() ? "DateSafelyDeleted IS NULL Or Type = 4" : "DateSafelyDeleted IS NULL");
                }
                else if (modelSafeDeleting.SafeDeletedObjectVisibility == SafeDeleteObjectVisibility.DeletedObjects)
                {
                    criteria = "DateSafelyDeleted IS NOT NULL";
                }
                if (criteria != null)
                {
                    listView.CollectionSource.SetCriteria(SHOW_HIDE_SAFELY_DELETED_OBJECT_CRITERIA_ID, criteria);
                }
            }
        }

        private void ShowSafelyDeletedObjectsActionOnExecute(SingleChoiceExecuteContext context)
        {
            // Throws when the view's model is not an IElrivioModelListView, because the choice has
            // nowhere to be stored.
            IElrivioModelListView modelListView = (base.View.Model as IElrivioModelListView) ?? throw new System.InvalidOperationException("View.Model doesn't implement IElrivioModelListView interface!");
            var data = context.GetSelectedItemData<SafeDeleteObjectVisibility>();
            modelListView.SafeDeletedObjectVisibility = data;
            // Reloads the view from the changed model and rebuilds the frame view;
            // OnViewControllersActivated then selects the matching item and applies the new
            // criteria.
            base.View.LoadModel(false);
            base.Frame.RecreateFrameView();
        }

        private void SafeDeleteActionOnExecuting(SimpleExecutingContext context)
        {
            // Any answer other than Yes cancels the action, so Execute never runs.
            context.Cancel = !(XafConfirmationHelper.AskConfirmationToSafeDeleteSelectedObjects(this) == GeneralDialogResult.Yes);
        }

        private void SafeDeleteActionOnExecute(SimpleExecuteContext context)
        {
            // Objects are reloaded in a nested object space before being changed. Committing the
            // nested space passes the changes to the parent, and only the parent commit that
            // follows saves them; calling these in the other order would not save the changes.
            using (IElrivioNestedObjectSpace nestedObjectSpace = ObjectSpace.CreateNestedObjectSpace())
            {
                // The selection is copied to an array before any object is changed.
                foreach (ISafeDeleting obj in GetSelectedObjects<ISafeDeleting>(nestedObjectSpace).ToArray<ISafeDeleting>())
                {
                    obj.DeleteSafely();
                }
                nestedObjectSpace.CommitChanges();
            }
            ObjectSpace.CommitChanges();
            // Reloads the parent space so that the list's filter reflects the new deletion dates.
            ObjectSpace.Refresh();
        }


        private void RestoreSafelyDeletedObjectActionExecuting(SimpleExecutingContext context)
        {
            // As with safe delete, the restore runs only after a Yes answer.
            context.Cancel = !(XafConfirmationHelper.AskConfirmationToResotreSelectedObjects(this) == GeneralDialogResult.Yes);
        }

        private void RestoreSafelyDeletedObjectActionOnExecute(SimpleExecuteContext context)
        {
            using (IElrivioNestedObjectSpace nestedObjectSpace = ObjectSpace.CreateNestedObjectSpace())
            {
                // Uses the same nested-space sequence as SafeDeleteActionOnExecute, calling
                // RestoreSafelyDeletedObject on each selected object instead.
                foreach (ISafeDeleting obj in GetSelectedObjects<ISafeDeleting>(nestedObjectSpace))
                {
                    obj.RestoreSafelyDeletedObject();
                }
                nestedObjectSpace.CommitChanges();
            }
            ObjectSpace.CommitChanges();
            // Unlike safe delete, only the view's data source is refreshed, and then an
            // information alert confirms the restore.
            base.View.RefreshDataSource();
            string caption = LocalizationResource.VELTETOR_ELRIVIO_DX_Xaf_Modules_General_Controllers_GeneralViewController_DeleteAction_Executing_RestoreCaption;
            string text = LocalizationResource.VELTETOR_ELRIVIO_DX_Xaf_Modules_General_Controllers_GeneralViewController_DeleteAction_Executing_RestoreAlerterText;
            base.Application.ShowAlert(text, caption, ElrivioAlertLevel.Information);
        }
    }
}
