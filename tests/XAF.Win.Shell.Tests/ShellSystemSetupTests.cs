using System.Windows.Forms;
using DevExpress.ExpressApp.SystemModule;
using VELTETOR.Enterprise.BusinessModelling;
using VELTETOR.Enterprise.Xaf.Win.Controllers;
using Xunit;

namespace XAF.Win.Tests;

public sealed partial class WinApplicationTests
{
    // the user's answer to every modal dialog the action opens: its caption and text are noted, then it is closed
    private static System.Windows.Forms.Timer CloseEveryDialog(List<string> seen)
    {
        var closer = new System.Windows.Forms.Timer { Interval = 300 };
        closer.Tick += (sender, e) =>
        {
            foreach (var form in Application.OpenForms.Cast<Form>().Where(f => f.Modal).ToList())
            {
                seen.Add(form.Text + ": " + MessageOf(form));
                form.Close();
            }
        };
        closer.Start();
        return closer;
    }

    [Fact]
    public void SystemSetup_ldap_test_names_what_the_configuration_lacks_and_that_the_directory_cannot_be_reached()
    {
        RecreateDatabase();
        var missing = new List<string>();
        var unreachable = new List<string>();
        RunAsAdmin(app =>
        {
            var frame = ShowDetailView<SystemSetup>(app);
            var setup = (SystemSetup)frame.View.CurrentObject;
            var test = frame.GetController<SystemSetupViewController>().VerifyLDAPAuthenticationConfigurationAction;

            // nothing of the directory is entered: the test names the host, the credentials; the user declines the autofix
            setup.Authentication_LDAPHost = null;
            using (CloseEveryDialog(missing))
                test.DoExecute();

            // the directory of start-slapd.sh on 127.0.0.1 with its service account, saved
            setup.Authentication_LDAPHost = "127.0.0.1";
            setup.Authentication_LDAPPort = 3389;
            setup.Authentication_LDAPLoginUser = "cn=admin,dc=example,dc=test";
            setup.Authentication_LDAPLoginPassword = "admin-secret";
            setup.Authentication_LDAPAuthenticationType = LDAPAuthenticationType.Basic;
            frame.GetController<ModificationsController>().SaveAction.DoExecute();
            using (CloseEveryDialog(unreachable))
                test.DoExecute();
        });

        Assert.Equal(2, missing.Count);
        Assert.Contains("ldap host is not set", missing[0]);
        Assert.Contains("credentials are not set", missing[0]);
        Assert.Contains("ask for autofix configuration", missing[0]);
        Assert.Contains("ldap host is not set", missing[1]);
        // Mono's System.DirectoryServices.Protocols has no LDAP client (LdapConnection throws NotImplementedException)
        Assert.Contains("error cannot connect", unreachable[0]);
        Assert.DoesNotContain("ldap host is not set", unreachable[0]);
        Assert.Equal("127.0.0.1:3389", Execute(database, "select \"Authentication_LDAPHost\" || ':' || \"Authentication_LDAPPort\" from \"SystemSetup\""));
    }
}
