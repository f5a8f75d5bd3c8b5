using DevExpress.ExpressApp.Model;
using DevExpress.Persistent.Base;
using DevExpress.Persistent.Validation;
using DevExpress.Xpo;
using VELTETOR.BOMES.Persistent.Connectors;
using VELTETOR.Enterprise;
using VELTETOR.Enterprise.BusinessModelling;
using VELTETOR.Enterprise.BusinessModelling.Attributes;
using VELTETOR.Enterprise.Xpo;
using VELTETOR.Enterprise.Xpo.Model;
using VELTETOR.Enterprise.Xpo.Model.Core;
using VELTETOR.Utils;
using System;
using System.Collections.Generic;
using System.Text.Json.Nodes;

namespace VELTETOR.BOMES.Persistent;

/// <summary>
/// Implements the IEC 60870-5-104 Controlling Station (cS).
/// </summary>
/// <remarks>
/// https://webstore.iec.ch/preview/info_iec60870-5-104%7Bed2.0%7Den_d.pdf
/// </remarks>
[RuleCombinationOfPropertiesIsUnique("VR_IEC104Device_Unique_data_source", DefaultContexts.Save, $"{nameof(Host)}, {nameof(Port)}, {nameof(Address)}")]
[ModelDefault("IsVisibleInDashboards", "True")]
[DeferredDeletion(true)]
[MapInheritance(MapInheritanceType.OwnTable)]
public sealed partial class IEC104Device : DataSource
{
    #region Constants
    /// <summary>
    /// Gets the default Common Address of ASDU value.
    /// </summary>
    public const ushort AddressDefaultValue = 1;
    /// <summary>
    /// Gets the default maximum kappa number of outstanding I format APDUs.
    /// </summary>
    public const ushort KDefaultValue = 12;
    /// <summary>
    /// Gets the default IEC 60870-5-104 port number representing the TCP port.
    /// </summary>
    public const int PortDefaultValue = 2404;
    /// <summary>
    /// Gets the default maximum number of seconds after which a test on an idle connection is started.
    /// </summary>
    public const uint T1DefaultValue = 15u;
    /// <summary>
    /// Gets the default Maximum value of seconds after which a the maximum receive sequence number must be sent via a S format APDU.
    /// </summary>
    public const uint T2DefaultValue = 20u;
    /// <summary>
    /// Gets the default maximum value of seconds after the last client request, after which a test is sent.
    /// </summary>
    public const uint T3DefaultValue = 20u;
    /// <summary>
    /// Gets the default maximum number of I format APDUs after which a acknowledge (S fromat) is to be send.
    /// </summary>
    public const ushort WDefaultValue = 8;
    #endregion

    #region Properties, Fields
    private ushort address;
    /// <summary>
    /// Gets or sets the Common Address of ASDU - ANSI X3.28-1977 Section 4 and 5.
    /// </summary>
    [ModelDefault("DisplayFormat", "#,0.##")]
    [ModelDefault("EditMask", "")]
    public ushort Address
    {
        get { return address; }
        set
        {
            SetPropertyValue(nameof(Address), ref address, value);
        }
    }

    private string host = string.Empty;
    /// <summary>
    /// Gets or sets the hostname or IP address of the peer the IEC 60870-5-104 Controlling Station connects to.
    /// </summary>
    [RuleRequiredField("VR_IEC104Device_Host_RequiredField", DefaultContexts.Save)]
    [Size(HostPropertySize), NonCloneable]
    public string Host
    {
        get { return host; }
        set
        {
            // Trimming on every write keeps the uniqueness rule on Host, Port and Address from
            // treating " host" and "host" as different peers.
            SetPropertyValue(nameof(Host), ref host, value.TrimToEmptyString());
        }
    }
    private ushort k;
    /// <summary>
    /// Gets or sets the maximum kappa number of outstanding I format APDUs.
    /// </summary>
    [RuleRequiredField("VR_IEC104Device_K_RequiredField", DefaultContexts.Save)]
    [ModelDefault("DisplayFormat", "#,0.##")]
    [ModelDefault("EditMask", "")]
    public ushort K
    {
        get { return k; }
        set
        {
            SetPropertyValue(nameof(K), ref k, value);
        }
    }

    private int port;
    /// <summary>
    /// Gets or sets the IEC 60870-5-104 port number at which the IEC 60870-5-104 Controlling Station can connect.
    /// </summary>
    [RuleRange("VR_IEC104Device_Port_Range", DefaultContexts.Save, minimumValue: "0", maximumValue: "2147483647")]
    [ModelDefault("DisplayFormat", "#,0.##")]
    [ModelDefault("EditMask", "")]
    [ModelDefault("MinValue", "0")]
    public int Port
    {
        get { return port; }
        set
        {
            SetPropertyValue(nameof(Port), ref port, value);
        }
    }

    private uint t1;
    /// <summary>
    /// Gets or sets the Maximum value of seconds after which a test on an idle connection are started.
    /// </summary>
    [ModelDefault("DisplayFormat", "#,0.##")]
    [ModelDefault("EditMask", "")]
    public uint T1
    {
        get { return t1; }
        set
        {
            SetPropertyValue(nameof(T1), ref t1, value);
        }
    }

    private uint t2;
    /// <summary>
    /// Gets or sets the Maximum value of secondsnumber of seconds after which a the maximum receive sequence number must be sent via a S format APDU.
    /// </summary>
    [ModelDefault("DisplayFormat", "#,0.##")]
    [ModelDefault("EditMask", "")]
    public uint T2
    {
        get { return t2; }
        set
        {
            SetPropertyValue(nameof(T2), ref t2, value);
        }
    }

    private uint t3;
    /// <summary>
    /// Gets or sets the maximum value of seconds after the last client request, after which a test is sent.
    /// </summary>
    [ModelDefault("DisplayFormat", "#,0.##")]
    [ModelDefault("EditMask", "")]
    public uint T3
    {
        get { return t3; }
        set
        {
            SetPropertyValue(nameof(T3), ref t3, value);
        }
    }

    private ushort w;
    /// <summary>
    /// Gets or sets the maximum number of I format APDUs after which a acknowledge (S fromat) is to be send.
    /// </summary>
    [ModelDefault("DisplayFormat", "#,0.##")]
    [ModelDefault("EditMask", "")]

    public ushort W
    {
        get { return w; }
        set
        {
            SetPropertyValue(nameof(W), ref w, value);
        }
    }

    /// <summary>
    /// Gets a collection of IEC104Listener, which collect the values from this instance of IEC 60870-5-104 Controlling Station.
    /// </summary>
    [Association("IEC104Listener-IEC104Device")]
    public XPCollection<IEC104Listener> IEC104Listener
    {
        // Both ends of the "IEC104Listener-IEC104Device" association are kept in step by XPO
        // through this collection.
        get { return GetCollection<IEC104Listener>(nameof(IEC104Listener)); }
    }

    private TimeZone timeZone;
    /// <summary>
    /// Gets or sets the time zone representation.
    /// </summary>

    [RuleRequiredField("VR_IEC104Device_TimeZone_RequiredField", DefaultContexts.Save)]
    [Association("IEC104Device-TimeZone")]
    [ImmediatePostData]
    public TimeZone TimeZone
    {
        get { return timeZone; }
        set
        {
            SetPropertyValue(nameof(TimeZone), ref timeZone, value);
        }
    }
    [System.ComponentModel.Browsable(false), NonCloneable]
    [PersistentAlias("TimeZone.Id")]
    [RefId]
    public int? TimeZoneRefId
    {
        get
        {
            // Exposes only the key of the referenced zone, matching the PersistentAlias on
            // TimeZone.Id, so the reference can be read or written as a plain number.
            return this.TimeZone?.Id;
        }
        set
        {
            // While the object is being loaded from storage the setter returns at once, so the
            // reference is resolved only on later writes and no session lookup runs during
            // materialization.
            if (this.IsLoading)
            {
                return;
            }
            // Null clears the time zone rather than looking up a key; the Save rule on TimeZone
            // then rejects the object until a zone is set again.
            if (value == null)
            {
                this.TimeZone = null;
                return;
            }
            // The key must exist in this session; an unknown key throws instead of silently
            // leaving the previous time zone in place.
            TimeZone? obj = this.ElrivioSession.GetObjectByKey<TimeZone>(value.Value);
            if (obj == null)
            {
                string msg = $"The record of type '{nameof(TimeZone)}' with the key '{value}' was not found!";
                throw new InvalidOperationException(msg);
            }
            this.TimeZone = obj;
        }
    }
    #endregion

    #region Constructor

    /// <summary>
    /// Initializes a new instance of the class.
    /// </summary>
    /// <param name="session"></param>
    public IEC104Device(Session session)
        : base(session)
    {
        // This constructor is used when an object is loaded from a persistent storage.
        // Do not place any code here.
    }

    /// <summary>
    /// Defaults are applied only for newly created objects; the session constructor used on load
    /// must stay empty, or it would overwrite stored values.
    /// </summary>
    protected override void AfterConstructionInternal()
    {
        base.AfterConstructionInternal();
        // Place here your initialization code.
        Address = AddressDefaultValue;
        K = KDefaultValue;
        Port = PortDefaultValue;
        T1 = T1DefaultValue;
        T2 = T2DefaultValue;
        T3 = T3DefaultValue;
        W = WDefaultValue;
        // Runs after the numeric defaults, so a new device starts fully populated before the time
        // zone lookup.
        AfterConstructionCore();
    }

    private void AfterConstructionCore()
    {
        // Looks for the zone by its Windows identifier in the current transaction, so a zone
        // created but not yet committed is found too. If none matches, TimeZone stays unset and
        // the required-field rule blocks saving.
        TimeZone = ElrivioSession.FindObjectInTransaction<TimeZone>(x => x.TimeZoneId == "Central Europe Standard Time");
    }
    #endregion

    #region OnXXX

    protected override void OnLoading()
    {
        base.OnLoading();
        // tip: Use IsLoading to check whether your entity is being loaded.
    }

    protected override void OnLoaded()
    {
        base.OnLoaded();
        // tip: Use IsLoading to check whether your entity is being loaded.
    }

    protected override void OnChangedInternal(ElrivioMemberInfo memberInfo, string propertyName, object oldValue, object newValue)
    {
        base.OnChangedInternal(memberInfo, propertyName, oldValue, newValue);
        // Place here your handler.
    }

    protected override void OnSavingInternal()
    {
        base.OnSavingInternal();
        // Place here your handler.
    }

    protected override void OnSavedInternal()
    {
        base.OnSavedInternal();
        // Place here your handler.
    }

    protected override void OnDeletingInternal()
    {
        base.OnDeletingInternal();
        // Place here your handler.
    }

    protected override void OnDeletedInternal()
    {
        base.OnDeletedInternal();
        // Place here your handler.
    }
    #endregion

    #region InitializePropertyCalculations, CheckModel

    public override void InitializePersistentPropertyCalculations(CalculatedProperty property)
    {
        base.InitializePersistentPropertyCalculations(property);
        // Place here your initialization code. Do not access property values!
    }

    protected override void CheckModel()
    {
        base.CheckModel();
        // Place here your validation code.
    }
    #endregion

    #region ToJsonObject, LoadFromJsonNode
    /// <summary>
    /// Names the properties whose change matters to the monitoring service; the list should grow
    /// with any new connection setting, or edits to it would go unnoticed there.
    /// </summary>
    protected override IEnumerable<string> GetMonitoringServiceRelevantProperties()
    {
        yield return nameof(Host);
        yield return nameof(Port);
        yield return nameof(K);
        yield return nameof(Port);
        yield return nameof(Address);
        yield return nameof(T1);
        yield return nameof(T2);
        yield return nameof(T3);
        yield return nameof(W);
        yield return nameof(TimeZone);
    }

    public override JsonObject ToJsonObject()
    {
        var result = base.ToJsonObject();
        // Exports the zone by its identifier string, not its key, so the JSON can be imported into
        // another database; this throws if TimeZone is null.
        result[nameof(TimeZone)] = TimeZone.TimeZoneId;
        result[nameof(Host)] = Host;
        result[nameof(K)] = K;
        result[nameof(Port)] = Port;
        result[nameof(Address)] = Address;
        result[nameof(T1)] = T1;
        result[nameof(T2)] = T2;
        result[nameof(T3)] = T3;
        result[nameof(W)] = W;
        return result;
    }

    public override void LoadFromJsonNode(JsonNode jsonNode)
    {
        base.LoadFromJsonNode(jsonNode);
        // Absent keys fall back to the class defaults, so partial JSON still yields usable timing
        // and acknowledgement limits. A value that does not fit the target type, such as 70000 for
        // K, makes GetValue throw.
        K = jsonNode[nameof(K)]?.GetValue<ushort>() ?? KDefaultValue;
        Port = jsonNode[nameof(Port)]?.GetValue<int>() ?? default;
        Address = jsonNode[nameof(Address)]?.GetValue<ushort>() ?? AddressDefaultValue;
        T1 = jsonNode[nameof(T1)]?.GetValue<uint>() ?? T1DefaultValue;
        T2 = jsonNode[nameof(T2)]?.GetValue<uint>() ?? T2DefaultValue;
        T3 = jsonNode[nameof(T3)]?.GetValue<uint>() ?? T3DefaultValue;
        W = jsonNode[nameof(W)]?.GetValue<ushort>() ?? WDefaultValue;
        // A missing Host arrives as null; the Host setter turns it into an empty string, which
        // then fails the required-field rule on save.
        Host = jsonNode[nameof(Host)]?.GetValue<string>();
        string? timeZoneId = jsonNode[nameof(TimeZone)]?.GetValue<string>();
        // A missing or blank zone leaves the current TimeZone untouched, so an import without it
        // keeps the default zone set at construction.
        if (!string.IsNullOrWhiteSpace(timeZoneId))
        {
            // Resolves the zone by identifier within the current transaction; the identifier is
            // passed again as the second argument to that lookup.
            TimeZone = ElrivioSession.FindObjectInTransaction<TimeZone>(i => i.TimeZoneId == timeZoneId, timeZoneId);
        }
    }

    #endregion

    #region DeviceParameters
    /// <summary>
    /// The stored identifier must be known to the operating system: FindSystemTimeZoneById throws
    /// for an unknown id, and a null TimeZone throws before that.
    /// </summary>
    public IEC104Parameters ToDeviceParameters() => new(Host, Port, Address, K, W, T1, T2, T3, TimeZoneInfo.FindSystemTimeZoneById(TimeZone.TimeZoneId), Code);
    /// <summary>
    /// Runtime data collection receives the protocol-specific parameters through the general data
    /// source entry point.
    /// </summary>
    public override DataSourceParameters ToDataSourceParamters()
    {
        return ToDeviceParameters();
    }

    #endregion

}
