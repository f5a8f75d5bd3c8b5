/*
 * Models an SNMP endpoint as a persistent data source made of a host and port pair, a community
 * string, a protocol version and a read timeout kept in seconds. A new device starts with port 161
 * and a 0.2-second timeout. The device exports itself to JSON and loads itself back from it, and
 * turns its settings into the SnmpParameters that connectors are looked up by. It owns the
 * SnmpReader nodes that poll it through the shared SnmpReaders-SnmpDevice association, and
 * RegisterEntity repeats the property, size and association settings for the entity model builder.
 */
using System;
using System.Collections.Generic;
using System.Text.Json.Nodes;
using System.Threading;
using DevExpress.ExpressApp.Model;
using DevExpress.Persistent.Base;
using DevExpress.Persistent.Validation;
using DevExpress.Xpo;
using VELTETOR.BOMES.Persistent.Connectors;
using VELTETOR.BOMES.Persistent.FactoryData;
using VELTETOR.BOMES.Persistent.FactoryData.Interactions;
using VELTETOR.BOMES.Persistent.Localization;
using VELTETOR.Enterprise.BusinessModelling;
using VELTETOR.Enterprise.BusinessModelling.Attributes;
using VELTETOR.Enterprise.Xpo;
using VELTETOR.Enterprise.Xpo.Model;
using VELTETOR.Enterprise.Xpo.Model.Core;
using VELTETOR.Utils;
using VELTETOR.Utils.Converters;

namespace VELTETOR.BOMES.Persistent;

[MapInheritance(MapInheritanceType.ParentTable)]
[DeferredDeletion(true)]
[ModelDefault("AllowNew", "False")]
[ModelDefault("IsVisibleInDashboards", "True")]
[RuleCombinationOfPropertiesIsUnique("VR_SnmpDevice_Unique_data_source", DefaultContexts.Save,
    HostPropertyName + ", " + PortPropertyName,
    SkipNullOrEmptyValues = false, Name = "Unique data source")]
public sealed class SnmpDevice : DataSource, IDeviceDetail, IIdOriginalSupported, IClassExtender
{
    public SnmpDevice(Session session) : base(session)
    {}

    /// <summary>Default value of <see cref="Port"/> property</summary>
    public const int PortDefaultValue = 161;
    public const string CommunityStringPropertyName = "CommunityString";
    public const int CommunityStringPropertySize = 255;
    public const string HostPropertyName = "Host";
    public const int HostPropertySize = 255;
    public const string PortPropertyName = "Port";
    public const string SnmpVersionPropertyName = "SnmpVersion";
    public const string TimeoutPropertyName = "Timeout";
    public const string SnmpReadersPropertyName = "SnmpReaders";

    /// <summary>
    /// Export writes a fixed placeholder instead of a non-blank community string and leaves the key
    /// out when the string is blank, so the real value never reaches the JSON. The version is
    /// written by its enum name, which LoadFromJsonNode parses back.
    /// </summary>
    public override JsonObject ToJsonObject()
    {
        var jsonObject = base.ToJsonObject();

        if (!string.IsNullOrWhiteSpace(CommunityString))
        {
            jsonObject[CommunityStringPropertyName] = "***removed***";
        }

        jsonObject[HostPropertyName] = Host;
        jsonObject[PortPropertyName] = Port;
        jsonObject[TimeoutPropertyName] = Timeout;
        jsonObject[SnmpVersionPropertyName] = SnmpVersion.ToString();

        return jsonObject;
    }

    /// <summary>
    /// Missing keys fall back to 0 for Port, 0 for Timeout and V2 for the version. A version string
    /// that names no SnmpVersion member makes Enum.Parse throw. The community string is not read
    /// back, which matches the export that never writes it.
    /// </summary>
    public override void LoadFromJsonNode(JsonNode jsonNode)
    {
        base.LoadFromJsonNode(jsonNode);

        Host = jsonNode[HostPropertyName]?.GetValue<string>();
        Port = jsonNode[PortPropertyName]?.GetValue<int>() ?? 0;
        Timeout = jsonNode[TimeoutPropertyName]?.GetValue<double>() ?? 0;
        string? snmpVersion = jsonNode[SnmpVersionPropertyName]?.GetValue<string>() ?? SnmpVersion.V2.ToString();
        SnmpVersion = Enum.Parse<SnmpVersion>(snmpVersion);
    }

    /// <summary>
    /// The monitoring service treats these five properties as relevant. The community string is
    /// listed here even though SnmpParameters does not carry it.
    /// </summary>
    protected override IEnumerable<string> GetMonitoringServiceRelevantProperties()
    {
        yield return HostPropertyName;
        yield return PortPropertyName;
        yield return TimeoutPropertyName;
        yield return CommunityStringPropertyName;
        yield return SnmpVersionPropertyName;
    }

    public override DataSourceParameters ToDataSourceParamters()
    {
        return ToDeviceParameters();
    }

    /// <summary>
    /// Builds the parameters a connector is looked up by. The community string is not among them;
    /// SnmpReader passes it separately on each read.
    /// </summary>
    public SnmpParameters ToDeviceParameters()
    {
        return new SnmpParameters(Id, Host, Port, TimeoutAsTimeSpan(), SnmpVersion);
    }

    [Size(CommunityStringPropertySize)]
    public string CommunityString
    {
        get => communityString;
        set => SetPropertyValue(CommunityStringPropertyName, ref communityString, value.TrimToEmptyString());
    }

    [Size(HostPropertySize)]
    [NonCloneable]
    [RuleRequiredField("VR_SnmpDevice_Host_RequiredField", DefaultContexts.Save)]
    public string Host
    {
        get => host;
        set => SetPropertyValue(HostPropertyName, ref host, value.TrimToEmptyString());
    }

    /// <summary>
    /// The range rule rejects only negative ports, and only on save.
    /// </summary>
    [RuleRange("VR_SnmpDevice_Port_Range", DefaultContexts.Save, 0, int.MaxValue)]
    [ModelDefault("EditMask", "")]
    [ModelDefault("DisplayFormat", "#,0.##")]
    [ModelDefault("MinValue", "0")]
    public int Port
    {
        get => port;
        set => SetPropertyValue(PortPropertyName, ref port, value);
    }

    [ImmediatePostData]
    public SnmpVersion SnmpVersion
    {
        get => snmpVersion;
        set => SetPropertyValue(SnmpVersionPropertyName, ref snmpVersion, value);
    }

    /// <summary>
    /// Stored as a double count of seconds. TimeoutAsTimeSpan and SetTimeout convert it, so 0.2
    /// becomes 200 ms and back.
    /// </summary>
    [TimeSpanEditorOptions(24, TimeSpanUnit.Seconds, maxValue: "10000000s")]
    [EditorAlias("ELRIVIO DoubleAsJiraTimeSpanPropertyEditor")]
    public double Timeout
    {
        get => timeout;
        set => SetPropertyValue(TimeoutPropertyName, ref timeout, value);
    }

    public TimeSpan TimeoutAsTimeSpan()
    {
        return TimeSpan.FromSeconds(Timeout);
    }

    public void SetTimeout(TimeSpan value)
    {
        Timeout = value.TotalSeconds;
    }

    [Association("SnmpReaders-SnmpDevice")]
    public XPCollection<SnmpReader> SnmpReaders =>
        GetCollection<SnmpReader>(SnmpReadersPropertyName);


    #region Generated Code
    /// <summary>
    /// Sets the defaults for a new device after base construction: port 161, then a timeout of 200
    /// ms stored as 0.2.
    /// </summary>
    protected override void AfterConstructionInternal()
    {
        base.AfterConstructionInternal();

        Port = PortDefaultValue;
        AfterConstructionCore();
    }

    private void AfterConstructionCore()
    {
        SetTimeout(TimeSpan.FromMilliseconds(200));
    }

    protected override void OnLoading()
    {
        base.OnLoading();
    }

    protected override void OnLoaded()
    {
        base.OnLoaded();
    }

    protected override void OnChangedInternal(ElrivioMemberInfo memberInfo, string propertyName, object oldValue,
        object newValue)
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

    public override void InitializePersistentPropertyCalculations(
        CalculatedProperty property)
    {
        base.InitializePersistentPropertyCalculations(property);
    }

    protected sealed override void CheckModel()
    {
        base.CheckModel();
    }

    /// <summary>
    /// Registers the same metadata that the attributes declare. The device side of the reader
    /// association is registered as Aggregating, while SnmpReader registers its side of the same
    /// association name as Single.
    /// </summary>
    public static void RegisterEntity(ModelBuilder modelBuilder)
    {
        EntityBuilder<SnmpDevice> entity = modelBuilder.Entity<SnmpDevice>()
            .Parent(modelBuilder.Entity<DataSource>()).MapInheritance(MapInheritanceType.ParentTable)
            .DeferredDeletion(true).OptimisticLocking(true).IsAuditable(true).IsNotifiable(true)
            .TypeId(new Guid("a89e91b6-7afc-4826-964e-5f2e45a35047"));

        entity.Constructor(x => new SnmpDevice(x.Session));

        entity.Property<string>(CommunityStringPropertyName).MemberType(ElrivioMemberType.None)
            .Getter(x => x.CommunityString)
            .Setter((obj, value) => obj.CommunityString = value)
            .Size(CommunityStringPropertySize).IsAuditable(true).IsNotifiable(true);
        entity.Property<string>(HostPropertyName).MemberType(ElrivioMemberType.None)
            .Getter(x => x.Host)
            .Setter((obj, value) => obj.Host = value)
            .Size(HostPropertySize).NonCloneable(true).IsAuditable(true).IsNotifiable(true);
        entity.Property<int>(PortPropertyName).MemberType(ElrivioMemberType.None)
            .Getter(x => x.Port)
            .Setter((obj, value) => obj.Port = value)
            .IsAuditable(true).IsNotifiable(true);
        entity.Property<double>(TimeoutPropertyName).MemberType(ElrivioMemberType.None)
            .Getter(x => x.Timeout)
            .Setter((obj, value) => obj.Timeout = value)
            .IsAuditable(true).IsNotifiable(true);
        entity.Property<XPCollection<SnmpReader>>(SnmpReadersPropertyName)
            .Association("SnmpReaders-SnmpDevice", AssociationType.Aggregating)
            .Getter(x => x.SnmpReaders);
        entity.Property<SnmpVersion>(SnmpVersionPropertyName).MemberType(ElrivioMemberType.None)
            .Getter(x => x.SnmpVersion)
            .Setter((obj, value) => obj.SnmpVersion = value)
            .IsAuditable(true).IsNotifiable(true);
    }

    /// <summary>
    /// Fields start as empty strings, so the string getters do not return null before a value is
    /// assigned.
    /// </summary>
    private string communityString = string.Empty;
    private string host = string.Empty;
    private int port;
    private double timeout;
    private SnmpVersion snmpVersion;
    #endregion GeneratedCode
}
