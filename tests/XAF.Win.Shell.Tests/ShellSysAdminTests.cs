using System.Windows.Forms;
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.Win;
using DevExpress.ExpressApp.Win.Templates;
using VELTETOR.Enterprise.Xaf.Win.Templates.Forms;
using DevExpress.ExpressApp.Win.SystemModule;
using DevExpress.LookAndFeel;
using VELTETOR.Enterprise.Xaf.Win.Controllers;
using Xunit;
using ElrivioLogonParameters = VELTETOR.Enterprise.BusinessModelling.DomainComponents.ElrivioLogonParameters;
using PermissionPolicyUser = VELTETOR.Enterprise.BusinessModelling.PermissionPolicyUser;

namespace XAF.Win.Tests;

public sealed partial class WinApplicationTests
{
    [Fact]
    public void Skin_actions_of_the_appearance_group_store_the_chosen_skin_in_the_model_and_apply_it()
    {
        RecreateDatabase();
        var skins = new List<string>();
        string? chosen = null, stored = null, configured = null;
        RunAs("sysadmin", app =>
        {
            var choose = app.MainWindow.GetController<ElrivioChooseSkinController>().ChooseSkinAction;
            skins.AddRange(choose.Items.Select(i => (string)i.Data));
            choose.DoExecute(choose.Items.Single(i => (string)i.Data == "WXI"));
            chosen = UserLookAndFeel.Default.ActiveSkinName;
            stored = ((IModelOptionsSkin)app.Model.Options).Skin;

            var configure = app.MainWindow.GetController<ElrivioConfigureSkinController>().ConfigureSkinAction;
            configure.DoExecute(configure.Items.Single(i => (string)i.Data == "Basic"));
            configured = UserLookAndFeel.Default.ActiveSkinName;
        });

        Assert.Equal(new[] { "Basic", "WXI" }, skins);
        Assert.Equal("WXI", chosen);
        Assert.Equal("WXI", stored);
        Assert.Equal("Basic", configured);
    }

    [Fact]
    public void Sysadmin_impersonates_a_user_from_the_user_list_and_the_application_logs_on_again_as_that_user()
    {
        RecreateDatabase();
        // the seeded users are not active; the sysadmin has activated admin
        Execute(database, "update \"PermissionPolicyUser\" set \"IsActive\" = true where \"UserName\" = 'admin'");
        string? before = null, after = null, disabledOnSelf = null;
        object? impersonation = null;
        RunAs("sysadmin", app =>
        {
            before = SecuritySystem.CurrentUserName;
            var view = app.CreateListView(typeof(PermissionPolicyUser), true);
            app.ShowViewStrategy.ShowView(new ShowViewParameters(view) { TargetWindow = TargetWindow.NewWindow }, new ShowViewSource(app.MainWindow, null));
            var users = app.ShowViewStrategy.Windows.Last();
            var action = users.GetController<PermissionPolicyUserSysadminViewController>().ImpersonateUserAction;
            var rows = ControlsOf((Control)users.View!.Control!).OfType<System.Windows.Forms.ListView>().Single();
            var list = ((DevExpress.ExpressApp.ListView)users.View).CollectionSource.List.Cast<PermissionPolicyUser>().ToList();

            // the sysadmin's own row: the action is refused with its reasons
            rows.Items[list.FindIndex(u => u.UserName == "sysadmin")].Selected = true;
            disabledOnSelf = string.Join("|", action.Enabled.GetKeys().Where(k => !action.Enabled[k]));
            rows.Items[list.FindIndex(u => u.UserName == "sysadmin")].Selected = false;

            rows.Items[list.FindIndex(u => u.UserName == "admin")].Selected = true;
            action.DoExecute();
        }, app =>
        {
            after = SecuritySystem.CurrentUserName;
            impersonation = ((ElrivioLogonParameters)app.Security.LogonParameters).Impersonation;
        });

        Assert.Equal("sysadmin", before);
        Assert.Equal("Disable message impersonate user action user not active|Disable message impersonate user action impersonating self|Disable message impersonate user action disabled on users", disabledOnSelf);
        Assert.Equal("admin", after);
        Assert.NotNull(impersonation);
    }
}
