/*
 * Stores the settings of one Modbus TCP data source (host, port, byte order, whether to keep the
 * connection open) as a persistent object that owns its ModbusReaders. New objects get a default
 * KeepConnection and Port in AfterConstructionInternal, and LoadFromJsonNode falls back to the
 * same defaults when the JSON has no value, so both paths start from the same settings.
 * RegisterEntity repeats the attribute metadata for the model builder. ToDeviceParameters packs
 * the current settings into a ModbusParameters object for the connector layer.
 */
using DevExpress.ExpressApp.Model;
using DevExpress.Persistent.Base;
using DevExpress.Persistent.Validation;
using VELTETOR.BOMES.Persistent.Connectors;
using VELTETOR.Enterprise.BusinessModelling;
using VELTETOR.Enterprise.Xpo;
using VELTETOR.Enterprise.Xpo.Model;
using VELTETOR.Enterprise.Xpo.Model.Core;
using System;
using System.Collections.Generic;
using System.Text.Json.Nodes;
using DevExpress.ExpressApp;
using DevExpress.Xpo;
using VELTETOR.Utils;

namespace VELTETOR.BOMES.Persistent;

/// <summary>
/// Device needed to communicate via the Modbus TCP protocol.
/// </summary>
[ModelDefault("IsVisibleInDashboards", "True")]
[MapInheritance(MapInheritanceType.OwnTable)]
[DeferredDeletion(true)]
[RuleCombinationOfPropertiesIsUnique("VR_ModbusDevice_Unique_data_source", DefaultContexts.Save, "Host, Port", Name = "Unique data source")]
public sealed class ModbusDevice : DataSource
{
    #region Default values

    /// <summary>
    /// Used both for new objects and in LoadFromJsonNode when the JSON has no KeepConnection value.
    /// </summary>
    public const bool KeepConnectionDefaultValue = true;

    /// <summary>
    /// 502 is the standard Modbus TCP port; like KeepConnectionDefaultValue, it applies to new
    /// objects and to JSON without a Port value.
    /// </summary>
    public const int PortDefaultValue = 502;

    #endregion

    #region Properties

    /// <summary>
    /// Starts as an empty string, so a new device's Host is never null before it is first assigned.
    /// </summary>
    private string host = string.Empty;
    public const string HostPropertyName = "Host";
    /// <summary>
    /// Shared by the Size attribute and the Size call in RegisterEntity, so one change here updates
    /// both.
    /// </summary>
    public const int HostPropertySize = 255;
    /// <summary>
    /// Gets or sets the host.
    /// </summary>
    /// <value>
    /// The host.
    /// </value>
    [RuleRequiredField("VR_ModbusDevice_Host_RequiredField", DefaultContexts.Save, Name = "RequiredField")]
    [NonCloneable]
    [Size(HostPropertySize)]
    public string Host
    {
        get => host;
        // The value goes through TrimToEmptyString before SetPropertyValue compares and stores it,
        // so the change check works on the normalized text.
        set => SetPropertyValue(HostPropertyName, ref host, value.TrimToEmptyString());
    }

    private bool keepConnection;
    public const string KeepConnectionPropertyName = "KeepConnection";
    /// <summary>
    /// Gets or sets the keep connection.
    /// </summary>
    /// <value>
    /// The keep connection.
    /// </value>
    [ImmediatePostData]
    public bool KeepConnection
    {
        get => keepConnection;
        set => SetPropertyValue(KeepConnectionPropertyName, ref keepConnection, value);
    }

    private DeviceEndianness deviceEndianness;
    public const string DeviceEndiannessPropertyName = "DeviceEndianness";
    /// <summary>
    /// Gets or sets the device endianness.
    /// </summary>
    /// <value>
    /// The device endianness.
    /// </value>
    [ImmediatePostData]
    public DeviceEndianness DeviceEndianness
    {
        get => deviceEndianness;
        set => SetPropertyValue(DeviceEndiannessPropertyName, ref deviceEndianness, value);
    }

    private int port;
    public const string PortPropertyName = "Port";
    /// <summary>
    /// Gets or sets the port.
    /// </summary>
    /// <value>
    /// The port.
    /// </value>
    [RuleRange("VR_ModbusDevice_Port_Range", DefaultContexts.Save, "0", "2147483647", ParametersMode.Value, Name = "Range")]
    [ModelDefault("DisplayFormat", "#,0.##")]
    [ModelDefault("EditMask", "")]
    [ModelDefault("MinValue", "0")]
    public int Port
    {
        get => port;
        set => SetPropertyValue(PortPropertyName, ref port, value);
    }

    /// <summary>
    /// The association name must match the one used in RegisterEntity, where it is declared a
    /// composition, so readers belong to this device.
    /// </summary>
    public const string ModbusReadersPropertyName = "ModbusReaders";
    /// <summary>
    /// Gets the Modbus readers.
    /// </summary>
    /// <value>
    /// The Modbus readers.
    /// </value>
    [Association("ModbusReaders-ModbusDevice")]
    public XPCollection<ModbusReader> ModbusReaders => GetCollection<ModbusReader>(ModbusReadersPropertyName);

    #endregion

    #region Object states

    /// <summary>
    /// Initializes a new instance of the <see cref="ModbusDevice"/> class.
    /// </summary>
    /// <param name="session">The session.</param>
    public ModbusDevice(Session session)
        : base(session)
    {

    }

    #region Events

    protected override void AfterConstructionInternal()
    {
        base.AfterConstructionInternal();

        // Runs only for newly created objects, not for loaded ones; Host stays empty and
        // DeviceEndianness keeps its enum default until set.
        KeepConnection = KeepConnectionDefaultValue;
        Port = PortDefaultValue;
    }

    protected override void OnLoading()
    {
        base.OnLoading();
    }

    protected override void OnLoaded()
    {
        base.OnLoaded();
    }

    protected override void OnChangedInternal(ElrivioMemberInfo memberInfo, string propertyName, object oldValue, object newValue)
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

    #endregion

    #endregion

    public override void InitializePersistentPropertyCalculations(CalculatedProperty property)
    {
        base.InitializePersistentPropertyCalculations(property);
    }

    protected override void CheckModel()
    {
        base.CheckModel();
    }

    public static void RegisterEntity(ModelBuilder modelBuilder)
    {
        // Keep this in step with the class attributes (OwnTable, DeferredDeletion true); the
        // TypeId Guid is a fixed identity for the type and must not change.
        EntityBuilder<ModbusDevice> entity = modelBuilder.Entity<ModbusDevice>().Parent(modelBuilder.Entity<DataSource>()).MapInheritance(MapInheritanceType.OwnTable).DeferredDeletion(true).OptimisticLocking(true).IsAuditable(true).IsNotifiable(true).TypeId(new Guid("2a516cab-4404-4dd0-a42b-9444c2c7ec22"));
        entity.Constructor(x => new ModbusDevice(x.Session!));
        entity.Property<string>(HostPropertyName).MemberType(ElrivioMemberType.Regular).Getter(x => x.Host).Setter((obj, value) => obj.Host = value).Size(HostPropertySize).NonCloneable(true).IsAuditable(true).IsNotifiable(true);
        entity.Property<bool>(KeepConnectionPropertyName).MemberType(ElrivioMemberType.Regular).Getter(x => x.KeepConnection).Setter((obj, value) => obj.KeepConnection = value).IsAuditable(true).IsNotifiable(true);
        entity.Property<int>(PortPropertyName).MemberType(ElrivioMemberType.Regular).Getter(x => x.Port).Setter((obj, value) => obj.Port = value).IsAuditable(true).IsNotifiable(true);
        entity.Property<DeviceEndianness>(DeviceEndiannessPropertyName).MemberType(ElrivioMemberType.Regular).Getter(x => x.DeviceEndianness).Setter((obj, value) => obj.DeviceEndianness = value).IsAuditable(true).IsNotifiable(true);
        // The collection is registered with a getter only because readers are added through the
        // association rather than by replacing the collection.
        entity.Property<XPCollection<ModbusReader>>(ModbusReadersPropertyName).Association("ModbusReaders-ModbusDevice", AssociationType.Composition).Getter(x => x.ModbusReaders);
    }

    #region Json serialization

    public override JsonObject ToJsonObject()
    {
        var jsonObject = base.ToJsonObject();

        jsonObject[HostPropertyName] = Host;
        jsonObject[KeepConnectionPropertyName] = KeepConnection;
        // DeviceEndianness is written by name so that a JSON round trip keeps the byte order.
        jsonObject[DeviceEndiannessPropertyName] = DeviceEndianness.ToString();
        jsonObject[PortPropertyName] = Port;

        return jsonObject;
    }

    public override void LoadFromJsonNode(JsonNode jsonNode)
    {
        base.LoadFromJsonNode(jsonNode);

        // A missing key gives a null node, and casting it yields null, which the Host setter then
        // receives.
        Host = (string)jsonNode[HostPropertyName];
        // The nullable casts give null for a missing or null value, so e.g. JSON without "Port"
        // leaves Port at 502.
        KeepConnection = (bool?)jsonNode[KeepConnectionPropertyName] ?? KeepConnectionDefaultValue;
        Port = (int?)jsonNode[PortPropertyName] ?? PortDefaultValue;
        // Enum.TryParse returns false for a null or unknown name, and the current DeviceEndianness
        // is then kept; numeric strings also parse.
        if (Enum.TryParse((string)jsonNode[DeviceEndiannessPropertyName], out DeviceEndianness endianness))
        {
            DeviceEndianness = endianness;
        }
    }

    #endregion

    /// <summary>
    /// Names the properties whose changes matter to the monitoring service: these four settings
    /// plus whatever the base adds. ModbusReaders is not one of them.
    /// </summary>
    protected override IEnumerable<string> GetMonitoringServiceRelevantProperties()
    {
        yield return HostPropertyName;
        yield return PortPropertyName;
        yield return DeviceEndiannessPropertyName;
        yield return KeepConnectionPropertyName;
    }

    #region Device

    /// <summary>
    /// Gives callers that hold only a DataSource the Modbus-specific parameters.
    /// </summary>
    public override DataSourceParameters ToDataSourceParamters()
    {
        return ToDeviceParameters();
    }

    public ModbusParameters ToDeviceParameters()
    {
        // The parameters are a snapshot; later changes to this object are not reflected in an
        // object already returned.
        return new ModbusParameters(Id, Host, Port, DeviceEndianness, KeepConnection);
    }

    #endregion

}
