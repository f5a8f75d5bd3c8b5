/*
 * Persists the single system configuration record as an abstract persistent object holding
 * authentication, LDAP, JWT, mail, document retention, general interface, maintenance, password
 * policy and report delivery settings. AfterConstructionCore fills a new record with defaults, and
 * every duration is stored as a double count of hours with TimeSpan helpers around it. The static
 * Get*Configuration and CreateConfiguration methods find the one record by the fixed Identifier
 * Guid and return it typed as an implemented interface whose explicit members forward to the
 * prefixed properties. Saving stamps timestamps and IdOriginal, attachment limit changes queue a
 * recalculated total, and RegisterEntity describes the same members to the model builder.
 */
using System.ComponentModel;
using DevExpress.ExpressApp.Editors;
using DevExpress.ExpressApp.Model;
using DevExpress.Persistent.Base;
using DevExpress.Persistent.Validation;
using DevExpress.Xpo;
using VELTETOR.Enterprise.BusinessModelling.Attributes;
using VELTETOR.Enterprise.BusinessModelling.Authentication;
using VELTETOR.Enterprise.BusinessModelling.Configuration;
using VELTETOR.Enterprise.BusinessModelling.SystemMaintenance;
using VELTETOR.Enterprise.Xpo.BusinessModelling.UI;
using VELTETOR.Enterprise.Xpo.Validation;
using VELTETOR.Enterprise.Xpo.Validation.Rules;
using VELTETOR.Utils.Converters;

namespace VELTETOR.Enterprise.BusinessModelling;

/// <summary>
/// Saving fails unless IsValidOutgoingEmailAddress is true, and this applies even when mail is
/// disabled.
/// </summary>
[RuleCriteria("MailClientConfiguration_OutgoingMailAddress_Valid_Email", "Save", "IsValidOutgoingEmailAddress = True", InvertResult = false, ResultType = ValidationResultType.Error, UsedProperties = "Mail_OutgoingMailAddress", CustomMessageTemplate = "Musí být vyplněna validní emailová adresa.")]
[RuleCriteria("AuthenticationConfiguration_Authentication_Jwt_Key_must_fit_specified_length", "Save", "Len(Authentication_JwtKey) > 15", TargetCriteria = "", UsedProperties = "Authentication_JwtKey", ResultType = ValidationResultType.Error, InvertResult = false, SkipNullOrEmptyValues = false, Name = "JWT klíč musí být delší než 15 znaků", CustomMessageTemplate = "JWT klíč musí být delší než 15 znaků")]
[AppearanceRule("SystemSetup_Mail - Disabled Authentication", DevExpress.ExpressApp.ConditionalAppearance.AppearanceItemType.ViewItem, TargetItems = "Mail_UserName, Mail_Password", Context = "Any", Criteria = "Mail_UseAuthentication = False", Enabled = DevExpress.Utils.DefaultBoolean.False)]
[AppearanceRule("SystemSetup_Mail - Disabled Smtp", DevExpress.ExpressApp.ConditionalAppearance.AppearanceItemType.ViewItem, TargetItems = "Mail_UseAuthentication, Mail_HostName, Mail_Password, Mail_Port, Mail_SecureSocketOptions, Mail_Timeout, Mail_UserName", Context = "Any", Criteria = "Mail_IsEnabled = False", Enabled = DevExpress.Utils.DefaultBoolean.False)]
[LocalizableData(false)]
[DeferredDeletion(true)]
public abstract class SystemSetup : ElrivioBaseObject,
    IClientAndDatabaseTimeCompareConfiguration,
    ICleanTypeMaintenance,
    IReindexTypeMaintenance,
    IAuditingSupported,
    IGuidIdentifiedObject,
    IAuthenticationConfiguration,
    ILDAPAuthenticationConfiguration,
    IDateInsertUpdate,
    IDateInsert,
    IDateUpdate,
    IDmsConfiguration,
    IGeneralConfiguration,
    IIdOriginalSupported,
    IInt16IdentifiedObject,
    IMailConfiguration,
    IMaintenanceConfiguration,
    INotificationSupported,
    IPasswordConfiguration,
    IReportDeliveryConfiguration
{
    public const int CHECK_FOR_NEW_DOCUMENTS_DEFAULT_INTERVAL = 300000;

    // The DefaultValue constants are read only by AfterConstructionCore, so they shape new records
    // alone. A configuration loaded from the database keeps whatever it stored, and changing a
    // constant here leaves existing installations unchanged.
    public const bool Authentication_CreateUserAutomaticallyOnLDAPLogonDefaultValue = false;
    public const bool Authentication_IsLDAPAuthenticationEnabledDefaultValue = false;
    public const bool Authentication_IsLDAPUsersSynchronizationEnabledDefaultValue = false;
    // The default is the criteria text False. It is not empty, so it passes the required-field
    // rule that applies while LDAP sign-in is enabled, and it must also parse as valid criteria
    // for the ApiToken type.
    public const string Authentication_JwtAutomaticKeyDeletionCriteriaDefaultValue = "False";
    public const bool Authentication_JwtDeleteKeysOnUserPasswordChangeDefaultValue = true;
    // A non-empty issuer is needed because the issuer carries an unconditional required-field
    // rule. Without a default, a brand-new record would fail its first save.
    public const string Authentication_JwtIssuerDefaultValue = "WebApi";
    // Port 389 is the standard LDAP port. The value fits the ushort type used by the LDAP port
    // property and both configuration interfaces.
    public const ushort Authentication_LDAPPortDefaultValue = 389;
    public const bool Authentication_UseSSOLogonInXAFDefaultValue = false;
    public const bool Dms_ShowDocumentTypeSelectionDefaultValue = true;
    // The symbol is two characters long. That fits the 10-character size limit and satisfies the
    // required-field rule on the currency symbol.
    public const string General_CurrencySymbolDefaultValue = "Kč";
    public const bool General_EnableModelCacheDefaultValue = true;
    public const bool General_IsClientAndDatabaseTimeCompareEnabledDefaultValue = true;
    // The tab layout defaults are enum values assigned through their properties. Orientation is
    // not given a default, so it keeps the enum's zero value.
    public const ElrivioPosition General_NewTabPositionDefaultValue = ElrivioPosition.First;
    public const ElrivioLayoutLocation General_TabHeaderLocationDefaultValue = ElrivioLayoutLocation.Top;
    public const bool Mail_IsEnabledDefaultValue = false;
    // Together with the default per-attachment size, this count feeds the stored total: twenty
    // times whatever byte count the 10MB parse gives.
    public const int Mail_MaxAttachmentCountDefaultValue = 20;
    public const int Mail_MaxEmailCountPerMailingDefaultValue = 300;
    // The class-level validity rule has no target criteria, so a new record saves only if this
    // address passes StringUtils.IsValidEmail, even while mail stays disabled.
    public const string Mail_OutgoingMailAddressDefaultValue = "mycompany-no-reply@email.com";
    // Port 587 is the standard mail submission port. It pairs with the STARTTLS socket option that
    // AfterConstructionCore sets.
    public const int Mail_PortDefaultValue = 587;
    public const bool Mail_UseAuthenticationDefaultValue = true;
    // Byte range applies: the attempt count can be 0 to 255. The default allows three attempts.
    public const byte Password_MaxAttemptCountDefaultValue = 3;

    // Each PropertyName constant must equal its property's name. SetPropertyValue reports changes
    // under this string, and OnChangedCore compares incoming names with nameof, so a mismatch
    // would make a change invisible to that check.
    public const string Authentication_CreateUserAutomaticallyOnLDAPLogonPropertyName = "Authentication_CreateUserAutomaticallyOnLDAPLogon";
    public const string Authentication_IsLDAPAuthenticationEnabledPropertyName = "Authentication_IsLDAPAuthenticationEnabled";
    public const string Authentication_IsLDAPUsersSynchronizationEnabledPropertyName = "Authentication_IsLDAPUsersSynchronizationEnabled";
    public const string Authentication_JwtAutomaticKeyDeletionCriteriaPropertyName = "Authentication_JwtAutomaticKeyDeletionCriteria";
    // Each PropertySize constant is used twice, in the property's Size attribute and in the
    // matching .Size call in RegisterEntity. Keeping one constant keeps the column length and the
    // model in step.
    public const int Authentication_JwtAutomaticKeyDeletionCriteriaPropertySize = 1000;
    public const string Authentication_JwtDeleteKeysOnUserPasswordChangePropertyName = "Authentication_JwtDeleteKeysOnUserPasswordChange";
    public const string Authentication_JwtIssuerPropertyName = "Authentication_JwtIssuer";
    public const int Authentication_JwtIssuerPropertySize = 255;
    public const string Authentication_JwtKeyPropertyName = "Authentication_JwtKey";
    public const int Authentication_JwtKeyPropertySize = 1000;
    public const string Authentication_LDAPAuthenticationTypePropertyName = "Authentication_LDAPAuthenticationType";
    public const string Authentication_LDAPBaseDNPropertyName = "Authentication_LDAPBaseDN";
    // A size of -1 is the XPO value for an unlimited column, so the base DN, the filter and the
    // translator instructions are not length-limited.
    public const int Authentication_LDAPBaseDNPropertySize = -1;
    public const string Authentication_LDAPDomainNamePropertyName = "Authentication_LDAPDomainName";
    public const int Authentication_LDAPDomainNamePropertySize = 255;
    public const string Authentication_LDAPFilterPropertyName = "Authentication_LDAPFilter";
    public const int Authentication_LDAPFilterPropertySize = -1;
    public const string Authentication_LDAPHostPropertyName = "Authentication_LDAPHost";
    public const int Authentication_LDAPHostPropertySize = 255;
    public const string Authentication_LDAPLoginPasswordPropertyName = "Authentication_LDAPLoginPassword";
    public const int Authentication_LDAPLoginPasswordPropertySize = 255;
    public const string Authentication_LDAPLoginUserPropertyName = "Authentication_LDAPLoginUser";
    public const int Authentication_LDAPLoginUserPropertySize = 255;
    public const string Authentication_LDAPPortPropertyName = "Authentication_LDAPPort";
    public const string Authentication_UseSSOLogonInXAFPropertyName = "Authentication_UseSSOLogonInXAF";
    // OnSavingInternal writes the timestamps through nameof(DateInsert) and nameof(DateUpdate),
    // which must produce these same strings.
    public const string DateInsertPropertyName = "DateInsert";
    public const string DateUpdatePropertyName = "DateUpdate";
    public const string Dms_DeletedDataRetentionDurationPropertyName = "Dms_DeletedDataRetentionDuration";
    public const string Dms_ShowDocumentTypeSelectionPropertyName = "Dms_ShowDocumentTypeSelection";
    public const string General_AiTranslatorInstructionsPropertyName = "General_AiTranslatorInstructions";
    public const int General_AiTranslatorInstructionsPropertySize = -1;
    public const string General_ClientAndDatabaseTimeAllowedRangeIntervalPropertyName = "General_ClientAndDatabaseTimeAllowedRangeInterval";
    public const string General_CurrencySymbolPropertyName = "General_CurrencySymbol";
    public const int General_CurrencySymbolPropertySize = 10;
    public const string General_EnableModelCachePropertyName = "General_EnableModelCache";
    public const string General_InactivityLogoffTimePropertyName = "General_InactivityLogoffTime";
    public const string General_IsClientAndDatabaseTimeCompareEnabledPropertyName = "General_IsClientAndDatabaseTimeCompareEnabled";
    public const string General_LanguagePropertyName = "General_Language";
    public const string General_NewTabPositionPropertyName = "General_NewTabPosition";
    public const string General_NewVersionServerPropertyName = "General_NewVersionServer";
    public const int General_NewVersionServerPropertySize = 255;
    public const string General_RegionalFormatPropertyName = "General_RegionalFormat";
    public const string General_ReleaseModePropertyName = "General_ReleaseMode";
    public const string General_ReportLogoPropertyName = "General_ReportLogo";
    public const string General_TabHeaderLocationPropertyName = "General_TabHeaderLocation";
    public const string General_TabHeaderOrientationPropertyName = "General_TabHeaderOrientation";
    // Guid, Id and IdOriginal together identify the record. Guid is what the configuration lookups
    // query, while Id is the persistent key.
    public const string GuidPropertyName = "Guid";
    public const string IdPropertyName = "Id";
    public const string IdOriginalPropertyName = "IdOriginal";
    public const int IdOriginalPropertySize = 255;
    public const string Mail_HostNamePropertyName = "Mail_HostName";
    public const int Mail_HostNamePropertySize = 255;
    public const string Mail_IsEnabledPropertyName = "Mail_IsEnabled";
    public const string Mail_MaxAttachmentCountPropertyName = "Mail_MaxAttachmentCount";
    // This name has to match nameof(Mail_MaxAttachmentSize). That is the string OnChangedCore
    // tests before it queues the total recalculation.
    public const string Mail_MaxAttachmentSizePropertyName = "Mail_MaxAttachmentSize";
    public const string Mail_MaxEmailCountPerMailingPropertyName = "Mail_MaxEmailCountPerMailing";
    public const string Mail_OutgoingMailAddressPropertyName = "Mail_OutgoingMailAddress";
    public const int Mail_OutgoingMailAddressPropertySize = 255;
    public const string Mail_PasswordPropertyName = "Mail_Password";
    public const int Mail_PasswordPropertySize = 255;
    public const string Mail_PortPropertyName = "Mail_Port";
    public const string Mail_SecureSocketOptionsPropertyName = "Mail_SecureSocketOptions";
    public const string Mail_TimeoutPropertyName = "Mail_Timeout";
    public const string Mail_UseAuthenticationPropertyName = "Mail_UseAuthentication";
    public const string Mail_UserNamePropertyName = "Mail_UserName";
    public const int Mail_UserNamePropertySize = 255;
    public const string Maintenance_DataArchivingDirectoryPathPropertyName = "Maintenance_DataArchivingDirectoryPath";
    public const int Maintenance_DataArchivingDirectoryPathPropertySize = 1000;
    public const string Maintenance_TypeCleanOperationSleepIntervalPropertyName = "Maintenance_TypeCleanOperationSleepInterval";
    public const string Password_AdminMaxLengthPropertyName = "Password_AdminMaxLength";
    public const string Password_AdminMinDigitCountPropertyName = "Password_AdminMinDigitCount";
    public const string Password_AdminMinLengthPropertyName = "Password_AdminMinLength";
    public const string Password_AdminMinLowerLetterCountPropertyName = "Password_AdminMinLowerLetterCount";
    public const string Password_AdminMinSpecialCharacterCountPropertyName = "Password_AdminMinSpecialCharacterCount";
    public const string Password_AdminMinUniqueCharacterCountPropertyName = "Password_AdminMinUniqueCharacterCount";
    public const string Password_AdminMinUpperLetterCountPropertyName = "Password_AdminMinUpperLetterCount";
    public const string Password_ExcludeUserNamePropertyName = "Password_ExcludeUserName";
    public const string Password_ExpirationPropertyName = "Password_Expiration";
    public const string Password_FailedLoginResetIntervalPropertyName = "Password_FailedLoginResetInterval";
    public const string Password_LockDownDurationPropertyName = "Password_LockDownDuration";
    public const string Password_MaxAttemptCountPropertyName = "Password_MaxAttemptCount";
    public const string Password_UserMaxLengthPropertyName = "Password_UserMaxLength";
    public const string Password_UserMinDigitCountPropertyName = "Password_UserMinDigitCount";
    public const string Password_UserMinLengthPropertyName = "Password_UserMinLength";
    public const string Password_UserMinLowerLetterCountPropertyName = "Password_UserMinLowerLetterCount";
    public const string Password_UserMinSpecialCharacterCountPropertyName = "Password_UserMinSpecialCharacterCount";
    public const string Password_UserMinUniqueCharacterCountPropertyName = "Password_UserMinUniqueCharacterCount";
    public const string Password_UserMinUpperLetterCountPropertyName = "Password_UserMinUpperLetterCount";
    public const string ReportDelivery_DefaultPreferedMailBodyFormatPropertyName = "ReportDelivery_DefaultPreferedMailBodyFormat";
    // GetCalculatedPropertyValue uses this name, and InitializePropertyCalculation matches the
    // same member through nameof. Both must refer to one property.
    public const string Mail_MaxAllAttachmentsSizePropertyName = "Mail_MaxAllAttachmentsSize";
    public const string ReportDelivery_DefaultGroupPropertyName = "ReportDelivery_DefaultGroup";
    public const string ReportDelivery_DefaultMailBodyTemplatePropertyName = "ReportDelivery_DefaultMailBodyTemplate";

    // These list fields stay null until their getters first run. Null is the signal that the query
    // has not happened yet for this instance.
    private BindingList<CleanTypeSetting>? maintenance_cleanTypeSetting;
    private BindingList<ReindexTypeSetting>? maintenance_reindexTypeSettings;

    // Until AfterConstructionCore runs, the bool fields hold false and the numeric fields hold
    // zero. A loaded record gets its stored values instead.
    private bool authentication_CreateUserAutomaticallyOnLDAPLogon;
    private bool authentication_IsLDAPAuthenticationEnabled;
    private bool authentication_IsLDAPUsersSynchronizationEnabled;
    private bool authentication_JwtDeleteKeysOnUserPasswordChange;
    private LDAPAuthenticationType authentication_LDAPAuthenticationType;
    // The LDAP port is unsigned 16-bit, so only values 0 to 65535 can be held. A negative or
    // larger number cannot reach the property at all.
    private ushort authentication_LDAPPort;
    private bool authentication_UseSSOLogonInXAF;

    // The field carries the persistent mapping, and the DateInsert property is only an alias to
    // it. The date converter is applied to this stored column.
    [DevExpress.Xpo.Persistent("DateInsert")]
    [ValueConverter(typeof(Enterprise.Xpo.ValueConverters.GeneralDateTimeConverter))]
    private DateTime dateInsert;

    // Like dateInsert, this column is written only through SetPropertyValue in OnSavingInternal.
    // Nothing else assigns it.
    [DevExpress.Xpo.Persistent("DateUpdate")]
    [ValueConverter(typeof(Enterprise.Xpo.ValueConverters.GeneralDateTimeConverter))]
    private DateTime dateUpdate;

    // This and the other double duration fields hold hours. For example, 24.0 means one day, and
    // the AsTimeSpan helpers convert them with TimeSpan.FromHours.
    private double dms_DeletedDataRetentionDuration;
    private bool dms_ShowDocumentTypeSelection;
    private double general_ClientAndDatabaseTimeAllowedRangeInterval;
    private bool general_EnableModelCache;
    // This is the only nullable duration field. The null state can be stored and read back, unlike
    // the other durations, which default to zero.
    private double? general_InactivityLogoffTime;
    private bool general_IsClientAndDatabaseTimeCompareEnabled;
    private ElrivioLanguage general_Language;
    private ElrivioPosition general_NewTabPosition;
    private ElrivioRegionalFormat general_RegionalFormat;
    private ReleaseMode general_ReleaseMode;
    private ElrivioLayoutLocation general_TabHeaderLocation;
    private ElrivioOrientation general_TabHeaderOrientation;
    // The guid field holds the fixed Identifier for the configuration record. The lookups compare
    // against that value, not against Id.
    private Guid guid;
    // The key field is assigned directly by the Id setter, without SetPropertyValue.
    private int id;
    private bool mail_IsEnabled;
    private int mail_MaxAttachmentCount;
    // The per-attachment limit is held in bytes as a long. Values above the int range are
    // therefore possible.
    private long mail_MaxAttachmentSize;
    private int mail_MaxEmailCountPerMailing;
    // The mail port is an int. The setter accepts any value, and no rule in this class bounds it.
    private int mail_Port;
    private ElrivioSecureSocketOptions mail_SecureSocketOptions;
    // The mail timeout is held in hours. ToSmtpOptions turns it back into a TimeSpan when SMTP
    // options are built.
    private double mail_Timeout;
    private bool mail_UseAuthentication;
    private double maintenance_TypeCleanOperationSleepInterval;
    // Each password policy field is a byte, so counts and lengths range from 0 to 255. A value is
    // stored as given, and this class relates none of them to the others.
    private byte password_AdminMaxLength;
    private byte password_AdminMinDigitCount;
    private byte password_AdminMinLength;
    private byte password_AdminMinLowerLetterCount;
    private byte password_AdminMinSpecialCharacterCount;
    private byte password_AdminMinUniqueCharacterCount;
    private byte password_AdminMinUpperLetterCount;
    private bool password_ExcludeUserName;
    // Password expiration is not set by AfterConstructionCore. A new record therefore starts with
    // zero hours.
    private double password_Expiration;
    private double password_FailedLoginResetInterval;
    private double password_LockDownDuration;
    private byte password_MaxAttemptCount;
    private byte password_UserMaxLength;
    private byte password_UserMinDigitCount;
    private byte password_UserMinLength;
    private byte password_UserMinLowerLetterCount;
    private byte password_UserMinSpecialCharacterCount;
    private byte password_UserMinUniqueCharacterCount;
    private byte password_UserMinUpperLetterCount;
    // This format is set to MailBodyFormat.Auto for new records in AfterConstructionCore.
    private MailBodyFormat reportDelivery_DefaultPreferedMailBodyFormat;

    // This field holds the stored result of the calculated total attachment size. It is persisted
    // under an explicit column name because it has no setter-backed property.
    [DevExpress.Xpo.Persistent("Mail_MaxAllAttachmentsSize")]
    private long mail_MaxAllAttachmentsSize;

    // Both references may be null, meaning nothing is assigned. The RefId properties read their Id
    // through these fields and return null in that case.
    private ReportDeliveryGroup? reportDelivery_DefaultGroup;
    private BaseReport? reportDelivery_DefaultMailBodyTemplate;

    // String fields start as empty, and every string setter trims its input and turns null into an
    // empty string. As a result, stored text never has leading or trailing whitespace.
    private string? authentication_JwtAutomaticKeyDeletionCriteria = string.Empty;
    // The JWT key field holds the Base64 form produced by the setter. The getter decodes it again,
    // so the field and the property differ in content.
    private string authentication_JwtIssuer = string.Empty;
    private string authentication_JwtKey = string.Empty;
    private string authentication_LDAPBaseDN = string.Empty;
    private string authentication_LDAPDomainName = string.Empty;
    private string? authentication_LDAPFilter = string.Empty;
    private string authentication_LDAPHost = string.Empty;
    // The nullable string fields still start as empty. Their setters also map null to empty, so in
    // practice they are null only if a loaded value sets the field another way.
    private string? authentication_LDAPLoginPassword = string.Empty;
    private string authentication_LDAPLoginUser = string.Empty;

    private string? general_AiTranslatorInstructions = string.Empty;
    private string general_CurrencySymbol = string.Empty;
    private string general_NewVersionServer = string.Empty;

    // IdOriginal starts empty. It is filled either in AfterConstructionCore or by the fallback in
    // OnSavingInternal.
    private string idOriginal = string.Empty;

    private string mail_HostName = string.Empty;
    private string mail_OutgoingMailAddress = string.Empty;
    private string? mail_Password = string.Empty;
    private string mail_UserName = string.Empty;

    private string? maintenance_DataArchivingDirectoryPath = string.Empty;

    // Only the session is passed on. No property is set here, because the defaults are applied
    // later, in AfterConstructionCore.
    public SystemSetup(Session session) : base(session) { }

    // This fixed Guid is the only key used to find the configuration record. Changing it would
    // make an existing database look as if it had no configuration.
    public static Guid Identifier { get; } = new Guid("00000000-0000-0000-0001-000000000000");

    // The base construction step runs first, so the defaults set afterwards replace any values the
    // base assigned to the same members.
    protected override void AfterConstructionInternal()
    {
        base.AfterConstructionInternal();
        AfterConstructionCore();
    }

    private void AfterConstructionCore()
    {
        // New records start in test release mode. A release mode can be changed later through the
        // property or IGeneralConfiguration.ReleaseMode.
        General_ReleaseMode = ReleaseMode.TestRelease;
        // The record gets the fixed Identifier so that FindConfigurationInternal can locate it.
        Guid = Identifier;
        // IdOriginal mirrors the Guid in text form. This is the same value OnSavingInternal would
        // fall back to.
        IdOriginal = Identifier.ToString();
        // A new record starts with a random 100-character key. This satisfies both the
        // required-field rule and the rule that the key be longer than 15 characters.
        Authentication_JwtKey = StringUtils.RandomString(100);
        // Auto is the preferred mail body format for report delivery on a new record.
        ReportDelivery_DefaultPreferedMailBodyFormat = MailBodyFormat.Auto;
        // The limit is stored in bytes. The file-size editor shows it in readable units.
        Mail_MaxAttachmentSize = BinaryByteSize.Parse("10MB").Bytes;
        // Secure socket handling starts at StartTlsWhenAvailable. This option is passed unchanged
        // into SocketOptions by ToSmtpOptions.
        Mail_SecureSocketOptions = ElrivioSecureSocketOptions.StartTlsWhenAvailable;
        // The default values below start every new configuration.
        Authentication_CreateUserAutomaticallyOnLDAPLogon = Authentication_CreateUserAutomaticallyOnLDAPLogonDefaultValue;
        Authentication_IsLDAPAuthenticationEnabled = Authentication_IsLDAPAuthenticationEnabledDefaultValue;
        Authentication_IsLDAPUsersSynchronizationEnabled = Authentication_IsLDAPUsersSynchronizationEnabledDefaultValue;
        Authentication_JwtAutomaticKeyDeletionCriteria = Authentication_JwtAutomaticKeyDeletionCriteriaDefaultValue;
        Authentication_JwtDeleteKeysOnUserPasswordChange = Authentication_JwtDeleteKeysOnUserPasswordChangeDefaultValue;
        Authentication_JwtIssuer = Authentication_JwtIssuerDefaultValue;
        Authentication_LDAPPort = Authentication_LDAPPortDefaultValue;
        Authentication_UseSSOLogonInXAF = Authentication_UseSSOLogonInXAFDefaultValue;
        // The TimeSpan setters convert to hours in one place, here 30 days to 720 hours, instead
        // of repeating the arithmetic for each default.
        SetDms_DeletedDataRetentionDuration(Dms_DeletedDataRetentionDurationDefaultValue);
        Dms_ShowDocumentTypeSelection = Dms_ShowDocumentTypeSelectionDefaultValue;
        // Five seconds is stored as 5 divided by 3600 hours. The helper performs that division
        // through TotalHours.
        SetGeneral_ClientAndDatabaseTimeAllowedRangeInterval(General_ClientAndDatabaseTimeAllowedRangeIntervalDefaultValue);
        General_CurrencySymbol = General_CurrencySymbolDefaultValue;
        General_EnableModelCache = General_EnableModelCacheDefaultValue;
        General_IsClientAndDatabaseTimeCompareEnabled = General_IsClientAndDatabaseTimeCompareEnabledDefaultValue;
        General_NewTabPosition = General_NewTabPositionDefaultValue;
        General_TabHeaderLocation = General_TabHeaderLocationDefaultValue;
        Mail_IsEnabled = Mail_IsEnabledDefaultValue;
        Mail_MaxAttachmentCount = Mail_MaxAttachmentCountDefaultValue;
        Mail_MaxEmailCountPerMailing = Mail_MaxEmailCountPerMailingDefaultValue;
        Mail_OutgoingMailAddress = Mail_OutgoingMailAddressDefaultValue;
        Mail_Port = Mail_PortDefaultValue;
        // The timeout uses the same TimeSpan path as the other durations, so ToSmtpOptions later
        // reads back about ten seconds.
        SetMail_Timeout(Mail_TimeoutDefaultValue);
        Mail_UseAuthentication = Mail_UseAuthenticationDefaultValue;
        SetPassword_FailedLoginResetInterval(Password_FailedLoginResetIntervalDefaultValue);
        SetPassword_LockDownDuration(Password_LockDownDurationDefaultValue);
        // Properties not assigned here, such as the password length and character rules,
        // Password_Expiration, the mail host and the LDAP host, keep their initial zero, false or
        // empty values.
        Password_MaxAttemptCount = Password_MaxAttemptCountDefaultValue;
    }

    #region Default values

    // TimeSpan cannot be a const, so the duration defaults are static expression-bodied
    // properties. Each read creates a fresh value from a fixed number.
    public static TimeSpan Dms_DeletedDataRetentionDurationDefaultValue => TimeSpan.FromDays(30);

    // The five-second default is the interval used by the client and database time comparison when
    // the record is new.
    public static TimeSpan General_ClientAndDatabaseTimeAllowedRangeIntervalDefaultValue => TimeSpan.FromSeconds(5);

    // The ten-second default becomes the SMTP timeout until someone edits Mail_Timeout.
    public static TimeSpan Mail_TimeoutDefaultValue => TimeSpan.FromSeconds(10);

    // The two-minute default is written to Password_FailedLoginResetInterval in hours by
    // AfterConstructionCore.
    public static TimeSpan Password_FailedLoginResetIntervalDefaultValue => TimeSpan.FromMinutes(2);

    // The fifteen-second default is written to Password_LockDownDuration through its TimeSpan
    // setter.
    public static TimeSpan Password_LockDownDurationDefaultValue => TimeSpan.FromSeconds(15);

    #endregion Default values

    #region Helper members

    // The list is loaded on the first read and then reused for the life of this object. Records
    // added or removed afterwards in the database do not appear until a new instance is created.
    public BindingList<CleanTypeSetting> Maintenance_CleanTypeSettings
    {
        // The getter fills the cache on first use and returns the same list instance on every
        // later call.
        get
        {
            // A null field means the query has not run yet. After the first load, an empty result
            // is stored as an empty list, so it is not queried again.
            if (maintenance_cleanTypeSetting == null)
            {
                // The second argument makes the query see objects in the session's current
                // transaction as well as committed ones.
                XPQuery<CleanTypeSetting> query = new XPQuery<CleanTypeSetting>(Session, true);
                // ToList runs the query immediately. Adding or removing items in the BindingList
                // only changes this in-memory list and does not create or delete records by
                // itself.
                maintenance_cleanTypeSetting = new BindingList<CleanTypeSetting>(query.ToList());
            }

            return maintenance_cleanTypeSetting;
        }
    }

    // This list is cached the same way as the clean-type settings. It is loaded once per instance
    // and includes every record, whether or not it is enabled.
    public BindingList<ReindexTypeSetting> Maintenance_ReindexTypeSettings
    {
        // The reindex settings use the same lazy, once-per-instance caching as the clean-type
        // settings.
        get
        {
            if (maintenance_reindexTypeSettings == null)
            {
                // The second argument includes objects from the session's current transaction, as
                // in the clean-type query.
                XPQuery<ReindexTypeSetting> query = new XPQuery<ReindexTypeSetting>(Session, true);
                // The query result is materialized once.
                // IReindexTypeMaintenance.GetReindexTypeSettings later casts this cached list.
                maintenance_reindexTypeSettings = new BindingList<ReindexTypeSetting>(query.ToList());
            }

            return maintenance_reindexTypeSettings;
        }
    }

    // This is named by CriteriaOptions on the key-deletion criteria, so the criteria editor builds
    // expressions against ApiToken.
    private Type ApiTokenCriteriaType => typeof(ApiToken);

    // This is hidden from the UI. It exists so that the class-level criteria rule can test the
    // address through a plain boolean.
    [Browsable(false)]
    public bool IsValidOutgoingEmailAddress => StringUtils.IsValidEmail(Mail_OutgoingMailAddress);

    // This is the data source for the language editor. It limits the choices to the languages the
    // localization cache supports.
    public System.Collections.IEnumerable General_LanguageDataSource()
    {
        // The editor asks this method for its items. Any language missing from the localization
        // cache's supported list cannot be picked there.
        return Enterprise.Xpo.XpoCache.Localization.SupportedLanguages;
    }

    // The stored timeout is in hours, so it is converted back with FromHours. For example,
    // 0.0027778 hours becomes about 10 seconds.
    public virtual Enterprise.Emailing.ISmtpOptions ToSmtpOptions()
    {
        // A new options object is built from the current property values on each call. Later edits
        // to this record do not reach an options object that was already returned.
        return new Enterprise.Emailing.SmtpOptions
        {
            HostName = Mail_HostName,
            UseAuthentication = Mail_UseAuthentication,
            Port = Mail_Port,
            SocketOptions = Mail_SecureSocketOptions,
            Password = Mail_Password,
            UserName = Mail_UserName,
            Timeout = TimeSpan.FromHours(Mail_Timeout)
        };
    }

    #endregion Helper members

    #region Properties

    // ImmediatePostData sends a changed value from the view at once. Criteria-based rules and
    // appearance rules therefore re-evaluate without waiting for another edit.
    [ImmediatePostData]
    public bool Authentication_CreateUserAutomaticallyOnLDAPLogon
    {
        get => authentication_CreateUserAutomaticallyOnLDAPLogon;
        // SetPropertyValue stores the value and raises the change for the named property. That
        // change is what reaches OnChangedInternal.
        set => SetPropertyValue(Authentication_CreateUserAutomaticallyOnLDAPLogonPropertyName, ref authentication_CreateUserAutomaticallyOnLDAPLogon, value);
    }

    // The LDAP enabled flag is the TargetCriteria for the LDAP required-field rules and the
    // key-deletion criteria rule. Turning it on makes those fields mandatory at the next save.
    [ImmediatePostData]
    public bool Authentication_IsLDAPAuthenticationEnabled
    {
        get => authentication_IsLDAPAuthenticationEnabled;
        // Setting the flag to false does not clear the LDAP fields. They keep their values but
        // stop being required.
        set => SetPropertyValue(Authentication_IsLDAPAuthenticationEnabledPropertyName, ref authentication_IsLDAPAuthenticationEnabled, value);
    }

    // The synchronization flag is stored independently of the LDAP enabled flag. No rule in this
    // class ties the two together.
    [ImmediatePostData]
    public bool Authentication_IsLDAPUsersSynchronizationEnabled
    {
        get => authentication_IsLDAPUsersSynchronizationEnabled;
        set => SetPropertyValue(Authentication_IsLDAPUsersSynchronizationEnabledPropertyName, ref authentication_IsLDAPUsersSynchronizationEnabled, value);
    }

    // This rule applies only when LDAP sign-in is enabled. The other rule checks that the text
    // parses as criteria for the type named by ApiTokenCriteriaType.
    [RuleRequiredField("VR_SystemSetup_Authentication_JwtAutomaticKeyDeletionCriteria_RequiredField", "Save", TargetCriteria = "Authentication_IsLDAPAuthenticationEnabled = True", ResultType = ValidationResultType.Error, InvertResult = false, SkipNullOrEmptyValues = false, Name = "RequiredField", CustomMessageTemplate = "")]
    [RuleValidCriteria("VR_SystemSetup_RuleValidCriteria", "Save", ResultType = ValidationResultType.Error, InvertResult = false, SkipNullOrEmptyValues = false, Name = "RuleValidCriteria", CustomMessageTemplate = "", TypeSource = RuleValidCriteriaSource.CriteriaOptions)]
    [EditorAlias("CriteriaPropertyEditor")]
    [Size(Authentication_JwtAutomaticKeyDeletionCriteriaPropertySize)]
    [CriteriaOptions("ApiTokenCriteriaType")]
    public string? Authentication_JwtAutomaticKeyDeletionCriteria
    {
        get => authentication_JwtAutomaticKeyDeletionCriteria;
        // Because the value is trimmed, criteria text with surrounding spaces is stored without
        // them. The valid-criteria rule then checks the trimmed text.
        set => SetPropertyValue(Authentication_JwtAutomaticKeyDeletionCriteriaPropertyName, ref authentication_JwtAutomaticKeyDeletionCriteria, StringUtils.TrimToEmptyString(value));
    }

    [ImmediatePostData]
    public bool Authentication_JwtDeleteKeysOnUserPasswordChange
    {
        get => authentication_JwtDeleteKeysOnUserPasswordChange;
        // The password-change flag defaults to true for new records and is exposed again through
        // IAuthenticationConfiguration.
        set => SetPropertyValue(Authentication_JwtDeleteKeysOnUserPasswordChangePropertyName, ref authentication_JwtDeleteKeysOnUserPasswordChange, value);
    }

    // The issuer is required on every save, whatever the LDAP state. Clearing it, or setting it to
    // spaces that the setter trims away, makes the save fail.
    [RuleRequiredField("VR_SystemSetup_Authentication_JwtIssuer_RequiredField", "Save", ResultType = ValidationResultType.Error, InvertResult = false, SkipNullOrEmptyValues = false, Name = "RequiredField", CustomMessageTemplate = "")]
    [Size(Authentication_JwtIssuerPropertySize)]
    public string Authentication_JwtIssuer
    {
        get => authentication_JwtIssuer;
        // A null issuer assigned through the interface becomes an empty string here, and the
        // required-field rule then rejects it at save time.
        set => SetPropertyValue(Authentication_JwtIssuerPropertyName, ref authentication_JwtIssuer, StringUtils.TrimToEmptyString(value));
    }

    // Both this rule and the class-level length rule read the property, which returns decoded
    // text. A 16-character key passes Len > 15, and a 15-character key fails with the custom
    // message.
    [RuleRequiredField("VR_SystemSetup_Authentication_JwtKey_RequiredField", "Save", ResultType = ValidationResultType.Error, InvertResult = false, SkipNullOrEmptyValues = false, Name = "RequiredField", CustomMessageTemplate = "")]
    [ValueConverter(typeof(Enterprise.Xpo.ValueConverters.SecurityValueConverter))]
    [Size(Authentication_JwtKeyPropertySize)]
    public string Authentication_JwtKey
    {
        // The backing field holds the Base64 form of the key. The getter always returns the
        // decoded text, so code that reads the field directly sees the encoded value.
        get => StringUtils.DecodeFromBase64(authentication_JwtKey);
        // The value is trimmed before encoding, so leading or trailing whitespace never becomes
        // part of the key. A null value is first turned into an empty string.
        set => SetPropertyValue(Authentication_JwtKeyPropertyName, ref authentication_JwtKey, StringUtils.EncodeToBase64(StringUtils.TrimToEmptyString(value)));
    }

    // This enum is exposed read-only through ILDAPAuthenticationConfiguration and read-write
    // through IAuthenticationConfiguration.
    [ImmediatePostData]
    public LDAPAuthenticationType Authentication_LDAPAuthenticationType
    {
        get => authentication_LDAPAuthenticationType;
        set => SetPropertyValue(Authentication_LDAPAuthenticationTypePropertyName, ref authentication_LDAPAuthenticationType, value);
    }

    // A missing base DN only raises a warning and does not block saving. The other LDAP fields use
    // error rules.
    [RuleRequiredField("VR_SystemSetup_Authentication_LDAPBaseDN_LDAPBaseDN_should_not_be_empty", "Save", TargetCriteria = "Authentication_IsLDAPAuthenticationEnabled = True", ResultType = ValidationResultType.Warning, InvertResult = false, SkipNullOrEmptyValues = false, Name = "LDAPBaseDN_should_not_be_empty", CustomMessageTemplate = "")]
    [Size(Authentication_LDAPBaseDNPropertySize)]
    public string Authentication_LDAPBaseDN
    {
        get => authentication_LDAPBaseDN;
        // The base DN is trimmed like other strings. An all-space value becomes empty and triggers
        // the warning while LDAP sign-in is enabled.
        set => SetPropertyValue(Authentication_LDAPBaseDNPropertyName, ref authentication_LDAPBaseDN, StringUtils.TrimToEmptyString(value));
    }

    // Domain, host, login user and password are required only while LDAP sign-in is enabled. When
    // it is off, they may be empty.
    [RuleRequiredField("VR_SystemSetup_Authentication_LDAPDomainName_RequiredField", "Save", TargetCriteria = "Authentication_IsLDAPAuthenticationEnabled = True", ResultType = ValidationResultType.Error, InvertResult = false, SkipNullOrEmptyValues = false, Name = "RequiredField", CustomMessageTemplate = "")]
    [Size(Authentication_LDAPDomainNamePropertySize)]
    public string Authentication_LDAPDomainName
    {
        get => authentication_LDAPDomainName;
        set => SetPropertyValue(Authentication_LDAPDomainNamePropertyName, ref authentication_LDAPDomainName, StringUtils.TrimToEmptyString(value));
    }

    // The filter has no validation rule and an unlimited size. It may stay empty even while LDAP
    // sign-in is enabled.
    [Size(Authentication_LDAPFilterPropertySize)]
    public string? Authentication_LDAPFilter
    {
        get => authentication_LDAPFilter;
        // The property type is nullable, but the setter stores an empty string for null, so
        // readers normally see empty rather than null.
        set => SetPropertyValue(Authentication_LDAPFilterPropertyName, ref authentication_LDAPFilter, StringUtils.TrimToEmptyString(value));
    }

    // The host is checked only when LDAP sign-in is enabled.
    // ILDAPAuthenticationConfiguration.LDAPHost returns whatever is stored, including an empty
    // string.
    [RuleRequiredField("VR_SystemSetup_Authentication_LDAPHost_RequiredField", "Save", TargetCriteria = "Authentication_IsLDAPAuthenticationEnabled = True", ResultType = ValidationResultType.Error, InvertResult = false, SkipNullOrEmptyValues = false, Name = "RequiredField", CustomMessageTemplate = "")]
    [Size(Authentication_LDAPHostPropertySize)]
    public string Authentication_LDAPHost
    {
        get => authentication_LDAPHost;
        set => SetPropertyValue(Authentication_LDAPHostPropertyName, ref authentication_LDAPHost, StringUtils.TrimToEmptyString(value));
    }

    // The password carries a value converter for storage. Unlike the JWT key, no Base64 step
    // happens in the property, so the getter returns the stored field as is.
    [RuleRequiredField("VR_SystemSetup_Authentication_LDAPLoginPassword_RequiredField", "Save", TargetCriteria = "Authentication_IsLDAPAuthenticationEnabled = True", ResultType = ValidationResultType.Error, InvertResult = false, SkipNullOrEmptyValues = false, Name = "RequiredField", CustomMessageTemplate = "")]
    [ValueConverter(typeof(Enterprise.Xpo.ValueConverters.SecurityValueConverter))]
    [Size(Authentication_LDAPLoginPasswordPropertySize)]
    public string? Authentication_LDAPLoginPassword
    {
        get => authentication_LDAPLoginPassword;
        // Trimming applies to passwords too, so leading or trailing spaces typed as part of a
        // password are removed before they are stored.
        set => SetPropertyValue(Authentication_LDAPLoginPasswordPropertyName, ref authentication_LDAPLoginPassword, StringUtils.TrimToEmptyString(value));
    }

    // The login user is required under the same LDAP condition as the host and the password.
    [RuleRequiredField("VR_SystemSetup_Authentication_LDAPLoginUser_RequiredField", "Save", TargetCriteria = "Authentication_IsLDAPAuthenticationEnabled = True", ResultType = ValidationResultType.Error, InvertResult = false, SkipNullOrEmptyValues = false, Name = "RequiredField", CustomMessageTemplate = "")]
    [Size(Authentication_LDAPLoginUserPropertySize)]
    public string Authentication_LDAPLoginUser
    {
        get => authentication_LDAPLoginUser;
        set => SetPropertyValue(Authentication_LDAPLoginUserPropertyName, ref authentication_LDAPLoginUser, StringUtils.TrimToEmptyString(value));
    }

    // The display format adds group separators according to the culture, so a port such as 50000
    // shows with a separator. The empty edit mask disables the default mask.
    [ModelDefault("DisplayFormat", "#,0.##")]
    [ModelDefault("EditMask", "")]
    public ushort Authentication_LDAPPort
    {
        get => authentication_LDAPPort;
        set => SetPropertyValue(Authentication_LDAPPortPropertyName, ref authentication_LDAPPort, value);
    }

    // This flag is mapped through IAuthenticationConfiguration.UseSSOLogonInXAF. Its default is
    // false.
    [ImmediatePostData]
    public bool Authentication_UseSSOLogonInXAF
    {
        get => authentication_UseSSOLogonInXAF;
        set => SetPropertyValue(Authentication_UseSSOLogonInXAFPropertyName, ref authentication_UseSSOLogonInXAF, value);
    }

    // DateInsert is read-only and aliased to its field. It changes only through OnSavingInternal.
    [ModelDefault("DisplayFormat", "G")]
    [ModelDefault("EditMask", "G")]
    [ElrivioVisibleInDetailView(false)]
    [ElrivioVisibleInListView(false)]
    [ElrivioVisibleInLookupListView(false)]
    [NonCloneable]
    [PersistentAlias("dateInsert")]
    [ReadOnlyPersistentProperty]
    public DateTime DateInsert => dateInsert;

    // Locking is disabled for DateUpdate, so its change on every save does not count as an
    // optimistic-locking conflict.
    [ModelDefault("DisplayFormat", "G")]
    [ModelDefault("EditMask", "G")]
    [ElrivioVisibleInDetailView(false)]
    [ElrivioVisibleInListView(false)]
    [ElrivioVisibleInLookupListView(false)]
    [IgnoreSystemObjectValidation]
    [LockingDisabled]
    [NonCloneable]
    [PersistentAlias("dateUpdate")]
    [ReadOnlyPersistentProperty]
    public DateTime DateUpdate => dateUpdate;

    // The duration editor works on this double of hours. The options attribute configures that
    // editor, and the value itself is not otherwise bounded here.
    [EditorAlias("ELRIVIO DoubleAsJiraTimeSpanPropertyEditor")]
    [TimeSpanEditorOptions(24, TimeSpanUnit.Hours, "1500d", "1d", "d", "0d", false)]
    public double Dms_DeletedDataRetentionDuration
    {
        get => dms_DeletedDataRetentionDuration;
        // Assigning a double directly bypasses the TimeSpan conversion, so the caller must already
        // supply hours, not days.
        set => SetPropertyValue(Dms_DeletedDataRetentionDurationPropertyName, ref dms_DeletedDataRetentionDuration, value);
    }

    // Durations are stored as hours in a double. For example, a 30-day retention is stored as 720.
    public TimeSpan Dms_DeletedDataRetentionDurationAsTimeSpan() => TimeSpan.FromHours(Dms_DeletedDataRetentionDuration);

    // This converts to total hours. For example, TimeSpan.FromDays(1.5) stores 36.
    public void SetDms_DeletedDataRetentionDuration(TimeSpan value) => Dms_DeletedDataRetentionDuration = value.TotalHours;

    // The document type selection flag is true for new records and is mapped through
    // IDmsConfiguration.ShowDocumentTypeSelection.
    [ImmediatePostData]
    public bool Dms_ShowDocumentTypeSelection
    {
        get => dms_ShowDocumentTypeSelection;
        set => SetPropertyValue(Dms_ShowDocumentTypeSelectionPropertyName, ref dms_ShowDocumentTypeSelection, value);
    }

    // The translator instructions have no size limit and no rule. An empty value is allowed.
    [Size(General_AiTranslatorInstructionsPropertySize)]
    public string? General_AiTranslatorInstructions
    {
        get => general_AiTranslatorInstructions;
        set => SetPropertyValue(General_AiTranslatorInstructionsPropertyName, ref general_AiTranslatorInstructions, StringUtils.TrimToEmptyString(value));
    }

    // The allowed drift between client time and database time is stored in hours and read through
    // the time-compare interface as a TimeSpan.
    [EditorAlias("ELRIVIO DoubleAsJiraTimeSpanPropertyEditor")]
    [TimeSpanEditorOptions(24, TimeSpanUnit.Hours, "1h", "0h", "h|m|s", "0h", false)]
    public double General_ClientAndDatabaseTimeAllowedRangeInterval
    {
        get => general_ClientAndDatabaseTimeAllowedRangeInterval;
        set => SetPropertyValue(General_ClientAndDatabaseTimeAllowedRangeIntervalPropertyName, ref general_ClientAndDatabaseTimeAllowedRangeInterval, value);
    }

    // The allowed drift is stored in hours. For example, 5 seconds is stored as about 0.0013889.
    public TimeSpan General_ClientAndDatabaseTimeAllowedRangeIntervalAsTimeSpan() => TimeSpan.FromHours(General_ClientAndDatabaseTimeAllowedRangeInterval);

    // The conversion keeps fractional hours without rounding. A value read back through the
    // AsTimeSpan method may therefore differ from the input only by floating-point rounding.
    public void SetGeneral_ClientAndDatabaseTimeAllowedRangeInterval(TimeSpan value) => General_ClientAndDatabaseTimeAllowedRangeInterval = value.TotalHours;

    // The currency symbol is required and limited to 10 characters. A value longer than the column
    // size is not shortened by the setter.
    [RuleRequiredField("VR_SystemSetup_General_CurrencySymbol_RequiredField", "Save", ResultType = ValidationResultType.Error, InvertResult = false, SkipNullOrEmptyValues = false, Name = "RequiredField", CustomMessageTemplate = "")]
    [Size(General_CurrencySymbolPropertySize)]
    public string General_CurrencySymbol
    {
        get => general_CurrencySymbol;
        set => SetPropertyValue(General_CurrencySymbolPropertyName, ref general_CurrencySymbol, StringUtils.TrimToEmptyString(value));
    }

    // The model cache flag is hidden from design-time views. In RegisterEntity it is the one
    // regular flag registered as not notifiable.
    [MemberDesignTimeVisibility(false)]
    [ImmediatePostData]
    public bool General_EnableModelCache
    {
        get => general_EnableModelCache;
        set => SetPropertyValue(General_EnableModelCachePropertyName, ref general_EnableModelCache, value);
    }

    // This is the only nullable duration. Null and zero differ: null passes on as no value, and
    // zero becomes TimeSpan.Zero.
    [EditorAlias("ELRIVIO DoubleAsJiraTimeSpanPropertyEditor")]
    [TimeSpanEditorOptions(24, TimeSpanUnit.Hours, "10000000d", "0h", "d|h|m", "0h", false)]
    public double? General_InactivityLogoffTime
    {
        get => general_InactivityLogoffTime;
        set => SetPropertyValue(General_InactivityLogoffTimePropertyName, ref general_InactivityLogoffTime, value);
    }

    // A null stored value means no inactivity log-off. It is passed on as null rather than as
    // zero.
    public TimeSpan? General_InactivityLogoffTimeAsTimeSpan()
    {
        // HasValue separates the stored null from any number, including zero.
        if (!General_InactivityLogoffTime.HasValue)
        {
            return null;
        }

        // TimeSpan.FromHours throws OverflowException for a value beyond the TimeSpan range. A
        // very large stored number therefore fails here instead of being clamped.
        return TimeSpan.FromHours(General_InactivityLogoffTime.Value);
    }

    // Null is kept as null. For example, 90 minutes is stored as 1.5.
    public void SetGeneral_InactivityLogoffTime(TimeSpan? value) => General_InactivityLogoffTime = value?.TotalHours;

    // The comparison flag and the allowed drift are read together by
    // IClientAndDatabaseTimeCompareConfiguration.
    [ImmediatePostData]
    public bool General_IsClientAndDatabaseTimeCompareEnabled
    {
        get => general_IsClientAndDatabaseTimeCompareEnabled;
        set => SetPropertyValue(General_IsClientAndDatabaseTimeCompareEnabledPropertyName, ref general_IsClientAndDatabaseTimeCompareEnabled, value);
    }

    // This editor offers only the languages returned by General_LanguageDataSource and cannot be
    // edited in views.
    [ModelDefault("AllowEdit", "False")]
    [ImmediatePostData]
    [EnumPropertyEditorOptions(DataSourceMethod = "General_LanguageDataSource")]
    public ElrivioLanguage General_Language
    {
        // Languages can still be set through IGeneralConfiguration.Language. The AllowEdit setting
        // only affects the views.
        get => general_Language;
        set => SetPropertyValue(General_LanguagePropertyName, ref general_Language, value);
    }

    // The new-tab position is set to First for new records.
    [ImmediatePostData]
    public ElrivioPosition General_NewTabPosition
    {
        get => general_NewTabPosition;
        set => SetPropertyValue(General_NewTabPositionPropertyName, ref general_NewTabPosition, value);
    }

    // The update server address is stored as plain trimmed text, up to 255 characters, with no
    // format check.
    [Size(General_NewVersionServerPropertySize)]
    public string General_NewVersionServer
    {
        get => general_NewVersionServer;
        set => SetPropertyValue(General_NewVersionServerPropertyName, ref general_NewVersionServer, StringUtils.TrimToEmptyString(value));
    }

    // Regional format is not editable in views, but IGeneralConfiguration.RegionalFormat still
    // assigns it through this setter.
    [ModelDefault("AllowEdit", "False")]
    [ImmediatePostData]
    public ElrivioRegionalFormat General_RegionalFormat
    {
        get => general_RegionalFormat;
        set => SetPropertyValue(General_RegionalFormatPropertyName, ref general_RegionalFormat, value);
    }

    // Release mode starts as TestRelease for every new record.
    [ImmediatePostData]
    public ReleaseMode General_ReleaseMode
    {
        get => general_ReleaseMode;
        set => SetPropertyValue(General_ReleaseModePropertyName, ref general_ReleaseMode, value);
    }

    [Delayed(true)]
    [ElrivioImageEditor]
    public byte[]? General_ReportLogo
    {
        // The logo is a delayed property. The image bytes are loaded from the database only when
        // this getter is first used.
        get => GetDelayedPropertyValue<byte[]>(General_ReportLogoPropertyName);
        // Assigning null stores an empty logo. Any byte array is accepted, with no image or size
        // check.
        set => SetDelayedPropertyValue(General_ReportLogoPropertyName, value);
    }

    // The tab header location starts at Top. IGeneralConfiguration.TabHeaderLocation reads and
    // writes it.
    [ImmediatePostData]
    public ElrivioLayoutLocation General_TabHeaderLocation
    {
        get => general_TabHeaderLocation;
        set => SetPropertyValue(General_TabHeaderLocationPropertyName, ref general_TabHeaderLocation, value);
    }

    // Tab header orientation has no default in AfterConstructionCore, so a new record keeps the
    // enum's zero value.
    [ImmediatePostData]
    public ElrivioOrientation General_TabHeaderOrientation
    {
        get => general_TabHeaderOrientation;
        set => SetPropertyValue(General_TabHeaderOrientationPropertyName, ref general_TabHeaderOrientation, value);
    }

    // The unique index pairs Guid with GCRecord. Uniqueness therefore holds among records with the
    // same deletion marker, not across live and deleted records.
    [ElrivioVisibleInDetailView(false)]
    [ElrivioVisibleInListView(false)]
    [ElrivioVisibleInLookupListView(false)]
    [NonCloneable]
    [Indexed("GCRecord", Unique = true)]
    public Guid Guid
    {
        get => guid;
        // The Guid goes through SetPropertyValue, so changing it is tracked. The lookups then no
        // longer find the record under Identifier.
        set => SetPropertyValue(GuidPropertyName, ref guid, value);
    }

    // Id is the key. It is stored as smallint in the model below, so values must stay within the
    // Int16 range even though the property is an int.
    [Key(true)]
    [ModelDefault("DisplayFormat", "#,0.##")]
    [ModelDefault("EditMask", "")]
    [ElrivioVisibleInDetailView(false)]
    [ElrivioVisibleInListView(false)]
    [ElrivioVisibleInLookupListView(false)]
    public int Id
    {
        // The key is read straight from the field.
        get => id;
        // The key is assigned directly, without change notification, so setting it is not tracked
        // as an edit.
        set => id = value;
    }

    // IdOriginal is hidden from every view and not editable. It is written by
    // AfterConstructionCore and the save fallback.
    [ModelDefault("AllowEdit", "False")]
    [ElrivioVisibleInDetailView(false)]
    [ElrivioVisibleInListView(false)]
    [ElrivioVisibleInLookupListView(false)]
    [NonCloneable]
    [Indexed("GCRecord", Unique = true)]
    [Size(IdOriginalPropertySize)]
    [LocalizableData(false)]
    public string IdOriginal
    {
        get => idOriginal;
        // The setter trims like other strings, so a value of spaces becomes empty, and the save
        // fallback then replaces it with the Guid text.
        set => SetPropertyValue(IdOriginalPropertyName, ref idOriginal, StringUtils.TrimToEmptyString(value));
    }

    // The host and sender address are required only while mail is enabled.
    [RuleRequiredField("VR_SystemSetup_Mail_HostName_RequiredField", "Save", TargetCriteria = "Mail_IsEnabled = True", ResultType = ValidationResultType.Error, InvertResult = false, SkipNullOrEmptyValues = false, Name = "RequiredField", CustomMessageTemplate = "")]
    [Size(Mail_HostNamePropertySize)]
    public string Mail_HostName
    {
        // The host name is checked only while mail is enabled. ToSmtpOptions copies it whether or
        // not it is empty.
        get => mail_HostName;
        set => SetPropertyValue(Mail_HostNamePropertyName, ref mail_HostName, StringUtils.TrimToEmptyString(value));
    }

    // Mail_IsEnabled is the criteria of the Disabled Smtp appearance rule and of the host and
    // sender required rules. ImmediatePostData makes the view react as soon as it is toggled.
    [ImmediatePostData]
    public bool Mail_IsEnabled
    {
        get => mail_IsEnabled;
        // With mail off, the appearance rule disables authentication, host, password, port, socket
        // options, timeout and user name. The attachment limits and sender address stay editable.
        set => SetPropertyValue(Mail_IsEnabledPropertyName, ref mail_IsEnabled, value);
    }

    // The attachment count has no range rule. The setter accepts any int, and the value is one
    // factor of the stored total.
    [ModelDefault("DisplayFormat", "#,0.##")]
    [ModelDefault("EditMask", "")]
    public int Mail_MaxAttachmentCount
    {
        get => mail_MaxAttachmentCount;
        // A change to the count reaches OnChangedCore by this property name, which queues the
        // recalculation of Mail_MaxAllAttachmentsSize.
        set => SetPropertyValue(Mail_MaxAttachmentCountPropertyName, ref mail_MaxAttachmentCount, value);
    }

    [ModelDefault("DisplayFormat", "#,0.##")]
    [ModelDefault("EditMask", "")]
    [EditorAlias("ELRIVIO FileSizePropertyEditor")]
    public long Mail_MaxAttachmentSize
    {
        // Changing the size also queues the recalculation. For example, raising it to 2,000 bytes
        // with a count of 20 gives 40,000 bytes after the update runs.
        get => mail_MaxAttachmentSize;
        set => SetPropertyValue(Mail_MaxAttachmentSizePropertyName, ref mail_MaxAttachmentSize, value);
    }

    // The per-mailing email count starts at 300 and is an int with no range rule.
    [ModelDefault("DisplayFormat", "#,0.##")]
    [ModelDefault("EditMask", "")]
    public int Mail_MaxEmailCountPerMailing
    {
        get => mail_MaxEmailCountPerMailing;
        set => SetPropertyValue(Mail_MaxEmailCountPerMailingPropertyName, ref mail_MaxEmailCountPerMailing, value);
    }

    // Only this required rule depends on Mail_IsEnabled. The class-level validity rule runs on
    // every save, so StringUtils.IsValidEmail decides whether an empty address can pass when mail
    // is off.
    [RuleRequiredField("VR_SystemSetup_Mail_OutgoingMailAddress_RequiredField", "Save", TargetCriteria = "Mail_IsEnabled = True", ResultType = ValidationResultType.Error, InvertResult = false, SkipNullOrEmptyValues = false, Name = "RequiredField", CustomMessageTemplate = "")]
    [Size(Mail_OutgoingMailAddressPropertySize)]
    public string Mail_OutgoingMailAddress
    {
        get => mail_OutgoingMailAddress;
        set => SetPropertyValue(Mail_OutgoingMailAddressPropertyName, ref mail_OutgoingMailAddress, StringUtils.TrimToEmptyString(value));
    }

    // The mail password is not required. The appearance rules disable it when mail or
    // authentication is off, but the stored value is kept.
    [ValueConverter(typeof(Enterprise.Xpo.ValueConverters.SecurityValueConverter))]
    [Size(Mail_PasswordPropertySize)]
    public string? Mail_Password
    {
        get => mail_Password;
        set => SetPropertyValue(Mail_PasswordPropertyName, ref mail_Password, StringUtils.TrimToEmptyString(value));
    }

    // Mail_Port is passed unchanged into the SMTP options. The appearance rule disables it while
    // mail is off.
    [ModelDefault("DisplayFormat", "#,0.##")]
    [ModelDefault("EditMask", "")]
    public int Mail_Port
    {
        get => mail_Port;
        set => SetPropertyValue(Mail_PortPropertyName, ref mail_Port, value);
    }

    // The socket option enum goes straight into SocketOptions in ToSmtpOptions.
    [ImmediatePostData]
    public ElrivioSecureSocketOptions Mail_SecureSocketOptions
    {
        get => mail_SecureSocketOptions;
        set => SetPropertyValue(Mail_SecureSocketOptionsPropertyName, ref mail_SecureSocketOptions, value);
    }

    // The timeout is stored in hours. For example, 0.5 means thirty minutes.
    [EditorAlias("ELRIVIO DoubleAsJiraTimeSpanPropertyEditor")]
    [TimeSpanEditorOptions(24, TimeSpanUnit.Hours, "30m", "0h", "m|s|ms", "0h", false)]
    public double Mail_Timeout
    {
        get => mail_Timeout;
        set => SetPropertyValue(Mail_TimeoutPropertyName, ref mail_Timeout, value);
    }

    // This reads the stored hours. For example, 0.5 becomes 30 minutes.
    public TimeSpan Mail_TimeoutAsTimeSpan() => TimeSpan.FromHours(Mail_Timeout);

    // A 10-second timeout is stored as 10 / 3600, which is about 0.0027778 hours.
    public void SetMail_Timeout(TimeSpan value) => Mail_Timeout = value.TotalHours;

    // This flag drives the Disabled Authentication rule. User name and password are editable only
    // when mail is enabled and authentication is on, because the Smtp rule also disables both.
    [ImmediatePostData]
    public bool Mail_UseAuthentication
    {
        get => mail_UseAuthentication;
        // ToSmtpOptions copies the flag, the user name and the password together. The credentials
        // are passed even when the flag is false.
        set => SetPropertyValue(Mail_UseAuthenticationPropertyName, ref mail_UseAuthentication, value);
    }

    // The user name has no required rule, even with authentication enabled.
    [Size(Mail_UserNamePropertySize)]
    public string Mail_UserName
    {
        get => mail_UserName;
        set => SetPropertyValue(Mail_UserNamePropertyName, ref mail_UserName, StringUtils.TrimToEmptyString(value));
    }

    // The archive path is plain trimmed text, up to 1000 characters. Nothing here checks that the
    // directory exists.
    [Size(Maintenance_DataArchivingDirectoryPathPropertySize)]
    public string? Maintenance_DataArchivingDirectoryPath
    {
        get => maintenance_DataArchivingDirectoryPath;
        set => SetPropertyValue(Maintenance_DataArchivingDirectoryPathPropertyName, ref maintenance_DataArchivingDirectoryPath, StringUtils.TrimToEmptyString(value));
    }

    // The pause between clean operations is stored in hours. It starts at zero because
    // AfterConstructionCore does not set it.
    [EditorAlias("ELRIVIO DoubleAsJiraTimeSpanPropertyEditor")]
    [TimeSpanEditorOptions(24, TimeSpanUnit.Hours, "10000000d", "0h", "d|h|m", "0h", false)]
    public double Maintenance_TypeCleanOperationSleepInterval
    {
        get => maintenance_TypeCleanOperationSleepInterval;
        set => SetPropertyValue(Maintenance_TypeCleanOperationSleepIntervalPropertyName, ref maintenance_TypeCleanOperationSleepInterval, value);
    }

    // This reads the stored hours. For example, 2 becomes two hours between clean operations.
    public TimeSpan Maintenance_TypeCleanOperationSleepIntervalAsTimeSpan() => TimeSpan.FromHours(Maintenance_TypeCleanOperationSleepInterval);

    // This is what the ICleanTypeMaintenance setter calls. For example, a 30-minute TimeSpan is
    // stored as 0.5.
    public void SetMaintenance_TypeCleanOperationSleepInterval(TimeSpan value) => Maintenance_TypeCleanOperationSleepInterval = value.TotalHours;

    // The admin password rules below are independent bytes. They start at zero and can be read and
    // written through IPasswordConfiguration.
    [ImmediatePostData]
    public byte Password_AdminMaxLength
    {
        get => password_AdminMaxLength;
        set => SetPropertyValue(Password_AdminMaxLengthPropertyName, ref password_AdminMaxLength, value);
    }

    // Each admin count or length change posts immediately from the view, as with every password
    // policy property.
    [ImmediatePostData]
    public byte Password_AdminMinDigitCount
    {
        get => password_AdminMinDigitCount;
        set => SetPropertyValue(Password_AdminMinDigitCountPropertyName, ref password_AdminMinDigitCount, value);
    }

    [ImmediatePostData]
    public byte Password_AdminMinLength
    {
        get => password_AdminMinLength;
        set => SetPropertyValue(Password_AdminMinLengthPropertyName, ref password_AdminMinLength, value);
    }

    [ImmediatePostData]
    public byte Password_AdminMinLowerLetterCount
    {
        get => password_AdminMinLowerLetterCount;
        set => SetPropertyValue(Password_AdminMinLowerLetterCountPropertyName, ref password_AdminMinLowerLetterCount, value);
    }

    [ImmediatePostData]
    public byte Password_AdminMinSpecialCharacterCount
    {
        get => password_AdminMinSpecialCharacterCount;
        set => SetPropertyValue(Password_AdminMinSpecialCharacterCountPropertyName, ref password_AdminMinSpecialCharacterCount, value);
    }

    // The minimum unique character count is stored like the other admin counts, as a byte from 0
    // to 255.
    [ImmediatePostData]
    public byte Password_AdminMinUniqueCharacterCount
    {
        get => password_AdminMinUniqueCharacterCount;
        set => SetPropertyValue(Password_AdminMinUniqueCharacterCountPropertyName, ref password_AdminMinUniqueCharacterCount, value);
    }

    [ImmediatePostData]
    public byte Password_AdminMinUpperLetterCount
    {
        get => password_AdminMinUpperLetterCount;
        set => SetPropertyValue(Password_AdminMinUpperLetterCountPropertyName, ref password_AdminMinUpperLetterCount, value);
    }

    // The user name exclusion flag starts as false for new records.
    [ImmediatePostData]
    public bool Password_ExcludeUserName
    {
        get => password_ExcludeUserName;
        set => SetPropertyValue(Password_ExcludeUserNamePropertyName, ref password_ExcludeUserName, value);
    }

    // The expiration is stored in hours and starts at zero for new records.
    [ImmediatePostData]
    [EditorAlias("ELRIVIO DoubleAsJiraTimeSpanPropertyEditor")]
    [TimeSpanEditorOptions(24, TimeSpanUnit.Hours, "10000000d", "0h", "d", "0h", false)]
    public double Password_Expiration
    {
        get => password_Expiration;
        set => SetPropertyValue(Password_ExpirationPropertyName, ref password_Expiration, value);
    }

    // A zero value converts to TimeSpan.Zero.
    public TimeSpan Password_ExpirationAsTimeSpan() => TimeSpan.FromHours(Password_Expiration);

    // This is the IPasswordConfiguration.SetExpiration path. For example, 90 days is stored as
    // 2160 hours.
    public void SetPassword_Expiration(TimeSpan value) => Password_Expiration = value.TotalHours;

    // The failed-login reset interval starts at two minutes, stored in hours.
    [ImmediatePostData]
    [EditorAlias("ELRIVIO DoubleAsJiraTimeSpanPropertyEditor")]
    [TimeSpanEditorOptions(24, TimeSpanUnit.Hours, "10000000d", "1m", "d|h|m", "0h", false)]
    public double Password_FailedLoginResetInterval
    {
        get => password_FailedLoginResetInterval;
        set => SetPropertyValue(Password_FailedLoginResetIntervalPropertyName, ref password_FailedLoginResetInterval, value);
    }

    // A value of 2 minutes is stored as about 0.033333 hours.
    public TimeSpan Password_FailedLoginResetIntervalAsTimeSpan() => TimeSpan.FromHours(Password_FailedLoginResetInterval);

    // The reset interval setter is used both by AfterConstructionCore and by
    // IPasswordConfiguration.SetFailedLoginResetInterval.
    public void SetPassword_FailedLoginResetInterval(TimeSpan value) => Password_FailedLoginResetInterval = value.TotalHours;

    // The lockdown duration starts at fifteen seconds, stored in hours.
    [ImmediatePostData]
    [EditorAlias("ELRIVIO DoubleAsJiraTimeSpanPropertyEditor")]
    [TimeSpanEditorOptions(24, TimeSpanUnit.Hours, "10000000d", "15s", "d|h|m", "0h", false)]
    public double Password_LockDownDuration
    {
        get => password_LockDownDuration;
        set => SetPropertyValue(Password_LockDownDurationPropertyName, ref password_LockDownDuration, value);
    }

    // A value of 15 seconds is stored as about 0.0041667 hours.
    public TimeSpan Password_LockDownDurationAsTimeSpan() => TimeSpan.FromHours(Password_LockDownDuration);

    // The lockdown setter is reached through IPasswordConfiguration.SetLockDownDuration as well as
    // construction.
    public void SetPassword_LockDownDuration(TimeSpan value) => Password_LockDownDuration = value.TotalHours;

    // The attempt count is the only password policy byte with a non-zero default, which is 3.
    [ImmediatePostData]
    public byte Password_MaxAttemptCount
    {
        get => password_MaxAttemptCount;
        set => SetPropertyValue(Password_MaxAttemptCountPropertyName, ref password_MaxAttemptCount, value);
    }

    // The user password rules mirror the admin ones and start at zero. IPasswordConfiguration maps
    // each one separately.
    [ImmediatePostData]
    public byte Password_UserMaxLength
    {
        get => password_UserMaxLength;
        set => SetPropertyValue(Password_UserMaxLengthPropertyName, ref password_UserMaxLength, value);
    }

    [ImmediatePostData]
    public byte Password_UserMinDigitCount
    {
        get => password_UserMinDigitCount;
        set => SetPropertyValue(Password_UserMinDigitCountPropertyName, ref password_UserMinDigitCount, value);
    }

    [ImmediatePostData]
    public byte Password_UserMinLength
    {
        get => password_UserMinLength;
        set => SetPropertyValue(Password_UserMinLengthPropertyName, ref password_UserMinLength, value);
    }

    [ImmediatePostData]
    public byte Password_UserMinLowerLetterCount
    {
        get => password_UserMinLowerLetterCount;
        set => SetPropertyValue(Password_UserMinLowerLetterCountPropertyName, ref password_UserMinLowerLetterCount, value);
    }

    [ImmediatePostData]
    public byte Password_UserMinSpecialCharacterCount
    {
        get => password_UserMinSpecialCharacterCount;
        set => SetPropertyValue(Password_UserMinSpecialCharacterCountPropertyName, ref password_UserMinSpecialCharacterCount, value);
    }

    // The user unique character count is the last user policy. Like the others, it is a plain
    // byte.
    [ImmediatePostData]
    public byte Password_UserMinUniqueCharacterCount
    {
        get => password_UserMinUniqueCharacterCount;
        set => SetPropertyValue(Password_UserMinUniqueCharacterCountPropertyName, ref password_UserMinUniqueCharacterCount, value);
    }

    [ImmediatePostData]
    public byte Password_UserMinUpperLetterCount
    {
        get => password_UserMinUpperLetterCount;
        set => SetPropertyValue(Password_UserMinUpperLetterCountPropertyName, ref password_UserMinUpperLetterCount, value);
    }

    // The preferred body format for report delivery is read and written through
    // IReportDeliveryConfiguration.
    [ImmediatePostData]
    public MailBodyFormat ReportDelivery_DefaultPreferedMailBodyFormat
    {
        get => reportDelivery_DefaultPreferedMailBodyFormat;
        set => SetPropertyValue(ReportDelivery_DefaultPreferedMailBodyFormatPropertyName, ref reportDelivery_DefaultPreferedMailBodyFormat, value);
    }

    // The total has no setter. Its stored field changes only through the calculation registered in
    // InitializePropertyCalculation, and IMailConfiguration exposes it read-only.
    [ModelDefault("DisplayFormat", "#,0.##")]
    [ModelDefault("EditMask", "")]
    [EditorAlias("ELRIVIO FileSizePropertyEditor")]
    [PersistentAlias("mail_MaxAllAttachmentsSize")]
    public long Mail_MaxAllAttachmentsSize => this.GetCalculatedPropertyValue<long>(Mail_MaxAllAttachmentsSizePropertyName, ref mail_MaxAllAttachmentsSize);

    // The default group is a reference to another persistent object. The RefId property below
    // exposes its Id.
    [ImmediatePostData]
    public ReportDeliveryGroup? ReportDelivery_DefaultGroup
    {
        get => reportDelivery_DefaultGroup;
        // Setting the reference directly bypasses the key lookup that the RefId setter performs.
        set => SetPropertyValue(ReportDelivery_DefaultGroupPropertyName, ref reportDelivery_DefaultGroup, value);
    }

    // The RefId property is hidden from views and not cloned. It lets a caller set the group by Id
    // instead of by object.
    [Browsable(false)]
    [NonCloneable]
    [PersistentAlias("ReportDelivery_DefaultGroup.Id")]
    [RefId]
    public int? ReportDelivery_DefaultGroupRefId
    {
        // The id is read through the navigation property, so it is null whenever no group is
        // assigned.
        get => ReportDelivery_DefaultGroup?.Id;
        set
        {
            // Assignments made while the object is loading are ignored. The reference itself is
            // already being restored, and resolving it again here would trigger a lookup.
            if (IsLoading)
            {
                return;
            }

            // A null id clears the reference instead of looking anything up.
            if (!value.HasValue)
            {
                // A null id clears the group through the normal setter, so the change is tracked
                // like any other edit.
                ReportDelivery_DefaultGroup = null;
                return;
            }

            // An id that matches no record throws. The caller never gets a silently cleared
            // reference.
            ReportDelivery_DefaultGroup = ((IElrivioDataAccessor)ElrivioSession).GetObjectByKey<ReportDeliveryGroup>(value.Value, false)
                ?? throw new InvalidOperationException($"The record of type 'ReportDeliveryGroup' with the key '{value}' was not found!");
        }
    }

    // The default mail body template can be set directly or through its RefId companion below.
    [ImmediatePostData]
    public BaseReport? ReportDelivery_DefaultMailBodyTemplate
    {
        get => reportDelivery_DefaultMailBodyTemplate;
        set => SetPropertyValue(ReportDelivery_DefaultMailBodyTemplatePropertyName, ref reportDelivery_DefaultMailBodyTemplate, value);
    }

    // This mirrors the group RefId and is declared the same way.
    [Browsable(false)]
    [NonCloneable]
    [PersistentAlias("ReportDelivery_DefaultMailBodyTemplate.Id")]
    [RefId]
    public int? ReportDelivery_DefaultMailBodyTemplateRefId
    {
        // The id is read through the navigation property, so it is null whenever no template is
        // assigned.
        get => ReportDelivery_DefaultMailBodyTemplate?.Id;
        set
        {
            // Assignments made while loading are skipped for the same reason as the group id.
            if (IsLoading)
            {
                return;
            }

            // A missing id clears the template, as with the group.
            if (!value.HasValue)
            {
                // Clearing goes through the property setter, so the change is recorded.
                ReportDelivery_DefaultMailBodyTemplate = null;
                return;
            }

            // An unknown key throws instead of leaving the template unchanged or empty.
            ReportDelivery_DefaultMailBodyTemplate = ((IElrivioDataAccessor)ElrivioSession).GetObjectByKey<BaseReport>(value.Value, false)
                ?? throw new InvalidOperationException($"The record of type 'BaseReport' with the key '{value}' was not found!");
        }
    }

    #endregion Properties

    #region Object events

    // OnLoading only delegates to the base, and no class-specific step runs while loading.
    protected override void OnLoading()
    {
        base.OnLoading();
    }

    // OnLoaded likewise adds nothing beyond the base.
    protected override void OnLoaded()
    {
        base.OnLoaded();
    }

    // The base handling runs first, so the class-specific reaction sees the value already stored.
    protected override void OnChangedInternal(ElrivioMemberInfo? memberInfo, string? propertyName, object? oldValue, object? newValue)
    {
        // The base reaction runs first for every property change.
        base.OnChangedInternal(memberInfo, propertyName, oldValue, newValue);

        // The class reaction then runs with the same arguments, including null names or values.
        OnChangedCore(memberInfo, propertyName, oldValue, newValue);
    }

    // The incoming name is compared with nameof of the two factors. For example, changing
    // Mail_MaxAttachmentCount from 20 to 25 queues a recalculation, while changing Mail_Port
    // queues nothing.
    private void OnChangedCore(ElrivioMemberInfo? memberInfo, string? propertyName, object? oldValue, object? newValue)
    {
        // Mail_MaxAllAttachmentsSize is stored rather than computed on every read. Changing either
        // factor has to queue a recalculation, or the stored total would keep the old product.
        if (propertyName == nameof(Mail_MaxAttachmentSize) || propertyName == nameof(Mail_MaxAttachmentCount))
        {
            // Only the request is registered here, and the product is computed later by the
            // UpdateAction set in InitializePropertyCalculation.
            this.RegisterPropertyUpdateRequest(nameof(Mail_MaxAllAttachmentsSize));
        }
    }

    // This runs on every save, including the first one.
    protected override void OnSavingInternal()
    {
        // The base save handling runs before IdOriginal and the timestamps are set.
        base.OnSavingInternal();

        // This covers a record created without going through the identifier setup. IdOriginal must
        // not be saved blank because it takes part in a unique index together with GCRecord.
        if (string.IsNullOrWhiteSpace(IdOriginal))
        {
            // Guid here refers to the instance property, not the type. For a record carrying
            // Identifier, the text matches what AfterConstructionCore assigns.
            IdOriginal = Guid.ToString();
        }

        // A single timestamp is taken so that a new record gets identical insert and update times.
        DateTime now = DateTimeProvider.Now;

        // The insert time is written only once, while the object has never been saved. Later saves
        // must keep it unchanged.
        if (IsNewObject)
        {
            // DateInsert has no setter, so the field is written by reference through
            // SetPropertyValue under the property name.
            SetPropertyValue(nameof(DateInsert), ref dateInsert, now);
        }

        // The update time is refreshed on every save, including the first one.
        SetPropertyValue(nameof(DateUpdate), ref dateUpdate, now);
    }

    protected override void OnSavedInternal()
    {
        // OnSavedInternal only delegates to the base.
        base.OnSavedInternal();
    }

    protected override void OnDeletingInternal()
    {
        // Deletion adds no class-specific step. With deferred deletion the record is marked rather
        // than removed, so IsNullOrDeleted checks elsewhere still matter.
        base.OnDeletingInternal();
    }

    protected override void OnDeletedInternal()
    {
        // OnDeletedInternal only delegates to the base.
        base.OnDeletedInternal();
    }

    #endregion Object events

    #region Persistent property calculation

    public override void InitializePersistentPropertyCalculations(CalculatedProperty property)
    {
        // Base calculations are set up before this class adds its own.
        base.InitializePersistentPropertyCalculations(property);

        // The base calculations are initialized first. This method then adds only the formulas for
        // this class.
        InitializePropertyCalculation(property);
    }

    // This supplies the formula for each calculated persistent property this class declares. The
    // base class has already set up its own properties, so only the names handled here are
    // touched.
    private void InitializePropertyCalculation(CalculatedProperty property)
    {
        // Calculated properties whose names do not match keep whatever the base configured.
        if (property.PropertyName == nameof(Mail_MaxAllAttachmentsSize))
        {
            // The total is the per-attachment size times the attachment count. For example, 1,000
            // bytes per attachment with a limit of 20 attachments gives 20,000 bytes. Both
            // operands are widened to long before multiplying, so the product only overflows if it
            // goes past the long range.
            property.UpdateAction = () => Mail_MaxAttachmentSize * Mail_MaxAttachmentCount;
        }
    }

    #endregion Persistent property calculation

    #region Validation

    protected override void CheckModel()
    {
        // CheckModel only runs the base model checks. No extra validation happens here.
        base.CheckModel();
    }

    #endregion Validation

    #region Configuration access

    // This throws instead of returning null when the record is missing or marked deleted. Callers
    // can therefore use the result without checking it.
    protected static T GetConfigurationInternal<T>(IElrivioDataAccessor accessor) where T : SystemSetup
    {
        // The lookup returns null when no record has Identifier.
        T configuration = FindConfigurationInternal<T>(accessor);

        // IsNullOrDeleted treats a deletion-marked record the same as a missing one.
        if (configuration.IsNullOrDeleted())
        {
            // The exception tells callers that setup has not created the record yet.
            throw new InvalidOperationException("System configuration is not in the database!");
        }

        return configuration;
    }

    // This is the asynchronous form of GetConfigurationInternal and fails in the same cases.
    protected static async Task<T> GetConfigurationInternalAsync<T>(IElrivioDataAccessor accessor) where T : SystemSetup
    {
        // The asynchronous lookup is awaited before the same null-or-deleted test runs.
        T configuration = await FindConfigurationInternalAsync<T>(accessor);

        if (configuration.IsNullOrDeleted())
        {
            throw new InvalidOperationException("System configuration is not in the database!");
        }

        return configuration;
    }

    // A new object is created only when no live record with the Identifier exists. Otherwise the
    // call either throws or, when throwExcptionIfAlreadyExists is false, hands back the existing
    // record unchanged. The new object is not saved here.
    public static T CreateConfiguration<T>(IElrivioSession session, bool throwExcptionIfAlreadyExists = true) where T : SystemSetup
    {
        // The lookup uses the session as the accessor and applies the same Guid filter as the Get
        // methods.
        T configuration = FindConfigurationInternal<T>(session);

        // A record that is marked deleted counts as absent, so a new one is created next to it.
        // The unique Guid plus GCRecord index still allows this.
        if (configuration.IsNullOrDeleted())
        {
            // The object is created through the class info for T, so a derived configuration type
            // gets its own AfterConstruction defaults, including the fixed Guid.
            configuration = (T)session.GetClassInfo<T>().CreateNewObject(session.Session);
        }
        else if (throwExcptionIfAlreadyExists)
        {
            // With the default arguments, a second call for an existing live record fails here
            // instead of returning a duplicate.
            throw new InvalidOperationException("System configuration is already exist in the database!");
        }

        // The result is either the new unsaved object or, when throwing is disabled, the existing
        // record.
        return configuration;
    }

    // There is at most one configuration record, and it is found by the fixed Identifier Guid, not
    // by Id. If the record is missing, FirstOrDefault yields null, and callers check for that.
    private static T FindConfigurationInternal<T>(IElrivioDataAccessor accessor) where T : SystemSetup
    {
        // The Guid comparison is translated into a query. If more than one row matched,
        // FirstOrDefault would return just one of them.
        return accessor.Query<T>().FirstOrDefault(x => x.Guid == Identifier);
    }

    // This is the asynchronous twin of FindConfigurationInternal. The same rule applies: the
    // lookup is by the fixed Guid, and a missing record yields null.
    private static Task<T> FindConfigurationInternalAsync<T>(IElrivioDataAccessor accessor) where T : SystemSetup
    {
        // FirstOrDefaultAsync yields null when nothing matches, exactly like the synchronous
        // lookup.
        return accessor.Query<T>().FirstOrDefaultAsync(x => x.Guid == Identifier);
    }

    #endregion Configuration access

    #region IClientAndDatabaseTimeCompareConfiguration

    // The time-compare interface is read-only. It returns the stored flag without conversion.
    bool IClientAndDatabaseTimeCompareConfiguration.IsClientAndDatabaseTimeCompareEnabled => General_IsClientAndDatabaseTimeCompareEnabled;
    // The interface exposes the interval as a TimeSpan, so the stored hours go through the same
    // conversion as the public helper.
    TimeSpan IClientAndDatabaseTimeCompareConfiguration.ClientAndDatabaseTimeAllowedRangeInterval => General_ClientAndDatabaseTimeAllowedRangeIntervalAsTimeSpan();

    #endregion IClientAndDatabaseTimeCompareConfiguration

    #region ICleanTypeMaintenance, IReindexTypeMaintenance

    // Unlike the reindex settings, this queries the database on each call and returns only enabled
    // entries. It does not use the cached Maintenance_CleanTypeSettings list.
    async Task<ICleanTypeSetting[]> ICleanTypeMaintenance.GetCleanTypeSettingsAsync(CancellationToken cancellationToken)
    {
        // The filter runs in the query, and the cancellation token is passed to the array
        // materialization.
        ICleanTypeSetting[] settings = await ((IElrivioDataAccessor)ElrivioSession).Query<CleanTypeSetting>()
            .Where(x => x.IsEnabled)
            .ToArrayAsync(cancellationToken);

        // The CleanTypeSetting array is returned as ICleanTypeSetting[] by array covariance.
        // Storing a different implementation into it would throw ArrayTypeMismatchException.
        return settings;
    }

    // This returns every cached reindex setting and applies no enabled filter.
    IEnumerable<IReindexTypeSetting> IReindexTypeMaintenance.GetReindexTypeSettings() => Maintenance_ReindexTypeSettings.Cast<IReindexTypeSetting>();

    // Assignments through this interface are converted from TimeSpan to hours before they are
    // stored.
    TimeSpan ICleanTypeMaintenance.TypeCleanOperationSleepInterval { get => Maintenance_TypeCleanOperationSleepIntervalAsTimeSpan(); set => SetMaintenance_TypeCleanOperationSleepInterval(value); }
    // The interface setter goes through the public property, so the path is trimmed and null
    // becomes empty.
    string? ICleanTypeMaintenance.DataArchivingDirectoryPath { get => Maintenance_DataArchivingDirectoryPath; set => Maintenance_DataArchivingDirectoryPath = value; }

    #endregion ICleanTypeMaintenance, IReindexTypeMaintenance

    #region ILDAPAuthenticationConfiguration

    // The LDAP interface is read-only and returns the stored, trimmed values. Empty strings appear
    // when LDAP fields were never filled.
    string ILDAPAuthenticationConfiguration.LDAPHost => Authentication_LDAPHost;
    // The password returned here is the property value, so no Base64 decoding applies, unlike
    // JwtKey.
    string? ILDAPAuthenticationConfiguration.LDAPPassword => Authentication_LDAPLoginPassword;
    string ILDAPAuthenticationConfiguration.LDAPUser => Authentication_LDAPLoginUser;
    string ILDAPAuthenticationConfiguration.LDAPBaseDN => Authentication_LDAPBaseDN;
    string? ILDAPAuthenticationConfiguration.LDAPFilter => Authentication_LDAPFilter;
    // The port comes back unconverted as ushort.
    ushort ILDAPAuthenticationConfiguration.LDAPPort => Authentication_LDAPPort;
    LDAPAuthenticationType ILDAPAuthenticationConfiguration.LDAPAuthenticationType => Authentication_LDAPAuthenticationType;

    #endregion ILDAPAuthenticationConfiguration

    #region IAuthenticationConfiguration

    // Every Get*Configuration accessor below goes through this method. They all return the same
    // single record, viewed through a different interface, and they all throw when it is missing.
    public static SystemSetup GetConfiguration(IElrivioDataAccessor accessor)
    {
        // The base type is used as T. The returned record can be any derived configuration saved
        // under Identifier.
        return GetConfigurationInternal<SystemSetup>(accessor);
    }

    public static Task<SystemSetup> GetConfigurationAsync(IElrivioDataAccessor accessor)
    {
        // The asynchronous form throws through the awaited task rather than synchronously.
        return GetConfigurationInternalAsync<SystemSetup>(accessor);
    }

    // This is the non-generic shortcut. It shares the same exists/throw rule.
    public static SystemSetup CreateConfiguration(IElrivioSession session, bool throwExpcetionIfExists = true)
    {
        // The shortcut passes its flag straight into the generic method.
        return CreateConfiguration<SystemSetup>(session, throwExpcetionIfExists);
    }

    public static IAuthenticationConfiguration GetAuthenticationConfiguration(IElrivioDataAccessor accessor)
    {
        // The same record is returned, typed as the authentication interface.
        return GetConfiguration(accessor);
    }

    public static async Task<IAuthenticationConfiguration> GetAuthenticationConfigurationAsync(IElrivioDataAccessor accessor)
    {
        // Awaiting converts the task of SystemSetup into a task of the interface.
        return await GetConfigurationAsync(accessor);
    }

    // Every interface setter below assigns the public property, so trimming, encoding and change
    // notification apply exactly as for direct edits.
    bool IAuthenticationConfiguration.CreateUserAutomaticallyOnLDAPLogon { get => Authentication_CreateUserAutomaticallyOnLDAPLogon; set => Authentication_CreateUserAutomaticallyOnLDAPLogon = value; }
    bool IAuthenticationConfiguration.IsLDAPAuthenticationEnabled { get => Authentication_IsLDAPAuthenticationEnabled; set => Authentication_IsLDAPAuthenticationEnabled = value; }
    string? IAuthenticationConfiguration.JwtAutomaticKeyDeletionCriteria { get => Authentication_JwtAutomaticKeyDeletionCriteria; set => Authentication_JwtAutomaticKeyDeletionCriteria = value; }
    string IAuthenticationConfiguration.JwtIssuer { get => Authentication_JwtIssuer; set => Authentication_JwtIssuer = value; }
    // Setting JwtKey through the interface encodes the trimmed value to Base64, and reading it
    // back returns the decoded text.
    string IAuthenticationConfiguration.JwtKey { get => Authentication_JwtKey; set => Authentication_JwtKey = value; }
    bool IAuthenticationConfiguration.JwtDeleteKeysOnUserPasswordChange { get => Authentication_JwtDeleteKeysOnUserPasswordChange; set => Authentication_JwtDeleteKeysOnUserPasswordChange = value; }
    // The interface allows null, but the property maps null to an empty string. Assigning null and
    // then reading gives an empty string.
    string? IAuthenticationConfiguration.LDAPBaseDN { get => Authentication_LDAPBaseDN; set => Authentication_LDAPBaseDN = value; }
    string? IAuthenticationConfiguration.LDAPDomainName { get => Authentication_LDAPDomainName; set => Authentication_LDAPDomainName = value; }
    string? IAuthenticationConfiguration.LDAPFilter { get => Authentication_LDAPFilter; set => Authentication_LDAPFilter = value; }
    string? IAuthenticationConfiguration.LDAPHost { get => Authentication_LDAPHost; set => Authentication_LDAPHost = value; }
    string? IAuthenticationConfiguration.LDAPLoginPassword { get => Authentication_LDAPLoginPassword; set => Authentication_LDAPLoginPassword = value; }
    string? IAuthenticationConfiguration.LDAPLoginUser { get => Authentication_LDAPLoginUser; set => Authentication_LDAPLoginUser = value; }
    // The port stays ushort through both interfaces.
    ushort IAuthenticationConfiguration.LDAPPort { get => Authentication_LDAPPort; set => Authentication_LDAPPort = value; }
    bool IAuthenticationConfiguration.IsLDAPUsersSynchronizationEnabled { get => Authentication_IsLDAPUsersSynchronizationEnabled; set => Authentication_IsLDAPUsersSynchronizationEnabled = value; }
    LDAPAuthenticationType IAuthenticationConfiguration.LDAPAuthenticationType { get => Authentication_LDAPAuthenticationType; set => Authentication_LDAPAuthenticationType = value; }
    bool IAuthenticationConfiguration.UseSSOLogonInXAF { get => Authentication_UseSSOLogonInXAF; set => Authentication_UseSSOLogonInXAF = value; }

    #endregion IAuthenticationConfiguration

    #region IDmsConfiguration

    // The document management interface is served by the same record as all the other interfaces.
    public static IDmsConfiguration GetDmsConfiguration(IElrivioDataAccessor accessor)
    {
        return GetConfiguration(accessor);
    }

    // The asynchronous form wraps GetConfigurationAsync.
    public static async Task<IDmsConfiguration> GetDmsConfigurationAsync(IElrivioDataAccessor accessor)
    {
        return await GetConfigurationAsync(accessor);
    }

    // The raw double of hours is exposed alongside the TimeSpan methods. Callers of the double
    // must supply hours.
    double IDmsConfiguration.DeletedDataRetentionDuration { get => Dms_DeletedDataRetentionDuration; set => Dms_DeletedDataRetentionDuration = value; }
    // This gives the TimeSpan form of the retention, for example 30 days for 720 hours.
    TimeSpan IDmsConfiguration.DeletedDataRetentionDurationAsTimeSpan() => Dms_DeletedDataRetentionDurationAsTimeSpan();
    void IDmsConfiguration.SetDeletedDataRetentionDuration(TimeSpan value) => SetDms_DeletedDataRetentionDuration(value);
    bool IDmsConfiguration.ShowDocumentTypeSelection { get => Dms_ShowDocumentTypeSelection; set => Dms_ShowDocumentTypeSelection = value; }

    #endregion IDmsConfiguration

    #region IGeneralConfiguration

    // The general interface is served by the same single record.
    public static IGeneralConfiguration GetGeneralConfiguration(IElrivioDataAccessor accessor)
    {
        return GetConfiguration(accessor);
    }

    // The asynchronous form awaits the shared lookup.
    public static async Task<IGeneralConfiguration> GetGeneralConfigurationAsync(IElrivioDataAccessor accessor)
    {
        return await GetConfigurationAsync(accessor);
    }
    bool IGeneralConfiguration.IsClientAndDatabaseTimeCompareEnabled { get => General_IsClientAndDatabaseTimeCompareEnabled; set => General_IsClientAndDatabaseTimeCompareEnabled = value; }
    bool IGeneralConfiguration.EnableModelCache { get => General_EnableModelCache; set => General_EnableModelCache = value; }
    // Reading ReportLogo through the interface triggers the delayed load of the image bytes.
    byte[]? IGeneralConfiguration.ReportLogo { get => General_ReportLogo; set => General_ReportLogo = value; }
    // The double here is hours, and the paired methods below convert it to and from TimeSpan.
    double IGeneralConfiguration.ClientAndDatabaseTimeAllowedRangeInterval { get => General_ClientAndDatabaseTimeAllowedRangeInterval; set => General_ClientAndDatabaseTimeAllowedRangeInterval = value; }
    TimeSpan IGeneralConfiguration.ClientAndDatabaseTimeAllowedRangeIntervalAsTimeSpan() => General_ClientAndDatabaseTimeAllowedRangeIntervalAsTimeSpan();
    void IGeneralConfiguration.SetClientAndDatabaseTimeAllowedRangeInterval(TimeSpan value) => SetGeneral_ClientAndDatabaseTimeAllowedRangeInterval(value);
    // The nullable hours pass through unchanged, so null stays null through the interface.
    double? IGeneralConfiguration.InactivityLogoffTime { get => General_InactivityLogoffTime; set => General_InactivityLogoffTime = value; }
    TimeSpan? IGeneralConfiguration.InactivityLogoffTimeAsTimeSpan() => General_InactivityLogoffTimeAsTimeSpan();
    void IGeneralConfiguration.SetInactivityLogoffTime(TimeSpan? value) => SetGeneral_InactivityLogoffTime(value);
    // A null symbol becomes empty, and the required-field rule then rejects it on save.
    string? IGeneralConfiguration.CurrencySymbol { get => General_CurrencySymbol; set => General_CurrencySymbol = value; }
    string? IGeneralConfiguration.AiTranslatorInstructions { get => General_AiTranslatorInstructions; set => General_AiTranslatorInstructions = value; }
    ReleaseMode IGeneralConfiguration.ReleaseMode { get => General_ReleaseMode; set => General_ReleaseMode = value; }
    ElrivioLanguage IGeneralConfiguration.Language { get => General_Language; set => General_Language = value; }
    ElrivioRegionalFormat IGeneralConfiguration.RegionalFormat { get => General_RegionalFormat; set => General_RegionalFormat = value; }
    ElrivioLayoutLocation IGeneralConfiguration.TabHeaderLocation { get => General_TabHeaderLocation; set => General_TabHeaderLocation = value; }
    ElrivioOrientation IGeneralConfiguration.TabHeaderOrientation { get => General_TabHeaderOrientation; set => General_TabHeaderOrientation = value; }
    ElrivioPosition IGeneralConfiguration.NewTabPosition { get => General_NewTabPosition; set => General_NewTabPosition = value; }
    // The version server setter trims, so an all-space value becomes empty.
    string? IGeneralConfiguration.NewVersionServer { get => General_NewVersionServer; set => General_NewVersionServer = value; }

    #endregion IGeneralConfiguration

    #region IMailConfiguration

    // The mail interface returns the same record that provides the SMTP settings.
    public static IMailConfiguration GetMailConfiguration(IElrivioDataAccessor accessor)
    {
        return GetConfiguration(accessor);
    }

    // The asynchronous form awaits the shared lookup.
    public static async Task<IMailConfiguration> GetMailConfigurationAsync(IElrivioDataAccessor accessor)
    {
        return await GetConfigurationAsync(accessor);
    }
    int IMailConfiguration.MaxAttachmentCount { get => Mail_MaxAttachmentCount; set => Mail_MaxAttachmentCount = value; }
    long IMailConfiguration.MaxAttachmentSize { get => Mail_MaxAttachmentSize; set => Mail_MaxAttachmentSize = value; }
    // Only a getter is mapped, because the total comes from the calculated property.
    long IMailConfiguration.MaxAllAttachmentsSize { get => Mail_MaxAllAttachmentsSize; }
    bool IMailConfiguration.IsEnabled { get => Mail_IsEnabled; set => Mail_IsEnabled = value; }
    bool IMailConfiguration.UseAuthentication { get => Mail_UseAuthentication; set => Mail_UseAuthentication = value; }
    string? IMailConfiguration.UserName { get => Mail_UserName; set => Mail_UserName = value; }
    string? IMailConfiguration.Password { get => Mail_Password; set => Mail_Password = value; }
    string? IMailConfiguration.OutgoingMailAddress { get => Mail_OutgoingMailAddress; set => Mail_OutgoingMailAddress = value; }
    string? IMailConfiguration.HostName { get => Mail_HostName; set => Mail_HostName = value; }
    // Timeout here is the stored hours, not seconds.
    double IMailConfiguration.Timeout { get => Mail_Timeout; set => Mail_Timeout = value; }
    TimeSpan IMailConfiguration.TimeoutAsTimeSpan() => Mail_TimeoutAsTimeSpan();
    // The TimeSpan setter converts to hours through SetMail_Timeout.
    void IMailConfiguration.SetTimeout(TimeSpan value) => SetMail_Timeout(value);
    int IMailConfiguration.Port { get => Mail_Port; set => Mail_Port = value; }
    int IMailConfiguration.MaxEmailCountPerMailing { get => Mail_MaxEmailCountPerMailing; set => Mail_MaxEmailCountPerMailing = value; }
    ElrivioSecureSocketOptions IMailConfiguration.SecureSocketOptions { get => Mail_SecureSocketOptions; set => Mail_SecureSocketOptions = value; }

    #endregion IMailConfiguration

    #region IMaintenanceConfiguration

    // The maintenance interface shares the single record with the other interfaces.
    public static IMaintenanceConfiguration GetMaintenanceConfiguration(IElrivioDataAccessor accessor)
    {
        return GetConfiguration(accessor);
    }

    // The asynchronous form awaits the shared lookup.
    public static async Task<IMaintenanceConfiguration> GetMaintenanceConfigurationAsync(IElrivioDataAccessor accessor)
    {
        return await GetConfigurationAsync(accessor);
    }

    string? IMaintenanceConfiguration.DataArchivingDirectoryPath { get => Maintenance_DataArchivingDirectoryPath; set => Maintenance_DataArchivingDirectoryPath = value; }
    // The interval is exposed as raw hours here, while ICleanTypeMaintenance exposes the same
    // value as a TimeSpan.
    double IMaintenanceConfiguration.TypeCleanOperationSleepInterval { get => Maintenance_TypeCleanOperationSleepInterval; set => Maintenance_TypeCleanOperationSleepInterval = value; }
    TimeSpan IMaintenanceConfiguration.TypeCleanOperationSleepIntervalAsTimeSpan() => Maintenance_TypeCleanOperationSleepIntervalAsTimeSpan();
    void IMaintenanceConfiguration.SetTypeCleanOperationSleepInterval(TimeSpan value) => SetMaintenance_TypeCleanOperationSleepInterval(value);

    #endregion IMaintenanceConfiguration

    #region IPasswordConfiguration

    // The password policy interface is served by the same record.
    public static IPasswordConfiguration GetPasswordConfiguration(IElrivioDataAccessor accessor)
    {
        return GetConfiguration(accessor);
    }

    // The asynchronous form awaits the shared lookup.
    public static async Task<IPasswordConfiguration> GetPasswordConfigurationAsync(IElrivioDataAccessor accessor)
    {
        return await GetConfigurationAsync(accessor);
    }

    // The interface lists admin and user rules in mixed order, but each maps to the matching
    // prefixed property.
    byte IPasswordConfiguration.AdminMinLowerLetterCount { get => Password_AdminMinLowerLetterCount; set => Password_AdminMinLowerLetterCount = value; }
    byte IPasswordConfiguration.UserMinLowerLetterCount { get => Password_UserMinLowerLetterCount; set => Password_UserMinLowerLetterCount = value; }
    byte IPasswordConfiguration.UserMinUpperLetterCount { get => Password_UserMinUpperLetterCount; set => Password_UserMinUpperLetterCount = value; }
    byte IPasswordConfiguration.AdminMinUpperLetterCount { get => Password_AdminMinUpperLetterCount; set => Password_AdminMinUpperLetterCount = value; }
    byte IPasswordConfiguration.AdminMinSpecialCharacterCount { get => Password_AdminMinSpecialCharacterCount; set => Password_AdminMinSpecialCharacterCount = value; }
    byte IPasswordConfiguration.UserMinSpecialCharacterCount { get => Password_UserMinSpecialCharacterCount; set => Password_UserMinSpecialCharacterCount = value; }
    byte IPasswordConfiguration.UserMinDigitCount { get => Password_UserMinDigitCount; set => Password_UserMinDigitCount = value; }
    byte IPasswordConfiguration.AdminMinDigitCount { get => Password_AdminMinDigitCount; set => Password_AdminMinDigitCount = value; }
    byte IPasswordConfiguration.AdminMinLength { get => Password_AdminMinLength; set => Password_AdminMinLength = value; }
    byte IPasswordConfiguration.UserMaxLength { get => Password_UserMaxLength; set => Password_UserMaxLength = value; }
    byte IPasswordConfiguration.UserMinLength { get => Password_UserMinLength; set => Password_UserMinLength = value; }
    byte IPasswordConfiguration.AdminMaxLength { get => Password_AdminMaxLength; set => Password_AdminMaxLength = value; }
    // Expiration is exposed as raw hours. The methods below convert it.
    double IPasswordConfiguration.Expiration { get => Password_Expiration; set => Password_Expiration = value; }
    TimeSpan IPasswordConfiguration.ExpirationAsTimeSpan() => Password_ExpirationAsTimeSpan();
    void IPasswordConfiguration.SetExpiration(TimeSpan value) => SetPassword_Expiration(value);
    byte IPasswordConfiguration.MaxAttemptCount { get => Password_MaxAttemptCount; set => Password_MaxAttemptCount = value; }
    // The lockdown duration is raw hours, and a TimeSpan form is available through the method
    // below.
    double IPasswordConfiguration.LockDownDuration { get => Password_LockDownDuration; set => Password_LockDownDuration = value; }
    TimeSpan IPasswordConfiguration.LockDownDurationAsTimeSpan() => Password_LockDownDurationAsTimeSpan();
    void IPasswordConfiguration.SetLockDownDuration(TimeSpan value) => SetPassword_LockDownDuration(value);
    bool IPasswordConfiguration.ExcludeUserName { get => Password_ExcludeUserName; set => Password_ExcludeUserName = value; }
    // The reset interval is raw hours as well.
    double IPasswordConfiguration.FailedLoginResetInterval { get => Password_FailedLoginResetInterval; set => Password_FailedLoginResetInterval = value; }
    TimeSpan IPasswordConfiguration.FailedLoginResetIntervalAsTimeSpan() => Password_FailedLoginResetIntervalAsTimeSpan();
    void IPasswordConfiguration.SetFailedLoginResetInterval(TimeSpan value) => SetPassword_FailedLoginResetInterval(value);
    byte IPasswordConfiguration.AdminMinUniqueCharacterCount { get => Password_AdminMinUniqueCharacterCount; set => Password_AdminMinUniqueCharacterCount = value; }
    byte IPasswordConfiguration.UserMinUniqueCharacterCount { get => Password_UserMinUniqueCharacterCount; set => Password_UserMinUniqueCharacterCount = value; }

    #endregion IPasswordConfiguration

    #region IReportDeliveryConfiguration 

    // The report delivery interface is served by the same single record.
    public static IReportDeliveryConfiguration GetReportDeliveryConfiguration(IElrivioDataAccessor accessor)
    {
        return GetConfiguration(accessor);
    }

    // The asynchronous form awaits the shared lookup.
    public static async Task<IReportDeliveryConfiguration> GetReportDeliveryConfigurationAsync(IElrivioDataAccessor accessor)
    {
        return await GetConfigurationAsync(accessor);
    }

    BaseReport? IReportDeliveryConfiguration.DefaultMailBodyTemplate { get => ReportDelivery_DefaultMailBodyTemplate; set => ReportDelivery_DefaultMailBodyTemplate = value; }
    // Assigning the group through the interface sets the reference directly, without the key
    // lookup of the RefId setter.
    ReportDeliveryGroup? IReportDeliveryConfiguration.DefaultGroup { get => ReportDelivery_DefaultGroup; set => ReportDelivery_DefaultGroup = value; }
    MailBodyFormat IReportDeliveryConfiguration.DefaultPreferedMailBodyFormat { get => ReportDelivery_DefaultPreferedMailBodyFormat; set => ReportDelivery_DefaultPreferedMailBodyFormat = value; }

    #endregion IReportDeliveryConfiguration

    #region Model building

    // The builder describes the members declared by attributes on the properties, and the two must
    // agree. With deferred deletion, deleted records stay with a GCRecord marker, which the Guid
    // index and the IsNullOrDeleted checks account for.
    public static void RegisterEntity(Enterprise.Xpo.Model.Core.ModelBuilder modelBuilder)
    {
        // The entity uses its own table, deferred deletion and optimistic locking. The TypeId Guid
        // identifies this type in the model, and changing it would detach existing data.
        Enterprise.Xpo.Model.Core.EntityBuilder<SystemSetup>? entityBuilder = modelBuilder
        .Entity<SystemSetup>()
        .MapInheritance(MapInheritanceType.OwnTable)
        .DeferredDeletion(true)
        .OptimisticLocking(true)
        .IsAuditable(true)
        .IsNotifiable(true)
        .TypeId(new Guid("85c7d9c9-fbe9-4dd4-a31f-34d8470d59fa"));

        // The entity is abstract, so records are created only through derived types via
        // CreateConfiguration<T>.
        entityBuilder.IsAbstract(true);
        // The model source marks this entity as defined by the application model.
        entityBuilder.ModelSource(Enterprise.Xpo.Model.XpoModelSource.App);

        // Each registration names the member through nameof and routes its getter and setter
        // through the public property, so renaming a property keeps both in step.
        entityBuilder.Property<bool>(nameof(Authentication_CreateUserAutomaticallyOnLDAPLogon))
            .MemberType(Enterprise.Xpo.Model.ElrivioMemberType.Regular)
            .Getter(x => x.Authentication_CreateUserAutomaticallyOnLDAPLogon)
            .Setter((obj, value) => obj.Authentication_CreateUserAutomaticallyOnLDAPLogon = value)
            .IsAuditable(true)
            .IsNotifiable(true);

        entityBuilder.Property<bool>(nameof(Authentication_IsLDAPAuthenticationEnabled))
            .MemberType(Enterprise.Xpo.Model.ElrivioMemberType.Regular)
            .Getter(x => x.Authentication_IsLDAPAuthenticationEnabled)
            .Setter((obj, value) => obj.Authentication_IsLDAPAuthenticationEnabled = value)
            .IsAuditable(true)
            .IsNotifiable(true);

        entityBuilder.Property<bool>(nameof(Authentication_IsLDAPUsersSynchronizationEnabled))
            .MemberType(Enterprise.Xpo.Model.ElrivioMemberType.Regular)
            .Getter(x => x.Authentication_IsLDAPUsersSynchronizationEnabled)
            .Setter((obj, value) => obj.Authentication_IsLDAPUsersSynchronizationEnabled = value)
            .IsAuditable(true)
            .IsNotifiable(true);

        // The size constant matches the Size attribute on the criteria property.
        entityBuilder.Property<string?>(nameof(Authentication_JwtAutomaticKeyDeletionCriteria))
            .MemberType(Enterprise.Xpo.Model.ElrivioMemberType.Regular)
            .Getter(x => x.Authentication_JwtAutomaticKeyDeletionCriteria)
            .Setter((obj, value) => obj.Authentication_JwtAutomaticKeyDeletionCriteria = value)
            .Size(Authentication_JwtAutomaticKeyDeletionCriteriaPropertySize)
            .IsAuditable(true)
            .IsNotifiable(true);

        entityBuilder.Property<bool>(nameof(Authentication_JwtDeleteKeysOnUserPasswordChange))
            .MemberType(Enterprise.Xpo.Model.ElrivioMemberType.Regular)
            .Getter(x => x.Authentication_JwtDeleteKeysOnUserPasswordChange)
            .Setter((obj, value) => obj.Authentication_JwtDeleteKeysOnUserPasswordChange = value)
            .IsAuditable(true)
            .IsNotifiable(true);

        // The issuer is registered with its 255-character size.
        entityBuilder.Property<string>(nameof(Authentication_JwtIssuer))
            .MemberType(Enterprise.Xpo.Model.ElrivioMemberType.Regular)
            .Getter(x => x.Authentication_JwtIssuer)
            .Setter((obj, value) => obj.Authentication_JwtIssuer = value)
            .Size(Authentication_JwtIssuerPropertySize)
            .IsAuditable(true)
            .IsNotifiable(true);

        // This has to use the same value converter as the attribute on the property so that the
        // stored key is read and written consistently.
        entityBuilder.Property<string>(nameof(Authentication_JwtKey))
            .MemberType(Enterprise.Xpo.Model.ElrivioMemberType.Regular)
            .Getter(x => x.Authentication_JwtKey)
            .Setter((obj, value) => obj.Authentication_JwtKey = value)
            .Size(Authentication_JwtKeyPropertySize)
            .ValueConverter(typeof(Enterprise.Xpo.ValueConverters.SecurityValueConverter))
            .IsAuditable(true)
            .IsNotifiable(true);

        // The base DN is registered with the unlimited size value.
        entityBuilder.Property<string>(nameof(Authentication_LDAPBaseDN))
            .MemberType(Enterprise.Xpo.Model.ElrivioMemberType.Regular)
            .Getter(x => x.Authentication_LDAPBaseDN)
            .Setter((obj, value) => obj.Authentication_LDAPBaseDN = value)
            .Size(Authentication_LDAPBaseDNPropertySize)
            .IsAuditable(true)
            .IsNotifiable(true);

        entityBuilder.Property<string>(nameof(Authentication_LDAPDomainName))
            .MemberType(Enterprise.Xpo.Model.ElrivioMemberType.Regular)
            .Getter(x => x.Authentication_LDAPDomainName)
            .Setter((obj, value) => obj.Authentication_LDAPDomainName = value)
            .Size(Authentication_LDAPDomainNamePropertySize)
            .IsAuditable(true)
            .IsNotifiable(true);

        entityBuilder.Property<string?>(nameof(Authentication_LDAPFilter))
            .MemberType(Enterprise.Xpo.Model.ElrivioMemberType.Regular)
            .Getter(x => x.Authentication_LDAPFilter)
            .Setter((obj, value) => obj.Authentication_LDAPFilter = value)
            .Size(Authentication_LDAPFilterPropertySize)
            .IsAuditable(true)
            .IsNotifiable(true);

        entityBuilder.Property<string>(nameof(Authentication_LDAPHost))
            .MemberType(Enterprise.Xpo.Model.ElrivioMemberType.Regular)
            .Getter(x => x.Authentication_LDAPHost)
            .Setter((obj, value) => obj.Authentication_LDAPHost = value)
            .Size(Authentication_LDAPHostPropertySize)
            .IsAuditable(true)
            .IsNotifiable(true);

        // The LDAP password registers the same converter as its attribute.
        entityBuilder.Property<string?>(nameof(Authentication_LDAPLoginPassword))
            .MemberType(Enterprise.Xpo.Model.ElrivioMemberType.Regular)
            .Getter(x => x.Authentication_LDAPLoginPassword)
            .Setter((obj, value) => obj.Authentication_LDAPLoginPassword = value)
            .Size(Authentication_LDAPLoginPasswordPropertySize)
            .ValueConverter(typeof(Enterprise.Xpo.ValueConverters.SecurityValueConverter))
            .IsAuditable(true)
            .IsNotifiable(true);

        entityBuilder.Property<string>(nameof(Authentication_LDAPLoginUser))
            .MemberType(Enterprise.Xpo.Model.ElrivioMemberType.Regular)
            .Getter(x => x.Authentication_LDAPLoginUser)
            .Setter((obj, value) => obj.Authentication_LDAPLoginUser = value)
            .Size(Authentication_LDAPLoginUserPropertySize)
            .IsAuditable(true)
            .IsNotifiable(true);

        // The port is registered as ushort, matching the property type.
        entityBuilder.Property<ushort>(nameof(Authentication_LDAPPort))
            .MemberType(Enterprise.Xpo.Model.ElrivioMemberType.Regular)
            .Getter(x => x.Authentication_LDAPPort)
            .Setter((obj, value) => obj.Authentication_LDAPPort = value)
            .IsAuditable(true)
            .IsNotifiable(true);

        entityBuilder.Property<bool>(nameof(Authentication_UseSSOLogonInXAF))
            .MemberType(Enterprise.Xpo.Model.ElrivioMemberType.Regular)
            .Getter(x => x.Authentication_UseSSOLogonInXAF)
            .Setter((obj, value) => obj.Authentication_UseSSOLogonInXAF = value)
            .IsAuditable(true)
            .IsNotifiable(true);

        // The insert and update timestamps have no setters. They are written only by
        // OnSavingInternal and are kept out of auditing and notification.
        entityBuilder.Property<DateTime>(nameof(DateInsert))
            .MemberType(Enterprise.Xpo.Model.ElrivioMemberType.Persistent)
            .Getter(x => x.DateInsert)
            .ValueConverter(typeof(Enterprise.Xpo.ValueConverters.GeneralDateTimeConverter))
            .NonCloneable(true)
            .IsAuditable(false)
            .IsNotifiable(false);

        entityBuilder.Property<DateTime>(nameof(DateUpdate))
            .MemberType(Enterprise.Xpo.Model.ElrivioMemberType.Persistent)
            .Getter(x => x.DateUpdate)
            .ValueConverter(typeof(Enterprise.Xpo.ValueConverters.GeneralDateTimeConverter))
            .NonCloneable(true)
            .IsAuditable(false)
            .IsNotifiable(false);

        // Durations are registered as doubles of hours, and the TimeSpan helpers are not part of
        // the model.
        entityBuilder.Property<double>(nameof(Dms_DeletedDataRetentionDuration))
            .MemberType(Enterprise.Xpo.Model.ElrivioMemberType.Regular)
            .Getter(x => x.Dms_DeletedDataRetentionDuration)
            .Setter((obj, value) => obj.Dms_DeletedDataRetentionDuration = value)
            .IsAuditable(true)
            .IsNotifiable(true);

        entityBuilder.Property<bool>(nameof(Dms_ShowDocumentTypeSelection))
            .MemberType(Enterprise.Xpo.Model.ElrivioMemberType.Regular)
            .Getter(x => x.Dms_ShowDocumentTypeSelection)
            .Setter((obj, value) => obj.Dms_ShowDocumentTypeSelection = value)
            .IsAuditable(true)
            .IsNotifiable(true);

        // The translator instructions are registered with the unlimited size.
        entityBuilder.Property<string?>(nameof(General_AiTranslatorInstructions))
            .MemberType(Enterprise.Xpo.Model.ElrivioMemberType.Regular)
            .Getter(x => x.General_AiTranslatorInstructions)
            .Setter((obj, value) => obj.General_AiTranslatorInstructions = value)
            .Size(General_AiTranslatorInstructionsPropertySize)
            .IsAuditable(true)
            .IsNotifiable(true);

        // The allowed drift interval is registered as its raw double.
        entityBuilder.Property<double>(nameof(General_ClientAndDatabaseTimeAllowedRangeInterval))
            .MemberType(Enterprise.Xpo.Model.ElrivioMemberType.Regular)
            .Getter(x => x.General_ClientAndDatabaseTimeAllowedRangeInterval)
            .Setter((obj, value) => obj.General_ClientAndDatabaseTimeAllowedRangeInterval = value)
            .IsAuditable(true)
            .IsNotifiable(true);

        // The currency symbol is registered with the same 10-character limit as its attribute.
        entityBuilder.Property<string>(nameof(General_CurrencySymbol))
            .MemberType(Enterprise.Xpo.Model.ElrivioMemberType.Regular)
            .Getter(x => x.General_CurrencySymbol)
            .Setter((obj, value) => obj.General_CurrencySymbol = value)
            .Size(General_CurrencySymbolPropertySize)
            .IsAuditable(true)
            .IsNotifiable(true);

        // Changes to the model cache flag are audited but do not raise notifications.
        entityBuilder.Property<bool>(nameof(General_EnableModelCache))
            .MemberType(Enterprise.Xpo.Model.ElrivioMemberType.Regular)
            .Getter(x => x.General_EnableModelCache)
            .Setter((obj, value) => obj.General_EnableModelCache = value)
            .IsAuditable(true)
            .IsNotifiable(false);

        // The inactivity time is registered as double? so the null state is persisted.
        entityBuilder.Property<double?>(nameof(General_InactivityLogoffTime))
            .MemberType(Enterprise.Xpo.Model.ElrivioMemberType.Regular)
            .Getter(x => x.General_InactivityLogoffTime)
            .Setter((obj, value) => obj.General_InactivityLogoffTime = value)
            .IsAuditable(true)
            .IsNotifiable(true);

        entityBuilder.Property<bool>(nameof(General_IsClientAndDatabaseTimeCompareEnabled))
            .MemberType(Enterprise.Xpo.Model.ElrivioMemberType.Regular)
            .Getter(x => x.General_IsClientAndDatabaseTimeCompareEnabled)
            .Setter((obj, value) => obj.General_IsClientAndDatabaseTimeCompareEnabled = value)
            .IsAuditable(true)
            .IsNotifiable(true);

        // The update server address is registered with its 255-character size.
        entityBuilder.Property<string>(nameof(General_NewVersionServer))
            .MemberType(Enterprise.Xpo.Model.ElrivioMemberType.Regular)
            .Getter(x => x.General_NewVersionServer)
            .Setter((obj, value) => obj.General_NewVersionServer = value)
            .Size(General_NewVersionServerPropertySize)
            .IsAuditable(true)
            .IsNotifiable(true);

        // The Delayed setting here has to match the attribute on the property, or the logo would
        // load together with the rest of the record.
        entityBuilder.Property<byte[]?>(nameof(General_ReportLogo))
            .MemberType(Enterprise.Xpo.Model.ElrivioMemberType.Regular)
            .Getter(x => x.General_ReportLogo)
            .Setter((obj, value) => obj.General_ReportLogo = value)
            .IsAuditable(true)
            .IsNotifiable(true)
            .Delayed(true);

        // The Guid is audited but not notifiable or cloneable, matching its role as the lookup
        // value.
        entityBuilder.Property<Guid>(nameof(Guid))
            .MemberType(Enterprise.Xpo.Model.ElrivioMemberType.Regular)
            .Getter(x => x.Guid)
            .Setter((obj, value) => obj.Guid = value)
            .NonCloneable(true)
            .IsAuditable(true)
            .IsNotifiable(false);

        // The smallint column type matches the Int16-identified interface and limits Id to at most
        // 32767.
        entityBuilder.Property<int>(nameof(Id))
            .MemberType(Enterprise.Xpo.Model.ElrivioMemberType.Regular)
            .Getter(x => x.Id)
            .Setter((obj, value) => obj.Id = value)
            .Key(true)
            .IsAuditable(false)
            .IsNotifiable(false)
            .DbType("smallint");

        // IdOriginal is audited but not notifiable, and it is not cloneable, like the Guid.
        entityBuilder.Property<string>(nameof(IdOriginal))
            .MemberType(Enterprise.Xpo.Model.ElrivioMemberType.Regular)
            .Getter(x => x.IdOriginal)
            .Setter((obj, value) => obj.IdOriginal = value)
            .Size(IdOriginalPropertySize)
            .NonCloneable(true)
            .IsAuditable(true)
            .IsNotifiable(false);

        // The mail host name is registered with its 255-character size.
        entityBuilder.Property<string>(nameof(Mail_HostName))
            .MemberType(Enterprise.Xpo.Model.ElrivioMemberType.Regular)
            .Getter(x => x.Mail_HostName)
            .Setter((obj, value) => obj.Mail_HostName = value)
            .Size(Mail_HostNamePropertySize)
            .IsAuditable(true)
            .IsNotifiable(true);

        // The mail enabled flag is audited and notifiable like the other mail settings.
        entityBuilder.Property<bool>(nameof(Mail_IsEnabled))
            .MemberType(Enterprise.Xpo.Model.ElrivioMemberType.Regular)
            .Getter(x => x.Mail_IsEnabled)
            .Setter((obj, value) => obj.Mail_IsEnabled = value)
            .IsAuditable(true)
            .IsNotifiable(true);

        // This is declared as calculated and has no setter. Its value comes only from the
        // registered UpdateAction.
        entityBuilder.Property<long>(nameof(Mail_MaxAllAttachmentsSize))
            .MemberType(Enterprise.Xpo.Model.ElrivioMemberType.Calculated)
            .Getter(x => x.Mail_MaxAllAttachmentsSize)
            .IsAuditable(true)
            .IsNotifiable(true);

        // The count and the size that feed the calculated total are registered as ordinary
        // members.
        entityBuilder.Property<int>(nameof(Mail_MaxAttachmentCount))
            .MemberType(Enterprise.Xpo.Model.ElrivioMemberType.Regular)
            .Getter(x => x.Mail_MaxAttachmentCount)
            .Setter((obj, value) => obj.Mail_MaxAttachmentCount = value)
            .IsAuditable(true)
            .IsNotifiable(true);

        // The size is registered as long, which the product relies on.
        entityBuilder.Property<long>(nameof(Mail_MaxAttachmentSize))
            .MemberType(Enterprise.Xpo.Model.ElrivioMemberType.Regular)
            .Getter(x => x.Mail_MaxAttachmentSize)
            .Setter((obj, value) => obj.Mail_MaxAttachmentSize = value)
            .IsAuditable(true)
            .IsNotifiable(true);

        // The per-mailing count is registered as an int.
        entityBuilder.Property<int>(nameof(Mail_MaxEmailCountPerMailing))
            .MemberType(Enterprise.Xpo.Model.ElrivioMemberType.Regular)
            .Getter(x => x.Mail_MaxEmailCountPerMailing)
            .Setter((obj, value) => obj.Mail_MaxEmailCountPerMailing = value)
            .IsAuditable(true)
            .IsNotifiable(true);

        // The outgoing address is registered with its 255-character size.
        entityBuilder.Property<string>(nameof(Mail_OutgoingMailAddress))
            .MemberType(Enterprise.Xpo.Model.ElrivioMemberType.Regular)
            .Getter(x => x.Mail_OutgoingMailAddress)
            .Setter((obj, value) => obj.Mail_OutgoingMailAddress = value)
            .Size(Mail_OutgoingMailAddressPropertySize)
            .IsAuditable(true)
            .IsNotifiable(true);

        // The mail password registers the same security converter as its attribute.
        entityBuilder.Property<string?>(nameof(Mail_Password))
            .MemberType(Enterprise.Xpo.Model.ElrivioMemberType.Regular)
            .Getter(x => x.Mail_Password)
            .Setter((obj, value) => obj.Mail_Password = value)
            .Size(Mail_PasswordPropertySize)
            .ValueConverter(typeof(Enterprise.Xpo.ValueConverters.SecurityValueConverter))
            .IsAuditable(true)
            .IsNotifiable(true);

        // The mail port is registered as an int.
        entityBuilder.Property<int>(nameof(Mail_Port))
            .MemberType(Enterprise.Xpo.Model.ElrivioMemberType.Regular)
            .Getter(x => x.Mail_Port)
            .Setter((obj, value) => obj.Mail_Port = value)
            .IsAuditable(true)
            .IsNotifiable(true);

        // The mail timeout is registered as its raw double of hours.
        entityBuilder.Property<double>(nameof(Mail_Timeout))
            .MemberType(Enterprise.Xpo.Model.ElrivioMemberType.Regular)
            .Getter(x => x.Mail_Timeout)
            .Setter((obj, value) => obj.Mail_Timeout = value)
            .IsAuditable(true)
            .IsNotifiable(true);

        // The authentication flag is registered like the other mail flags.
        entityBuilder.Property<bool>(nameof(Mail_UseAuthentication))
            .MemberType(Enterprise.Xpo.Model.ElrivioMemberType.Regular)
            .Getter(x => x.Mail_UseAuthentication)
            .Setter((obj, value) => obj.Mail_UseAuthentication = value)
            .IsAuditable(true)
            .IsNotifiable(true);

        // The mail user name is registered with its 255-character size.
        entityBuilder.Property<string>(nameof(Mail_UserName))
            .MemberType(Enterprise.Xpo.Model.ElrivioMemberType.Regular)
            .Getter(x => x.Mail_UserName)
            .Setter((obj, value) => obj.Mail_UserName = value)
            .Size(Mail_UserNamePropertySize)
            .IsAuditable(true)
            .IsNotifiable(true);

        // The archive path is registered with its 1000-character size.
        entityBuilder.Property<string?>(nameof(Maintenance_DataArchivingDirectoryPath))
            .MemberType(Enterprise.Xpo.Model.ElrivioMemberType.Regular)
            .Getter(x => x.Maintenance_DataArchivingDirectoryPath)
            .Setter((obj, value) => obj.Maintenance_DataArchivingDirectoryPath = value)
            .Size(Maintenance_DataArchivingDirectoryPathPropertySize)
            .IsAuditable(true)
            .IsNotifiable(true);

        // The sleep interval is registered as raw hours.
        entityBuilder.Property<double>(nameof(Maintenance_TypeCleanOperationSleepInterval))
            .MemberType(Enterprise.Xpo.Model.ElrivioMemberType.Regular)
            .Getter(x => x.Maintenance_TypeCleanOperationSleepInterval)
            .Setter((obj, value) => obj.Maintenance_TypeCleanOperationSleepInterval = value)
            .IsAuditable(true)
            .IsNotifiable(true);

        // The password policy bytes below follow the same pattern: regular members that are
        // audited and notifiable.
        entityBuilder.Property<byte>(nameof(Password_AdminMaxLength))
            .MemberType(Enterprise.Xpo.Model.ElrivioMemberType.Regular)
            .Getter(x => x.Password_AdminMaxLength)
            .Setter((obj, value) => obj.Password_AdminMaxLength = value)
            .IsAuditable(true)
            .IsNotifiable(true);

        entityBuilder.Property<byte>(nameof(Password_AdminMinDigitCount))
            .MemberType(Enterprise.Xpo.Model.ElrivioMemberType.Regular)
            .Getter(x => x.Password_AdminMinDigitCount)
            .Setter((obj, value) => obj.Password_AdminMinDigitCount = value)
            .IsAuditable(true)
            .IsNotifiable(true);

        entityBuilder.Property<byte>(nameof(Password_AdminMinLength))
            .MemberType(Enterprise.Xpo.Model.ElrivioMemberType.Regular)
            .Getter(x => x.Password_AdminMinLength)
            .Setter((obj, value) => obj.Password_AdminMinLength = value)
            .IsAuditable(true)
            .IsNotifiable(true);

        entityBuilder.Property<byte>(nameof(Password_AdminMinLowerLetterCount))
            .MemberType(Enterprise.Xpo.Model.ElrivioMemberType.Regular)
            .Getter(x => x.Password_AdminMinLowerLetterCount)
            .Setter((obj, value) => obj.Password_AdminMinLowerLetterCount = value)
            .IsAuditable(true)
            .IsNotifiable(true);

        entityBuilder.Property<byte>(nameof(Password_AdminMinSpecialCharacterCount))
            .MemberType(Enterprise.Xpo.Model.ElrivioMemberType.Regular)
            .Getter(x => x.Password_AdminMinSpecialCharacterCount)
            .Setter((obj, value) => obj.Password_AdminMinSpecialCharacterCount = value)
            .IsAuditable(true)
            .IsNotifiable(true);

        entityBuilder.Property<byte>(nameof(Password_AdminMinUniqueCharacterCount))
            .MemberType(Enterprise.Xpo.Model.ElrivioMemberType.Regular)
            .Getter(x => x.Password_AdminMinUniqueCharacterCount)
            .Setter((obj, value) => obj.Password_AdminMinUniqueCharacterCount = value)
            .IsAuditable(true)
            .IsNotifiable(true);

        entityBuilder.Property<byte>(nameof(Password_AdminMinUpperLetterCount))
            .MemberType(Enterprise.Xpo.Model.ElrivioMemberType.Regular)
            .Getter(x => x.Password_AdminMinUpperLetterCount)
            .Setter((obj, value) => obj.Password_AdminMinUpperLetterCount = value)
            .IsAuditable(true)
            .IsNotifiable(true);

        entityBuilder.Property<bool>(nameof(Password_ExcludeUserName))
            .MemberType(Enterprise.Xpo.Model.ElrivioMemberType.Regular)
            .Getter(x => x.Password_ExcludeUserName)
            .Setter((obj, value) => obj.Password_ExcludeUserName = value)
            .IsAuditable(true)
            .IsNotifiable(true);

        entityBuilder.Property<double>(nameof(Password_Expiration))
            .MemberType(Enterprise.Xpo.Model.ElrivioMemberType.Regular)
            .Getter(x => x.Password_Expiration)
            .Setter((obj, value) => obj.Password_Expiration = value)
            .IsAuditable(true)
            .IsNotifiable(true);

        entityBuilder.Property<double>(nameof(Password_FailedLoginResetInterval))
            .MemberType(Enterprise.Xpo.Model.ElrivioMemberType.Regular)
            .Getter(x => x.Password_FailedLoginResetInterval)
            .Setter((obj, value) => obj.Password_FailedLoginResetInterval = value)
            .IsAuditable(true)
            .IsNotifiable(true);

        entityBuilder.Property<double>(nameof(Password_LockDownDuration))
            .MemberType(Enterprise.Xpo.Model.ElrivioMemberType.Regular)
            .Getter(x => x.Password_LockDownDuration)
            .Setter((obj, value) => obj.Password_LockDownDuration = value)
            .IsAuditable(true)
            .IsNotifiable(true);

        entityBuilder.Property<byte>(nameof(Password_MaxAttemptCount))
            .MemberType(Enterprise.Xpo.Model.ElrivioMemberType.Regular)
            .Getter(x => x.Password_MaxAttemptCount)
            .Setter((obj, value) => obj.Password_MaxAttemptCount = value)
            .IsAuditable(true)
            .IsNotifiable(true);

        entityBuilder.Property<byte>(nameof(Password_UserMaxLength))
            .MemberType(Enterprise.Xpo.Model.ElrivioMemberType.Regular)
            .Getter(x => x.Password_UserMaxLength)
            .Setter((obj, value) => obj.Password_UserMaxLength = value)
            .IsAuditable(true)
            .IsNotifiable(true);

        entityBuilder.Property<byte>(nameof(Password_UserMinDigitCount))
            .MemberType(Enterprise.Xpo.Model.ElrivioMemberType.Regular)
            .Getter(x => x.Password_UserMinDigitCount)
            .Setter((obj, value) => obj.Password_UserMinDigitCount = value)
            .IsAuditable(true)
            .IsNotifiable(true);

        entityBuilder.Property<byte>(nameof(Password_UserMinLength))
            .MemberType(Enterprise.Xpo.Model.ElrivioMemberType.Regular)
            .Getter(x => x.Password_UserMinLength)
            .Setter((obj, value) => obj.Password_UserMinLength = value)
            .IsAuditable(true)
            .IsNotifiable(true);

        entityBuilder.Property<byte>(nameof(Password_UserMinLowerLetterCount))
            .MemberType(Enterprise.Xpo.Model.ElrivioMemberType.Regular)
            .Getter(x => x.Password_UserMinLowerLetterCount)
            .Setter((obj, value) => obj.Password_UserMinLowerLetterCount = value)
            .IsAuditable(true)
            .IsNotifiable(true);

        entityBuilder.Property<byte>(nameof(Password_UserMinSpecialCharacterCount))
            .MemberType(Enterprise.Xpo.Model.ElrivioMemberType.Regular)
            .Getter(x => x.Password_UserMinSpecialCharacterCount)
            .Setter((obj, value) => obj.Password_UserMinSpecialCharacterCount = value)
            .IsAuditable(true)
            .IsNotifiable(true);

        entityBuilder.Property<byte>(nameof(Password_UserMinUniqueCharacterCount))
            .MemberType(Enterprise.Xpo.Model.ElrivioMemberType.Regular)
            .Getter(x => x.Password_UserMinUniqueCharacterCount)
            .Setter((obj, value) => obj.Password_UserMinUniqueCharacterCount = value)
            .IsAuditable(true)
            .IsNotifiable(true);

        entityBuilder.Property<byte>(nameof(Password_UserMinUpperLetterCount))
            .MemberType(Enterprise.Xpo.Model.ElrivioMemberType.Regular)
            .Getter(x => x.Password_UserMinUpperLetterCount)
            .Setter((obj, value) => obj.Password_UserMinUpperLetterCount = value)
            .IsAuditable(true)
            .IsNotifiable(true);

        // The enum members are registered after the scalar ones. Order here does not affect the
        // values stored.
        entityBuilder.Property<LDAPAuthenticationType>(nameof(Authentication_LDAPAuthenticationType))
            .MemberType(Enterprise.Xpo.Model.ElrivioMemberType.Regular)
            .Getter(x => x.Authentication_LDAPAuthenticationType)
            .Setter((obj, value) => obj.Authentication_LDAPAuthenticationType = value)
            .IsAuditable(true)
            .IsNotifiable(true);

        entityBuilder.Property<ElrivioLanguage>(nameof(General_Language))
            .MemberType(Enterprise.Xpo.Model.ElrivioMemberType.Regular)
            .Getter(x => x.General_Language)
            .Setter((obj, value) => obj.General_Language = value)
            .IsAuditable(true)
            .IsNotifiable(true);

        entityBuilder.Property<ElrivioPosition>(nameof(General_NewTabPosition))
            .MemberType(Enterprise.Xpo.Model.ElrivioMemberType.Regular)
            .Getter(x => x.General_NewTabPosition)
            .Setter((obj, value) => obj.General_NewTabPosition = value)
            .IsAuditable(true)
            .IsNotifiable(true);

        entityBuilder.Property<ElrivioRegionalFormat>(nameof(General_RegionalFormat))
            .MemberType(Enterprise.Xpo.Model.ElrivioMemberType.Regular)
            .Getter(x => x.General_RegionalFormat)
            .Setter((obj, value) => obj.General_RegionalFormat = value)
            .IsAuditable(true)
            .IsNotifiable(true);

        entityBuilder.Property<ReleaseMode>(nameof(General_ReleaseMode))
            .MemberType(Enterprise.Xpo.Model.ElrivioMemberType.Regular)
            .Getter(x => x.General_ReleaseMode)
            .Setter((obj, value) => obj.General_ReleaseMode = value)
            .IsAuditable(true)
            .IsNotifiable(true);

        entityBuilder.Property<ElrivioLayoutLocation>(nameof(General_TabHeaderLocation))
            .MemberType(Enterprise.Xpo.Model.ElrivioMemberType.Regular)
            .Getter(x => x.General_TabHeaderLocation)
            .Setter((obj, value) => obj.General_TabHeaderLocation = value)
            .IsAuditable(true)
            .IsNotifiable(true);

        entityBuilder.Property<ElrivioOrientation>(nameof(General_TabHeaderOrientation))
            .MemberType(Enterprise.Xpo.Model.ElrivioMemberType.Regular)
            .Getter(x => x.General_TabHeaderOrientation)
            .Setter((obj, value) => obj.General_TabHeaderOrientation = value)
            .IsAuditable(true)
            .IsNotifiable(true);

        entityBuilder.Property<ElrivioSecureSocketOptions>(nameof(Mail_SecureSocketOptions))
            .MemberType(Enterprise.Xpo.Model.ElrivioMemberType.Regular)
            .Getter(x => x.Mail_SecureSocketOptions)
            .Setter((obj, value) => obj.Mail_SecureSocketOptions = value)
            .IsAuditable(true)
            .IsNotifiable(true);

        // Only the reference properties are registered. Their RefId companions are not listed in
        // this builder.
        entityBuilder.Property<ReportDeliveryGroup?>(nameof(ReportDelivery_DefaultGroup))
            .MemberType(Enterprise.Xpo.Model.ElrivioMemberType.Regular)
            .Getter(x => x.ReportDelivery_DefaultGroup)
            .Setter((obj, value) => obj.ReportDelivery_DefaultGroup = value)
            .IsAuditable(true)
            .IsNotifiable(true);

        // The mail body template reference is registered the same way as the group.
        entityBuilder.Property<BaseReport?>(nameof(ReportDelivery_DefaultMailBodyTemplate))
            .MemberType(Enterprise.Xpo.Model.ElrivioMemberType.Regular)
            .Getter(x => x.ReportDelivery_DefaultMailBodyTemplate)
            .Setter((obj, value) => obj.ReportDelivery_DefaultMailBodyTemplate = value)
            .IsAuditable(true)
            .IsNotifiable(true);

        // The preferred mail body format enum is the last member registered.
        entityBuilder.Property<MailBodyFormat>(nameof(ReportDelivery_DefaultPreferedMailBodyFormat))
            .MemberType(Enterprise.Xpo.Model.ElrivioMemberType.Regular)
            .Getter(x => x.ReportDelivery_DefaultPreferedMailBodyFormat)
            .Setter((obj, value) => obj.ReportDelivery_DefaultPreferedMailBodyFormat = value)
            .IsAuditable(true)
            .IsNotifiable(true);
    }

    #endregion Model building
}
