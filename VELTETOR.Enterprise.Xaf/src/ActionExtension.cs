/*
 * Extension methods that tie an XAF action's Enabled state to conditions: that the selected
 * objects are saved, that the object space has no unsaved changes, that the current user has a
 * person, that the selected objects are unlocked, and security permissions. The methods that
 * register against a view controller compute the state at once. They then subscribe to view and
 * object-space events so the state is recomputed, and hook the controller's Deactivated event to
 * remove those subscriptions, including the Deactivated handler itself. Each condition writes its
 * own named item into action.Enabled, so conditions combine and the action stays disabled while
 * any item is false.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.Actions;
using VELTETOR.Enterprise.BusinessModelling;
using VELTETOR.Enterprise.BusinessModelling.ObjectLocking;
using VELTETOR.Enterprise.BusinessModelling.Security;
using VELTETOR.Enterprise.Persistent.Impl;
using VELTETOR.Enterprise.Xaf.Actions;
using VELTETOR.Enterprise.Xaf.Localization;
using VELTETOR.Enterprise.Xpo;
using VELTETOR.Utils;

namespace VELTETOR.Enterprise
{
    /// <summary>
    /// Contains extension methods for <see cref="ActionBase"/> class.
    /// </summary>
    public static class ActionExtension
    {
        #region RegisterSelectedObjectsAreNotNewCriteria

        /// <summary>
        /// Requires the action to belong to a ViewController, and disables it whenever any selected
        /// object is still new. The order matters: the state is computed once before any handler is
        /// attached, so the action is correct even if no event ever fires. Committed then
        /// recomputes it after a save turns new objects into saved ones, and SelectionChanged
        /// recomputes it when other rows are picked. If the view or its object space is null at
        /// registration, the matching subscription is skipped.
        /// </summary>
        public static void RegisterSelectedObjectsAreNotNewCriteria(this ActionBase action)
        {
            if (action == null)
            {
                throw new ArgumentNullException(nameof(action), $"Argument 'action' metody '{nameof(ActionExtension)}.{nameof(RegisterSelectedObjectsAreNotNewCriteria)}' nesmí být NULL.");
            }

            var viewController = action.Controller as ViewController;

            if (viewController == null)
            {
                throw new InvalidOperationException($"Method {nameof(RegisterSelectedObjectsAreNotNewCriteria)} can not be executed, since action {action} belongs to controller (type: {action.Controller.GetType().FullName}) of different type than {nameof(ViewController)}. ");
            }

            // Inicializace - nutno na úvod.
            action.SetEnabledBySelectedObjectsIsNewObjectStatus();

            // Kept in a local so the Deactivated handler can remove exactly this delegate later;
            // it stays null when there was no object space to subscribe to, and the checks below
            // rely on that.
            EventHandler committedHandler = null;
            if (viewController != null)
            {
                if (viewController.View != null && viewController.View.ObjectSpace != null)
                {
                    committedHandler += delegate (object o, EventArgs e)
                    {
                        action.SetEnabledBySelectedObjectsIsNewObjectStatus();
                    };
                    viewController.View.ObjectSpace.Committed += committedHandler;
                }
            }

            // Create and store EventHandler delegate for later unsubscription.
            EventHandler selectionChangedHandler = null;
            if (viewController != null && viewController.View != null)
            {
                selectionChangedHandler = delegate (object sender, EventArgs e) { action.SetEnabledBySelectedObjectsIsNewObjectStatus(); };
                viewController.View.SelectionChanged += selectionChangedHandler;
            }

            if (viewController != null)
            {
                // Unbind the event handler when view is closed (XAF Screen).
                EventHandler deactivatedHandler = null;
                // Declared as null first so the anonymous method can refer to itself and
                // unsubscribe while it runs. After one deactivation all three handlers are gone,
                // so the criteria must be registered again if the controller is activated again.
                deactivatedHandler = delegate (object sender, EventArgs e)
                {
                    if (viewController != null)
                    {
                        if (selectionChangedHandler != null && viewController.View != null)
                        {
                            viewController.View.SelectionChanged -= selectionChangedHandler;
                        }

                        if (committedHandler != null && viewController.View != null && viewController.View.ObjectSpace != null)
                        {
                            viewController.View.ObjectSpace.Committed -= committedHandler;
                        }

                        viewController.Deactivated -= deactivatedHandler;
                    }
                };
                viewController.Deactivated += deactivatedHandler;
            }
        }

        /// <summary>
        /// Sets the enabled item only when the controller is a ViewController with a view and an
        /// object space; in every other case it leaves Enabled as it was instead of throwing.
        /// </summary>
        private static void SetEnabledBySelectedObjectsIsNewObjectStatus(this ActionBase action)
        {
            if (action == null)
            {
                throw new ArgumentNullException(nameof(action), $"Argument 'action' of the '{nameof(ActionExtension)}.{nameof(SetEnabledBySelectedObjectsIsNewObjectStatus)}' method can not be NULL.");
            }

            ViewController viewController = action.Controller as ViewController;

            if (viewController != null)
            {
                View view = viewController.View;

                if (view != null)
                {
                    if (view.ObjectSpace != null)
                    {
                        // Check if all objects is not "New" objects (!IsNewObject).
                        bool result = ViewExtension.GetSelectedObjects(viewController.View).Cast<ElrivioBaseObject>().All(i => !i.IsNewObject);

                        // Every selected object must be an ElrivioBaseObject, because Cast throws
                        // InvalidCastException otherwise. All returns true for an empty selection,
                        // so selecting nothing keeps the action enabled. One new object among
                        // saved ones gives false and disables the action, with the must-be-saved
                        // text as the item key.
                        action.Enabled.SetItemValue(LocalizationResource.VELTETOR_ELRIVIO_ActionExtension_SetEnabledBySelectedObjectsIsNewObjectStatus_RecordMustBeSaved, result);
                    }
                }
            }
        }

        #endregion RegisterSelectedObjectsAreNotNewCriteria

        #region RegisterCriteria

        /// <summary>
        /// Both texts must be non-blank, and disabledMessage is checked first, so when both are
        /// blank the error names disabledMessage. The rest is delegated to ActionManager.Instance
        /// with the last argument fixed to false.
        /// </summary>
        public static void RegisterCriteria(this ActionBase action, string criteria, string disabledMessage)
        {
            ElrivioArgumentException.ThrowIfNullOrWhiteSpace(disabledMessage, nameof(disabledMessage));
            ElrivioArgumentException.ThrowIfNullOrWhiteSpace(criteria, nameof(criteria));

            // Find action and its original controller
            ActionManager.Instance.RegisterCriteria(action, criteria, disabledMessage, false);
        }

        /// <summary>
        /// Returns the action's ActionBaseTag, creating and storing one when needed, so repeated
        /// calls get the same instance. A null tag, a blank string, or the string "p" or "e" in any
        /// letter case is replaced by a new ActionBaseTag. Any other tag value throws
        /// InvalidOperationException: for example, Tag "E" is replaced, while Tag 5 throws.
        /// </summary>
        public static ActionBaseTag GetActionTag(this ActionBase action)
        {
            ActionBaseTag tag = null;

            // Action does not has a TAG?
            if (action.Tag == null)
            {
                tag = new ActionBaseTag(action);
                action.Tag = tag;
            }
            else
            {
                // Action with TAG of ActionBaseTag type? -> OK
                if (action.Tag is ActionBaseTag moduleTag)
                {
                    tag = moduleTag;
                }
                else
                {
                    // Action with NULL or String Tag? -> Replace by ActionBaseTag.
                    var tagString = action.Tag as string;

                    if (tagString != null)
                    {
                        if (string.IsNullOrWhiteSpace(tagString) ||
                            tagString.Equals("p", StringComparison.InvariantCultureIgnoreCase) ||
                            tagString.Equals("e", StringComparison.InvariantCultureIgnoreCase)
                            )
                        {
                            tag = new ActionBaseTag(action);
                            action.Tag = tag;
                        }
                    }

                    // Reached for a non-string tag or for a string other than the replaceable
                    // ones; the existing tag is left in place.
                    if (tag == null)
                        throw new InvalidOperationException($"ActinoBase object '{action.Id}' already has a different Tag then '{nameof(ActionBaseTag)}'! Curent tag type is '{action.Tag.GetType().Name}', value: {action.Tag}");
                }
            }
            return tag;
        }
        #endregion RegisterCriteria

        #region RegisterValidObjectCriteria

        /// <summary>
        /// Disables the action while the view's object space has unsaved changes, recomputing on
        /// ModifiedChanged and unhooking on Deactivated. The controller must be a ViewController,
        /// but a missing view or object space is no error: nothing is registered and Enabled is
        /// left untouched.
        /// </summary>
        public static void RegisterSavedObjectSpaceCriteria(this ActionBase action)
        {
            if (action == null)
            {
                throw new ArgumentNullException(nameof(action), $"Argument 'action' metody '{nameof(ActionExtension)}.RegisterValidObjectCriteria' nesmí být NULL.");
            }

            var viewController = action.Controller as ViewController;

            if (viewController == null)
            {
                throw new InvalidOperationException($"Method {nameof(RegisterSavedObjectSpaceCriteria)} can not be executed, since action {action} belongs to controller (type: {action.Controller.GetType().FullName}) of different type than {nameof(ViewController)}. ");
            }

            View view = viewController.View;
            if (view != null && view.ObjectSpace != null)
            {
                action.SetEnabledByObjectSpaceIsModifiedStatus();

                EventHandler modifiedChangedHandler = delegate (object sender, EventArgs e)
                                                      {
                                                          action.SetEnabledByObjectSpaceIsModifiedStatus();
                                                      };
                viewController.View.ObjectSpace.ModifiedChanged += modifiedChangedHandler;

                // Unbind the event handler when view is closed (XAF Screen).
                EventHandler deactivatedHandler = null;
                deactivatedHandler = delegate (object sender, EventArgs e)
                {
                    if (viewController != null)
                    {
                        View v = viewController.View;
                        if (v != null && v.ObjectSpace != null)
                        {
                            viewController.View.ObjectSpace.ModifiedChanged -= modifiedChangedHandler;
                        }

                        viewController.Deactivated -= deactivatedHandler;
                    }
                };
                viewController.Deactivated += deactivatedHandler;
            }
        }

        /// <summary>
        /// Casts the controller directly, so it depends on the checks made at registration: a
        /// ViewController whose view and object space exist. The item is true exactly when
        /// IsModified is false; for example, editing a field turns it false, and it returns to true
        /// once IsModified goes back to false.
        /// </summary>
        private static void SetEnabledByObjectSpaceIsModifiedStatus(this ActionBase action)
        {
            View view = ((ViewController)action.Controller).View;
            action.Enabled.SetItemValue(LocalizationResource.VELTETOR_ELRIVIO_ActionExtension_SetEnabledByObjectSpaceIsModifiedStatus_RecordMustBeSaved, !view.ObjectSpace.IsModified);
        }

        #endregion RegisterValidObjectCriteria

        #region RegisterUserMustHavePersonCriteria

        /// <summary>
        /// Evaluated once, at call time, with no event subscription, so it reflects the current
        /// user only at that moment; call it again to refresh.
        /// </summary>
        public static void RegisterUserMustHavePersonCriteria(this ActionBase action, IElrivioSession session)
        {
            string message = LocalizationResource.VELTETOR_ELRIVIO_ActionExtension_RegisterUserMustHavePersonCriteria_CurrentUserHasNoPerson;
            action.Enabled[message] = session.HasCurrentUserPerson();
        }

        /// <summary>
        /// Applies the same check to one item of a choice action and leaves the action and its
        /// other items untouched; itemIndex must point to an existing item.
        /// </summary>
        public static void RegisterUserMustHavePersonCriteria(this ChoiceActionBase action, int itemIndex, IElrivioSession session)
        {
            string message = LocalizationResource.VELTETOR_ELRIVIO_ActionExtension_RegisterUserMustHavePersonCriteria_CurrentUserHasNoPerson;
            action.Items[itemIndex].Enabled[message] = session.HasCurrentUserPerson();
        }

        #endregion RegisterUserMustHavePersonCriteria

        #region SetEnabledByLockingStatus

        /// <summary>
        /// Set <see cref="ActionBase.Enabled"/> property of each action in "actions" collection
        /// by the locking status of the objects selected in the action's view.
        /// </summary>
        /// <param name="actions">Actions collection.</param>
        /// <exception cref="ArgumentNullException">actions is null.</exception>
        public static void SetEnabledByLockingStatus(this IEnumerable<ActionBase> actions)
        {
            if (actions == null)
            {
                throw new ArgumentNullException(nameof(actions), $"Argument 'actions' of the '{nameof(ViewControllerExtension)}.{nameof(SetEnabledByLockingStatus)}' method can not be NULL.");
            }

            actions.ForEach(i => i.SetEnabledByLockingStatus());
        }

        /// <summary>
        /// Set <see cref="ActionBase.Enabled"/> property of view action.
        /// If any of the view-selected objects of type <see cref="IBaseObjectLocking"/> is locked, view action is disabled, otherwise is enabled.
        /// </summary>
        /// <param name="action">View action.</param>
        /// <exception cref="ArgumentNullException">action is null.</exception>
        public static void SetEnabledByLockingStatus(this ActionBase action)
        {
            if (action == null)
            {
                throw new ArgumentNullException(nameof(action), $"Argument 'action' of the '{nameof(ViewControllerExtension)}.{nameof(SetEnabledByLockingStatus)}' method can not be NULL.");
            }

            // Unlike the Register methods, a controller that is not a ViewController raises
            // ArgumentException here rather than InvalidOperationException.
            ViewController viewController = action.Controller as ViewController;

            if (viewController == null)
                throw new ArgumentException($"Argument {nameof(action)} must be of {nameof(ViewController)} type.");

            var lockedObjectsCnt = 0;
            var value = true;

            // Only selected objects implementing IBaseObjectLocking are looked at, and the loop
            // stops at the first locked one. Example: with three lockable objects and the second
            // one locked, value becomes false after two iterations and the action is disabled; a
            // selection with no lockable objects leaves value true.
            foreach (var lockableObj in viewController.View.GetSelectedObjects().OfType<IBaseObjectLocking>())
            {
                lockedObjectsCnt++;
                if (lockableObj.IsLocked)
                {
                    value = false;
                    break;
                }
            }

            // The item key is a fixed English literal, not a localized resource like the other
            // criteria keys.
            action.Enabled.SetItemValue("Selected record(s) contains locked objects.", lockedObjectsCnt == 0 || value);
        }

        #endregion SetEnabledByLockingStatus

        #region SetEnabledBySecurity
        /// <summary>
        /// These four overloads pass their arguments unchanged to PermissionHelper and add no
        /// checks of their own.
        /// </summary>
        public static void SetEnabledBySecurity(this ActionBase action, Type type)
        {
            PermissionHelper.SetEnabledBySecurity(action, type);
        }

        public static void SetEnabledBySecurity(this ActionBase action, Type type, string operations)
        {
            PermissionHelper.SetEnabledBySecurity(action, type, operations);
        }

        public static void SetEnabledBySecurity(this ActionBase action, IObjectSpace objectSpace, Type type, string operations, View view)
        {
            PermissionHelper.SetEnabledBySecurity(action, objectSpace, type, operations, view);
        }

        public static void SetEnabledBySecurity(this ActionBase action, IObjectSpace objectSpace, Type type, string operations, string member, View view)
        {
            PermissionHelper.SetEnabledBySecurity(action, objectSpace, type, operations, member, view);
        }
        #endregion SetEnabledBySecurity
    }
}
