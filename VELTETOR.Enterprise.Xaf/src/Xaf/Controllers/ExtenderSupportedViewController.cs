/*
 * Adds two single-choice actions to views of IExtenderSupported objects: promote attaches an
 * extender object to a member listed by GetExtenderProperties, and demote removes it. Whenever the
 * view is activated, the detail view's current object changes, the list selection changes or the
 * object space commits, SetExtendObjectActionItems recomputes write permission and rebuilds one
 * choice item per extender member. Each item is enabled or disabled according to whether a live
 * extender already exists. Executing an item asks for confirmation, then creates or deletes the
 * extender on every selected object through the member metadata.
 */
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.Actions;
using DevExpress.Xpo;
using VELTETOR.Enterprise.BusinessModelling;
using VELTETOR.Enterprise.BusinessModelling.General;
using VELTETOR.Enterprise.BusinessModelling.Organization;
using VELTETOR.Enterprise.Persistent.Impl;
using VELTETOR.Enterprise.UI.Dialogs;
using VELTETOR.Enterprise.Xaf.Actions;
using VELTETOR.Enterprise.Xaf.Actions.Build;
using VELTETOR.Enterprise.Xaf.Localization;
using VELTETOR.Enterprise.Xpo;
using VELTETOR.Utils;
using System;
using System.Linq;

namespace VELTETOR.Enterprise.Xaf.Controllers
{
    public class ExtenderSupportedViewController : ElrivioViewController
    {
        public ExtenderSupportedViewController()
        {
            TargetObjectType = typeof(IExtenderSupported);
        }

        public ElrivioSingleChoiceAction PromoteExtendersAction { get; private set; }
        public ElrivioSingleChoiceAction DemoteExtendersAction { get; private set; }

        protected override void CreateActionsCore(XafActionFactory factory)
        {

            // Both actions share one handler, which tells them apart by comparing context.Action
            // with PromoteExtendersAction, so these properties must be assigned before any
            // execution.
            PromoteExtendersAction = factory
                .CreateSingleChoiceAction("PromoteExtendersAction", SecurityMode.Public)
                .SetItemType(SingleChoiceActionItemType.ItemIsOperation)
                .SetSelectionDependency(SelectionDependencyType.RequireMultipleObjects)
                .ShowItemsOnClick()
                .OnExecute(PromoteOrDemoteExtendersActionOnExecute)
                .Build();

            DemoteExtendersAction = factory
                .CreateSingleChoiceAction("DemoteExtendersAction", SecurityMode.Public)
                .SetItemType(SingleChoiceActionItemType.ItemIsOperation)
                .SetSelectionDependency(SelectionDependencyType.RequireMultipleObjects)
                .ShowItemsOnClick()
                .OnExecute(PromoteOrDemoteExtendersActionOnExecute)
                .Build();
        }

        private void PromoteOrDemoteExtendersActionOnExecute(SingleChoiceExecuteContext context)
        {
            // The current object only supplies the descriptor and confirmation text; the change
            // itself is applied to every selected object, and the handler silently does nothing
            // when the current object is not IExtenderSupported.
            IExtenderSupported obj = context.GetCurrentObject(ObjectSpace) as IExtenderSupported;

            if (obj == null)
                return;

            string memberName = context.GetSelectedItemData() as string;

            // Item Data holds the member name set in CreateExtendersActionItem; a missing name, or
            // one that is not a key of the current object's extender dictionary, ends execution
            // without a message.
            if (memberName == null || !obj.GetExtenderProperties().TryGetValue(memberName, out IExtenderDescriptor extender))
                return;

            bool isPromoteAction = context.Action == PromoteExtendersAction;
            string confirmMessage = isPromoteAction ? extender.PromoteConfirmationMessage : extender.DemoteConfirmationMessage;
            string wantContinue = LocalizationResource.VELTETOR_ELRIVIO_DX_Xaf_Modules_General_Controllers_ExtenderSupportedViewController_ExtendObjectActionExecute_WantToContinue;

            // Any answer other than Yes returns before the wait form is shown, so the finally
            // block never runs for a cancelled action.
            if (Application.ShowQuestion(confirmMessage, wantContinue, MessageDialogButtons.YesNo) != GeneralDialogResult.Yes)
                return;

            try
            {
                Application.ShowWaitForm();

                ElrivioTypeInfo elrivioTypeInfo = XpoCache.FindTypeInfo(obj.GetType());
                // The member is resolved once from the current object's type and reused for all
                // selected objects, so each of them must expose the same member.
                ElrivioMemberInfo memberInfo = elrivioTypeInfo.FindMember(memberName, false);

                if (memberInfo == null)
                    throw new InvalidOperationException($"Member '{memberName}' was not found in type '{elrivioTypeInfo.Source.Type}'");

                // Captured once before the loop: if the object space already held unsaved edits,
                // nothing is committed here, because committing would also save those edits;
                // otherwise each object's change is committed as soon as it is made.
                bool ObjectSpaceIsModified = ObjectSpace.IsModified;

                // Iterates an array copy so the loop does not enumerate the live selection while
                // objects are created, deleted and committed.
                foreach (IExtenderSupported selectedObj in GetSelectedObjects<IExtenderSupported>().ToArray())
                {
                    if (isPromoteAction)
                    {
                        object extenderObject = memberInfo.GetValue(selectedObj);

                        // A deleted extender counts as missing and is replaced by a new object of
                        // the member's declared type; a live one is kept, and only
                        // CustomizeExtender runs again on it.
                        if (extenderObject == null || ((extenderObject as ElrivioBaseObject)?.IsDeleted ?? false))
                        {
                            extenderObject = ObjectSpace.CreateObject(memberInfo.Source.MemberType);
                            memberInfo.SetValue(selectedObj, extenderObject);
                        }

                        if (extenderObject is IBusinessObjectExtender boExtender)
                            boExtender.CustomizeExtender();
                    }
                    else
                    {
                        // Demote action.
                        if (memberInfo.GetValue(selectedObj) is ElrivioBaseObject extenderToRemove)
                        {
                            // The reference is cleared before deletion, and an already deleted
                            // extender is not deleted again; a null or non-ElrivioBaseObject value
                            // leaves the object unchanged.
                            memberInfo.SetValue(selectedObj, null);
                            if (!extenderToRemove.IsDeleted)
                                extenderToRemove.Delete();
                        }
                    }

                    if (!ObjectSpaceIsModified)
                        ObjectSpace.CommitChanges();
                }
            }
            finally
            {
                Application.HideWaitForm();
            }
        }

        protected override void OnActivated()
        {
            base.OnActivated();
            // Refreshing after commits also covers the commits made inside the execute handler, so
            // item states follow the new extender state.
            ObjectSpace.Committed += ObjectSpace_Committed;
            // A detail view builds items immediately, while a list view builds them only once its
            // selection changes.
            if (IsDetailView(out var detailView))
            {
                SetExtendObjectActionItems();
                detailView.CurrentObjectChanged += DetailView_CurrentObjectChanged;
            }
            else if (IsListView(out var listView))
            {
                listView.SelectionChanged += View_SelectionChanged;
            }
        }

        protected override void OnViewControlsCreated()
        {
            base.OnViewControlsCreated();
        }

        /// <summary>
        /// Unsubscribes the same handlers that OnActivated attached; ObjectSpace is null-checked
        /// before detaching Committed.
        /// </summary>
        protected override void OnDeactivated()
        {
            if (IsDetailView(out var detailView))
            {
                detailView.CurrentObjectChanged -= DetailView_CurrentObjectChanged;
            }
            else if (IsListView(out var listView))
            {
                listView.SelectionChanged -= View_SelectionChanged;
            }
            if (ObjectSpace != null)
                ObjectSpace.Committed -= ObjectSpace_Committed;
            base.OnDeactivated();
        }

        void DetailView_CurrentObjectChanged(object sender, EventArgs e)
        {
            SetExtendObjectActionItems();
        }
        void ObjectSpace_Committed(object sender, EventArgs e)
        {
            SetExtendObjectActionItems();
        }
        private void View_SelectionChanged(object sender, EventArgs e)
        {
            SetExtendObjectActionItems();
        }

        /// <summary>
        /// The Enabled lists are keyed by the permission message, so a false value records that
        /// message as the reason both actions are disabled.
        /// </summary>
        private void SetExtendObjectActionItems()
        {
            if (View != null)
            {
                string permissionMesssage = null;
                bool hasWritePermission = true;
                if (IsDetailView(out var detailView))
                {
                    permissionMesssage = PermissionHelper.CURRENT_USER_HAS_NO_WRITE_PERMISSION_DETAILVIEW;
                    // A missing ObjectSpace counts as no write permission.
                    hasWritePermission = ObjectSpace != null && PermissionHelper.HasWritePermission(ObjectSpace, detailView.CurrentObject);
                }
                else if (IsListView(out var listView))
                {
                    permissionMesssage = PermissionHelper.CURRENT_USER_HAS_NO_WRITE_PERMISSION_LISTVIEW;
                    System.Collections.Generic.List<object> selectedObjects = listView.GetSelectedObjects();
                    // Setting i to Count stops at the first object without write permission; an
                    // empty selection leaves hasWritePermission true.
                    for (int i = 0; i < selectedObjects.Count; i++)
                    {
                        object selectedObject = selectedObjects[i];
                        hasWritePermission = ObjectSpace != null && PermissionHelper.HasWritePermission(ObjectSpace, selectedObject);
                        if (!hasWritePermission)
                            i = selectedObjects.Count;
                    }
                }
                DemoteExtendersAction.Enabled[permissionMesssage] = hasWritePermission;
                PromoteExtendersAction.Enabled[permissionMesssage] = hasWritePermission;

                // Items are only rebuilt when the current object supports extenders; otherwise
                // they keep their previous enabled state.
                if (View.CurrentObject is IExtenderSupported extender)
                    SetExtendObjectActionItems(extender);
            }
        }

        /// <summary>
        /// Throws for an empty dictionary key or for a key that names no member of the object's
        /// type, so a misdeclared extender fails loudly rather than producing a dead item.
        /// </summary>
        private void SetExtendObjectActionItems(IExtenderSupported extender)
        {
            ElrivioTypeInfo typeInfo = XpoCache.FindTypeInfo(extender.GetType());
            foreach (System.Collections.Generic.KeyValuePair<string, IExtenderDescriptor> pair in extender.GetExtenderProperties())
            {
                if (string.IsNullOrEmpty(pair.Key))
                    throw new InvalidOperationException("Key in extender disctionary cannot be Empty string!");

                ElrivioMemberInfo memberInfo = typeInfo.FindMember(pair.Key, false);

                if (memberInfo == null)
                    throw new InvalidOperationException($"Property extender '{pair.Key}' was not found in type '{typeInfo.Source.Type}'");

                // With exactly one selected object the items reflect its actual state; for
                // example, a null member gives hasExtender false, enabling promote and disabling
                // demote.
                if (View.SelectedObjects.Count == 1)
                {
                    object memberValue = memberInfo.GetValue(extender);
                    bool hasExtender = memberValue != null;
                    if (memberValue is ElrivioBaseObject elrivioMemberValue)
                        hasExtender = !elrivioMemberValue.IsDeleted;
                    CreateExtendersActionItem(PromoteExtendersAction, pair.Value.PromoteCaption, memberInfo, hasExtender);
                    CreateExtendersActionItem(DemoteExtendersAction, pair.Value.DemoteCaption, memberInfo, hasExtender);
                }
                else
                {
                    // With zero or several selected objects the states cannot be known for all of
                    // them, so passing false and true enables both promote and demote.
                    CreateExtendersActionItem(PromoteExtendersAction, pair.Value.PromoteCaption, memberInfo, false);
                    CreateExtendersActionItem(DemoteExtendersAction, pair.Value.DemoteCaption, memberInfo, true);
                }
            }
        }

        private void CreateExtendersActionItem(SingleChoiceAction extendersAction, string caption, ElrivioMemberInfo memberInfo, bool hasExtender)
        {
            // Items are looked up by member name and reused, so caption, image and data are set
            // only the first time an item is created; later calls only update its enabled state.
            ChoiceActionItem actionItem = extendersAction.Items.FindItemByID(memberInfo.Source.Name);
            if (actionItem == null)
            {
                actionItem = new ChoiceActionItem { Caption = caption, ImageName = "BO_" + memberInfo.Source.MemberType.Name, Data = memberInfo.Source.Name, Id = memberInfo.Source.Name };
                extendersAction.Items.Add(actionItem);
            }

            // Demote is enabled only when an extender exists, and promote only when it does not;
            // the localized text is the key that explains why an item is disabled.
            if (extendersAction.Id == DemoteExtendersAction.Id)
                actionItem.Enabled.SetItemValue(LocalizationResource.TheRecordDoesNotContainThisExtensionSoItCannotBeRemoved, hasExtender);
            else
                actionItem.Enabled.SetItemValue(LocalizationResource.TheRecordAlreadyContainsThisExtensionSoItCannotBeAdded, !hasExtender);
        }
    }
}
