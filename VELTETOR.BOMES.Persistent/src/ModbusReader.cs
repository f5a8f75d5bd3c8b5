/*
 * ModbusReader is a processing node that reads a block of values from a Modbus device and pushes
 * them to its outputs. Its five settings (data type, I/O type, start address, unit identifier and
 * device) drive ExecuteAsyncCore: it checks the device, gets a connector for the device's
 * parameters, reads from the configured address, logs the result and sends the values to every
 * output. The same settings go out through ToJsonObject and come back through LoadFromJsonNode,
 * with the device carried by its Code. The rule-set members fix the node at no inputs and one to
 * ten outputs, and the broken-board check flags a missing or deleted device.
 */
namespace VELTETOR.BOMES.Persistent;

using System.ComponentModel;
using System.Text.Json.Nodes;
using DevExpress.ExpressApp.Model;
using DevExpress.Persistent.Base;
using DevExpress.Xpo;
using VELTETOR.BOMES.Persistent.FactoryData;
using VELTETOR.BOMES.Persistent.Localization;
using VELTETOR.Enterprise;
using VELTETOR.Enterprise.BusinessModelling.Attributes;
using VELTETOR.Enterprise.Xpo;

[ModelDefault("IsVisibleInDashboards", "True")]
[MapInheritance(DevExpress.Xpo.MapInheritanceType.ParentTable)]
[DeferredDeletion(true)]
public sealed partial class ModbusReader : ExecutableNode, ICommunicationProtocolSetup
{
    [ElrivioIgnoreCompare]
    [ElrivioIgnoreCompare(CheckCopyToMode.Copy)]
    private ModbusDataType modbusDataType;
    public const string ModbusDataTypePropertyName = "ModbusDataType";
    /// <summary>
    /// ImmediatePostData makes the UI post the new value as soon as it changes, so dependent UI
    /// updates at once.
    /// </summary>
    [ImmediatePostData]
    public ModbusDataType ModbusDataType
    {
        get => modbusDataType;
        set => SetPropertyValue(ModbusDataTypePropertyName, ref modbusDataType, value);
    }


    [ElrivioIgnoreCompare]
    [ElrivioIgnoreCompare(CheckCopyToMode.Copy)]
    private ModbusIOType modbusIOType;
    public const string ModbusIOTypePropertyName = "ModbusIOType";
    [ImmediatePostData]
    public ModbusIOType ModbusIOType
    {
        get => modbusIOType;
        set => SetPropertyValue(ModbusIOTypePropertyName, ref modbusIOType, value);
    }

    [ElrivioIgnoreCompare]
    [ElrivioIgnoreCompare(CheckCopyToMode.Copy)]
    private int startAddress;
    public const string StartAddressPropertyName = "StartAddress";
    /// <summary>
    /// MinValue and MaxValue are editor defaults for the 0 to 65535 range; the setter itself does
    /// not clamp, so code can still assign a value outside it.
    /// </summary>
    [ModelDefault("DisplayFormat", "#,0.##")]
    [ModelDefault("EditMask", "")]
    [ModelDefault("MinValue", "0")]
    [ModelDefault("MaxValue", "65535")]
    public int StartAddress
    {
        get => startAddress;
        set => SetPropertyValue(StartAddressPropertyName, ref startAddress, value);
    }

    [ElrivioIgnoreCompare]
    [ElrivioIgnoreCompare(CheckCopyToMode.Copy)]
    private int unitIdentifier;
    public const string UnitIdentifierPropertyName = "UnitIdentifier";
    /// <summary>
    /// The same 0 to 65535 editor range applies here, and likewise it is not enforced by the
    /// setter.
    /// </summary>
    [ModelDefault("DisplayFormat", "#,0.##")]
    [ModelDefault("EditMask", "")]
    [ModelDefault("MinValue", "0")]
    [ModelDefault("MaxValue", "65535")]
    public int UnitIdentifier
    {
        get => unitIdentifier;
        set => SetPropertyValue(UnitIdentifierPropertyName, ref unitIdentifier, value);
    }

    [ElrivioIgnoreCompare]
    [ElrivioIgnoreCompare(CheckCopyToMode.Copy)]
    private ModbusDevice modbusDevice;
    public const string ModbusDevicePropertyName = "ModbusDevice";
    [ImmediatePostData]
    [Association("ModbusReaders-ModbusDevice")]
    public ModbusDevice ModbusDevice
    {
        get => modbusDevice;
        set => SetPropertyValue(ModbusDevicePropertyName, ref modbusDevice, value);
    }

    /// <summary>
    /// A non-browsable key view of the device, aliased to ModbusDevice.Id, so the reference can be
    /// read or set by its integer key.
    /// </summary>
    [ElrivioIgnoreCompare]
    [Browsable(false)]
    [NonCloneable]
    [RefId]
    [PersistentAlias(@$"{nameof(ModbusDevice)}.{nameof(Id)}")]
    public int? ModbusDeviceRefId
    {
        get => ModbusDevice?.Id;
        set
        {
            // While the object is loading the setter does nothing, and the ModbusDevice reference
            // is left as it is.
            if (IsLoading)
            {
                return;
            }

            // A null key clears the device reference.
            if (!value.HasValue)
            {
                ModbusDevice = default;
                return;
            }

            // An unknown key throws instead of leaving the old device in place. Example: setting
            // 42 when no ModbusDevice with key 42 exists raises InvalidOperationException.
            ModbusDevice = ElrivioSession.GetObjectByKey<ModbusDevice>(value.Value) ?? throw new InvalidOperationException($"The record of type 'ModbusDevice' with the key '{value}' was not found!");
        }
    }

    public override JsonObject ToJsonObject()
    {
        var json = base.ToJsonObject();

        json[StartAddressPropertyName] = StartAddress;
        json[UnitIdentifierPropertyName] = UnitIdentifier;
        // Enums are written by name so that LoadFromJsonNode can parse them back; the device is
        // written as its Code, or null when none is set.
        json[ModbusIOTypePropertyName] = ModbusIOType.ToString();
        json[ModbusDataTypePropertyName] = ModbusDataType.ToString();
        json[ModbusDevicePropertyName] = ModbusDevice?.Code;

        return json;
    }

    public override void LoadFromJsonNode(JsonNode jsonNode)
    {
        base.LoadFromJsonNode(jsonNode);

        // A missing or null key falls back to 0, DigitalInputs or Byte. A name that is not a
        // member of the enum makes Enum.Parse throw.
        StartAddress = jsonNode[StartAddressPropertyName]?.GetValue<int>() ?? 0;
        UnitIdentifier = jsonNode[UnitIdentifierPropertyName]?.GetValue<int>() ?? 0;
        ModbusIOType = Enum.Parse<ModbusIOType>(jsonNode[ModbusIOTypePropertyName]?.GetValue<string>() ?? nameof(ModbusIOType.DigitalInputs));
        ModbusDataType = Enum.Parse<ModbusDataType>(jsonNode[ModbusDataTypePropertyName]?.GetValue<string>() ?? nameof(ModbusDataType.Byte));
        // The device is looked up by the exported code within this object's session.
        ModbusDevice = JsonExportHelper.FindDataSourceByCode<ModbusDevice>(ElrivioSession, jsonNode, ModbusDevicePropertyName);
    }

    /// <summary>
    /// The assigned device is the data source this node reports.
    /// </summary>
    DataSource IDataSourceProvider.DataSource => ModbusDevice;

    /// <summary>
    /// The push and pull capabilities are not fixed here; they come from the shared
    /// ModbusReaderDetail setup.
    /// </summary>
    bool IProcessingNodeRuleSet.CanPullFromSourceNode => ProcessingNodeSetup.ModbusReaderDetail.CanPullFromSourceNode;
    bool IProcessingNodeRuleSet.CanSourcePushToThisNode => ProcessingNodeSetup.ModbusReaderDetail.CanSourcePushToThisNode;
    bool IProcessingNodeRuleSet.CanTargetPullFromThisNode => ProcessingNodeSetup.ModbusReaderDetail.CanTargetPullFromThisNode;
    bool IProcessingNodeRuleSet.CanPushToTargetNode => ProcessingNodeSetup.ModbusReaderDetail.CanPushToTargetNode;

    bool IProcessingNodeRuleSet.IsPullableInputRequired => false;
    /// <summary>
    /// MinInputCount and MaxInputCount of 0 mean the node takes no inputs; it must feed at least 1
    /// and at most 10 outputs.
    /// </summary>
    byte IProcessingNodeRuleSet.MinInputCount => 0;
    byte IProcessingNodeRuleSet.MaxInputCount => 0;
    byte IProcessingNodeRuleSet.MinOutputCount => 1;
    byte IProcessingNodeRuleSet.MaxOutputCount => 10;

    protected override async Task ExecuteAsyncCore(NodeExecutionContext context, CancellationToken cancellationToken = default)
    {
        // Fails before any connector is fetched; the message shows the device name, which is null
        // when no device is set.
        if (ModbusDevice == null || ModbusDevice.IsDeleted)
        {
            throw new InvalidOperationException(string.Format(VELTETOR.BOMES.Persistent.Localization.LocalizationResource.Common_DeviceIsEmptyOrDeleted, ModbusDevice?.Name));
        }

        // The connector is chosen from the device's parameters, so readers that share equal
        // parameters may share a connector.
        var connector = Connectors.ConnectorRepository.GetModbusConnectorRepository().GetConnector(ModbusDevice.ToDeviceParameters());

        context.Diagnostics.WriteInfo($"Read [{context.StartDate:G}, {ModbusIOType}, {ModbusDataType}, unitidentifier:{UnitIdentifier}, startaddress:{StartAddress}]", true);

        Connectors.DataSourceAvailabilityManager availabilityManager = NodeRunner.GetAvailabilityManager(true);

        // The run's start date is passed along with the five settings and the availability
        // manager.
        var signalValues = await connector.ReadAsync(context.StartDate, ModbusIOType, ModbusDataType, UnitIdentifier, StartAddress, availabilityManager, cancellationToken); 

        context.Diagnostics.WriteResult(signalValues.Values, true);

        // Values are pushed only after the result has been written to the diagnostics.
        await NodeRunner.PushValuesToAllOutputsAsync(signalValues, context.Diagnostics, cancellationToken).ConfigureAwait(false);
    }

    #region BrokenBoardCheck

    public override HashSet<BrokenBoardRule> GetBrokenBoardRules()
    {
        var result = base.GetBrokenBoardRules();

        // The missing-member message uses the translated display name of ModbusDevice instead of
        // the raw property name.
        if (ModbusDevice.IsNullOrDeleted())
        {
            var memberName = XpoCache.FindTranslation(TypeInfo.Type, nameof(ModbusDevice));
            result.Add(new BrokenBoardRule(this, string.Format(LocalizationResource.Common_MemberIsMissing, memberName)));
        }

        return result;
    }

    #endregion
}
