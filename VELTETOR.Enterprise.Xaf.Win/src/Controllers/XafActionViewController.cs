/*
 * Shows and edits the XafAction entries of a nested list view. When it activates, it builds a
 * dictionary of the application's actions, choosing its filters by the type of the master object.
 * Whenever the collection source changes or the object space reloads, it rebuilds the visible list
 * from the ids stored on the owner. Link and Unlink edit the underlying XafActionCollection with
 * list notifications switched off, then hand the result to UpdateSourceProperty. Grid handlers
 * record focus, selection and scroll position so they can be restored after each rebuild;
 * reloadingListView stops the rebuild itself from overwriting those values.
 */
using DevExpress.Data.Extensions;
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.Actions;
using DevExpress.ExpressApp.SystemModule;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.Grid;
using VELTETOR.Enterprise.BusinessModelling;
using VELTETOR.Enterprise.BusinessModelling.DomainComponents;
using VELTETOR.Enterprise.Persistent.Impl.BusinessModelling.UI;
using VELTETOR.Enterprise.Xaf;
using VELTETOR.Enterprise.Xaf.Actions;
using VELTETOR.Enterprise.Xaf.Actions.Context;
using VELTETOR.Enterprise.Xaf.Controllers;
using VELTETOR.Enterprise.Xaf.Win.Editors;
using VELTETOR.Enterprise.Xpo;
using System;
using System.Collections.Generic;
using System.Linq;

namespace VELTETOR.Enterprise.Xaf.Win.Controllers
{
    public class XafActionViewController : ElrivioWinViewController
    {
        /// <summary>
        /// Row handle saved by GridView_FocusedRowChanged and written back to the grid after each
        /// rebuild. It stays 0 until the first focus change is recorded.
        /// </summary>
        private int lastFocusedRowHandle;
        private int lastTopRowIndex;
        /// <summary>
        /// Handles of the selected rows, replaced as a whole on every recorded selection change.
        /// The capacity of 10 is only the starting size.
        /// </summary>
        private readonly List<int> lastSelection = new(10);
        /// <summary>
        /// True while ReloadListViewActions refills a list and calls ResetBindings. This lets the
        /// three grid handlers ignore the events that the refill itself raises.
        /// </summary>
        private bool reloadingListView;

        public ElrivioPopupWindowAction LinkXafAction { get; set; }

        public ElrivioSimpleAction UnlinkXafAction { get; set; }

        /// <summary>
        /// Every lookup uses ActionId values or ids from the owner as keys. OnActivated always
        /// leaves this non-null.
        /// </summary>
        private Dictionary<string, XafAction> ActionsInApplication { get; set; }

        public XafActionViewController()
        {
            // The controller only activates for XafAction list views.
            TargetObjectType = typeof(XafAction);
            TargetViewType = ViewType.ListView;
        }

        protected override void CreateActionsCore(XafActionFactory factory)
        {
            base.CreateActionsCore(factory);

            // The popup window is built by LinkXafActionOnCreatePopupWindow, and
            // LinkXafActionOnExecute runs when it is confirmed. Object space changes are committed
            // on popup OK.
            LinkXafAction = factory.CreatePopupWindowAction("LinkXafAction")
                .SetCaption("Link")
                .SetCategory("Link")
                .SetImageName("Action_LinkUnlink_Link")
                .SetNesting(Nesting.Root)
                .SetObjectSpaceCommitMode(ObjectSpaceCommitMode.OnPopupOk)
                .WithoutSavedObjectSpaceCriteria()
                .OnCreatePopupWindow(LinkXafActionOnCreatePopupWindow)
                .OnExecute(LinkXafActionOnExecute)
                .Build();

            // Works on the grid's current selection through UnlinkXafActionOnExecute.
            UnlinkXafAction = factory.CreateSimpleAction("UnlinkXafAction")
                .SetCaption("Unlink")
                .SetCategory("Link")
                .SetImageName("Action_LinkUnlink_Unlink")
                .SetNesting(Nesting.Root)
                .WithoutSavedObjectSpaceCriteria()
                .SetMultipleSelectionDependency()
                .OnExecute(UnlinkXafActionOnExecute)
                .Build();
        }

        protected override void OnActivated()
        {
            base.OnActivated();

            // New, edit and delete are vetoed under one shared key, so the list's membership
            // changes only through Link and Unlink. Vetoes made under other keys are not affected.
            View.AllowNew["Disabled in XafActionViewController"] = false;
            View.AllowEdit["Disabled in XafActionViewController"] = false;
            View.AllowDelete["Disabled in XafActionViewController"] = false;

            if (IsListView(out var listView))
            {
                if (listView.CollectionSource is PropertyCollectionSource propertyCollectionSource)
                {
                    // Role masters get the security-system filters; XafActionAccessRule masters
                    // get the list-view filter plus the one that drops workflow actions. Any other
                    // master type, or a collection source that is not a PropertyCollectionSource,
                    // leaves the dictionary unset at this point.
                    if (typeof(PermissionPolicyRole).IsAssignableFrom(propertyCollectionSource.MasterObjectType))
                    {
                        ActionsInApplication = ElrivioApplication.GetXafActions(ControllerPredicateForSecuritySystem, ActionPredicateForSecuritySystem);
                    }
                    else if (propertyCollectionSource.MasterObjectType == typeof(XafActionAccessRule))
                    {
                        ActionsInApplication = ElrivioApplication.GetXafActions(ControllerPredicateForXafActionListView, ActionPredicateForXafActionRule);
                    }
                }

                // Rebuilds the visible list whenever the collection source reports a change.
                listView.CollectionSource.CollectionChanged += CollectionSource_CollectionChanged;
            }

            // Falls back to an empty dictionary so that later TryGetValue and ContainsKey calls
            // never hit null. With it empty, a rebuild keeps no entries.
            if (ActionsInApplication == null)
            {
                ActionsInApplication = new Dictionary<string, XafAction>();
            }

            ReloadListViewActions();

            if (ObjectSpace != null)
            {
                ObjectSpace.Reloaded += ObjectSpace_Reloaded;
            }
        }

        protected override void OnDeactivated()
        {
            // Removes each handler that was added in OnActivated or OnViewControlsCreated.
            if (ObjectSpace != null)
            {
                ObjectSpace.Reloaded -= ObjectSpace_Reloaded;
            }

            if (IsGridListEditor(out var gridListWrapper))
            {
                gridListWrapper.GridView.FocusedRowChanged -= GridView_FocusedRowChanged;
                gridListWrapper.GridView.SelectionChanged -= GridView_SelectionChanged;
                gridListWrapper.GridView.TopRowChanged -= GridView_TopRowChanged;
            }

            if (IsListView(out var listView) && listView.CollectionSource != null)
            {
                listView.CollectionSource.CollectionChanged -= CollectionSource_CollectionChanged;
            }

            base.OnDeactivated();
        }

        protected override void OnViewControlsCreated()
        {
            base.OnViewControlsCreated();

            // The grid events are hooked here rather than in OnActivated because the grid view
            // only exists once the view controls have been created.
            if (IsGridListEditor(out var elrivioGridListEditor))
            {
                elrivioGridListEditor.GridView.FocusedRowChanged += GridView_FocusedRowChanged;
                elrivioGridListEditor.GridView.SelectionChanged += GridView_SelectionChanged;
                elrivioGridListEditor.GridView.TopRowChanged += GridView_TopRowChanged;
            }
        }

        private void GridView_TopRowChanged(object sender, EventArgs e)
        {
            if (!reloadingListView && sender is GridView gridView)
            {
                lastTopRowIndex = gridView.TopRowIndex;
            }
        }

        private void GridView_SelectionChanged(object sender, DevExpress.Data.SelectionChangedEventArgs e)
        {
            if (!reloadingListView && sender is GridView gridView)
            {
                lastSelection.Clear();
                foreach (var selectedRow in gridView.GetSelectedRows())
                {
                    lastSelection.Add(selectedRow);
                }
            }
        }

        private void GridView_FocusedRowChanged(object sender, FocusedRowChangedEventArgs e)
        {
            // int.MinValue is the grid's invalid row handle. Skipping it means losing focus does
            // not overwrite the saved row.
            if (e.FocusedRowHandle != int.MinValue && !reloadingListView)
            {
                lastFocusedRowHandle = e.FocusedRowHandle;
            }
        }

        private void CollectionSource_CollectionChanged(object sender, EventArgs e)
        {
            ReloadListViewActions();
        }

        private void UnlinkXafActionOnExecute(SimpleExecuteContext context)
        {
            if (IsListView(out var listView) && listView.CollectionSource is PropertyCollectionSource propertyCollectionSource && propertyCollectionSource.Collection is ProxyCollection proxyCollection && proxyCollection.OriginalCollection is XafActionCollection xafActionCollection)
            {
                // The selection is materialized before the collection is edited, so the removals
                // below cannot change what is being looped over.
                var selectedActions = context.GetSelectedObjects<XafAction>(ObjectSpace).ToArray();
                try
                {
                    // Notifications stay off during the removals; the finally block turns them
                    // back on and raises a single reset, even if a step throws.
                    xafActionCollection.RaiseListChangedEvents = false;

                    foreach (var action in selectedActions)
                    {
                        // Entries are matched by ActionId rather than by reference.
                        var index = xafActionCollection.FindIndex(x => x.ActionId == action.ActionId);

                        if (index >= 0)
                        {
                            xafActionCollection.RemoveAt(index);
                        }
                    }

                    // Cleanup deleted actions
                    var i = xafActionCollection.Count;
                    // The loop walks backwards so that RemoveAt never shifts an index that has not
                    // been visited yet; with a Count of 3, i takes the values 2, 1 and 0.
                    while (i-- > 0)
                    {
                        if (!ActionsInApplication.ContainsKey(xafActionCollection[i].ActionId))
                        {
                            xafActionCollection.RemoveAt(i);
                        }
                    }

                    // The edited list is passed to UpdateSourceProperty while notifications are
                    // still off.
                    xafActionCollection.UpdateSourceProperty();
                }
                finally
                {
                    xafActionCollection.RaiseListChangedEvents = true;
                    xafActionCollection.ResetBindings();
                }
            }
        }

        private void ObjectSpace_Reloaded(object sender, EventArgs e)
        {
            ReloadListViewActions();
        }

        private void LinkXafActionOnExecute(PopupWindowExecuteContext context)
        {
            // The popup's selection is read first; it is merged into the list below.
            var selectedXafActions = context.GetPopupWindowSelectedObjects<XafAction>().ToArray();

            if (IsListView(out var listView) && listView.CollectionSource is PropertyCollectionSource propertyCollectionSource && propertyCollectionSource.Collection is ProxyCollection proxyCollection && proxyCollection.OriginalCollection is XafActionCollection xafActionCollection)
            {
                try
                {
                    xafActionCollection.RaiseListChangedEvents = false;
                    // The list is rebuilt from the owner's ids, with Distinct so that a repeated
                    // id adds its action only once, and ids that are not in the dictionary are
                    // skipped. For example, owner ids A, A, B with only A known give a list
                    // holding just A.
                    xafActionCollection.Clear();

                    foreach (var objectIdFromOwner in xafActionCollection.GetObjectIdsFromOwner().Distinct())
                    {
                        if (ActionsInApplication.TryGetValue(objectIdFromOwner, out var existingXafAction))
                        {
                            xafActionCollection.Add(existingXafAction);
                        }
                    }

                    foreach (var action in selectedXafActions)
                    {
                        // Actions whose ActionId is already listed are not added again.
                        if (!xafActionCollection.Any(x => x.ActionId == action.ActionId))
                        {
                            xafActionCollection.Add(action);
                        }
                    }

                    // The loop runs backwards so removals do not shift unvisited indices. It drops
                    // any entry whose ActionId is not in the dictionary.
                    for (var i = xafActionCollection.Count - 1; i >= 0; i--)
                    {
                        if (!ActionsInApplication.ContainsKey(xafActionCollection[i].ActionId))
                        {
                            xafActionCollection.RemoveAt(i);
                        }
                    }

                    xafActionCollection.UpdateSourceProperty();

                }
                finally
                {
                    xafActionCollection.RaiseListChangedEvents = true;
                    xafActionCollection.ResetBindings();
                }

                // Reloads the collection source after notifications have been turned back on.
                listView.CollectionSource.Reload();
            }
        }

        private void LinkXafActionOnCreatePopupWindow(PopupWindowCreateContext context)
        {
            // Candidates go into a separate collection source that belongs to the popup's object
            // space.
            var popupWindowCollectionSource = Application.CreateCollectionSource(context.ObjectSpace, typeof(XafAction), "XafAction_LookupListView", false);
            // For an access rule whose target type resolves, an action is offered only if its view
            // controller's target type is assignable from the rule's type. For example, a
            // controller for a base class is offered for a rule on a derived class, but not the
            // other way round. Actions with no view controller, or whose controller has no target
            // type, are always offered.
            if (IsListView(out var listView) && listView.CollectionSource is PropertyCollectionSource pcs && pcs.MasterObject is XafActionAccessRule rule && rule.TargetObjectType?.SystemType != null)
            {
                foreach (var action in ActionsInApplication.Values)
                {
                    var addAction = true;

                    if (action.OriginalAction?.Controller is ViewController controller && controller.TargetObjectType != null)
                    {
                        addAction = controller.TargetObjectType.IsAssignableFrom(rule.TargetObjectType.SystemType);
                    }

                    if (addAction)
                    {
                        popupWindowCollectionSource.Add(action);
                    }
                }
            }
            else
            {
                foreach (var action in ActionsInApplication.Values)
                {
                    popupWindowCollectionSource.Add(action);
                }
            }

            context.ObjectToShow = Application.CreateListView("XafAction_LookupListView", popupWindowCollectionSource, true);
            context.Context = TemplateContext.LookupWindow;
            // The popup opens as a lookup window, and LinkDialogController drives its dialog
            // buttons.
            context.DialogController = Application.CreateController<LinkDialogController>();
        }

        private static bool ControllerPredicateForSecuritySystem(Controller controller)
        {
            // IElrivioController controllers are listed only when they are not restricted to
            // system admins, not excluded from the application, and flagged for the permission
            // lookup.
            if (controller is IElrivioController elrivioController)
            {
                return !elrivioController.OnlyForSysAdmin && !elrivioController.IsExcludedFromApplication && elrivioController.ShowActionsInPermissionLookup;
            }

            // Controllers outside the IElrivioController contract are listed unless their name starts
            // with "DevExpress.".
            var excludeDevExpressSecuritySystemController = controller.Name.StartsWith("DevExpress.");
            return !excludeDevExpressSecuritySystemController;
        }

        private static bool ControllerPredicateForXafActionListView(Controller controller)
        {
            // Only view controllers qualify. IElrivioController ones are also filtered on the
            // sysadmin and exclusion flags; all others pass.
            if (controller is not ViewController)
            {
                return false;
            }

            if (controller is IElrivioController elrivioController)
            {
                return !elrivioController.OnlyForSysAdmin && !elrivioController.IsExcludedFromApplication;
            }

            return true;
        }

        private static bool ActionPredicateForSecuritySystem(ActionBase action)
        {
            // Actions that do not implement IElrivioXafAction always pass. The others pass only if
            // they are marked for the permission lookup.
            return action is not IElrivioXafAction xafAction || xafAction.GeneralOptions.SecurityMode == SecurityMode.ShowInPermissionLookup;
        }

        private static bool ActionPredicateForXafActionRule(ActionBase action)
        {
            // Workflow actions are left out of the lists used for access rules.
            return action is not ElrivioWorkflowAction;
        }

        private void ReloadListViewActions()
        {
            // There are two refill paths. An XafActionCollection is rebuilt from the owner's ids;
            // a BindingList of objects is filled with every action allowed by the list-view
            // controller filter. Any other collection is left as it is.
            if (IsListView(out var listView) && listView.CollectionSource?.Collection is ProxyCollection proxyCollection)
            {
                if (proxyCollection.OriginalCollection is XafActionCollection xafActionCollection)
                {
                    try
                    {
                        reloadingListView = true;
                        xafActionCollection.RaiseListChangedEvents = false;
                        xafActionCollection.Clear();

                        foreach (var objectIdFromOwner in xafActionCollection.GetObjectIdsFromOwner())
                        {
                            if (ActionsInApplication.TryGetValue(objectIdFromOwner, out var existingXafAction))
                            {
                                xafActionCollection.Add(existingXafAction);
                            }
                        }
                    }
                    finally
                    {
                        xafActionCollection.RaiseListChangedEvents = true;
                        xafActionCollection.ResetBindings();
                        reloadingListView = false;
                    }

                    // Called after reloadingListView is cleared, so selection events raised by the
                    // restore are recorded again.
                    TryRefreshLastSelectionAndFocus();
                }
                else if (proxyCollection.OriginalCollection is IEnumerable<object> enumerable)
                {
                    if (enumerable is System.ComponentModel.BindingList<object> bindingList)
                    {
                        try
                        {
                            reloadingListView = true;
                            bindingList.RaiseListChangedEvents = false;
                            bindingList.Clear();

                            // The cast requires ObjectSpace to implement IElrivioSessionProvider;
                            // otherwise it throws InvalidCastException. Passing null as the action
                            // filter adds every action of each matching controller.
                            foreach (var xafAction in ElrivioApplication.GetXafActions(ControllerPredicateForXafActionListView, null, ((IElrivioSessionProvider)ObjectSpace).ElrivioSession).Values)
                            {
                                bindingList.Add(xafAction);
                            }
                        }
                        finally
                        {
                            bindingList.RaiseListChangedEvents = true;
                            bindingList.ResetBindings();
                            reloadingListView = false;
                        }

                        TryRefreshLastSelectionAndFocus();
                    }
                }
            }
        }

        private void TryRefreshLastSelectionAndFocus()
        {
            if (IsGridListEditor(out var gridListWrapper))
            {
                // The saved values are row positions, not objects, so if the rebuilt list differs,
                // the same positions are focused and selected even when different actions now sit
                // there.
                gridListWrapper.GridView.FocusedRowHandle = lastFocusedRowHandle;

                try
                {
                    // Selecting between BeginSelection and EndSelection batches the changes, and
                    // the finally block makes sure EndSelection always runs.
                    gridListWrapper.GridView.BeginSelection();
                    gridListWrapper.GridView.ClearSelection();

                    foreach (var handle in lastSelection)
                    {
                        gridListWrapper.GridView.SelectRow(handle);
                    }
                }
                finally
                {
                    gridListWrapper.GridView.EndSelection();
                }

                // The top row is set last, after focusing and selecting rows, which may have
                // scrolled the grid.
                gridListWrapper.GridView.TopRowIndex = lastTopRowIndex;
            }
        }
    }
}
