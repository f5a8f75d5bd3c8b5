/*
 * Provides Enable and Disable actions for IEnableDisable objects that set IsEnabled on every
 * selected object. UpdateActionAvailability enables each action only when the user may write the
 * selection and at least one selected object is in the opposite state. Executing writes the values
 * in a nested object space, commits it together with its parent, commits the view's object space,
 * then refreshes the view.
 */
using DevExpress.ExpressApp;
using VELTETOR.Enterprise.BusinessModelling;
using VELTETOR.Enterprise.BusinessModelling.Security;
using VELTETOR.Enterprise.Persistent.Impl;
using VELTETOR.Enterprise.Xaf.Actions;
using VELTETOR.Enterprise.Xaf.Localization;
using VELTETOR.Enterprise.Xpo;

namespace VELTETOR.Enterprise.Xaf.Controllers
{
    public class EnableDisableViewController : ElrivioViewController
    {
        public ElrivioSimpleAction EnableAction { get; private set; }
        public ElrivioSimpleAction DisableAction { get; private set; }

        public EnableDisableViewController()
        {
            TargetObjectType = typeof(IEnableDisable);
        }

        protected override void UpdateActionAvailability(ChangeActionAvailabilityInvoker changeInvoker)
        {
            base.UpdateActionAvailability(changeInvoker);

            // This is null when the view's type has no IsEnabled member; permission is then
            // checked on the whole object instead of that member.
            var isEnabledMemberInfo = TypeInfo?.FindMember(nameof(IEnableDisable.IsEnabled), false);

            var hasWritePermission = false;

            var enableDisableObjects = GetSelectedObjects<IEnableDisable>().ToArray();

            // The cast throws if the object space does not implement ICurrentUserProvider; the ?.
            // only covers a null object space. Accounts ranked above User skip the per-object
            // checks.
            var currentUser = ((ICurrentUserProvider)ObjectSpace)?.GetCurrentUserFromSecurity();
            if (currentUser != null && currentUser.AccountType > SecurityAccountType.User)
            {
                hasWritePermission = true;
            }
            else
            {
                // All() returns true for an empty selection, but both actions stay disabled in
                // that case because canEnable and canDisable are then false.
                hasWritePermission = enableDisableObjects.All(x =>
                            isEnabledMemberInfo == null
                                            ? PermissionHelper.HasWritePermission(ObjectSpace, x)
                                            : PermissionHelper.HasWritePermission(ObjectSpace, x, isEnabledMemberInfo.Name));
            }
            

            // A mixed selection, for example one enabled and one disabled record, enables both
            // actions.
            var canEnable = enableDisableObjects.Any(x => !x.IsEnabled);
            var canDisable = enableDisableObjects.Any(x => x.IsEnabled);

            // Permission and state use separate keys, so either one alone can disable an action.
            EnableAction.Enabled[ActionManager.INSUFFICIENT_PERMISSIONS] = hasWritePermission;
            DisableAction.Enabled[ActionManager.INSUFFICIENT_PERMISSIONS] = hasWritePermission;

            EnableAction.Enabled[LocalizationResource.RecordIsAlreadyEnabled] = canEnable;
            DisableAction.Enabled[LocalizationResource.RecordIsAlreadyDisabled] = canDisable;
        }

        protected override void CreateActionsCore(XafActionFactory factory)
        {
            base.CreateActionsCore(factory);

            EnableAction = factory.CreateSimpleAction(nameof(EnableAction), SecurityMode.Public).SetMultipleSelectionDependency()
               .SetTooltip("Set Is Enabled property to true.").SetConfirmationMessage($"Do you really want set IsEnabled property valeu to true on all selected objects?")
               .OnExecute(EnableActionOnExecute).Build();

            DisableAction = factory.CreateSimpleAction(nameof(DisableAction), SecurityMode.Public).SetMultipleSelectionDependency()
               .SetTooltip("Set Is Enabled property to false.").SetConfirmationMessage($"Do you really want set IsEnabled property valeu to false on all selected objects?")
               .OnExecute(DisableActionOnExecute).Build();
        }
        private void EnableActionOnExecute(SimpleExecuteContext context)
        {
            SetEnableDisable(true);
        }

        private void DisableActionOnExecute(SimpleExecuteContext context)
        {
            SetEnableDisable(false);
        }

        private void SetEnableDisable(bool isEnabled)
        {
            // Changes are made on the nested space's copies of the selection. Committing that
            // space pushes them into the view's object space, which is then committed to persist
            // them, and the refresh shows the new values.
            using (var objectSpace = ObjectSpace.CreateNestedObjectSpace())
            {
                foreach (var item in GetSelectedObjects<IEnableDisable>(objectSpace))
                {
                    item.IsEnabled = isEnabled;
                }
                objectSpace.CommitChangesIncludingOneParentObjectSpace(commitModifiedParentOjbectSpace: true);
            }
            View.ObjectSpace.CommitChanges();
            View.Refresh();
        }
    }
}
