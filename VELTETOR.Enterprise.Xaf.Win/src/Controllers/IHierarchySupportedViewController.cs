/*
 * Adds four hierarchy actions to views of IHierarchySupported objects: link records picked from a
 * tree, move records under a new parent, detach records from their parent, and open a record found
 * in the tree. Each action opens a tree dialog through ElrivioTreeHelper, using the type's
 * XafTreeConfiguration, and then changes parents in a nested object space or hands the picked
 * records to ElrivioWinLinkUnlinkViewController. UpdateActionAvailability enables or disables the
 * move and detach actions from the selection. In nested frames, the link action copies its active
 * and enabled state from the link-unlink controller's LinkAction and refreshes whenever that
 * controller's activity changes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DevExpress.Data.Filtering;
using DevExpress.ExpressApp;
using DevExpress.Xpo;
using VELTETOR.Enterprise.BusinessModelling;
using VELTETOR.Enterprise.BusinessModelling.DomainComponents;
using VELTETOR.Enterprise.Persistent.Impl;
using VELTETOR.Enterprise.Xaf.Actions;
using VELTETOR.Enterprise.Xaf.Controllers;
using VELTETOR.Enterprise.Xaf.Win.Editors.Tree;
using VELTETOR.Utils;

namespace VELTETOR.Enterprise.Xaf.Win.Controllers
{
    public class IHierarchySupportedViewController : ElrivioWinViewController
    {
        /// <summary>
        /// Fetched again on every activation; used both for the state copy and for DoLinkObjects.
        /// </summary>
        private ElrivioWinLinkUnlinkViewController _linkUnlinkViewController;

        public ElrivioSimpleAction LinkFromHierarchyAction { get; private set; }
        public ElrivioSimpleAction MoveInHierarchyAction { get; private set; }
        public ElrivioSimpleAction DetachFromHierarchyAction { get; private set; }
        public ElrivioSimpleAction ShowInHierarchyAction { get; private set; }

        /// <summary>
        /// Scratch list for one copy pass in UpdateActionByLinkUnlinkController; it is cleared
        /// before and after each pass, so it holds no state between calls.
        /// </summary>
        private List<string> _linkUnlinkHandledKeys = new List<string>(10);

        /// <summary>
        /// Restricting the target type means XAF activates this controller only for views whose
        /// objects are IHierarchySupported.
        /// </summary>
        public IHierarchySupportedViewController()
        {
            TargetObjectType = typeof(IHierarchySupported);
        }

        protected override void OnActivated()
        {
            base.OnActivated();
            // Active is a keyed flag list whose result is true only while every entry is true, so
            // these entries hide move and detach for types that cannot edit their parent.
            MoveInHierarchyAction.Active["Implements IHierarchyWithEditableParent"] = TypeInfo.Implements<IHierarchyWithEditableParent>();
            DetachFromHierarchyAction.Active["Implements IHierarchyWithEditableParent"] = TypeInfo.Implements<IHierarchyWithEditableParent>();

            _linkUnlinkViewController = Frame.GetController<ElrivioWinLinkUnlinkViewController>();
            // The subscription happens only in nested frames, and OnDeactivated repeats the same
            // test so that each subscription is removed exactly once.
            if ((Frame is DevExpress.ExpressApp.NestedFrame) && (_linkUnlinkViewController != null))
            {
                _linkUnlinkViewController.Active.Changed += Active_Changed;
            }
        }

        protected override void OnDeactivated()
        {
            if ((Frame is DevExpress.ExpressApp.NestedFrame) && (_linkUnlinkViewController != null))
            {
                _linkUnlinkViewController.Active.Changed -= Active_Changed;
            }
            base.OnDeactivated();
        }

        protected override void CreateActionsCore(Xaf.Actions.XafActionFactory factory)
        {
            base.CreateActionsCore(factory);

            // Linking uses no security check and is offered only in nested list views, which is
            // where the link-unlink controller operates.
            LinkFromHierarchyAction = factory.CreateSimpleAction("LinkFromHierarchyAction", Xaf.Actions.SecurityMode.NotSecure)
                .SetCategory("Link")
                .SetNesting(Nesting.Nested)
                .SetTargetViewType(ViewType.ListView)
                .WithoutWaitForm()
                .OnExecute(LinkFromHierarchyActionOnExecute)
                .Build();

            MoveInHierarchyAction = factory.CreateSimpleAction("MoveInHierarchyAction", Xaf.Actions.SecurityMode.GlobalSecured)
                .WithoutWaitForm()
                .SetMultipleSelectionDependency()
                .OnExecute(MoveInHierarchyActionOnExecute)
                .Build();

            DetachFromHierarchyAction = factory.CreateSimpleAction("DetachFromHierarchyAction", Xaf.Actions.SecurityMode.GlobalSecured)
                .SetMultipleSelectionDependency()
                .SetConfirmationMessage(Localization.LocalizationResource.DetachFromHierarchy_Confirmation)
                .OnExecute(DetachFromHierarchyActionOnExecute)
                .Build();

            // ShowInHierarchyActionExecuted runs after OnExecute and reads the metadata value that
            // OnExecute stores.
            ShowInHierarchyAction = factory.CreateSimpleAction("ShowInHierarchyAction", Xaf.Actions.SecurityMode.GlobalSecured)
                .SetCategory("View")
                .WithoutWaitForm()
                .SetSingleSelectionDependency()
                .OnExecute(ShowInHierarchyActionOnExecute)
                .OnExecuted(ShowInHierarchyActionExecuted)
                .Build();
        }

        protected override void UpdateActionAvailability(ChangeActionAvailabilityInvoker changeInvoker)
        {
            base.UpdateActionAvailability(changeInvoker);
            var CREATE_ACTIONS_CORE_ThisRecordCannotBeMoved = Localization.LocalizationResource.CreateActionsCore_ThisRecordCannotBeMoved;
            var ACTION_ENABLE_REASON__INSUFFICIENT_PERMISSIONS = Xaf.Actions.ActionManager.INSUFFICIENT_PERMISSIONS;
            var PARENT_IS_NOT_ATTACHED = Localization.LocalizationResource.TheRecordIsNotAttachedToAnyParentItem;

            // With nothing selected, each reason is reset to true, so values left from an earlier
            // selection cannot keep the actions disabled.
            if ((View.SelectedObjects?.Count ?? 0) == 0)
            {
                MoveInHierarchyAction.Enabled[CREATE_ACTIONS_CORE_ThisRecordCannotBeMoved] = true;
                DetachFromHierarchyAction.Enabled[CREATE_ACTIONS_CORE_ThisRecordCannotBeMoved] = true;

                MoveInHierarchyAction.Enabled[ACTION_ENABLE_REASON__INSUFFICIENT_PERMISSIONS] = true;
                DetachFromHierarchyAction.Enabled[ACTION_ENABLE_REASON__INSUFFICIENT_PERMISSIONS] = true;

                DetachFromHierarchyAction.Enabled[PARENT_IS_NOT_ATTACHED] = true;                
            }
            else
            {
                var objects = GetSelectedObjects<IHierarchySupported>().ToArray();
                // Every record in a multi-selection must pass. For example, with two records where
                // one has CanBeMoved false, both actions are disabled under the cannot-be-moved
                // reason.
                bool areAllMovable = objects.All(x => x.CanBeMoved);
                bool isParentAssigned = objects.All(x => x.Parent != null);

                MoveInHierarchyAction.Enabled[CREATE_ACTIONS_CORE_ThisRecordCannotBeMoved] = areAllMovable;
                DetachFromHierarchyAction.Enabled[CREATE_ACTIONS_CORE_ThisRecordCannotBeMoved] = areAllMovable;
                DetachFromHierarchyAction.Enabled[PARENT_IS_NOT_ATTACHED] = isParentAssigned;

                // When a record is immovable, the permission reason is forced to true so that only
                // the real reason is shown and the permission check is skipped.
                if (!areAllMovable)
                {
                    MoveInHierarchyAction.Enabled[ACTION_ENABLE_REASON__INSUFFICIENT_PERMISSIONS] = true;
                    DetachFromHierarchyAction.Enabled[ACTION_ENABLE_REASON__INSUFFICIENT_PERMISSIONS] = true;
                }
                else
                {
                    // Write permission is checked per object against the view's object space; one
                    // read-only record disables both actions.
                    bool enabled = objects.All(x => PermissionHelper.HasWritePermission(ObjectSpace, x));
                    MoveInHierarchyAction.Enabled[ACTION_ENABLE_REASON__INSUFFICIENT_PERMISSIONS] = enabled;
                    DetachFromHierarchyAction.Enabled[ACTION_ENABLE_REASON__INSUFFICIENT_PERMISSIONS] = enabled;
                }
            }

            // The link action is refreshed on every availability update as well as on the
            // link-unlink controller's Changed event.
            UpdateActionByLinkUnlinkController();
        }

        private void UpdateActionByLinkUnlinkController()
        {
            try
            {
                // BeginUpdate batches the many keyed changes below into one notification, and the
                // finally block ends the batch even if a lookup throws.
                LinkFromHierarchyAction.BeginUpdate();
                var config = View?.ObjectTypeInfo?.Type != null ? ElrivioApplication.XafTreeConfiguration.FindTypeConfiguration(View.ObjectTypeInfo.Type) : null;

                // A missing controller yields false, which hides the link action instead of
                // failing.
                LinkFromHierarchyAction.Active["LinkUnlinkViewController is active"] = _linkUnlinkViewController?.Active.ResultValue ?? false;
                LinkFromHierarchyAction.Active["XafTreeTypeConfiguration for current type exist"] = config != null;

                // copy observed state and availability from LinkUnlink controller
                _linkUnlinkHandledKeys.Clear();
                if (_linkUnlinkViewController?.LinkAction != null)
                {
                    LinkFromHierarchyAction.Active["LinkUnlinkViewController.LinkAction is active"] = _linkUnlinkViewController.LinkAction.Active.ResultValue;

                    foreach (string key in _linkUnlinkViewController.LinkAction.Enabled.GetKeys())
                    {
                        // Each enabled reason of LinkAction is copied with its current value, so
                        // the link action is disabled for the same reasons.
                        LinkFromHierarchyAction.Enabled[key] = _linkUnlinkViewController.LinkAction.Enabled[key];
                        _linkUnlinkHandledKeys.Add(key);
                    }

                    // remove unnecessary keys
                    foreach (string key in LinkFromHierarchyAction.Enabled.GetKeys().Where(x => !_linkUnlinkHandledKeys.Contains(x)).ToArray())
                    {
                        // Drops keys that LinkAction no longer has. For example, if this action
                        // holds A, B and C but LinkAction now has only A and B, then C is removed.
                        // When LinkAction is null, the previous keys stay.
                        LinkFromHierarchyAction.Enabled.RemoveItem(key);
                    }

                    _linkUnlinkHandledKeys.Clear();
                }                
            }
            finally
            {
                LinkFromHierarchyAction.EndUpdate();
            }
        }

        private void DetachFromHierarchyActionOnExecute(Xaf.Actions.SimpleExecuteContext context)
        {
            // Parents are changed in a nested space; ToArray loads the selection before any item
            // is modified.
            using (var nos = ObjectSpace.CreateNestedObjectSpace())
            {
                foreach (var item in GetSelectedObjects<IHierarchyWithEditableParent>(nos).ToArray())
                {
                    item.SetParent(null);
                }
                // This commit pushes the changes only into the view's object space; the next line
                // persists them, and the refresh reloads the displayed data.
                nos.CommitChanges();
            }

            ObjectSpace.CommitChanges();
            ObjectSpace.Refresh();
        }

        private void MoveInHierarchyActionOnExecute(Xaf.Actions.SimpleExecuteContext context)
        {
            // prepare data            
            var config = ElrivioApplication.XafTreeConfiguration.FindTypeConfiguration(TypeInfo.Type);
            // The parent member named in the tree configuration feeds the criteria that limits
            // which records can be chosen as the new parent.
            var parentMemberInfo = TypeInfo.FindMember(config.ParentPropertyName);
            var sourceItems = GetSelectedObjects<IHierarchyWithEditableParent>().ToArray();
            // The dialog gets a current item only for a single selection; with several records it
            // gets null.
            var currentItem = sourceItems.Length == 1 ? sourceItems[0] : null;
            var moveCriteria = ElrivioTreeHelper.CreateMoveCriteria(parentMemberInfo, ObjectSpace, sourceItems, false);

            // show tree view editor    
            var siblingIds = ElrivioTreeHelper.Move(ElrivioApplication, config, parentMemberInfo, currentItem, sourceItems, moveCriteria);

            // moving
            if (siblingIds.Count == 1)
            {
                // An empty result means the dialog chose nothing and no data changes. More than
                // one result is rejected by the else branch.
                try
                {
                    Application.ShowWaitForm();
                    using (var nestedObjectSpace = ObjectSpace.CreateNestedObjectSpace())
                    {
                        // The chosen id is first looked up as the view's own type.
                        var newParent = nestedObjectSpace.GetObjectByIdentifier(TypeInfo.Type, siblingIds.First()) as IHierarchyWithEditableParent;
                        if (newParent == null && TypeInfo.Parent != null && TypeInfo.Parent.IsPersistent)
                        {
                            // maybe new parent is the parent type of the current type
                            if (TypeInfo.XPClassInfo?.IdClass != null)
                            {
                                // The second lookup runs only when the id class differs from the
                                // view's type; otherwise it would repeat the first lookup.
                                if (TypeInfo.Type != TypeInfo.XPClassInfo.IdClass.ClassType)
                                {
                                    newParent = nestedObjectSpace.GetObjectByIdentifier(TypeInfo.XPClassInfo.IdClass.ClassType, siblingIds.First()) as IHierarchyWithEditableParent;
                                }
                            }
                        }

                        // The exception is thrown before any commit, so the disposed nested space
                        // discards the unfinished move.
                        if (newParent.IsNullOrDeleted())
                        {
                            throw new InvalidOperationException("Selected record was not found or is deleted!");
                        }

                        foreach (var sourceItem in sourceItems)
                        {
                            // Source items belong to the outer object space, so each one is
                            // fetched into the nested space before its parent is set.
                            currentItem = nestedObjectSpace.GetObject(sourceItem);
                            currentItem.SetParent(newParent);
                        }

                        // This single call is relied on to persist the moves, unlike detach, which
                        // commits the two spaces in separate calls.
                        nestedObjectSpace.CommitChangesIncludingParentObjectSpace();
                    }

                    ObjectSpace.Refresh();
                }
                finally
                {
                    // HideWaitForm runs even when a lookup or commit throws, so the wait form
                    // opened above is always closed.
                    Application.HideWaitForm();
                }
            }
            else if (siblingIds.Count > 1)
            {
                throw new InvalidOperationException("Move in hierarchy operation must return maximum of 1 selected parent record!");
            }
        }

        private void LinkFromHierarchyActionOnExecute(Xaf.Actions.SimpleExecuteContext context)
        {
            var config = ElrivioApplication.XafTreeConfiguration.FindTypeConfiguration(View.ObjectTypeInfo.Type);

            // SelectSubset mode with no initial record lets the user pick several records; the
            // returned ids are matched against the Guid property below.
            var ids = ElrivioTreeHelper.ShowInTree(ElrivioApplication, config, null, TreeMode.SelectSubset);
            if (ids.Count > 0)
            {
                var selectedObjects = ObjectSpace.GetObjects(View.ObjectTypeInfo.Type, new InOperator("Guid", ids));
                if (selectedObjects != null)
                {
                    // The link action is active only while this controller is found and active, so
                    // the field is set whenever this runs.
                    _linkUnlinkViewController.DoLinkObjects(selectedObjects);
                }
            }
        }

        private void ShowInHierarchyActionOnExecute(Xaf.Actions.SimpleExecuteContext context)
        {
            var config = ElrivioApplication.XafTreeConfiguration.FindTypeConfiguration(TypeInfo.Type);
            // The current object becomes the tree's initial selection, so the dialog opens
            // positioned on it.
            var currentItem = GetCurrentObject<IHierarchySupported>();

            var ids = ElrivioTreeHelper.ShowInTree(
                    application: ElrivioApplication,
                    treeConfiguration: config,
                    initialSelectedRecord: currentItem,
                    mode: TreeMode.SingleObject,
                    okCaption: Localization.LocalizationResource.VELTETOR_ELRIVIO_DX_Xaf_Modules_DocumentManagementV2_Win_Editors_DocumentLookupPropertyEditor_SetRepositoryItemReadOnly_OpenCaption,
                    cancelCaption: Localization.LocalizationResource.ShowInHierarchyActionOnExecute_Close);

            // marking newly loaded object for the code in the Executed event
            if ((ids != null) && (ids.Count == 1))
            {
                // The id is stored only when exactly one record comes back; otherwise the Executed
                // handler finds no value and opens nothing.
                context.SetMetadataValue("ShownObject", ids.First());
            }
        }

        private void ShowInHierarchyActionExecuted(Xaf.Actions.SimpleExecutedContext context)
        {
            Guid shownObjectGuid;
            // The metadata is read as a Guid, matching the id type that OnExecute stores.
            if (context.TryGetMetadataValue("ShownObject", out shownObjectGuid))
            {
                // reload the object
                var os = Application.CreateElrivioObjectSpace();
                var newObject = os.GetObjectByIdentifier(TypeInfo.Type, shownObjectGuid);
                if (newObject == null)
                {
                    // maybe new object is the parent type of the current type
                    if (TypeInfo.Type != TypeInfo.XPClassInfo.IdClass.ClassType)
                    {
                        newObject = os.GetObjectByIdentifier(TypeInfo.XPClassInfo.IdClass.ClassType, shownObjectGuid);
                    }
                }
    
                // Assigning CreatedView makes XAF show this detail view after the action finishes.
                context.Args.ShowViewParameters.CreatedView = Application.CreateDetailView(os, newObject);
            }
        }

        private void Active_Changed(object sender, EventArgs e)
        {
            // Keeps the mirrored link action in step when the link-unlink controller is activated
            // or deactivated.
            UpdateActionByLinkUnlinkController();
        }
    }
}
