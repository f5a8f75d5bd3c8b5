/*
 * Turns off the standard Delete and Safe Delete actions while any selected object reports that it
 * cannot be deleted. Both controllers are looked up from the frame on first use and kept. The
 * reason text is built once from the view's class caption and used as the key in each action's
 * Enabled list. Each call to UpdateActionAvailability sets that same key again from the current
 * selection, so the action comes back on once no selected object is marked.
 */
using DevExpress.ExpressApp.SystemModule;
using System.Linq;

using VELTETOR.Enterprise.BusinessModelling.ObjectLocking;
using VELTETOR.Enterprise.Xaf.Controllers;
using VELTETOR.Enterprise.Xaf.Localization;

namespace VELTETOR.Enterprise.Xaf.Logic
{
    /// <summary>
    /// This class used for managing set Delete controller state during visible view when object can not be deleted
    /// </summary>
    public class ObjectDeleteDisabledViewLogic : ElrivioViewLogic
    {
        /// <summary>
        /// Filled on first use of the property below; while GetController still returns null, each
        /// later access tries the lookup again.
        /// </summary>
        private DeleteObjectsViewController deleteObjectsViewController;
        private DeleteObjectsViewController DeleteObjectsViewController
        {
            get
            {
                if (deleteObjectsViewController == null)
                {
                    deleteObjectsViewController = Frame.GetController<DeleteObjectsViewController>();
                }

                return deleteObjectsViewController;
            }
        }

        private SafeDeletingViewController safeDeletingViewController;
        private SafeDeletingViewController SafeDeletingViewController
        {
            get
            {
                if (safeDeletingViewController == null)
                {
                    safeDeletingViewController = Frame.GetController<SafeDeletingViewController>();
                }

                return safeDeletingViewController;
            }
        }
        
        private string deleteDisabledMessage;
        /// <summary>
        /// Serves as both the user-facing reason and the key in the actions' Enabled lists, so it
        /// must stay the same for the lifetime of this instance; otherwise an old disabling entry
        /// would be left behind under a different key.
        /// </summary>
        private string DeleteDisabledMessage
        {
            get
            {
                if (deleteDisabledMessage == null)
                {
                    string captionWithId = null;
                    // Without type info the caption cannot be resolved, so the generic message is
                    // used.
                    if (ViewHolder.TypeInfo != null)
                    {
                        captionWithId = DevExpress.ExpressApp.Utils.CaptionHelper.GetClassCaption(ViewHolder.TypeInfo.Type.FullName);
                    }

                    // A blank caption would give an odd formatted sentence, so the plain message
                    // is used instead. For example, a resolved caption fills the placeholder,
                    // while an empty one falls back to the simple text.
                    if (string.IsNullOrWhiteSpace(captionWithId))
                    {
                        deleteDisabledMessage = LocalizationResource.VELTETOR_ELRIVIO_DX_Xaf_Modules_General_Controllers_GeneralViewController_SetDeleteControllerByObjectLockedOrDeleteDisabled_DeleteDisabledObject_simple;
                    }
                    else
                    {
                        deleteDisabledMessage = string.Format(LocalizationResource.VELTETOR_ELRIVIO_DX_Xaf_Modules_General_Controllers_GeneralViewController_SetDeleteControllerByObjectLockedOrDeleteDisabled_DeleteDisabledObject, captionWithId);
                    }
                }

                return deleteDisabledMessage;
            }
        }

        /// <summary>
        /// Constructor
        /// </summary>
        public ObjectDeleteDisabledViewLogic()
        {
            // Limits this logic to views whose objects implement the delete-disabled interface.
            TargetObjectType = typeof(IBaseObjectDeleteDisabled);
        }

        /// <summary>
        /// Update and set availability of DeleteObjectsViewController controllers, that are not available for deleting
        /// based on information about disabled deleting of Elrivio objects
        /// </summary>
        protected override void UpdateActionAvailability(ChangeActionAvailabilityInvoker changeInvoker)
        {
            // One marked object in a multi-selection is enough to block deletion of the whole
            // selection; an empty selection yields false and leaves the actions enabled under this
            // key.
            var isDeleteDisabled = GetSelectedObjects<IBaseObjectDeleteDisabled>().Any(x => x.IsDeleteDisabled);
            if (DeleteObjectsViewController != null && DeleteObjectsViewController.DeleteAction != null)
            {
                // Enabled is combined over all of its keys, so setting true here only clears this
                // logic's own restriction; other reasons may still keep the action disabled.
                DeleteObjectsViewController.DeleteAction.Enabled[DeleteDisabledMessage] = !isDeleteDisabled;
            }

            if (SafeDeletingViewController != null && SafeDeletingViewController.SafeDeleteAction != null)
            {
                SafeDeletingViewController.SafeDeleteAction.Enabled[DeleteDisabledMessage] = !isDeleteDisabled;
            }
        }
    }
}
