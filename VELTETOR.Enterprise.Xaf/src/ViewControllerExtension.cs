/*
 * Provides helpers that switch the process-current-object (edit) action on or off in views whose
 * object type is not persistent, plus lookup-popup detection and a locking-status pass over a
 * controller's actions. Every enable and disable path goes through
 * SetEditActionNonPersistentActiveState. That method writes one fixed key into the action's Active
 * list, so enabling and disabling overwrite the same entry rather than adding separate ones. No
 * variant does anything in persistent views.
 */
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.Actions;
using DevExpress.ExpressApp.Editors;
using DevExpress.ExpressApp.SystemModule;
using VELTETOR.Enterprise.Xaf;
using VELTETOR.Enterprise.Xaf.Code;
using VELTETOR.Enterprise.Xaf.Logic;
using Microsoft.Extensions.Logging;
using System;
using System.Linq;

namespace VELTETOR.Enterprise
{
    /// <summary>
    /// Generic ViewController extensions
    /// </summary>
    public static class ViewControllerExtension
    {
        public static bool IsLookupPopupFrame(this ViewController viewController)
            => viewController.Frame != null && viewController.Frame.Template is ILookupPopupFrameTemplate;

        public static void SetEnabledByLockingStatus(this ViewController viewController)
        {
            if (viewController == null)
            {
                throw new ArgumentNullException("viewController", $"Argument 'viewController' of the '{nameof(ViewControllerExtension)}.{nameof(SetEnabledByLockingStatus)}' method can not be NULL.");
            }
            viewController.Actions.SetEnabledByLockingStatus();
        }

        public static void EnableEditActionInNonPersistentView(this ViewController viewController)
        {
            if (viewController != null
                && viewController.View != null
                && viewController.View.ObjectTypeInfo.IsPersistent == false)
            {
                // Frame is used here without a null check, so the controller must already be
                // attached to a frame.
                var processController = viewController.Frame.GetController<ListViewProcessCurrentObjectController>();
                if (processController != null && processController.ProcessCurrentObjectAction != null)
                    SetEditActionNonPersistentActiveState(processController.ProcessCurrentObjectAction, true, forceIfAlreadyExists: true);
            }
        }

        /// <summary>
        /// Does the same as the overload above, but the caller supplies the process controller, so
        /// no frame lookup is needed.
        /// </summary>
        public static void EnableEditActionInNonPersistentView(this ViewController viewController, ListViewProcessCurrentObjectController processController)
        {
            if (viewController != null
                && viewController.View != null
                && viewController.View.ObjectTypeInfo.IsPersistent == false
                && processController != null
                && processController.ProcessCurrentObjectAction != null)
            {
                SetEditActionNonPersistentActiveState(processController.ProcessCurrentObjectAction, true, forceIfAlreadyExists: true);
            }
        }

        /// <summary>
        /// This variant works from an ElrivioViewLogic's own View and makes the same checks as the
        /// ViewController overloads.
        /// </summary>
        public static void EnableEditActionInNonPersistentView(this ElrivioViewLogic viewLogic, ListViewProcessCurrentObjectController processController)
        {
            if (viewLogic != null
                && viewLogic.View != null
                && viewLogic.View.ObjectTypeInfo.IsPersistent == false
                && processController != null
                && processController.ProcessCurrentObjectAction != null)
            {
                SetEditActionNonPersistentActiveState(processController.ProcessCurrentObjectAction, true, forceIfAlreadyExists: true);
            }
        }

        /// <summary>
        /// Writes false under the shared key. When forceIfAlreadyEnabled is false, an existing
        /// entry is kept, for example true from an earlier enable; only a view with no entry yet is
        /// disabled.
        /// </summary>
        internal static void DisableEditActionInNonPersistentView(this ViewController viewController, ListViewProcessCurrentObjectController processController, bool forceIfAlreadyEnabled)
        {
            if (viewController != null
                && viewController.View != null
                && processController != null
                && processController.ProcessCurrentObjectAction != null
                && viewController.View.ObjectTypeInfo.IsPersistent == false)
            {
                SetEditActionNonPersistentActiveState(processController.ProcessCurrentObjectAction, false, forceIfAlreadyEnabled);
            }
        }

        /// <summary>
        /// Active is a keyed boolean list, and the action is active only while every entry is true.
        /// With force off, the key is written only when it is absent; with force on, it is always
        /// overwritten. For example, an enable with force followed by a disable without force
        /// leaves the entry true.
        /// </summary>
        private static void SetEditActionNonPersistentActiveState(SimpleAction processAction, bool active, bool forceIfAlreadyExists)
        {
            string key = "Disabled in non persistent view";
            if (forceIfAlreadyExists || processAction.Active.Contains(key) == false)
                processAction.Active[key] = active;
        }
    }
}
