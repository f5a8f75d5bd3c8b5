/*
 * User account data: user name and principal name, LDAP identity, failed-login count with
 * last-failure and lock dates, password creation date and first-logon change flag, active state,
 * and per-user interface preferences such as language, regional format and tab placement.
 */
namespace VELTETOR.Enterprise.BusinessModelling;

public interface IElrivioUser : ISystemObject
{
    bool ChangePasswordOnFirstLogon { get; set; }

    int FailedLoginCount { get; set; }
    DateTime? FailedLoginLastDate { get; set; }
    DateTime? FailedLoginLockDate { get; set; }

    bool IsActive { get; set; }
    bool IsLDAPUser { get; set; }
    bool IsNotificationAboutMyChangesEnabled { get; set; }

    [Size(1000)]
    string LDAPUid { get; set; }

    string Name { get; }

    Guid? NotificationRecipientGuid { get; }

    /// <summary>
    /// Hidden from property browsing, as is AccountType below; both are read-only here.
    /// </summary>
    [Browsable(false)]
    Guid Oid { get; }

    DateTime? PasswordDateCreated { get; set; }

    bool ResetLayoutOnStartup { get; set; }

    string UserName { get; set; }

    string UserPrincipalName { get; set; }

    [Browsable(false)]
    SecurityAccountType AccountType { get; }

    ElrivioLanguage Language { get; set; }

    ElrivioPosition NewTabPosition { get; set; }

    ElrivioRegionalFormat RegionalFormat { get; set; }

    ElrivioLayoutLocation TabHeaderLocation { get; set; }

    ElrivioOrientation TabHeaderOrientation { get; set; }
}
