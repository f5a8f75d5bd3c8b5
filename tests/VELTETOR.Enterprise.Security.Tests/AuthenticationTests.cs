/*
 * Tests the logon code of the security layer against the one in-memory data layer that TestSetup
 * builds for the whole process. The tests cover password logon and logout through a unit of work
 * factory, failed logons counting up to a lockout, and the setup's password policy. They also
 * cover API tokens stored by their hash, and the directory single sign-on path refusing a logon.
 * Each test adds its own user under a unique name. Setup changes are written through
 * TestSetup.Configure and are shared by later tests, so two of the tests put the changed values
 * back.
 */
using System.Reflection;
using System.Resources;
using System.Security.Principal;
using DevExpress.ExpressApp.Security;
using VELTETOR.Enterprise.BusinessModelling;
using VELTETOR.Enterprise.Persistent.Impl;
using VELTETOR.Enterprise.Persistent.Impl.Security;
using VELTETOR.Enterprise.Persistent.Impl.Security.CustomAuthentication;
using VELTETOR.Enterprise.Xpo;
using VELTETOR.Utils;
using VELTETOR.Utils.Security;
using Xunit;

namespace VELTETOR.Enterprise.Security.Tests;

public class AuthenticationTests
{
    /// <summary>
    /// Reads a message from the resources of the assembly that holds ElrivioAuthentication, so a
    /// test can compare an exception's text with the exact text the code raises; a missing key
    /// gives null, which then fails the caller's comparison.
    /// </summary>
    internal static string Resource(string key) =>
        new ResourceManager("VELTETOR.Enterprise.Persistent.Impl.Localization.LocalizationResource", typeof(ElrivioAuthentication).Assembly).GetString(key)!;

    /// <summary>Job: a user logs on with the password whose hash is stored, through the unit of work factory.</summary>
    [Fact]
    public void PasswordLogonSucceeds()
    {
        // AddUser stores only the hash of this password and returns the generated logon name.
        var name = TestSetup.AddUser("Secret.123");
        var factory = TestSetup.NewFactory();

        // A wrong password would throw AuthenticationException here, as the lockout test shows.
        factory.LoginUser(name, "Secret.123");

        Assert.Equal(name, factory.Security.UserName);
        // Logout is checked on the same factory that logged on, whose Security object holds the
        // state.
        factory.LogoutUser();
        Assert.False(factory.Security.IsAuthenticated);
    }

    /// <summary>Wrong passwords count up to the setup's maximum, then the user is locked even with the right one.</summary>
    [Fact]
    public void WrongPasswordsLockTheUser()
    {
        // With a maximum of 2, the second wrong password reaches the limit and sets the lock date;
        // the one-hour lock outlasts the test.
        TestSetup.Configure(s =>
        {
            s.Password_MaxAttemptCount = 2;
            s.SetPassword_LockDownDuration(TimeSpan.FromHours(1));
        });
        var name = TestSetup.AddUser("Secret.123");
        var factory = TestSetup.NewFactory();

        // The first failure's exception is kept so its message can later be told apart from the
        // lock message.
        var first = Assert.Throws<AuthenticationException>(() => factory.LoginUser(name, "wrong"));
        // FailedLogins reads through a new factory and unit of work, so it sees what the failed
        // logon committed.
        Assert.Equal(1, FailedLogins(name).Count);
        Assert.Null(FailedLogins(name).LockDate);
        Assert.Throws<AuthenticationException>(() => factory.LoginUser(name, "wrong"));
        Assert.Equal(2, FailedLogins(name).Count);
        // Count 2 equals Password_MaxAttemptCount, so the user is now locked.
        Assert.NotNull(FailedLogins(name).LockDate);

        // While the lock date is set, even the right password is refused, with a different
        // message.
        var locked = Assert.Throws<AuthenticationException>(() => factory.LoginUser(name, "Secret.123"));
        Assert.NotEqual(first.Message, locked.Message);
        Assert.False(factory.Security.IsAuthenticated);
        // Only the attempt count is put back; the one-hour lockdown duration stays in the shared
        // setup.
        TestSetup.Configure(s => s.Password_MaxAttemptCount = SystemSetup.Password_MaxAttemptCountDefaultValue);
    }

    private static (int Count, DateTime? LockDate) FailedLogins(string name)
    {
        using var uow = TestSetup.NewFactory().CreateUnitOfWork();
        // Querying the base type also finds the TestUser rows that AddUser creates.
        var user = uow.Query<PermissionPolicyUser>().Single(u => u.UserName == name);
        return (user.FailedLoginCount, user.FailedLoginLockDate);
    }

    /// <summary>The password policy of the setup applies to users; a reused password is refused on change.</summary>
    [Fact]
    public void PasswordValidatorAppliesThePolicy()
    {
        // Minimum length 8 and at least one digit.
        TestSetup.Configure(s =>
        {
            s.Password_UserMinLength = 8;
            s.Password_UserMinDigitCount = 1;
        });
        try
        {
            using var uow = TestSetup.NewFactory().CreateUnitOfWork();
            var user = new TestUser(uow.Session) { UserName = TestSetup.Unique("p") };

            // "short" has 5 characters, under the minimum of 8.
            Assert.NotEmpty(ElrivioPasswordValidator.Validate(user, "short"));
            // "nodigitshere" is long enough but has no digit.
            Assert.NotEmpty(ElrivioPasswordValidator.Validate(user, "nodigitshere"));
            // "digits123" has 9 characters and 3 digits, so it passes both rules.
            Assert.Empty(ElrivioPasswordValidator.Validate(user, "digits123"));
            // SetPassword applies the same policy by throwing instead of returning messages.
            Assert.Throws<PasswordPolicyViolationException>(() => user.SetPassword("short"));

            user.SetPassword("digits123");
            // Once it is the current password, validating it again as a change reports it as
            // reused.
            Assert.NotEmpty(ElrivioPasswordValidator.Validate(user, "digits123", changingPassword: true));
        }
        finally
        {
            // Runs even when an assertion fails, so the shared setup's policy is switched off
            // again.
            TestSetup.Configure(s =>
            {
                s.Password_UserMinLength = 0;
                s.Password_UserMinDigitCount = 0;
            });
        }
    }

    /// <summary>An API token is stored only as its hash, and the hash of the token given back finds it.</summary>
    [Fact]
    public void ApiTokenIsStoredAndFoundByHash()
    {
        var name = TestSetup.AddUser("Secret.123");
        string token;
        using (var uow = TestSetup.NewFactory().CreateUnitOfWork())
        {
            var user = uow.Query<PermissionPolicyUser>().Single(u => u.UserName == name);
            (_, token) = ApiToken.GenerateApiToken(uow, SystemSetup.GetAuthenticationConfiguration(uow), user.Id, "client");
            // Committed so that the new factory below can read the token row.
            uow.CommitChanges();
        }

        using var reading = TestSetup.NewFactory().CreateUnitOfWork();
        // The token given back is hashed with the same function, and that hash must match the
        // stored HashedValue.
        var hash = FileUtils.GetBase64EncodedHash(token);
        var stored = reading.Query<ApiToken>().Single(t => t.HashedValue == hash);
        Assert.Equal(name, stored.ApiTokenOwner.UserName);
        // "tests" is the Authentication_JwtIssuer that TestDataBuilder writes into the
        // configuration.
        Assert.Equal("tests", stored.Issuer);
        // No row holds the plain token as its stored value.
        Assert.DoesNotContain(reading.Query<ApiToken>(), t => t.HashedValue == token);
        // Null in the place where GenerateApiToken took the owner's id is refused.
        Assert.Throws<ArgumentNullException>(() => ApiToken.CreateApiToken(reading, SystemSetup.GetAuthenticationConfiguration(reading), null, "x", token));
    }

    /// <summary>
    /// SSO: a directory user logging on without a password goes to the Windows identity; off Windows that call
    /// fails, the code logs it, tries the directory bind and refuses the logon with its own message.
    /// </summary>
    [Fact]
    public void SsoOffWindowsRefusesWithTheCodesError()
    {
        // Port 1 on the local machine, where the directory bind is expected to fail.
        TestSetup.Configure(s =>
        {
            s.Authentication_LDAPHost = "127.0.0.1";
            s.Authentication_LDAPPort = 1;
            s.Authentication_LDAPDomainName = "EXAMPLE";
        });
        var name = TestSetup.AddUser("Secret.123");
        bool identityAsked = false;
        // The flag is set before GetCurrent is called, so it is true even when that call throws,
        // as it does off Windows.
        var resolver = new SsoIdentityResolver
        {
            GetIdentity = () => { identityAsked = true; return WindowsIdentity.GetCurrent(); },
            GetDomainNameForDirectoryContext = domain => domain,
        };
        var factory = TestSetup.NewFactory();
        using var objectSpace = factory.CreateObjectSpace();
        // The user is taken through the object space's own session, so objectSpace.CommitChanges
        // saves the directory fields below.
        var user = ((IElrivioObjectSpace)objectSpace).ElrivioSession.Query<PermissionPolicyUser>().Single(u => u.UserName == name);
        user.IsLDAPUser = true;
        user.UserPrincipalName = name + "@example.test";
        user.LDAPUid = "cn=" + name + ",dc=example,dc=test";
        objectSpace.CommitChanges();

        var authentication = new PreloadedUserAuthentication(resolver, user);
        // Only the name is set and no password, which sends the logon down the directory path.
        authentication.ElrivioLogonParameters.UserName = name;
        var error = Assert.Throws<AuthenticationException>(() => authentication.Authenticate(objectSpace));

        Assert.True(identityAsked);
        // The refusal carries the code's own localized message, not the platform's exception text.
        Assert.Equal(Resource("AuthenticationCombined_AuthenticateLDAP_FailedToAuthenticate"), error.Message);
    }

    /// <summary>A host's authentication that already knows the user (as 026's XAF logon does), with the given SSO resolver.</summary>
    private sealed class PreloadedUserAuthentication(SsoIdentityResolver resolver, PermissionPolicyUser user) : ElrivioAuthentication(resolver)
    {
        /// <summary>
        /// Returns the stored user and false, so the authentication check is not skipped.
        /// </summary>
        protected override (PermissionPolicyUser preLoadedUser, bool skipAuthenticationCheck) GetPreLoadedLogonInfo() => (user, false);
    }
}
