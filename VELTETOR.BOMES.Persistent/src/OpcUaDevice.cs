/*
 * Stores the connection settings of an OPC UA device as a DataSource subtype mapped into the
 * parent table. These settings are the endpoint URL, credentials, client certificate and key
 * paths, security mode, policy and identity algorithm, timeout and keep-connection flag. The same
 * settings leave the object three ways: as JSON through ToJsonObject and LoadFromJsonNode, with
 * credentials masked and never read back; as an OpcUaParameters object through ToOpcUaParameters;
 * and through the runtime model built in RegisterEntity, whose setters route through the C#
 * properties. String setters normalize through TrimToEmptyString, and Timeout is held as a double
 * in hours and converted to a TimeSpan only at the edges.
 */
using System;
using System.Collections.Generic;
using System.Text.Json.Nodes;

using DevExpress.ExpressApp;
using DevExpress.ExpressApp.DC;
using DevExpress.ExpressApp.Model;
using DevExpress.Persistent.Base;
using DevExpress.Persistent.Validation;
using DevExpress.Xpo;

using VELTETOR.BOMES.Persistent.FactoryData;
using VELTETOR.Enterprise.BusinessModelling;
using VELTETOR.Enterprise.BusinessModelling.Attributes;
using VELTETOR.Enterprise.Xpo;
using VELTETOR.Enterprise.Xpo.Model;
using VELTETOR.Enterprise.Xpo.Model.Core;
using VELTETOR.Utils;
using VELTETOR.Utils.Converters;

namespace VELTETOR.BOMES.Persistent;

//=====================================================================================================================

[DeferredDeletion(true)]
[MapInheritance(MapInheritanceType.ParentTable)]
[ModelDefault("IsVisibleInDashboards", "True")]
public sealed class OpcUaDevice
    : DataSource, IDeviceDetail, IIdOriginalSupported, IClassExtender
{
    /// <summary>
    /// The backing strings start as empty strings, so reads before any assignment give "" rather
    /// than null, in line with what the setters store.
    /// </summary>
    private string clientCertificateFilePath = string.Empty;
    private string clientPrivateKeyFilePath = string.Empty;
    private string deviceUrl = string.Empty;
    private string password = string.Empty;
    private string username = string.Empty;

    //-----------------------------------------------------------------------------------------------------------------

    public OpcUaDevice(Session session) : base(session)
    {
    }

    //-----------------------------------------------------------------------------------------------------------------

    protected override void AfterConstructionInternal()
    {
        // The base runs first so the DataSource defaults are in place. A new device then gets
        // KeepConnection true, overriding the field's false, and a one-second timeout, which
        // SetTimeout stores as 1/3600 ≈ 0.000278 hours.
        base.AfterConstructionInternal();
        KeepConnection = true;
        SetTimeout(TimeoutDefaultValue);
    }

    /// <summary>
    /// This hook and the following lifecycle and model hooks only call their base implementation,
    /// so a device behaves exactly like a DataSource at these points; added logic here should keep
    /// the base call so DataSource handling still runs.
    /// </summary>
    protected override void OnLoading()
    {
        base.OnLoading();
    }

    protected override void OnLoaded()
    {
        base.OnLoaded();
    }

    protected override void OnChangedInternal(ElrivioMemberInfo memberInfo, string propertyName,
        object oldValue, object? newValue)
    {
        base.OnChangedInternal(memberInfo, propertyName, oldValue, newValue);
    }

    protected override void OnSavingInternal()
    {
        base.OnSavingInternal();
    }

    protected override void OnSavedInternal()
    {
        base.OnSavedInternal();
    }

    protected override void OnDeletingInternal()
    {
        base.OnDeletingInternal();
    }

    protected override void OnDeletedInternal()
    {
        base.OnDeletedInternal();
    }

    //-----------------------------------------------------------------------------------------------------------------

    public override void InitializePersistentPropertyCalculations(CalculatedProperty property)
    {
        base.InitializePersistentPropertyCalculations(property);
    }

    protected override void CheckModel()
    {
        base.CheckModel();
    }

    //-----------------------------------------------------------------------------------------------------------------
    //  JSON
    //-----------------------------------------------------------------------------------------------------------------

    public override JsonObject ToJsonObject()
    {
        // The base fills the shared DataSource keys. The device settings are added on top under
        // their property-name constants, which LoadFromJsonNode reads back by the same keys. The
        // three security enum properties are not exported.
        var jsonObject = base.ToJsonObject();

        //
        // DO NOT include the username and password here.
        //

        jsonObject[ClientCertificateFilePathPropertyName] = ClientCertificateFilePath;
        jsonObject[ClientPrivateKeyFilePathPropertyName] = ClientPrivateKeyFilePath;
        jsonObject[DeviceUrlPropertyName] = DeviceUrl;
        jsonObject[KeepConnectionPropertyName] = KeepConnection;
        jsonObject[TimeoutPropertyName] = Timeout;

        // Only the presence of a credential is recorded. A non-blank username or password becomes
        // a fixed placeholder, and a blank one leaves the key absent. LoadFromJsonNode never reads
        // these keys, so importing this JSON leaves the target object's existing credentials
        // unchanged.
        if (!string.IsNullOrWhiteSpace(Username))
        {
            jsonObject[UsernamePropertyName] = "***removed***";
        }

        if (!string.IsNullOrWhiteSpace(Password))
        {
            jsonObject[PasswordPropertyName] = "***removed***";
        }

        return jsonObject;
    }

    public override void LoadFromJsonNode(JsonNode jsonNode)
    {
        base.LoadFromJsonNode(jsonNode);

        // A missing string key yields null, which the setter passes to TrimToEmptyString. A
        // missing KeepConnection falls back to KeepConnectionDefaultValue (true), while a missing
        // Timeout becomes 0 hours rather than the one-second construction default. The JSON
        // timeout is in hours, so 0.5 means 30 minutes. A key present with a JSON kind GetValue
        // cannot convert makes it throw.
        ClientCertificateFilePath = jsonNode[ClientCertificateFilePathPropertyName]?.GetValue<string>();
        ClientPrivateKeyFilePath = jsonNode[ClientPrivateKeyFilePathPropertyName]?.GetValue<string>();
        DeviceUrl = jsonNode[DeviceUrlPropertyName]?.GetValue<string>();
        KeepConnection = jsonNode[KeepConnectionPropertyName]?.GetValue<bool>() ?? KeepConnectionDefaultValue;
        Timeout = jsonNode[TimeoutPropertyName]?.GetValue<double>() ?? 0;
    }

    //-----------------------------------------------------------------------------------------------------------------

    protected override IEnumerable<string> GetMonitoringServiceRelevantProperties()
    {
        // Lists the names this override reports as relevant to monitoring: every connection
        // setting, including the credentials and security enums that the JSON export leaves out.
        // OpcUaReaders is not listed.
        yield return DeviceUrlPropertyName;
        yield return UsernamePropertyName;
        yield return PasswordPropertyName;
        yield return ClientPrivateKeyFilePathPropertyName;
        yield return ClientCertificateFilePathPropertyName;
        yield return OpcUaMessageSecurityModePropertyName;
        yield return OpcUaSecurityPolicyPropertyName;
        yield return OpcUaUserIdentityAlgorithmPropertyName;
        yield return TimeoutPropertyName;
        yield return KeepConnectionPropertyName;
    }

    public override BOMES.Persistent.Connectors.DataSourceParameters ToDataSourceParamters()
    {
        // The DataSource-level entry point delegates to the OPC UA builder, so callers holding
        // either static type get the same parameters.
        return ToOpcUaParameters();
    }

    public BOMES.Persistent.Connectors.OpcUaParameters ToOpcUaParameters()
    {
        // Unlike the JSON export, this carries the real username and password. The timeout is
        // converted from hours, so a Timeout of 0.25 becomes a 15-minute TimeSpan.
        return new BOMES.Persistent.Connectors.OpcUaParameters(
            deviceId: Id,
            deviceUrl: DeviceUrl,
            username: Username,
            password: Password,
            clientPrivateKeyFilePath: ClientPrivateKeyFilePath,
            clientCertificateFilePath: ClientCertificateFilePath,
            messageSecurityMode: OpcUaMessageSecurityMode,
            securityPolicy: OpcUaSecurityPolicy,
            userIdentityAlgorithm: OpcUaUserIdentityAlgorithm,
            timeout: TimeoutAsTimeSpan(),
            keepConnection: KeepConnection);
    }

    //-----------------------------------------------------------------------------------------------------------------

    public const bool KeepConnectionDefaultValue = true;

    /// <summary>
    /// Each size constant feeds both the [Size] attribute and the Size call in RegisterEntity, so
    /// the stored column length and the runtime model read the same number.
    /// </summary>
    public const string ClientCertificateFilePathPropertyName = nameof(ClientCertificateFilePath);
    public const int ClientCertificateFilePathPropertySize = 2000;

    public const string ClientPrivateKeyFilePathPropertyName = nameof(ClientPrivateKeyFilePath);
    public const int ClientPrivateKeyFilePathPropertySize = 2000;

    public const string DeviceUrlPropertyName = nameof(DeviceUrl);
    public const int DeviceUrlPropertySize = 1024;

    /// <summary>
    /// The false initializer holds only until AfterConstructionInternal sets true on a new object;
    /// a loaded object gets its persisted value.
    /// </summary>
    private bool keepConnection = false;
    public const string KeepConnectionPropertyName = nameof(KeepConnection);

    /// <summary>
    /// The enum fields have no initializer, so a new device starts at each enum's zero value.
    /// </summary>
    private OpcUaMessageSecurityMode opcUaMessageSecurityMode;
    public const string OpcUaMessageSecurityModePropertyName = nameof(OpcUaMessageSecurityMode);

    private OpcUaSecurityPolicy opcUaSecurityPolicy;
    public const string OpcUaSecurityPolicyPropertyName = nameof(OpcUaSecurityPolicy);

    private OpcUaUserIdentityAlgorithm opcUaUserIdentityAlgorithm;
    public const string OpcUaUserIdentityAlgorithmPropertyName = nameof(OpcUaUserIdentityAlgorithm);

    public const string PasswordPropertyName = nameof(Password);
    public const int PasswordPropertySize = 255;

    /// <summary>
    /// Built on each access. One second is 1/3600 hours, which is the value SetTimeout writes into
    /// Timeout during construction.
    /// </summary>
    public static TimeSpan TimeoutDefaultValue
    {
        get { return TimeSpan.FromSeconds(1.0); }
    }

    /// <summary>
    /// Holds the timeout in hours, not seconds; TimeoutAsTimeSpan and SetTimeout are the only
    /// conversion points in this class.
    /// </summary>
    private double timeout = 0.0;
    public const string TimeoutPropertyName = nameof(Timeout);

    public const string UsernamePropertyName = nameof(Username);
    public const int UsernamePropertySize = 255;

    //-----------------------------------------------------------------------------------------------------------------

    [Size(ClientCertificateFilePathPropertySize)]
    public string ClientCertificateFilePath
    {
        get { return clientCertificateFilePath; }
        set
        {
            // The value is normalized by TrimToEmptyString before SetPropertyValue compares it
            // with the current one, raises change notification and marks the object modified.
            SetPropertyValue(ClientCertificateFilePathPropertyName, ref clientCertificateFilePath, StringUtils.TrimToEmptyString(value));
        }
    }

    //-----------------------------------------------------------------------------------------------------------------

    [Size(ClientPrivateKeyFilePathPropertySize)]
    public string ClientPrivateKeyFilePath
    {
        get { return clientPrivateKeyFilePath; }
        set
        {
            SetPropertyValue(ClientPrivateKeyFilePathPropertyName, ref clientPrivateKeyFilePath, StringUtils.TrimToEmptyString(value));
        }
    }

    //-----------------------------------------------------------------------------------------------------------------

    [Size(DeviceUrlPropertySize)]
    [NonCloneable]
    [RuleRequiredField("VR_OpcUaDevice_DeviceUrl_RequiredField", DefaultContexts.Save)]
    [RuleUniqueValue("VR_OpcUaDevice_DeviceUrl_Unique", DefaultContexts.Save)]
    public string DeviceUrl
    {
        get { return deviceUrl; }
        set
        {
            // Trimming happens before the required and unique save rules see the value, so a URL
            // that differs only by surrounding spaces counts as a duplicate. Because the property
            // is non-cloneable, a copied device starts without a URL and must be given its own
            // before it can pass both rules.
            SetPropertyValue(DeviceUrlPropertyName, ref deviceUrl, StringUtils.TrimToEmptyString(value));
        }
    }

    //-----------------------------------------------------------------------------------------------------------------

    [ImmediatePostData]
    public bool KeepConnection
    {
        get { return keepConnection; }
        // ImmediatePostData makes the XAF editor post a change as soon as it happens instead of
        // waiting for focus loss, so dependent UI can react at once. The three security enum
        // properties below use the same setting.
        set { SetPropertyValue(KeepConnectionPropertyName, ref keepConnection, value); }
    }

    //-----------------------------------------------------------------------------------------------------------------

    [ImmediatePostData]
    public OpcUaMessageSecurityMode OpcUaMessageSecurityMode
    {
        get { return opcUaMessageSecurityMode; }
        set
        {
            // The value is stored as given, with no range check against the enum's defined
            // members.
            SetPropertyValue(OpcUaMessageSecurityModePropertyName, ref opcUaMessageSecurityMode, value);
        }
    }

    //-----------------------------------------------------------------------------------------------------------------

    [ImmediatePostData]
    public OpcUaSecurityPolicy OpcUaSecurityPolicy
    {
        get { return opcUaSecurityPolicy; }
        set
        {
            SetPropertyValue(OpcUaSecurityPolicyPropertyName, ref opcUaSecurityPolicy, value);
        }
    }

    //-----------------------------------------------------------------------------------------------------------------

    [ImmediatePostData]
    public OpcUaUserIdentityAlgorithm OpcUaUserIdentityAlgorithm
    {
        get { return opcUaUserIdentityAlgorithm; }
        set
        {
            SetPropertyValue(OpcUaUserIdentityAlgorithmPropertyName, ref opcUaUserIdentityAlgorithm, value);
        }
    }

    //-----------------------------------------------------------------------------------------------------------------

    [Size(PasswordPropertySize)]
    public string Password
    {
        get { return password; }
        set
        {
            // The password is trimmed like the other strings, so leading and trailing spaces are
            // dropped before it is stored or passed on in OpcUaParameters.
            SetPropertyValue(PasswordPropertyName, ref password, StringUtils.TrimToEmptyString(value));
        }
    }

    //-----------------------------------------------------------------------------------------------------------------

    [TimeSpanEditorOptions(24, TimeSpanUnit.Hour, "10000000d", "0h", "d|h|m", "0h", false)]
    [EditorAlias("ELRIVIO DoubleAsJiraTimeSpanPropertyEditor")]
    public double Timeout
    {
        get { return timeout; }
        set
        {
            // The value is a number of hours. The attributes above present it in the UI as a
            // duration.
            SetPropertyValue(TimeoutPropertyName, ref timeout, value);
        }
    }

    public TimeSpan TimeoutAsTimeSpan()
    {
        // For example, the construction default of 1/3600 hours becomes one second, and 0 becomes
        // TimeSpan.Zero. TimeSpan.FromHours throws for NaN or for values outside the TimeSpan
        // range.
        return TimeSpan.FromHours(Timeout);
    }

    public void SetTimeout(TimeSpan value)
    {
        // TotalHours is fractional, so 90 seconds is stored as 0.025 hours.
        Timeout = value.TotalHours;
    }

    //-----------------------------------------------------------------------------------------------------------------

    [Size(UsernamePropertySize)]
    public string Username
    {
        get { return username; }
        set
        {
            // As with the password, the username is trimmed. ToJsonObject tests this trimmed value
            // for blankness to decide whether to write the placeholder.
            SetPropertyValue(UsernamePropertyName, ref username, StringUtils.TrimToEmptyString(value));
        }
    }

    //-----------------------------------------------------------------------------------------------------------------

    [Association("OpcUaReaders-OpcUaDevice")]
    public XPCollection<OpcUaReader> OpcUaReaders
    {
        // GetCollection returns the XPO association collection for this property name. The
        // association name must match the one on the OpcUaReader side and the one registered in
        // RegisterEntity, or the two ends are not paired.
        get { return GetCollection<OpcUaReader>(OpcUaReadersPropertyName); }
    }

    public const string OpcUaReadersPropertyName = nameof(OpcUaReaders);

    //-----------------------------------------------------------------------------------------------------------------

    public static void RegisterEntity(ModelBuilder modelBuilder)
    {
        // Registers the runtime model entry with DataSource as parent, using the same parent-table
        // inheritance and deferred deletion as the class attributes. It also turns on optimistic
        // locking, auditing and notifications, and assigns a fixed TypeId Guid.
        var entityBuilder = modelBuilder.Entity<OpcUaDevice>()
            .Parent(modelBuilder.Entity<DataSource>())
            .MapInheritance(MapInheritanceType.ParentTable)
            .DeferredDeletion(true)
            .OptimisticLocking(true)
            .IsAuditable(true)
            .IsNotifiable(true)
            .TypeId(new Guid("aabed760-9e34-4fd7-a4a5-6b66e9ba9c61"));

        // The model creates instances through the session constructor.
        entityBuilder.Constructor(x => new OpcUaDevice(x.Session));

        // Each setter lambda assigns through the C# property, so trimming and SetPropertyValue
        // change tracking apply to writes made through the model as well. Sizes reuse the same
        // constants as the attributes.
        entityBuilder.Property<string>(ClientCertificateFilePathPropertyName)
            .MemberType(ElrivioMemberType.RegularMember)
            .Getter(x => x.ClientCertificateFilePath)
            .Setter((obj, value) => obj.ClientCertificateFilePath = value)
            .Size(ClientCertificateFilePathPropertySize)
            .IsAuditable(true)
            .IsNotifiable(true);

        entityBuilder.Property<string>(ClientPrivateKeyFilePathPropertyName)
            .MemberType(ElrivioMemberType.RegularMember)
            .Getter(x => x.ClientPrivateKeyFilePath)
            .Setter((obj, value) => obj.ClientPrivateKeyFilePath = value)
            .Size(ClientPrivateKeyFilePathPropertySize)
            .IsAuditable(true)
            .IsNotifiable(true);

        // NonCloneable repeats the attribute on DeviceUrl, so the model and the attribute agree on
        // leaving the URL out of clones.
        entityBuilder.Property<string>(DeviceUrlPropertyName)
            .MemberType(ElrivioMemberType.RegularMember)
            .Getter(x => x.DeviceUrl)
            .Setter((obj, value) => obj.DeviceUrl = value)
            .Size(DeviceUrlPropertySize)
            .NonCloneable(true)
            .IsAuditable(true)
            .IsNotifiable(true);

        entityBuilder.Property<bool>(KeepConnectionPropertyName)
            .MemberType(ElrivioMemberType.RegularMember)
            .Getter(x => x.KeepConnection)
            .Setter((obj, value) => obj.KeepConnection = value)
            .IsAuditable(true)
            .IsNotifiable(true);

        // Password and Username are registered as auditable like the other settings.
        entityBuilder.Property<string>(PasswordPropertyName)
            .MemberType(ElrivioMemberType.RegularMember)
            .Getter(x => x.Password)
            .Setter((obj, value) => obj.Password = value)
            .Size(PasswordPropertySize)
            .IsAuditable(true)
            .IsNotifiable(true);

        entityBuilder.Property<double>(TimeoutPropertyName)
            .MemberType(ElrivioMemberType.RegularMember)
            .Getter(x => x.Timeout)
            .Setter((obj, value) => obj.Timeout = value)
            .IsAuditable(true)
            .IsNotifiable(true);

        entityBuilder.Property<string>(UsernamePropertyName)
            .MemberType(ElrivioMemberType.RegularMember)
            .Getter(x => x.Username)
            .Setter((obj, value) => obj.Username = value)
            .Size(UsernamePropertySize)
            .IsAuditable(true)
            .IsNotifiable(true);

        entityBuilder.Property<OpcUaMessageSecurityMode>(OpcUaMessageSecurityModePropertyName)
            .MemberType(ElrivioMemberType.RegularMember)
            .Getter(x => x.OpcUaMessageSecurityMode)
            .Setter((obj, value) => obj.OpcUaMessageSecurityMode = value)
            .IsAuditable(true)
            .IsNotifiable(true);

        // The collection is registered with the same association name as the attribute and only a
        // getter, because XPO manages the collection's membership through the other end.
        entityBuilder.Property<XPCollection<OpcUaReader>>(OpcUaReadersPropertyName)
            .Association("OpcUaReaders-OpcUaDevice", AssociationType.Collection)
            .Getter(x => x.OpcUaReaders);

        entityBuilder.Property<OpcUaSecurityPolicy>(OpcUaSecurityPolicyPropertyName)
            .MemberType(ElrivioMemberType.RegularMember)
            .Getter(x => x.OpcUaSecurityPolicy)
            .Setter((obj, value) => obj.OpcUaSecurityPolicy = value)
            .IsAuditable(true)
            .IsNotifiable(true);

        // Each of the three security enums is registered through its own property, like the other
        // settings.
        entityBuilder.Property<OpcUaUserIdentityAlgorithm>(OpcUaUserIdentityAlgorithmPropertyName)
            .MemberType(ElrivioMemberType.RegularMember)
            .Getter(x => x.OpcUaUserIdentityAlgorithm)
            .Setter((obj, value) => obj.OpcUaUserIdentityAlgorithm = value)
            .IsAuditable(true)
            .IsNotifiable(true);
    }
}
