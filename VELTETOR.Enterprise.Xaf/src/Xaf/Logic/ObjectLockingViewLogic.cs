/*
 * Turns off Delete and Safe Delete while any selected object is locked. The two delete controllers
 * are found on the frame on first use and cached. Each call to UpdateActionAvailability writes one
 * Enabled entry, keyed by the localized lock message, on both actions, and it is cleared again
 * once nothing selected is locked.
 */
using System.Linq;

using DevExpress.ExpressApp.SystemModule;

using VELTETOR.Enterprise.BusinessModelling.ObjectLocking;
using VELTETOR.Enterprise.Xaf.Controllers;
using VELTETOR.Enterprise.Xaf.Localization;

namespace VELTETOR.Enterprise.Xaf.Logic
{
    /// <summary>
    /// This class used for managing set Delete controller state during visible view when object can be locked
    /// </summary>
    public class ObjectLockingViewLogic : ElrivioViewLogic
    {
        /// <summary>
        /// Re-read from the localization resource on every access; it is also the Enabled key, so a
        /// different culture at a later call would give a separate key.
        /// </summary>
        public static string OBJET_LOCKED_MESSAGE =>
            LocalizationResource.VELTETOR_ELRIVIO_DX_Xaf_Modules_General_Controllers_GeneralViewController_SetDeleteControllerByObjectLockedOrDeleteDisabled_ObjectIsLocked;

        /// <summary>
        /// Resolved from the frame on first access; stays null and is looked up again if the frame
        /// has no such controller.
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

        /// <summary>
        /// Constructor
        /// </summary>
        public ObjectLockingViewLogic()
        {
            // Only views over lockable objects get this logic.
            TargetObjectType = typeof(IBaseObjectLocking);
        }

        /// <summary>
        /// Update and set availability of DeleteObjectsViewController controllers, that are not available for deleting
        /// based on information about Elrivio object locking
        /// </summary>
        protected override void UpdateActionAvailability(ChangeActionAvailabilityInvoker changeInvoker)
        {
            // True if at least one selected object is locked; no selection means false.
            var isLocked = GetSelectedObjects<IBaseObjectLocking>().Any(x => x.IsLocked);

            if (DeleteObjectsViewController != null && DeleteObjectsViewController.DeleteAction != null)
            {
                // Only this logic's entry is changed; other Enabled entries still apply.
                DeleteObjectsViewController.DeleteAction.Enabled[OBJET_LOCKED_MESSAGE] = !isLocked;
            }

            if (SafeDeletingViewController != null && SafeDeletingViewController.SafeDeleteAction != null)
            {
                SafeDeletingViewController.SafeDeleteAction.Enabled[OBJET_LOCKED_MESSAGE] = !isLocked;
            }
        }
    }
}
