/*
 * Covers a role's type permissions, the password change at logon and the directory import. The
 * matrix test hosts a role's PermissionMatrix in a nested list view so the matrix controller acts
 * on one row, and compares the row with the stored type permission after each action. The password
 * test drives the security module's popup as the logon would: first rejected, then accepted and
 * applied. The import test runs only when a directory server answers on the configured port, and
 * walks the import dialog from its first page to the user list before accepting.
 */
using System.Net.Sockets;
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.Actions;
using DevExpress.ExpressApp.Security;
using DevExpress.ExpressApp.SystemModule;
using VELTETOR.Enterprise.BusinessModelling;
using VELTETOR.Enterprise.BusinessModelling.DomainComponents;
using VELTETOR.BOMES.Persistent;
using VELTETOR.Enterprise.Persistent.Impl;
using VELTETOR.Enterprise.Xaf.Controllers;
using Xunit;
using static VELTETOR.Enterprise.Xaf.Tests.XafModuleTests;

namespace VELTETOR.Enterprise.Xaf.Tests;

/// <summary>The type permission matrix of a role, the password change at logon and the import of directory users.</summary>
public class UsersAndPermissionsTests
{
    [Fact]
    public void MatrixActionsAllowDenyAndClearTheTypePermissionOfTheRole()
    {
        var factory = CreateDatabase();
        using var application = CreateApplication(factory);
        var objectSpace = application.CreateObjectSpace(typeof(PermissionPolicyRole));
        // ToArray runs the query first, so the IsSystemObject filter is evaluated in memory on the
        // loaded roles.
        var role = objectSpace.GetObjectsQuery<PermissionPolicyRole>().ToArray().First(r => !r.IsSystemObject);
        var member = objectSpace.TypesInfo.FindTypeInfo(role.GetType()).FindMember(nameof(PermissionPolicyRole.PermissionMatrix));
        var view = application.CreateListView((string)null!, application.CreatePropertyCollectionSource(objectSpace, role.GetType(), role, member, null, CollectionSourceMode.Normal), false);
        var controller = application.CreateController<TypePermissionMatrixItemViewController>();
        using var frame = new NestedFrame(application, null!, [controller]);
        frame.SetView(view);
        // The Person row is made current because the actions act on the view's current object.
        var row = role.PermissionMatrix.First(i => i.TargetType == typeof(Person));
        view.CurrentObject = row;

        // Stored throws unless exactly one type permission for Person exists, so each call also
        // rules out a duplicate.
        PermissionPolicyTypePermissionsObject Stored() => role.TypePermissions.Single(p => p.TargetType.SystemType == typeof(Person));
        var allow = (SingleChoiceAction)controller.Actions["AllowPermissionsAction"];
        // ReadOnlyAccess sets read to Allow and leaves write null, and the row's navigate state
        // mirrors the stored one.
        allow.DoExecute(allow.Items.First(i => i.Id == "ReadOnlyAccess"));
        Assert.Equal((ElrivioPermissionState?)ElrivioPermissionState.Allow, Stored().ReadState);
        Assert.Equal(Stored().NavigateState, row.NavigateState);
        Assert.Null(Stored().WriteState);

        var deny = (SingleChoiceAction)controller.Actions["DenyPermissionsAction"];
        // Modification denies write while the earlier read Allow stays.
        deny.DoExecute(deny.Items.First(i => i.Id == "Modification"));
        Assert.Equal((ElrivioPermissionState?)ElrivioPermissionState.Deny, Stored().WriteState);
        Assert.Equal((ElrivioPermissionState?)ElrivioPermissionState.Allow, Stored().ReadState);

        ((SimpleAction)controller.Actions["ClearPermissionsAction"]).DoExecute();
        // Clearing removes the Person permission altogether, and the row's read state goes back to
        // null.
        Assert.DoesNotContain(role.TypePermissions, p => p.TargetType?.SystemType == typeof(Person));
        Assert.Null(row.ReadState);
    }

    [Fact]
    public void PasswordChangeAtLogonRefusesMismatchedPasswordsAndStoresTheNewOne()
    {
        var factory = CreateDatabase();
        using var application = CreateApplication(factory);
        var action = application.Modules.FindModule<SecurityModule>().ChangePasswordOnLogonAction;

        var popup = action.ShowPopupWindow();
        var parameters = Assert.IsType<ElrivioChangePasswordParameters>(popup.View.CurrentObject);
        // The DialogController's ViewClosed event flags whether accepting closed the dialog.
        var dialog = popup.GetController<DialogController>();
        parameters.NewPassword = "Secret-Pass-42";
        parameters.ConfirmPassword = "Other-Pass-42";
        bool accepted = false;
        dialog.ViewClosed += (_, _) => accepted = true;
        // Mismatched passwords keep the dialog open and set a validation message.
        dialog.AcceptAction.DoExecute();
        Assert.False(accepted);
        Assert.False(string.IsNullOrEmpty(parameters.ValidationMessage));

        parameters.ConfirmPassword = "Secret-Pass-42";
        dialog.AcceptAction.DoExecute();
        Assert.True(accepted);
        // DoExecute with the popup applies the password the dialog accepted.
        action.DoExecute(popup);

        using var check = factory.CreateUnitOfWork();
        var user = check.Session.GetObjectByKey<PermissionPolicyUser>(check.GetCurrentUserId()!.Value);
        Assert.True(user.ComparePassword("Secret-Pass-42"));
        // The first-logon flag is cleared along with the password change.
        Assert.False(user.ChangePasswordOnFirstLogon);
    }

    /// <summary>
    /// The port comes from LDAP_TEST_PORT, with a default of 3389; a value that is not a number, or
    /// is above 65535, makes ushort.Parse throw.
    /// </summary>
    private static ushort LdapPort => ushort.Parse(Environment.GetEnvironmentVariable("LDAP_TEST_PORT") ?? "3389");

    /// <summary>Needs the directory of tests/VELTETOR.Enterprise.Security.Tests/ldap/start-slapd.sh; skipped when unreachable and on Mono (no LDAP there).</summary>
    private sealed class LdapFactAttribute : FactAttribute
    {
        /// <summary>
        /// The checks run when the attribute is constructed, so an unreachable server skips the
        /// test instead of failing it.
        /// </summary>
        public LdapFactAttribute()
        {
            // Mono is recognised by its runtime type and skipped first, so no connection is
            // attempted there.
            if (Type.GetType("Mono.Runtime") != null)
            {
                Skip = "LDAP does not work on Mono";
                return;
            }

            try
            {
                // A plain TCP connect is the only probe: any server accepting on that port counts
                // as reachable.
                using var client = new TcpClient();
                client.Connect("127.0.0.1", LdapPort);
            }
            catch (SocketException)
            {
                Skip = $"No LDAP server on 127.0.0.1:{LdapPort}";
            }
        }
    }

    [LdapFact]
    public void ImportFromLdapShowsTheDirectoryUsersAndCreatesThem()
    {
        var factory = CreateDatabase();
        using (var uow = factory.CreateUnitOfWork())
        {
            // The system setup points authentication at the local directory, with the base DN and
            // bind account of the test directory.
            var setup = uow.Query<SystemSetup>().Single();
            (setup.Authentication_LDAPHost, setup.Authentication_LDAPPort, setup.Authentication_LDAPBaseDN) = ("127.0.0.1", LdapPort, "dc=example,dc=test");
            (setup.Authentication_LDAPLoginUser, setup.Authentication_LDAPLoginPassword) = ("cn=admin,dc=example,dc=test", "admin-secret");
            (setup.Authentication_LDAPDomainName, setup.Authentication_LDAPAuthenticationType) = ("EXAMPLE", LDAPAuthenticationType.Basic);
            _ = new Role(uow.Session) { Code = "GUEST", Name = "Guests", IdOriginal = "GUEST" };
            uow.CommitChanges();
        }

        using var application = CreateApplication(factory);
        var objectSpace = application.CreateObjectSpace(typeof(PermissionPolicyUser));
        var controller = application.CreateController<PermissionPolicyUserViewController>();
        using var frame = new Frame(application, [controller]);
        frame.SetView(application.CreateListView(objectSpace, typeof(PermissionPolicyUser), true));

        var popup = controller.ImportFromLdapAction.ShowPopupWindow();
        var dialog = Assert.IsType<ImportFromLDAPDialog>(popup.View.CurrentObject);
        var pages = application.CreateController<ImportFromLDAPViewController>();
        // The page controller is registered and the view set again so that the controller attaches
        // to the popup's view.
        popup.RegisterController(pages);
        popup.SetView(popup.View);
        // Next leaves the first page and loads the directory users; the names are sorted before
        // being compared.
        pages.NexInSynchronizeLDAPUsersDialogAction.DoExecute();
        Assert.False(dialog.IsFirstPage);
        Assert.Equal(["asmith", "jdoe"], dialog.LDAPUsers.Select(u => u.UserName).OrderBy(n => n));
        // Accepting with the popup creates the listed users, which are read back by IsLDAPUser.
        controller.ImportFromLdapAction.DoExecute(popup);

        using var check = factory.CreateUnitOfWork();
        Assert.Equal(["asmith", "jdoe"], check.Query<PermissionPolicyUser>().Where(u => u.IsLDAPUser).Select(u => u.UserName).OrderBy(n => n).ToArray());
    }
}
