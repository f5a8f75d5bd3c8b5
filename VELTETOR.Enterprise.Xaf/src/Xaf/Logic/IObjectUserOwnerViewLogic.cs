/*
 * Limits Delete, Safe Delete and Restore to the owner of the selected IObjectUserOwner records.
 * The two controllers are fetched once on activation. Every availability update recomputes one
 * flag and writes it into each action's Enabled list under the localized owner message.
 */
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.SystemModule;
using DevExpress.Persistent.Base;
using VELTETOR.Enterprise.BusinessModelling;
using VELTETOR.Enterprise.Xaf.Controllers;
using VELTETOR.Enterprise.Xaf.Localization;
using System.Linq;

namespace VELTETOR.Enterprise.Xaf.Logic
{
    public class IObjectUserOwnerViewLogic : ElrivioViewLogic
    {
        public static string ONLY_OWNER_MESSAGE => LocalizationResource.ThisRecordCanBeModifiedOnlyByTheObjectOwner;
        private DeleteObjectsViewController? _deleteObjectsViewController;
        private SafeDeletingViewController? _safeDeletingViewController;
        public IObjectUserOwnerViewLogic()
        {
            TargetObjectType = typeof(IObjectUserOwner);
        }

        protected override void OnActivated()
        {
            base.OnActivated();
            _deleteObjectsViewController = Frame.GetController<DeleteObjectsViewController>();
            _safeDeletingViewController = Frame.GetController<SafeDeletingViewController>();
        }


        protected override void UpdateActionAvailability(ChangeActionAvailabilityInvoker changeInvoker)
        {
            base.UpdateActionAvailability(changeInvoker);
            IObjectUserOwner[] selectedAll = GetSelectedObjects<IObjectUserOwner>().ToArray();
            // The actions are enabled when nothing is selected, when the current user has an
            // administrator or system account, or when every selected record's owner id equals the
            // current user id. A single record owned by another user disables the actions for the
            // whole selection.
            bool isActive = selectedAll.Length == 0 || ObjectSpace.HasCurrentUserAdministratorAccount() || ObjectSpace.HasCurrentUserSystemAccount() || selectedAll.All(x => x.ObjectOwner?.Id == ObjectSpace.GetCurrentUserId());
            if (_deleteObjectsViewController != null)
            {
                _deleteObjectsViewController.DeleteAction.Enabled[ONLY_OWNER_MESSAGE] = isActive;
            }
            if (_safeDeletingViewController != null)
            {
                _safeDeletingViewController.SafeDeleteAction.Enabled[ONLY_OWNER_MESSAGE] = isActive;
                _safeDeletingViewController.RestoreSafelyDeletedObjectAction.Enabled[ONLY_OWNER_MESSAGE] = isActive;
            }
        }
    }
}
