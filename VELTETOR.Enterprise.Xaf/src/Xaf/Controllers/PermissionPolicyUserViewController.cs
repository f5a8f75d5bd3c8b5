/*
 * Adds user-management actions to views of PermissionPolicyUser and keeps their availability in
 * step with the selected user. The actions are: change my password, show a user's effective
 * permissions, create an API token, and import users from LDAP. Action availability is recomputed
 * in UpdateActionAvailability, which also adjusts the ResetPasswordController's action through a
 * lazily found controller reference. In master-detail list views, OnActivated subscribes to the
 * save actions of the ModificationsController so that Name is recalculated for pending users
 * before saving. OnDeactivated removes these subscriptions. The permissions report logs on as the
 * selected user through a separate security strategy and builds a tree of UserPermissionItem rows:
 * one per class, with object and member permission rows beneath it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.Security;
using DevExpress.ExpressApp.SystemModule;
using DevExpress.ExpressApp.Utils;
using DevExpress.Xpo;
using VELTETOR.Enterprise.BusinessModelling;
using VELTETOR.Enterprise.BusinessModelling.DomainComponents;
using VELTETOR.Enterprise.BusinessModelling.Security;
using VELTETOR.Enterprise.Xaf.Actions;
using VELTETOR.Enterprise.Xaf.Code.Security;
using VELTETOR.Enterprise.Xaf.Localization;
using VELTETOR.Enterprise.Xpo;

namespace VELTETOR.Enterprise.Xaf.Controllers;

public class PermissionPolicyUserViewController : ElrivioViewController
{
    /// <summary>
    /// Cached lazily by the ResetPasswordController property; while the lookup returns null it is
    /// retried on each access.
    /// </summary>
    private ResetPasswordController resetPasswordController;
    private ModificationsController modificationsController;
    /// <summary>
    /// Records that the ModificationsController lookup has run, so a null result is cached too and
    /// the frame is searched at most once.
    /// </summary>
    private bool modificationControllerSearched;

    internal static string ChangeMyPasswordAction_Reason_Disabled => LocalizationResource.ChangeMyPasswordAction_Reason_Disabled;

    internal static string ResetPasswordAction_Reason_Disabled => LocalizationResource.ResetPasswordAction_Reason_Disabled;

    internal ResetPasswordController ResetPasswordController
    {
        get
        {
            if (resetPasswordController == null)
            {
                resetPasswordController = Frame.GetController<ResetPasswordController>();
            }

            return resetPasswordController;
        }
    }

    public ModificationsController ModificationsController
    {
        get
        {
            if (!modificationControllerSearched)
            {
                modificationsController = Frame.GetController<ModificationsController>();
                modificationControllerSearched = true;
            }

            return modificationsController;
        }
    }

    public PermissionPolicyUserViewController()
    {
        // Restricts this controller to views whose object type is PermissionPolicyUser.
        TargetObjectType = typeof(PermissionPolicyUser);
    }

    public ElrivioSimpleAction ChangeMyPasswordAction { get; private set; }

    public ElrivioSimpleAction ShowPermissionsAction { get; private set; }

    public ElrivioPopupWindowAction ImportFromLdapAction { get; private set; }

    public ElrivioPopupWindowAction CreateApiTokenAction { get; private set; }

    protected override void CreateActionsCore(XafActionFactory factory)
    {
        base.CreateActionsCore(factory);

        // Available to everyone, root detail views only, and one selected object. The confirmation
        // text is computed once, when the action is created.
        ChangeMyPasswordAction = factory
            .CreateSimpleAction(nameof(ChangeMyPasswordAction), SecurityMode.Public)
            .SetTargetViewType(ViewType.DetailView)
            .SetNesting(Nesting.Root)
            .SetSingleSelectionDependency()
            .SetImageName("Action_Security_ChangePassword")
            .WithoutWaitForm()
            .SetConfirmationMessage(GetChangePasswordConfirmationDialog())
            .OnExecute(ChangeMyPasswordActionOnExecute)
            .Build();

        // No target view type is set, so this action can appear in both list and detail views of a
        // single selected user.
        ShowPermissionsAction = factory
            .CreateSimpleAction(nameof(ShowPermissionsAction), SecurityMode.SecuritySystem)
            .SetNesting(Nesting.Root)
            .SetSingleSelectionDependency()
            .WithoutWaitForm()
            .OnExecute(ShowPermissionsActionOnExecute)
            .Build();

        // After execution the object space is refreshed, so a token created by the dialog appears
        // in the view.
        CreateApiTokenAction = factory.CreatePopupWindowAction(nameof(CreateApiTokenAction), SecurityMode.SecuritySystem)
            .SetAcceptButtonCaption(LocalizationResource.CreateApiTokenAction_Caption)
            .SetTargetViewType(ViewType.DetailView)
            .SetNesting(Nesting.Root)
            .SetObjectSpaceRefreshAfterExecution()
            .OnCreatePopupWindow(context =>
            {
                // The user is resolved in the popup's object space, so the dialog and the user
                // share a session.
                var currentObject = this.GetCurrentObject<PermissionPolicyUser>(context.ObjectSpace);
                var createApiTokenDialog = new CreateApiTokenDialog(context.ObjectSpace.ElrivioSession);
                createApiTokenDialog.Init(currentObject);

                context.ObjectToShow = createApiTokenDialog;
            })
            .OnExecute(context =>
            {
                // Runs only if the accepted popup object is the dialog built in
                // OnCreatePopupWindow.
                if (context.GetPopupWindowCurrentObject() is CreateApiTokenDialog createApiTokenDialog)
                {
                    createApiTokenDialog.Execute();
                }
            })
            .Build();

        // Offered on root list views. The dialog is created in the popup object space and filled
        // with the stored authentication configuration before it is shown.
        ImportFromLdapAction = factory
            .CreatePopupWindowAction("ImportFromLdapAction", SecurityMode.SecuritySystem)
            .SetCaption("Import Users From Ldap")
            .SetAcceptButtonCaption(LocalizationResource.ImportFromLdapAction_CustomizePopupWindowParams_ImportCaption)
            .SetTargetViewType(ViewType.ListView)
            .SetNesting(Nesting.Root)
            .SetObjectSpaceRefreshAfterExecution()
            .OnCreatePopupWindow(context =>
            {
                var dialog = context.ObjectSpace.CreateObject<ImportFromLDAPDialog>();
                var autheticationConfiguration = SystemSetup.GetAuthenticationConfiguration(context.ObjectSpace.ElrivioUnitOfWork);
                dialog.LoadConfigurationProperties(autheticationConfiguration);

                context.ObjectToShow = dialog;
            })
            .OnExecute(context =>
            {
                var dialog = context.GetPopupWindowCurrentObject() as ImportFromLDAPDialog;
                // The as-cast with the null-conditional call does nothing if the popup shows some
                // other object.
                dialog?.SynchronizeLDAPUsersToPermissionPolicyUsers(null);
            })
            .Build();
    }

    protected override void OnActivated()
    {
        base.OnActivated();

        // Subscribes only in master-detail list views, where detail edits are saved through this
        // frame's ModificationsController. Short-circuiting stops the controller lookup when the
        // earlier checks fail.
        if (IsListView(out var listView) && listView.Model != null && listView.IsMasterDetailModeEnabled() && ModificationsController != null)
        {
            ModificationsController.SaveAction.Executing += SaveAction_Executing;
            ModificationsController.SaveAndCloseAction.Executing += SaveAction_Executing;
            ModificationsController.SaveAndNewAction.Executing += SaveAction_Executing;
        }
    }

    protected override void OnDeactivated()
    {
        // Uses the field, not the property, so deactivation never triggers a lookup. Removing a
        // handler that was never added leaves the event unchanged.
        if (modificationsController != null)
        {
            modificationsController.SaveAction.Executing -= SaveAction_Executing;
            modificationsController.SaveAndCloseAction.Executing -= SaveAction_Executing;
            modificationsController.SaveAndNewAction.Executing -= SaveAction_Executing;
        }

        base.OnDeactivated();
    }

    protected override void UpdateActionAvailability(ChangeActionAvailabilityInvoker changeInvoker)
    {
        var currentUser = this.GetCurrentObject<PermissionPolicyUser>();
        // False only for an existing LDAP user. With no current object, both password actions stay
        // enabled.
        var enabled = !(currentUser is not null && currentUser.IsLDAPUser);
        // The localized reason string is the key, so this entry can disable the action alongside
        // other reasons without overwriting them.
        ChangeMyPasswordAction.Enabled[ChangeMyPasswordAction_Reason_Disabled] = enabled;

        if (ResetPasswordController?.ResetPasswordAction != null)
        {
            ResetPasswordController.ResetPasswordAction.Enabled.SetItemValue(ResetPasswordAction_Reason_Disabled, enabled);
            // Hides password reset for system accounts. A null user gives null != SystemAccount,
            // which is true, so the action stays active.
            ResetPasswordController.ResetPasswordAction.Active["SystemAccount"] = currentUser?.AccountType != SecurityAccountType.SystemAccount;
        }

        UpdateChangeMyPassword(currentUser);
    }

    private void UpdateChangeMyPassword(PermissionPolicyUser user)
    {
        var currentUserId = ObjectSpace.GetCurrentUserId();
        // True only when a logged-on user id exists and equals the selected user's Id. A null user
        // makes the comparison false.
        var isCurrentUser = currentUserId.HasValue && user?.Id == currentUserId.Value;
        ChangeMyPasswordAction.Active["Only for current user"] = isCurrentUser;
        // The == true check turns a missing ISupportChangePasswordOption implementation (null)
        // into false, hiding the action.
        ChangeMyPasswordAction.Active["IsChangePasswordSupported"] = (Application.Security as ISupportChangePasswordOption)?.IsSupportChangePassword == true;

        // When the check yields no answer, the key is removed rather than left set, so an earlier
        // result cannot keep blocking the action.
        if (Win.Controllers.ElrivioChangePasswordController.TryGetCanEditPasswordPropertyCore(View.CurrentObject, null, View.ObjectSpace, out var result))
        {
            ChangeMyPasswordAction.Active.SetItemValue("ResetPasswordController.TryGetCanEditPasswordProperty", result);
        }
        else
        {
            ChangeMyPasswordAction.Active.RemoveItem("ResetPasswordController.TryGetCanEditPasswordProperty");
        }
    }

    private void SaveAction_Executing(object sender, System.ComponentModel.CancelEventArgs e)
    {
        // Covers every PermissionPolicyUser pending save in the session, not only the current
        // object. ToArray takes a snapshot before the recalculations run.
        foreach (var permissionUser in ObjectSpace.ElrivioSession.GetObjectsToSave().OfType<PermissionPolicyUser>().ToArray())
        {
            permissionUser.PersistentPropertyCalculator.RecalculateProperty(nameof(PermissionPolicyUser.Name));
        }
    }

    private void ShowPermissionsActionOnExecute(SimpleExecuteContext context)
    {
        // A separate object space holds the user for the temporary logon and later backs the
        // report's detail view.
        var objectSpace = Application.CreateElrivioObjectSpace();

        if (context.GetCurrentObject(objectSpace) is PermissionPolicyUser user)
        {
            // An isolated security strategy with fake authentication evaluates the selected user's
            // rights instead of the logged-on user's.
            using (var fakeAuthentication = new FakeAuthentication())
            using (var security = new SecurityStrategyComplex(typeof(PermissionPolicyUser), typeof(PermissionPolicyRole), fakeAuthentication, null))
            {
                fakeAuthentication.User = user;
                fakeAuthentication.UpdateIsActive();
                List<UserPermissionItem> permissions = null;

                try
                {
                    security.Logon(objectSpace);
                    permissions = GetPermissions(objectSpace, security);
                }
                finally
                {
                    // If UpdateIsActive changed the user's active flag, it is set back to false
                    // here. This runs even when logon or the permission scan throws.
                    if (fakeAuthentication.IsActiveChanged)
                    {
                        fakeAuthentication.User.IsActive = false;
                    }

                    // Logoff is in finally so the temporary logon always ends. Both the strategy
                    // and the authentication are then disposed by the using blocks.
                    security.Logoff();
                }

                // The report opens modally and is read only: cancel is hidden, accepting saves
                // nothing, and the view cannot be edited.
                context.Args.ShowViewParameters.TargetWindow = TargetWindow.NewModalWindow;
                var detailObject = objectSpace.CreateObject<UserPermissionDialog>();
                detailObject.Init(permissions, user.UserName);
                var dialogController = Application.CreateController<DialogController>();
                dialogController.CancelAction.Active["Hide"] = false;
                dialogController.SaveOnAccept = false;
                context.Args.ShowViewParameters.Controllers.Add(dialogController);
                context.Args.ShowViewParameters.CreatedView = Application.CreateDetailView(objectSpace, detailObject);
                context.Args.ShowViewParameters.CreatedView.AllowEdit["Not Editable"] = false;
            }
        }
    }

    /// <summary>
    /// Requires security.User to be a PermissionPolicyUser; it is dereferenced after an as-cast.
    /// Class rows are built first, and child rows are attached to them in
    /// GetMemberAndObjectPermissions.
    /// </summary>
    public List<UserPermissionItem> GetPermissions(IElrivioObjectSpace objectSpace, SecurityStrategyComplex security)
    {
        var resultPermissions = new List<UserPermissionItem>();
        UserPermissionItem curPermission = null;

        var user = security.User as PermissionPolicyUser;
        // Batch-loads the roles' type, object and member permissions, which the child-row pass
        // then walks.
        user.Session.PreFetch(user.Roles, "TypePermissions.ObjectPermissions", "TypePermissions.MemberPermissions");

        foreach (DevExpress.Xpo.Metadata.XPClassInfo typeInfo in objectSpace.ElrivioUnitOfWork.UnitOfWork.Dictionary.Classes)
        {
            if (typeInfo.IsAbstract) continue;

            // Includes persistent classes plus types the strategy secures in addition. Name is the
            // last dotted segment, for example a FullName of A.B.Customer gives Customer.
            if (typeInfo.IsPersistent || SecurityStrategy.AdditionalSecuredTypes.Contains(typeInfo.ClassType))
            {
                curPermission = new UserPermissionItem(user.Session)
                {
                    FullName = typeInfo.FullName,
                    Name = typeInfo.FullName.Split('.').Last(),
                    Read = UserPermissionItem.GetStatus(security.IsGranted(new PermissionRequest(objectSpace, typeInfo.ClassType, "Read"))),
                    Write = UserPermissionItem.GetStatus(security.IsGranted(new PermissionRequest(objectSpace, typeInfo.ClassType, "Write"))),
                    Delete = UserPermissionItem.GetStatus(security.IsGranted(new PermissionRequest(objectSpace, typeInfo.ClassType, "Delete"))),
                    Create = UserPermissionItem.GetStatus(security.IsGranted(new PermissionRequest(objectSpace, typeInfo.ClassType, "Create"))),
                    Navigate = UserPermissionItem.GetStatus(security.IsGranted(new PermissionRequest(objectSpace, typeInfo.ClassType, "Navigate"))),
                };
                resultPermissions.Add(curPermission);
            }
        }

        GetMemberAndObjectPermissions(objectSpace, security, resultPermissions);

        return resultPermissions;
    }

    private void GetMemberAndObjectPermissions(IObjectSpace objectSpace, SecurityStrategyComplex security, List<UserPermissionItem> resultPermissions)
    {
        UserPermissionItem curPermission = null;

        var user = security.User as PermissionPolicyUser;
        // Object permissions without Criteria are skipped. Member permissions are all taken,
        // whatever their criteria.
        var permissionObjects = user.Roles.SelectMany(x => x.TypePermissions).SelectMany(x => x.ObjectPermissions).Where(x => x.Criteria != null).ToArray();
        var memberObjects = user.Roles.SelectMany(x => x.TypePermissions).SelectMany(x => x.MemberPermissions).ToArray();

        UserPermissionItem parent = null;
        foreach (var objectPermission in permissionObjects)
        {
            // Finds the parent by full type name. A permission whose target type has no class row
            // is dropped.
            parent = resultPermissions.FirstOrDefault(x => x.FullName == objectPermission.TypePermissionObject.TargetType.GetFullName());
            if (parent != null)
            {
                // Object rows report Read, Write and Delete only. Read passes isRead so the
                // fallback policy can allow it.
                curPermission = new UserPermissionItem(user.Session)
                {
                    Name = "[Object]",
                    Criteria = objectPermission.Criteria,
                    Read = GetStatus(objectPermission.TypePermissionObject.Role.PermissionPolicy, objectPermission.ReadState, true),
                    Write = GetStatus(objectPermission.TypePermissionObject.Role.PermissionPolicy, objectPermission.WriteState),
                    Delete = GetStatus(objectPermission.TypePermissionObject.Role.PermissionPolicy, objectPermission.DeleteState),
                    Parent = parent
                };
                parent.Children.Add(curPermission);
            }
        }

        foreach (var memberPermission in memberObjects)
        {
            parent = resultPermissions.FirstOrDefault(x => x.FullName == memberPermission.TypePermissionObject.TargetType.GetFullName());
            if (parent != null)
            {
                // Member rows show the members text in Name and report only Read and Write.
                curPermission = new UserPermissionItem(user.Session)
                {
                    Name = "[Members]: " + memberPermission.Members,
                    Criteria = memberPermission.Criteria,
                    Read = GetStatus(memberPermission.TypePermissionObject.Role.PermissionPolicy, memberPermission.ReadState, true),
                    Write = GetStatus(memberPermission.TypePermissionObject.Role.PermissionPolicy, memberPermission.WriteState),
                    Parent = parent
                };
                parent.Children.Add(curPermission);
            }
        }
    }

    /// <summary>
    /// An explicit state wins: Allow maps to Allow, and any other value to Deny. With no state,
    /// AllowAllByDefault gives Allow and DenyAllByDefault gives Deny. Any other policy allows reads
    /// only, so a null state under it gives Allow for Read and Deny for Write.
    /// </summary>
    private UserPermissionItemStatus GetStatus(ElrivioPermissionPolicy permissionPolicy, ElrivioPermissionState? state, bool isRead = false)
    {
        var result = UserPermissionItemStatus.None;
        if (state.HasValue)
        {
            if (state.Value == ElrivioPermissionState.Allow)
            {
                result = UserPermissionItemStatus.Allow;
            }
            else
            {
                result = UserPermissionItemStatus.Deny;
            }
        }
        else if (permissionPolicy == ElrivioPermissionPolicy.AllowAllByDefault)
        {
            result = UserPermissionItemStatus.Allow;
        }
        else if (permissionPolicy == ElrivioPermissionPolicy.DenyAllByDefault)
        {
            result = UserPermissionItemStatus.Deny;
        }
        else
        {
            if (isRead)
            {
                result = UserPermissionItemStatus.Allow;
            }
            else
            {
                result = UserPermissionItemStatus.Deny;
            }
        }

        return result;
    }

    private string GetChangePasswordConfirmationDialog()
    {
        // Environment.NewLine fills the {0} placeholder of the localized text. Joining a
        // single-element array returns that element unchanged.
        var strings = new[] { String.Format(LocalizationResource.YouWillBeLoggedOutOfTheSystemToChangeYourPasswordAfterLoggingBackInYouWillBeRedirectedToChangeYourPassword00DoYouWishToContinue, Environment.NewLine) };
        var message = String.Join(Environment.NewLine, strings);

        return message;
    }

    /// <summary>
    /// Marks the user to change the password at first logon, commits, then logs off. The next logon
    /// then goes through the password change.
    /// </summary>
    private void ChangeMyPasswordActionOnExecute(SimpleExecuteContext context)
    {
        var permissionPolicyUser = this.GetCurrentObject<PermissionPolicyUser>();

        if (permissionPolicyUser is not null)
        {
            // A separate unit of work commits only this flag and leaves the view's pending edits
            // untouched.
            using (var unitOfWork = Application.ToElrivioXafApplication().UnitOfWorkFactory.CreateUnitOfWork())
            {
                unitOfWork.GetObject(permissionPolicyUser).ChangePasswordOnFirstLogon = true;
                unitOfWork.CommitChanges();
            }

            // Turned off before LogOff so the exit prompt this flag controls does not interrupt
            // the forced logoff.
            GeneralWindowController.IsPromptOnExitEnabled = false;
            Application.LogOff();
        }
    }
}
