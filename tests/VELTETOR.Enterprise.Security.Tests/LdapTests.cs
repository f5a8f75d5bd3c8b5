using System.Net.Sockets;
using DevExpress.ExpressApp.Security;
using VELTETOR.Enterprise.BusinessModelling;
using VELTETOR.Enterprise.Persistent.Impl.AccountManagement.LDAP;
using Xunit;

namespace VELTETOR.Enterprise.Security.Tests;

/// <summary>A test that needs the directory of ldap/start-slapd.sh; skipped with the reason when it is not reachable.</summary>
public sealed class LdapFactAttribute : FactAttribute
{
    public LdapFactAttribute()
    {
#if NETFRAMEWORK
        Skip = "LDAP runs on net10.0 only: Mono's System.DirectoryServices.Protocols does not speak LDAP";
#else
        try
        {
            using var client = new TcpClient();
            client.Connect(LdapTests.Host, LdapTests.Port);
        }
        catch (SocketException)
        {
            Skip = $"No LDAP server on {LdapTests.Host}:{LdapTests.Port} (tests/VELTETOR.Enterprise.Security.Tests/ldap/start-slapd.sh starts one)";
        }
#endif
    }
}

public class LdapTests
{
    public const string Host = "127.0.0.1";

    public static ushort Port => ushort.Parse(Environment.GetEnvironmentVariable("LDAP_TEST_PORT") ?? "3389");

    /// <summary>The setup's directory: the server of start-slapd.sh, its service account and base.</summary>
    private static void UseDirectory(bool enabled) => TestSetup.Configure(s =>
    {
        s.Authentication_IsLDAPAuthenticationEnabled = enabled;
        s.Authentication_CreateUserAutomaticallyOnLDAPLogon = true;
        s.Authentication_LDAPHost = Host;
        s.Authentication_LDAPPort = Port;
        s.Authentication_LDAPLoginUser = "cn=admin,dc=example,dc=test";
        s.Authentication_LDAPLoginPassword = "admin-secret";
        s.Authentication_LDAPBaseDN = "dc=example,dc=test";
        s.Authentication_LDAPDomainName = "EXAMPLE";
        s.Authentication_LDAPAuthenticationType = LDAPAuthenticationType.Basic;
        s.Authentication_JwtAutomaticKeyDeletionCriteria = "false";
    });

    /// <summary>A directory user logs on with the directory password: the user is found, created in the database and bound.</summary>
    [LdapFact]
    public void LdapLogonCreatesAndBindsTheDirectoryUser()
    {
        UseDirectory(true);
        try
        {
            var factory = TestSetup.NewFactory();
            Assert.Throws<AuthenticationException>(() => factory.LoginUser("jdoe", "wrong"));

            factory.LoginUser("jdoe", "Jdoe.pass1");
            Assert.Equal("jdoe", factory.Security.UserName);
            factory.LogoutUser();

            using var uow = TestSetup.NewFactory().CreateUnitOfWork();
            var user = uow.Query<PermissionPolicyUser>().Single(u => u.UserName == "jdoe");
            Assert.True(user.IsLDAPUser);
            Assert.Equal("cn=John Doe,ou=Users,dc=example,dc=test", user.LDAPUid);
            Assert.Equal("jdoe@example.test", user.UserPrincipalName);
        }
        finally
        {
            UseDirectory(false);
        }
    }

    /// <summary>The browser lists the directory's enabled users for the import, with the attributes it maps.</summary>
    [LdapFact]
    public void BrowserFindsTheDirectoryUsers()
    {
        using var uow = TestSetup.NewFactory().CreateUnitOfWork();
        UseDirectory(false);
        using var browser = new LDAPBrowser(SystemSetup.GetAuthenticationConfiguration(uow));

        var users = browser.FindUsers(uow, "dc=example,dc=test").OrderBy(u => u.UserName).ToList();

        Assert.Equal(new[] { "asmith", "jdoe" }, users.Select(u => u.UserName));
        Assert.Equal("asmith@example.test", users[0].Email);
        Assert.Equal("Anna Smith", users[0].DisplayName);
        Assert.Null(browser.FindUser(uow, "dc=example,dc=test", "OTHER", "jdoe"));
    }
}
