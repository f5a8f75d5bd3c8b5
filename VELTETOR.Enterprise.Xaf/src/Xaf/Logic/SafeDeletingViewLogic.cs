/*
 * Turns off most actions while the user is working with safely deleted objects. A list view whose
 * model shows safely deleted objects, or a detail view whose current object has a safe-delete
 * date, causes every matching action on the frame to be made inactive. The Delete action is kept
 * only for users with the system account. The frame tag records that actions were turned off, so
 * that a later view in the same frame reloads them and turns them back on. After each commit the
 * action cache is cleared and the check is run again.
 */
using System;
using System.Collections.Generic;
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.Actions;
using VELTETOR.Enterprise.BusinessModelling;
using VELTETOR.Enterprise.BusinessModelling.General;
using VELTETOR.Enterprise.Xaf.ApplicationModelSettings;
using VELTETOR.Enterprise.Xaf.Code.Tags;
using VELTETOR.Enterprise.Xpo;

namespace VELTETOR.Enterprise.Xaf.Logic
{
    /// <summary>
    /// Applies to objects implementing IBaseSafeDeleting.
    /// </summary>
    public class SafeDeletingViewLogic : ElrivioViewLogic
    {
        /// <summary>
        /// Action categories affected; the default HashSet comparer makes the match case-sensitive.
        /// </summary>
        private HashSet<string> SafeDeletingAwareCategories { get; }
        /// <summary>
        /// Actions in an affected category that still stay available, such as the one that restores
        /// a safely deleted object.
        /// </summary>
        private HashSet<string> ExcludedActionIds { get; }
        /// <summary>
        /// Cache of actions collected from the frame; null means they have not been collected yet,
        /// or that a commit cleared them.
        /// </summary>
        private List<ActionBase> LoadedActions { get; set; }
        public SafeDeletingViewLogic()
            : base()
        {
            TargetObjectType = typeof(IBaseSafeDeleting);
            SafeDeletingAwareCategories = new HashSet<string>();
            SafeDeletingAwareCategories.Add("Edit");
            SafeDeletingAwareCategories.Add("MenuEdit");
            SafeDeletingAwareCategories.Add("EditWithoutContextMenu");
            SafeDeletingAwareCategories.Add("Reports");
            SafeDeletingAwareCategories.Add("Comment");
            SafeDeletingAwareCategories.Add("Document");
            SafeDeletingAwareCategories.Add("Watch");
            SafeDeletingAwareCategories.Add("Review");
            SafeDeletingAwareCategories.Add("ObjectsManipulation");
            SafeDeletingAwareCategories.Add("ObjectsCreation");
            SafeDeletingAwareCategories.Add("Save");
            SafeDeletingAwareCategories.Add("Link");
            SafeDeletingAwareCategories.Add("Export");
            SafeDeletingAwareCategories.Add("Import");
            SafeDeletingAwareCategories.Add("GoTo");
            SafeDeletingAwareCategories.Add("Print");
            SafeDeletingAwareCategories.Add("Organize");
            SafeDeletingAwareCategories.Add("Reminders");

            ExcludedActionIds = new HashSet<string>();
            ExcludedActionIds.Add("ListViewShowObject");
            ExcludedActionIds.Add("RestoreSafelyDeletedObjectAction");
        }

        protected override void OnActivated()
        {
            base.OnActivated();
            HandleActions();
            var objectSpace = ObjectSpace;
            if (objectSpace != null)
            {
                // A commit may set or clear the safe-delete date, so the state is checked again
                // after each save.
                objectSpace.Committed += ObjectSpace_Committed;
            }
        }
        protected override void OnDeactivated()
        {
            base.OnDeactivated();
            var objectSpace = ObjectSpace;
            if (objectSpace != null)
            {
                objectSpace.Committed -= ObjectSpace_Committed;
            }
        }
        private void ObjectSpace_Committed(object sender, EventArgs e)
        {
            // Cleared first so that LoadActions collects the frame's actions again rather than
            // reusing the old list.
            LoadedActions = null;
            HandleActions();
        }
        /// <summary>
        /// When a view is neither safely deleted nor previously marked and no actions are cached,
        /// this touches no action.
        /// </summary>
        private void HandleActions()
        {
            // Default.
            var active = true;

            var currentFrameTag = Frame?.GetFrameTag();
            // Serves as a marker key in the frame tag's custom data; the value itself is not read.
            var deactivatedActionsMessage = $"{nameof(IBaseSafeDeleting.DateSafelyDeleted)} actions were deactivated";

            // Either condition turns actions off: a list view set to show safely deleted objects,
            // or a detail view of an object that has a safe-delete date.
            if ((IsListView() && View.Model is IElrivioModelListView lvModel && lvModel.SafeDeletedObjectVisibility == SafeDeleteObjectVisibility.Visible) ||
                (IsDetailView(out var detailView)  && detailView.GetCurrentObject() is IBaseSafeDeleting baseObject && baseObject.DateSafelyDeleted != null))
            {
                LoadActions();
                active = false;

                if (currentFrameTag != null)
                {
                    // Marks the frame so that a later non-deleted view knows it has to reactivate
                    // actions.
                    currentFrameTag.CustomData[deactivatedActionsMessage] = true;
                }
            }
            // Reset actions.
            else
            {
                // Reloads the actions only if this frame had turned them off before; otherwise
                // nothing is changed. The marker is not removed, so once it is set, every later
                // check on this frame reloads the actions.
                if (currentFrameTag != null && currentFrameTag.CustomData.ContainsKey(deactivatedActionsMessage))
                {
                    LoadActions();
                }
            }

            if (LoadedActions != null)
            {
                foreach (var action in LoadedActions)
                {
                    // Delete stays available in a safe-deleted context only for the system
                    // account; elsewhere active is true and it is restored.
                    if (action.Id == "Delete")
                    {
                        // Only sysadmin can delete safely deleted object.
                        action.Active["Only sysadmin can delete safely deleted objects"] = active || ObjectSpace.HasCurrentUserSystemAccount();
                    }
                    else
                    {
                        // Set to true again when the view is no longer in a safe-deleted state,
                        // which removes the restriction under this key.
                        action.Active["Not active for safely deleted object"] = active;
                    }
                }
            }
        }
        /// <summary>
        /// Collects the actions only once per cache lifetime.
        /// </summary>
        private void LoadActions()
        {
            if (LoadedActions == null)
            {
                LoadedActions = new List<ActionBase>();

                // Goes through every controller on the frame, so actions from other modules are
                // included if their category matches.
                foreach (var controller in Frame.Controllers)
                {
                    foreach (var action in controller.Actions)
                    {
                        // Actions without a category are never affected.
                        if (action.Category != null && SafeDeletingAwareCategories.Contains(action.Category) &&
                            !ExcludedActionIds.Contains(action.Id))
                        {
                            LoadedActions.Add(action);
                        }
                    }
                }
            }
        }
    }
}
