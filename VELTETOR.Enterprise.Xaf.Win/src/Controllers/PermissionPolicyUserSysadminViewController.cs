/*
 * Offers system administrators a list-view action that impersonates the selected user. On
 * activation in a list view, the controller stores the logon parameters and evaluates whether the
 * action is enabled. It re-evaluates this on every selection change until deactivation. Running
 * the action asks the logon parameters to impersonate the selected user on behalf of the current
 * one, logs the request, and logs the application off.
 */
using DevExpress.ExpressApp;
using VELTETOR.Enterprise.BusinessModelling.DomainComponents;
using VELTETOR.Enterprise.BusinessModelling.Security;
using VELTETOR.Enterprise.Xaf.Actions;
using VELTETOR.Enterprise.Xaf.Controllers;
using VELTETOR.Enterprise.Xaf.Win.Localization;
using VELTETOR.Utils;
using Microsoft.Extensions.Logging;
using System;
using System.Linq;

namespace VELTETOR.Enterprise.Xaf.Win.Controllers;

public class PermissionPolicyUserSysadminViewController : ElrivioWinViewController
{
    /// <summary>
    /// These are the original ids of users that can never be impersonated. UpdateActionStatus
    /// compares the selected user's IdOriginal against this array.
    /// </summary>
    private static readonly String[] ImpersonateUserAction_Disabled_On_Users =
        [BusinessModelling.PermissionPolicyUser.GenerateSystemIdOriginal(), BusinessModelling.PermissionPolicyUser.GenerateSysAdminIdOriginal()];

    /// <summary>
    /// These localized messages also serve as keys in the action's Enabled list, so each blocking
    /// condition is stored and shown separately. The action is enabled only when every keyed value
    /// is true.
    /// </summary>
    internal static String DisableMessage_ImpersonateUserAction_UserNotActive => LocalizationResource.DisableMessage_ImpersonateUserAction_UserNotActive;
    internal static String DisableMessage_ImpersonateUserAction_ImpersonatingSelf => LocalizationResource.DisableMessage_ImpersonateUserAction_ImpersonatingSelf;
    internal static String DisableMessage_ImpersonateUserAction_ImpersonationWhileImpersonating => LocalizationResource.DisableMessage_ImpersonateUserAction_ImpersonationWhileImpersonating;
    internal static String DisableMessage_ImpersonateUserAction_DisabledOnUsers => LocalizationResource.DisableMessage_ImpersonateUserAction_DisabledOnUsers;

    public override Boolean OnlyForSysAdmin => true;

    public ElrivioSimpleAction ImpersonateUserAction { get; private set; }

    /// <summary>
    /// Gets the logon parameters when the application was started.
    /// </summary>
    /// <value>The logon parameters.</value>
    private ElrivioLogonParameters LogonParameters { get; set; }

    public PermissionPolicyUserSysadminViewController()
        : base()
    {
        // Restricts the controller to views of this user type.
        TargetObjectType = typeof(BusinessModelling.PermissionPolicyUser);
    }

    /// <summary>
    /// Creates actions for this controller.
    /// </summary>
    protected override void CreateActionsCore(XafActionFactory factory)
    {
        base.CreateActionsCore(factory);
        // Nesting.Root and SetSingleSelectionDependency limit the action to exactly one selected
        // row in a top-level list view. UpdateActionStatus adds its own checks on top of that.
        ImpersonateUserAction = factory.CreateSimpleAction(nameof(ImpersonateUserAction), SecurityMode.SysAdmin)
            .SetTargetViewType(ViewType.ListView)
            .SetNesting(Nesting.Root)
            .SetSingleSelectionDependency()
            .OnExecute(ImpersonateUserActionOnExecute)
            .Build();
    }

    /// <summary>
    /// Activates this controller.
    /// </summary>
    protected override void OnActivated()
    {
        base.OnActivated();
        //Pokud se nejedná ve view o ListView, vynechám následující logiku:
        if (IsListView(out DevExpress.ExpressApp.ListView _))
        {
            // Stored once per activation. It is null when the logon parameters are of another
            // type, and UpdateActionStatus then treats impersonation as not in progress.
            LogonParameters = SecuritySystem.LogonParameters as ElrivioLogonParameters;

            // Runs before the subscription so the selection present at activation is evaluated
            // too.
            UpdateActionStatus();

            // Paired with the unsubscription in OnDeactivated. Without it, each reactivation would
            // attach the handler once more.
            View.SelectionChanged += View_SelectionChanged;
        }
    }

    /// <summary>
    /// Deactivates this controller.
    /// </summary>
    protected override void OnDeactivated()
    {
        //Pokud se nejedná ve view o ListView, vynechám následující logiku:
        if (IsListView(out DevExpress.ExpressApp.ListView _))
        {
            View.SelectionChanged -= View_SelectionChanged;
        }

        base.OnDeactivated();
    }

    /// <summary>
    /// Updates an action status on View_SelectionChanged event.
    /// </summary>
    private void View_SelectionChanged(Object sender, EventArgs e)
    {
        UpdateActionStatus();
    }

    /// <summary>
    /// Updates an action status.
    /// </summary>
    private void UpdateActionStatus()
    {
        //V případě selectedIds je potřeba splnit více podmínek (ImpersonateUserAction)...
        BusinessModelling.PermissionPolicyUser[] selectedObjects = GetSelectedObjects<BusinessModelling.PermissionPolicyUser>().ToArray();

        Boolean singleObjectIsSelected = selectedObjects.Length == 1;
        // Null when nothing is selected.
        BusinessModelling.PermissionPolicyUser selectedObject = selectedObjects.FirstOrDefault();

        //Nelze impersonovat aktuálního uživatele:
        Boolean impersonatingSelf = singleObjectIsSelected && ((ICurrentUserProvider)ObjectSpace).GetCurrentUserId() == selectedObject.Id;

        //Nelze se impersonovat, pokud je již některý uživatel impersonován:
        Boolean impersonatingUser = LogonParameters?.Impersonation != null;

        //Nelze impersonovat uživatele, pokud je ve vyjímce:
        Boolean impersonateUserIsNotDisabled = singleObjectIsSelected ? ImpersonateUserAction_Disabled_On_Users.Contains(selectedObject.IdOriginal) == false : false;
        // With no selection, every check passes except the exception-list check, which is false
        // unless exactly one user is selected. For example, with two users selected,
        // impersonatingSelf is false but impersonateUserIsNotDisabled is also false, so the action
        // stays disabled.
        Boolean userIsActive = selectedObject?.IsActive ?? true;

        // Each call overwrites the value under its own key, so repeated updates on selection
        // changes don't add entries.
        ImpersonateUserAction.Enabled.SetItemValue(DisableMessage_ImpersonateUserAction_UserNotActive, userIsActive);
        ImpersonateUserAction.Enabled.SetItemValue(DisableMessage_ImpersonateUserAction_ImpersonatingSelf, !impersonatingSelf);
        ImpersonateUserAction.Enabled.SetItemValue(DisableMessage_ImpersonateUserAction_ImpersonationWhileImpersonating, !impersonatingUser);
        ImpersonateUserAction.Enabled.SetItemValue(DisableMessage_ImpersonateUserAction_DisabledOnUsers, impersonateUserIsNotDisabled);
    }

    private void ImpersonateUserActionOnExecute(SimpleExecuteContext context)
    {
        // All three patterns must match: the current object is a user, the application's logon
        // parameters are ElrivioLogonParameters, and the security user implements
        // IElrivioSecurityUser. Otherwise the action does nothing.
        if (context.GetCurrentObject(ObjectSpace) is BusinessModelling.PermissionPolicyUser impersonatedUser
            && Application.Security.LogonParameters is ElrivioLogonParameters elrivioLogonParameters
            && ((ICurrentUserProvider)ObjectSpace).GetCurrentUserFromSecurity() is IElrivioSecurityUser currentUser)

        {
            // Both the impersonated user and the acting user are passed as the results of
            // ToInMemoryUser rather than as objects of this object space.
            elrivioLogonParameters.RequestImpersonate(((IElrivioSecurityUser)impersonatedUser).ToInMemoryUser(), currentUser.ToInMemoryUser());

            Logger.LogInformation(Logging.ElrivioLogSections.SECURITY, $"User {SecuritySystem.CurrentUserName} starts impersonation on user {impersonatedUser.Name}");

            // The exit prompt flag is switched off right before LogOff ends the session.
            GeneralWindowController.IsPromptOnExitEnabled = false;

            Application.LogOff();
        }
    }
}
