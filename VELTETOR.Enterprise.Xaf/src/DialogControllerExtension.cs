/*
 * Makes dialogs discard unsaved changes automatically by switching the frame's
 * ModificationsController to AutoRollback. Attach subscribes to the dialog controller's
 * FrameAssigned and Deactivated events; on FrameAssigned a static handler is hooked to the frame's
 * ModificationsController.ViewControlsCreated and sets the mode each time view controls are
 * created, and on Deactivated that handler is removed again. Detach only removes the two
 * dialog-controller subscriptions. Static handlers are used so that the same delegates can be
 * unsubscribed later.
 */
using System;

using DevExpress.ExpressApp;
using DevExpress.ExpressApp.SystemModule;
using DevExpress.ExpressApp.Xpo;

namespace VELTETOR.Enterprise
{
    #region DialogControllerExtension

    public static class DialogControllerExtension
    {
        #region AttachAutoRollbackMode

        /// <summary>
        /// A null controller is ignored; attaching twice subscribes the handlers twice, because C#
        /// events accept duplicate handlers.
        /// </summary>
        public static void AttachAutoRollbackMode(this DevExpress.ExpressApp.SystemModule.DialogController dialogController)
        {
            if (dialogController != null)
            {
                dialogController.FrameAssigned += dialogController_FrameAssigned;
                dialogController.Deactivated += dialogController_Deactivated;
            }
        }
        #endregion

        #region DetachAutoRollbackMode

        public static void DetachAutoRollbackMode(this DevExpress.ExpressApp.SystemModule.DialogController dialogController)
        {
            if (dialogController != null)
            {
                dialogController.FrameAssigned -= dialogController_FrameAssigned;
                dialogController.Deactivated -= dialogController_Deactivated;
            }
        }

        #endregion

        #region dialogController_FrameAssigned

        private static void dialogController_FrameAssigned(object sender, EventArgs e)
        {
            // Precondition: the assigned frame contains a ModificationsController.
            ModificationsController modifyController = ((DevExpress.ExpressApp.Controller)sender).Frame.GetController<ModificationsController>();
            modifyController.ViewControlsCreated += DialogControllerExtension_ViewControlsCreated;
        }

        #endregion

        #region DialogControllerExtension_ViewControlsCreated

        /// <summary>
        /// The mode is set on every ViewControlsCreated, so it applies to each view shown in the
        /// frame, not only the first.
        /// </summary>
        private static void DialogControllerExtension_ViewControlsCreated(object sender, EventArgs e)
        {
            ((ModificationsController)sender).ModificationsHandlingMode = DevExpress.ExpressApp.SystemModule.ModificationsHandlingMode.AutoRollback;
        }

        #endregion

        #region dialogController_Deactivated

        private static void dialogController_Deactivated(object sender, EventArgs e)
        {
            // Unsubscribing is skipped when there is no frame or no ModificationsController to
            // unhook from.
            if ((sender != null) && (((Controller)sender).Frame != null))
            {
                ModificationsController obj = ((Controller)sender).Frame.GetController<ModificationsController>();
                if (obj != null)
                {
                    obj.ViewControlsCreated -= DialogControllerExtension_ViewControlsCreated;
                }
            }
        }

        #endregion
    }

    #endregion
}
