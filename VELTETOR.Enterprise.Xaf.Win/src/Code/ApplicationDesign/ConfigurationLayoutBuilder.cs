/*
 * Builds the detail-view layout for the system configuration object as a tree of layout groups,
 * and defines two argument types for customizing how properties are designed. GetDetailViewLayout
 * creates a root tab group and passes it to FillDetailViewLayoutInfo, which calls the eight Add*
 * methods in a fixed order; each adds one tab to that shared root. Each tab first gets a "General"
 * group from CreateGeneralGroup, then any further groups, and binds SystemSetup properties by
 * nameof. Every Add* method, CreateGeneralGroup and the CustomizeDetailGroup hook are protected
 * virtual, so a subclass can replace or extend single tabs without rebuilding the tree.
 */
using System;
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.Layout;
using DevExpress.ExpressApp.Model;
using DevExpress.Persistent.Base;
using VELTETOR.Enterprise.DMS;
using VELTETOR.Enterprise.Xaf.Win.Code.Layout;
using VELTETOR.Enterprise.Xpo;
using XAFConfiguration = VELTETOR.Enterprise.BusinessModelling.SystemSetup;

namespace VELTETOR.Enterprise.Xaf.Win.Code.ApplicationDesign;

/// <summary>
/// Serves as an IDetailViewLayouterSource; GetDetailViewLayout is the only public entry point, and
/// the class holds no instance state, so all layout data flows through the group objects passed
/// between methods.
/// </summary>
public class ConfigurationLayoutBuilder : IDetailViewLayouterSource
{
    /// <summary>
    /// Culture codes used as keys for AddLocalization; each caption set in this class gets exactly
    /// one EN_LANG and one CZ_LANG entry.
    /// </summary>
    protected const string EN_LANG = "en";
    protected const string CZ_LANG = "cs";
    protected const string SK_LANG = "sk";
    
    /// <summary>
    ///     Returns the described design of View
    /// </summary>
    /// <returns></returns>
    public BaseLayoutGroupInfo GetDetailViewLayout()
    {
        // Creates Master TabbedGroup and sets default values.
        LayoutTabGroupInfo mainGroup = LayoutTabGroupInfo.Create("Main");
        // Configures the root group itself: horizontal flow, captions on the left but hidden, and
        // a relative size of 100 so the root takes the whole available size.
        mainGroup.Direction = FlowDirection.Horizontal;
        mainGroup.CaptionLocation = Locations.Left;
        mainGroup.ShowCaption = false;
        mainGroup.RelativeSize = 100d;
        
        //Configures the tabs and items
        FillDetailViewLayoutInfo(mainGroup);
        
        //Optional setting of useful options
        CustomizeDetailGroup(mainGroup);
        // The root is returned only after CustomizeDetailGroup has run, so an override of that
        // hook sees every tab already filled and can adjust it in place.
        return mainGroup;
    }

    /// <summary>
    ///     Enables customization of the mainGroup item of layout
    /// </summary>
    /// <param name="mainGroup"></param>
    protected virtual void CustomizeDetailGroup(LayoutTabGroupInfo mainGroup)
    {
       
    }

    /// <summary>
    /// The call order fixes the order in which the tabs are created on the shared root; the
    /// returned tab groups are discarded here, since they exist for overrides that call the base
    /// method and then add their own members.
    /// </summary>
    private void FillDetailViewLayoutInfo(LayoutTabGroupInfo mainGroup)
    {
        AddGeneralConfigurationTab(mainGroup);
        AddDMSConfigurationTab(mainGroup);
        AddMailConfigurationTabGroup(mainGroup);
        AddDeliveryConfigurationTab(mainGroup);
        AddAuthenticationConfigurationTab(mainGroup);
        AddApiAuthenticationConfigurationTab(mainGroup);
        AddPasswordConfigurationTab(mainGroup);
        AddMaintenanceConfigurationTab(mainGroup);
    }

    protected virtual BaseLayoutGroupInfo AddAuthenticationConfigurationTab(LayoutTabGroupInfo mainGroup)
    {
        // The string passed to FindOrCreateGroup is the group name, separate from the localized
        // captions set next, so renaming it does not change what the user reads.
        var authenticationTab = mainGroup.FindOrCreateGroup("Authentication");
        authenticationTab.Caption.AddLocalization(EN_LANG, "Authentication Configuration");
        authenticationTab.Caption.AddLocalization(CZ_LANG, "Konfigurace autentizace");
        authenticationTab.ImageName = "BO_User";
        // Tabs use three end-space settings: null here and on the API authentication tab, 75 on
        // the DMS, mail, delivery, general and password tabs, and 25 on the maintenance tab.
        authenticationTab.RelativeSizeOfTheEmptySpaceOnTheEnd = null;
        
        // The general group holds the on/off switches for LDAP logon, LDAP user synchronization,
        // automatic user creation and SSO; the LDAP details follow in a separate group.
        var generalGroup = CreateGeneralGroup(authenticationTab);
        // Binding by nameof makes the member name a compile-time string, so renaming a SystemSetup
        // property without updating this call fails to compile instead of leaving a dangling
        // layout item.
        generalGroup.FindOrCreatePropertyMember(
            nameof(XAFConfiguration.Authentication_IsLDAPAuthenticationEnabled)
        );
        generalGroup.FindOrCreatePropertyMember(
            nameof(XAFConfiguration.Authentication_IsLDAPUsersSynchronizationEnabled)
        );
        generalGroup.FindOrCreatePropertyMember(
            nameof(XAFConfiguration.Authentication_CreateUserAutomaticallyOnLDAPLogon)
        );
        generalGroup.FindOrCreatePropertyMember(
            nameof(XAFConfiguration.Authentication_UseSSOLogonInXAF)
        );
        
        // The LDAP section nests three levels deep: the authentication tab holds this group, which
        // in turn holds the connection group and the query group.
        var ldapTab = authenticationTab.FindOrCreateGroup("AuthenticationConfiguration");
        ldapTab.Caption.AddLocalization(EN_LANG, "LDAP Authentication Configuration");
        ldapTab.Caption.AddLocalization(CZ_LANG, "Konfigurace LDAP autentizace");
        
        // Connection settings (domain, host, port, login account, password and authentication
        // type) sit apart from the base DN and filter used for querying.
        var ldapConnectionGroup = ldapTab.FindOrCreateGroup("LDAPConnectionConfiguration");
        ldapConnectionGroup.Caption.AddLocalization(EN_LANG, "LDAP Connection");
        ldapConnectionGroup.Caption.AddLocalization(CZ_LANG, "Připojení k LDAP");
        
        ldapConnectionGroup.FindOrCreatePropertyMember(
            nameof(XAFConfiguration.Authentication_LDAPDomainName)
        );
        ldapConnectionGroup.FindOrCreatePropertyMember(
            nameof(XAFConfiguration.Authentication_LDAPHost)
        );
        ldapConnectionGroup.FindOrCreatePropertyMember(
            nameof(XAFConfiguration.Authentication_LDAPPort)
        );
        ldapConnectionGroup.FindOrCreatePropertyMember(
            nameof(XAFConfiguration.Authentication_LDAPLoginUser)
        );
        ldapConnectionGroup.FindOrCreatePropertyMember(
            nameof(XAFConfiguration.Authentication_LDAPLoginPassword)
        );
        ldapConnectionGroup.FindOrCreatePropertyMember(
            nameof(XAFConfiguration.Authentication_LDAPAuthenticationType)
        );

        var ldapQueryGroup = ldapTab.FindOrCreateGroup("LDAPQueryConfiguration");
        ldapQueryGroup.Caption.AddLocalization(EN_LANG, "LDAP Query");
        ldapQueryGroup.Caption.AddLocalization(CZ_LANG, "LDAP dotaz");
        
        ldapQueryGroup.FindOrCreatePropertyMember(
            nameof(XAFConfiguration.Authentication_LDAPBaseDN)
        );
        ldapQueryGroup.FindOrCreatePropertyMember(
            nameof(XAFConfiguration.Authentication_LDAPFilter)
        );

        return authenticationTab;
    }
    
    protected virtual BaseLayoutGroupInfo AddDMSConfigurationTab(LayoutTabGroupInfo mainGroup)
    {
        // The DMS tab has only a general group, containing the document-type selection switch and
        // the retention duration for deleted data.
        var dmsTab = mainGroup.FindOrCreateGroup("DMS");
        dmsTab.Caption.AddLocalization(EN_LANG, "DMS Configuration");
        dmsTab.Caption.AddLocalization(CZ_LANG, "Konfigurace DMS");
        dmsTab.ImageName = "BO_Document";
        dmsTab.RelativeSizeOfTheEmptySpaceOnTheEnd = 75;

        var generalGroup = CreateGeneralGroup(dmsTab);
        generalGroup.FindOrCreatePropertyMember(
            nameof(XAFConfiguration.Dms_ShowDocumentTypeSelection)
        );
        generalGroup.FindOrCreatePropertyMember(
            nameof(XAFConfiguration.Dms_DeletedDataRetentionDuration)
        );
        return dmsTab;
    }

    protected virtual BaseLayoutGroupInfo AddApiAuthenticationConfigurationTab(LayoutTabGroupInfo mainGroup)
     {
         // The group name "ApiAuthentication" is the key for this tab; the JWT issuer, key and key
         // deletion settings all sit in its general group.
         var jwtTab = mainGroup.FindOrCreateGroup("ApiAuthentication");
         jwtTab.Caption.AddLocalization(EN_LANG,"API Authentication Configuration");
         jwtTab.Caption.AddLocalization(CZ_LANG,"Konfigurace API autentizace");
         // The same image is used by the authentication, API authentication and password policy
         // tabs.
         jwtTab.ImageName = "BO_User";
         jwtTab.RelativeSizeOfTheEmptySpaceOnTheEnd = null;

        var generalGroup = CreateGeneralGroup(jwtTab);
        generalGroup.FindOrCreatePropertyMember(
            nameof(XAFConfiguration.Authentication_JwtIssuer)
        );
        generalGroup.FindOrCreatePropertyMember(
            nameof(XAFConfiguration.Authentication_JwtKey)
        );
        generalGroup.FindOrCreatePropertyMember(
            nameof(XAFConfiguration.Authentication_JwtAutomaticKeyDeletionCriteria)
        );
        generalGroup.FindOrCreatePropertyMember(
            nameof(XAFConfiguration.Authentication_JwtDeleteKeysOnUserPasswordChange)
        );

        return jwtTab;
     }

    protected virtual BaseLayoutGroupInfo AddMailConfigurationTabGroup(LayoutTabGroupInfo mainGroup)
    {
        // Attachment and mailing limits go in the general group, while the connection and
        // credential settings go in the SMTP group below it.
        var mailTab = mainGroup.FindOrCreateGroup("Mail");
        mailTab.Caption.AddLocalization(EN_LANG,"Mail Configuration");
        mailTab.Caption.AddLocalization(CZ_LANG,"Konfigurace mailového klienta");
        mailTab.ImageName = "BO_EmailMessage";
        mailTab.RelativeSizeOfTheEmptySpaceOnTheEnd = 75;

        var generalGroup = CreateGeneralGroup(mailTab);
        generalGroup.FindOrCreatePropertyMember(
            nameof(XAFConfiguration.Mail_MaxAllAttachmentsSize)
        );
        generalGroup.FindOrCreatePropertyMember(
            nameof(XAFConfiguration.Mail_MaxAttachmentCount)
        );
        generalGroup.FindOrCreatePropertyMember(
            nameof(XAFConfiguration.Mail_MaxAttachmentSize)
        );
        generalGroup.FindOrCreatePropertyMember(
            nameof(XAFConfiguration.Mail_MaxEmailCountPerMailing)
        );
        
        // The SMTP caption is the same text in both languages.
        var smtpTab = mailTab.FindOrCreateGroup("SMTP");
        smtpTab.Caption.AddLocalization(EN_LANG,"SMTP");
        smtpTab.Caption.AddLocalization(CZ_LANG,"SMTP");
        
        // Mail_IsEnabled is placed first in the SMTP group, ahead of the address, host, port,
        // socket options, timeout and credentials it governs.
        smtpTab.FindOrCreatePropertyMember(
            nameof(XAFConfiguration.Mail_IsEnabled)
        );
        smtpTab.FindOrCreatePropertyMember(
            nameof(XAFConfiguration.Mail_OutgoingMailAddress)
        );
        smtpTab.FindOrCreatePropertyMember(
            nameof(XAFConfiguration.Mail_HostName)
        );
        smtpTab.FindOrCreatePropertyMember(
            nameof(XAFConfiguration.Mail_Port)
        );
        smtpTab.FindOrCreatePropertyMember(
            nameof(XAFConfiguration.Mail_SecureSocketOptions)
        );
        smtpTab.FindOrCreatePropertyMember(
            nameof(XAFConfiguration.Mail_Timeout)
        );
        smtpTab.FindOrCreatePropertyMember(
            nameof(XAFConfiguration.Mail_UseAuthentication)
        );
        smtpTab.FindOrCreatePropertyMember(
            nameof(XAFConfiguration.Mail_UserName)
        );
        smtpTab.FindOrCreatePropertyMember(
            nameof(XAFConfiguration.Mail_Password)
        );

        return mailTab;
    }
    
    protected virtual BaseLayoutGroupInfo AddDeliveryConfigurationTab(LayoutTabGroupInfo mainGroup)
    {
        // The report delivery tab holds only a general group with the default group, mail body
        // template and preferred body format.
        var deliveryTab = mainGroup.FindOrCreateGroup("ReportDelivery");
        deliveryTab.Caption.AddLocalization(EN_LANG,"Report Delivery Configuration");
        deliveryTab.Caption.AddLocalization(CZ_LANG,"Konfigurace mailové notifikace");
        deliveryTab.ImageName = "BO_ReportDelivery";
        deliveryTab.RelativeSizeOfTheEmptySpaceOnTheEnd = 75;
        
        var generalGroup = CreateGeneralGroup(deliveryTab);
        generalGroup.FindOrCreatePropertyMember(
            nameof(XAFConfiguration.ReportDelivery_DefaultGroup)
        );
        generalGroup.FindOrCreatePropertyMember(
            nameof(XAFConfiguration.ReportDelivery_DefaultMailBodyTemplate)
        ); 
        generalGroup.FindOrCreatePropertyMember(
            nameof(XAFConfiguration.ReportDelivery_DefaultPreferedMailBodyFormat)
        );
        
        return deliveryTab;
    }
    
    protected virtual BaseLayoutGroupInfo AddMaintenanceConfigurationTab(LayoutTabGroupInfo mainGroup)
    {
        // The maintenance tab is the only one with an end-space setting of 25, and the only one
        // that adds a tabbed subgroup.
        var maintenanceTab = mainGroup.FindOrCreateGroup("Maintenance");
        maintenanceTab.Caption.AddLocalization(EN_LANG,"System Maintenance Configuration");
        maintenanceTab.Caption.AddLocalization(CZ_LANG,"Konfigurace systémové údržby");
        maintenanceTab.ImageName = "BO_ReindexTypeSetting";
        maintenanceTab.RelativeSizeOfTheEmptySpaceOnTheEnd = 25;

        var generalGroup = CreateGeneralGroup(maintenanceTab);
        generalGroup.FindOrCreatePropertyMember(
            nameof(XAFConfiguration.Maintenance_TypeCleanOperationSleepInterval)
        );
        // RowCount is set on the member that FindOrCreatePropertyMember returns; this is the only
        // member in the class given a RowCount.
        generalGroup.FindOrCreatePropertyMember(
            nameof(XAFConfiguration.Maintenance_DataArchivingDirectoryPath)
        ).RowCount = -1;

        // Unlike every other subgroup here, the collections group is created with
        // FindOrCreateTabbedGroup, so the clean and reindex type settings each appear inside a
        // tabbed container rather than in a plain group.
        var collectionsTab = maintenanceTab.FindOrCreateTabbedGroup("Collections");
        collectionsTab.Caption.AddLocalization(EN_LANG,"Collections");
        collectionsTab.Caption.AddLocalization(CZ_LANG,"Kolekce");
        
        collectionsTab.FindOrCreatePropertyMember(
            nameof(XAFConfiguration.Maintenance_CleanTypeSettings)
        );
        collectionsTab.FindOrCreatePropertyMember(
            nameof(XAFConfiguration.Maintenance_ReindexTypeSettings)
        );

        // The collections group's RelativeSize is set after both collection members have been
        // added to it.
        collectionsTab.RelativeSize = 50;

        return maintenanceTab;
    }
    
    protected virtual BaseLayoutGroupInfo AddGeneralConfigurationTab(LayoutTabGroupInfo mainGroup)
    {
        var generalConfigurationTab = mainGroup.FindOrCreateGroup(
            "GeneralConfiguration"
        );
        generalConfigurationTab.Caption.AddLocalization(EN_LANG,"General");
        generalConfigurationTab.Caption.AddLocalization(CZ_LANG,"Obecná konfigurace");
        generalConfigurationTab.ImageName = "BO_Configuration";
        generalConfigurationTab.RelativeSizeOfTheEmptySpaceOnTheEnd = 75;
        // Index is set to 0 both here and on the password policy tab; no other tab sets an Index.
        generalConfigurationTab.Index = 0;

        // The general group on this tab carries release mode, currency symbol, the client/database
        // time check with its allowed range, inactivity logoff time, the new-version server and
        // the report logo.
        var generalGroup = CreateGeneralGroup(generalConfigurationTab);
        
        generalGroup.FindOrCreatePropertyMember(
            nameof(XAFConfiguration.General_ReleaseMode)
        );
        generalGroup.FindOrCreatePropertyMember(
            nameof(XAFConfiguration.General_CurrencySymbol)
        );
        generalGroup.FindOrCreatePropertyMember(
            nameof(XAFConfiguration.General_IsClientAndDatabaseTimeCompareEnabled)
        );
        generalGroup.FindOrCreatePropertyMember(
            nameof(XAFConfiguration.General_ClientAndDatabaseTimeAllowedRangeInterval)
        );
        generalGroup.FindOrCreatePropertyMember(
            nameof(XAFConfiguration.General_InactivityLogoffTime)
        );
        generalGroup.FindOrCreatePropertyMember(
            nameof(XAFConfiguration.General_NewVersionServer)
        );
        generalGroup.FindOrCreatePropertyMember(
            nameof(XAFConfiguration.General_ReportLogo)
        );
        
        // Language, regional format and tab-header options are placed in their own subgroup with
        // its own image, separate from the general group.
        var languageAndAppearanceConfigurationTab = 
            generalConfigurationTab.FindOrCreateGroup(
                "AppearanceAndLanguage"
            );
        languageAndAppearanceConfigurationTab.Caption.AddLocalization(
            EN_LANG,
            "Appearance & Langauge"
        );
        languageAndAppearanceConfigurationTab.Caption.AddLocalization(
            CZ_LANG,
            "Vzhled a jazyk"
        );
        languageAndAppearanceConfigurationTab.ImageName = "Action_Language";
        
        languageAndAppearanceConfigurationTab.FindOrCreatePropertyMember(
            nameof(XAFConfiguration.General_Language)
        );
        languageAndAppearanceConfigurationTab.FindOrCreatePropertyMember(
            nameof(XAFConfiguration.General_RegionalFormat)
        );
        languageAndAppearanceConfigurationTab.FindOrCreatePropertyMember(
            nameof(XAFConfiguration.General_NewTabPosition)
        );
        languageAndAppearanceConfigurationTab.FindOrCreatePropertyMember(
            nameof(XAFConfiguration.General_TabHeaderLocation)
        );
        languageAndAppearanceConfigurationTab.FindOrCreatePropertyMember(
            nameof(XAFConfiguration.General_TabHeaderOrientation)
        );
        
        return generalConfigurationTab;
    }
    
    protected virtual BaseLayoutGroupInfo AddPasswordConfigurationTab(LayoutTabGroupInfo mainGroup)
    {
        var passwordTab = mainGroup.FindOrCreateGroup("PasswordPolicy");
        passwordTab.Caption.AddLocalization(EN_LANG,"Password Policy");
        passwordTab.Caption.AddLocalization(CZ_LANG,"Konfigurace hesel");
        passwordTab.ImageName = "BO_User";
        passwordTab.RelativeSizeOfTheEmptySpaceOnTheEnd = 75;
        // Sets Index 0 as the general configuration tab also does.
        passwordTab.Index = 0;
        
        var generalGroup = CreateGeneralGroup(passwordTab);
        generalGroup.FindOrCreatePropertyMember(
            nameof(XAFConfiguration.Password_MaxAttemptCount)
        );
        generalGroup.FindOrCreatePropertyMember(
            nameof(XAFConfiguration.Password_Expiration)
        );
        generalGroup.FindOrCreatePropertyMember(
            nameof(XAFConfiguration.Password_FailedLoginResetInterval)
        );
        generalGroup.FindOrCreatePropertyMember(
            nameof(XAFConfiguration.Password_LockDownDuration)
        );
        generalGroup.FindOrCreatePropertyMember(
            nameof(XAFConfiguration.Password_ExcludeUserName)
        );

        // The group name is the full English sentence, reused as the English caption; positions 1
        // and 2 are passed for the admin and user groups, after the general group, which
        // CreateGeneralGroup places at 0.
        var adminAccountGroup = passwordTab.FindOrCreateGroup(
            "Configuration for Administrator accounts",
            1
        );
        adminAccountGroup.Caption.AddLocalization(EN_LANG,"Configuration for Administrator accounts");
        adminAccountGroup.Caption.AddLocalization(CZ_LANG,"Nastavení pro administrátorské účty");
        
        // The admin and user groups list the same seven rules in the same order, differing only in
        // the Admin or User property prefix, so a rule added to one should normally be added to
        // the other.
        adminAccountGroup.FindOrCreatePropertyMember(
            nameof(XAFConfiguration.Password_AdminMinLength)
        );
        adminAccountGroup.FindOrCreatePropertyMember(
            nameof(XAFConfiguration.Password_AdminMaxLength)
        );
        adminAccountGroup.FindOrCreatePropertyMember(
            nameof(XAFConfiguration.Password_AdminMinDigitCount)
        );
        adminAccountGroup.FindOrCreatePropertyMember(
            nameof(XAFConfiguration.Password_AdminMinLowerLetterCount)
        );
        adminAccountGroup.FindOrCreatePropertyMember(
            nameof(XAFConfiguration.Password_AdminMinUpperLetterCount)
        );
        adminAccountGroup.FindOrCreatePropertyMember(
            nameof(XAFConfiguration.Password_AdminMinSpecialCharacterCount)
        );
        adminAccountGroup.FindOrCreatePropertyMember(
            nameof(XAFConfiguration.Password_AdminMinUniqueCharacterCount)
        );
        
        var userAccountGroup = passwordTab.FindOrCreateGroup(
            "Configuration for User accounts",
            2
        );
        userAccountGroup.Caption.AddLocalization(EN_LANG,"Configuration for User accounts");
        userAccountGroup.Caption.AddLocalization(CZ_LANG,"Nastavení pro uživatelské účty");
        
        userAccountGroup.FindOrCreatePropertyMember(
            nameof(XAFConfiguration.Password_UserMinLength)
        );
        userAccountGroup.FindOrCreatePropertyMember(
            nameof(XAFConfiguration.Password_UserMaxLength)
        );
        userAccountGroup.FindOrCreatePropertyMember(
            nameof(XAFConfiguration.Password_UserMinDigitCount)
        );
        userAccountGroup.FindOrCreatePropertyMember(
            nameof(XAFConfiguration.Password_UserMinLowerLetterCount)
        );
        userAccountGroup.FindOrCreatePropertyMember(
            nameof(XAFConfiguration.Password_UserMinUpperLetterCount)
        );
        userAccountGroup.FindOrCreatePropertyMember(
            nameof(XAFConfiguration.Password_UserMinSpecialCharacterCount)
        );
        userAccountGroup.FindOrCreatePropertyMember(
            nameof(XAFConfiguration.Password_UserMinUniqueCharacterCount)
        );
        
        return passwordTab;
    }
    
    /// <summary>
    /// A forwarder kept under the misspelled name; the Add* methods call CreateGeneralGroup
    /// directly, so an override of this method is never reached from this class, while an override
    /// of CreateGeneralGroup affects both.
    /// </summary>
    [Obsolete("Please, use CreateGeneralGroup method instead.")]
    protected virtual LayoutGroupInfo CreateGenearlGroup(BaseLayoutGroupInfo mainGroup)
    {
        return CreateGeneralGroup(mainGroup);
    }

    /// <summary>
    /// Called as the first step of every Add* method, so each tab's general group exists before any
    /// other group on that tab is created.
    /// </summary>
    protected virtual LayoutGroupInfo CreateGeneralGroup(BaseLayoutGroupInfo mainGroup)
    {
        // The fixed name "General" together with position 0 is used on every tab, so the general
        // group always has the same name within each tab and is placed at position 0.
        var generalGroup = mainGroup.FindOrCreateGroup(
            "General",
            0
        );
        generalGroup.Caption.AddLocalization(EN_LANG,"General");
        generalGroup.Caption.AddLocalization(CZ_LANG,"Obecné");
        // The general group reuses the image of the general configuration tab.
        generalGroup.ImageName = "BO_Configuration";

        return generalGroup;
    }
}

/// <summary>
/// Argument object for changing the position of a property's item; Index is settable so a handler
/// can write the value back for the caller to read.
/// </summary>
public class CustomizeModelPropertyIndexArgs : ModelPropertyDesignArgs
{
    /// <summary>
    /// The index of ModelMemberViewItem
    /// </summary>
    public int Index { get; set; }
    /// <summary>
    /// Passes the member info and property editor model straight to the base class; Index keeps its
    /// default of 0 until a handler sets it.
    /// </summary>
    public CustomizeModelPropertyIndexArgs(
        ElrivioMemberInfo memberInfo, IModelPropertyEditor modelPropertyEditor
    ) :
        base(memberInfo, modelPropertyEditor)
    {
    }
}

/// <summary>
/// Argument object carrying the layout item model of a property together with the base member info
/// and editor model.
/// </summary>
public class CustomizeModelPropertyLayoutItemArgs : ModelPropertyDesignArgs
{
    /// <summary>
    /// ModelMemberViewItem of View
    /// </summary>
    public IModelLayoutViewItem ModelLayoutViewItem { get; }

    public CustomizeModelPropertyLayoutItemArgs(
        IModelLayoutViewItem layoutItem,
        ElrivioMemberInfo memberInfo, IModelPropertyEditor modelPropertyEditor
    ) :
        base(memberInfo, modelPropertyEditor)
    {
        // The layout item is stored once here and exposed as get-only, so a handler can change the
        // item's settings but cannot swap in a different item.
        ModelLayoutViewItem = layoutItem;
    }
}
