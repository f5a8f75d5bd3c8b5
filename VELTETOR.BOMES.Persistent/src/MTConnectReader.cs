/*
 * Stores the settings of a processing node that reads values from an MTConnect device and passes
 * them on to the node's outputs. The settings are a device, a data item category, a data item
 * property and a property value. A change to any of the four calls
 * TryRegisterMonitoringBoardVersioning. RegisterEntity declares the same four members to the model
 * builder, and the JSON methods write the enums as names and the device as its Code. At run time,
 * GetBrokenBoardRules reports a missing device or value. ExecuteAsyncCore gets a connector for the
 * device, reads through the availability manager, logs the values and pushes them to all outputs.
 */
using DevExpress.ExpressApp.DC;
using DevExpress.ExpressApp.Model;
using DevExpress.Persistent.Base;
using DevExpress.Xpo;
using VELTETOR.BOMES.Persistent.Connectors;
using VELTETOR.BOMES.Persistent.FactoryData;
using VELTETOR.BOMES.Persistent.FactoryData.Interactions;
using static VELTETOR.BOMES.Persistent.FactoryData.ProcessingNodeSetup;
using VELTETOR.BOMES.Persistent.Localization;
using VELTETOR.Enterprise;
using VELTETOR.Enterprise.BusinessModelling;
using VELTETOR.Enterprise.BusinessModelling.Attributes;
using VELTETOR.Enterprise.Xpo;
using VELTETOR.Enterprise.Xpo.Model;
using VELTETOR.Enterprise.Xpo.Model.Core;
using VELTETOR.Utils;
using VELTETOR.Utils.Converters;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.Text.Json.Nodes;
using System.Threading;
using System.Threading.Tasks;

namespace VELTETOR.BOMES.Persistent;

[ModelDefault("IsVisibleInDashboards", "True")]
[MapInheritance(MapInheritanceType.ParentTable)]
[DeferredDeletion(true)]
public sealed class MTConnectReader : ExecutableNode, IProcessingNodeRuleSet, IDataSourceProvider
{
    #region Properties

    public const string DataItemCategoryPropertyName = "DataItemCategory";

    /// <summary>
    /// Backing field for DataItemCategory. The setter writes it through SetPropertyValue under
    /// DataItemCategoryPropertyName, which is the name OnChangedCore checks.
    /// </summary>
    private MTConnectDataItemCategory dataItemCategory;

    /// <summary>
    /// ImmediatePostData posts the edited value right away, so anything that depends on the
    /// category updates in the editor without leaving the field.
    /// </summary>
    [ImmediatePostData]
    public MTConnectDataItemCategory DataItemCategory
    {
        get => dataItemCategory;
        set => SetPropertyValue(DataItemCategoryPropertyName, ref dataItemCategory, value);
    }

    public const string DataItemPropertyPropertyName = "DataItemProperty";

    /// <summary>
    /// Backing field for DataItemProperty; the enum type name is used as spelled.
    /// </summary>
    private MTConnectDataItemPropery dataItemProperty;

    [ImmediatePostData]
    public MTConnectDataItemPropery DataItemProperty
    {
        get => dataItemProperty;
        set => SetPropertyValue(DataItemPropertyPropertyName, ref dataItemProperty, value);
    }

    public const string DataItemPropertyValuePropertyName = "DataItemPropertyValue";

    /// <summary>
    /// This one size is used both by the Size attribute and by the RegisterEntity declaration, so
    /// the column and the model agree on 255 characters.
    /// </summary>
    public const int DataItemPropertyValuePropertySize = 255;

    private string dataItemPropertyValue = string.Empty;

    [Size(DataItemPropertyValuePropertySize)]
    public string DataItemPropertyValue
    {
        get => dataItemPropertyValue;
        // The value is stored after TrimToEmptyString. The blank check in GetBrokenBoardRules and
        // the value given to the connector in ExecuteAsyncCore both read this stored form.
        set => SetPropertyValue(DataItemPropertyValuePropertyName, ref dataItemPropertyValue, value.TrimToEmptyString());
    }

    public const string MTConnectDevicePropertyName = "MTConnectDevice";

    private MTConnectDevice mTConnectDevice;

    /// <summary>
    /// The association name is written again in RegisterEntity; both strings are identical.
    /// </summary>
    [ImmediatePostData]
    [Association("MTConnectReaders-MTConnectDevice")]
    public MTConnectDevice MTConnectDevice
    {
        get => mTConnectDevice;
        set => SetPropertyValue(MTConnectDevicePropertyName, ref mTConnectDevice, value);
    }

    #endregion Properties

    #region Constructor

    public MTConnectReader(Session session) : base(session)
    { }

    #endregion Constructor

    #region Persistent

    protected override void AfterConstructionInternal()
    {
        base.AfterConstructionInternal();
    }

    protected override void OnLoading()
    {
        base.OnLoading();
    }

    protected override void OnLoaded()
    {
        base.OnLoaded();
    }

    /// <summary>
    /// The base handler runs first, then the reader-specific reaction in OnChangedCore.
    /// </summary>
    protected override void OnChangedInternal(ElrivioMemberInfo memberInfo,
                                              string propertyName,
                                              object? oldValue,
                                              object? newValue)
    {
        base.OnChangedInternal(memberInfo, propertyName, oldValue, newValue);
        OnChangedCore(memberInfo, propertyName, oldValue, newValue);
    }

    private void OnChangedCore(ElrivioMemberInfo memberInfo,
                               string propertyName,
                               object? oldValue,
                               object? newValue)
    {
        // Only these four settings register a monitoring board version; changes to inherited
        // members are left to the base handler.
        if (propertyName == DataItemPropertyPropertyName ||
            propertyName == DataItemCategoryPropertyName ||
            propertyName == DataItemPropertyValuePropertyName ||
            propertyName == MTConnectDevicePropertyName)
        {
            this.TryRegisterMonitoringBoardVersioning();
        }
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

    public override void InitializePersistentPropertyCalculations(CalculatedProperty property)
    {
        base.InitializePersistentPropertyCalculations(property);
    }

    protected override void CheckModel()
    {
        base.CheckModel();
    }

    #endregion Persistent

    #region PXC

    /// <summary>
    /// Declares the entity to the model builder as a child of ExecutableNode, with the same
    /// inheritance mapping and deferred deletion as the class attributes. The fixed TypeId Guid
    /// identifies this entity type. Each getter and setter goes through the public property, so
    /// trimming and change handling also apply to values set through the model.
    /// </summary>
    public static void RegisterEntity(ModelBuilder modelBuilder)
    {
        IPropertyBuilder memberInfo;

        var entityBuilder = modelBuilder.Entity<MTConnectReader>()
                                        .Parent(modelBuilder.Entity<ExecutableNode>())
                                        .MapInheritance(MapInheritanceType.ParentTable)
                                        .DeferredDeletion(true)
                                        .OptimisticLocking(true)
                                        .IsAuditable(true)
                                        .IsNotifiable(true)
                                        .TypeId(new Guid("1c4d98d8-b8fa-4e14-83cc-9c83ed31ecf0"));

        // Factory the model uses to create instances bound to a session.
        entityBuilder.Constructor(x => new MTConnectReader(x.Session));

        memberInfo = entityBuilder.Property<string>(DataItemPropertyValuePropertyName).MemberType(ElrivioMemberType.Aggregated)
                                  .Getter(x => x.DataItemPropertyValue)
                                  .Setter((obj, value) => obj.DataItemPropertyValue = value)
                                  .Size(DataItemPropertyValuePropertySize)
                                  .IsAuditable(true)
                                  .IsNotifiable(true);

        memberInfo = entityBuilder.Property<MTConnectDataItemCategory>(DataItemCategoryPropertyName).MemberType(ElrivioMemberType.Aggregated)
                                  .Getter(x => x.DataItemCategory)
                                  .Setter((obj, value) => obj.DataItemCategory = value)
                                  .IsAuditable(true)
                                  .IsNotifiable(true);

        memberInfo = entityBuilder.Property<MTConnectDataItemPropery>(DataItemPropertyPropertyName).MemberType(ElrivioMemberType.Aggregated)
                                  .Getter(x => x.DataItemProperty)
                                  .Setter((obj, value) => obj.DataItemProperty = value)
                                  .IsAuditable(true)
                                  .IsNotifiable(true);

        memberInfo = entityBuilder.Property<MTConnectDevice>(MTConnectDevicePropertyName).MemberType(ElrivioMemberType.Aggregated)
                                  .Association("MTConnectReaders-MTConnectDevice")
                                  .Getter(x => x.MTConnectDevice)
                                  .Setter((obj, value) => obj.MTConnectDevice = value)
                                  .IsAuditable(true)
                                  .IsNotifiable(true);
    }

    #endregion PXC

    #region JSON

    /// <summary>
    /// The enums are written by name with ToString. The device is written as its Code, so a reader
    /// with no device writes null.
    /// </summary>
    public override JsonObject ToJsonObject()
    {
        JsonObject jsonObject = base.ToJsonObject();
        jsonObject[DataItemCategoryPropertyName] = DataItemCategory.ToString();
        jsonObject[DataItemPropertyPropertyName] = DataItemProperty.ToString();
        jsonObject[DataItemPropertyValuePropertyName] = DataItemPropertyValue;
        jsonObject[MTConnectDevicePropertyName] = MTConnectDevice?.Code;

        return jsonObject;
    }

    public override void LoadFromJsonNode(JsonNode jsonNode)
    {
        base.LoadFromJsonNode(jsonNode);
        // Category and property are read without null checks, so the JSON must contain both keys
        // as strings that ToEnum can convert.
        DataItemCategory = DefaultConverter.ToEnum<MTConnectDataItemCategory>(jsonNode[DataItemCategoryPropertyName].GetValue<string>());
        DataItemProperty = DefaultConverter.ToEnum<MTConnectDataItemPropery>(jsonNode[DataItemPropertyPropertyName].GetValue<string>());
        // The property value key is read with the null-conditional operator, unlike the two enum
        // keys above.
        DataItemPropertyValue = jsonNode[DataItemPropertyValuePropertyName]?.GetValue<string>()!;
        // The device is found again by the Code that ToJsonObject wrote, within the current
        // session.
        this.MTConnectDevice = JsonExportHelper.FindDataSourceByCode<MTConnectDevice>(ElrivioSession, jsonNode, MTConnectDevicePropertyName);
    }

    #endregion JSON

    #region Runtime

    /// <summary>
    /// Adds reader checks to the base rules. The two checks are independent, so a reader can report
    /// both a missing device and a missing value. IsNullOrDeleted treats a deleted device the same
    /// as no device. Each message uses the translated caption of the property.
    /// </summary>
    public override HashSet<BrokenBoardRule> GetBrokenBoardRules()
    {
        var brokenRules = base.GetBrokenBoardRules();

        if (MTConnectDevice.IsNullOrDeleted())
        {
            var propertyCaption = XpoCache.FindTranslation(this.TypeInfo.Type, MTConnectDevicePropertyName);
            brokenRules.Add(new(item: this,
                                message: $"{propertyCaption} is missing!"));
        }

        if (string.IsNullOrWhiteSpace(DataItemPropertyValue))
        {
            var propertyCaption = XpoCache.FindTranslation(this.TypeInfo.Type, DataItemPropertyValuePropertyName);
            brokenRules.Add(new(item: this,
                                message: $"{propertyCaption} is missing!"));
        }

        return brokenRules;
    }

    protected override async Task ExecuteAsyncCore(NodeExecutionContext context,
                                                   CancellationToken cancellationToken = default)
    {
        // Repeats the device check at run time, because execution does not depend on the board
        // rules having been checked. When the device is null, the name passed to the message is
        // also null.
        if (this.MTConnectDevice == null || this.MTConnectDevice.IsDeleted)
        {
            throw new InvalidOperationException(string.Format(LocalizationResource.Common_DeviceIsEmptyOrDeleted, this.MTConnectDevice?.Name));
        }
        var mtConnectConnectorRepository = Connectors.ConnectorRepository.GetMTConnectConnectorRepository();
        // The connector comes from the MTConnect repository, keyed by the parameters built from
        // this device.
        var connector = mtConnectConnectorRepository.GetConnector(parameters: this.MTConnectDevice.ToDeviceParameters());

        // Logs the start date in the general "G" format, with the device URL and the category,
        // property and value being read.
        context.Diagnostics.WriteInfo(message: $"Read [{context.StartDate:G}, url: {this.MTConnectDevice.DeviceUrl}, category: {DataItemCategory}, property: {DataItemProperty}, property value: {DataItemPropertyValue}]",
                                      true);

        // The read passes through the availability manager, which records the device connectivity;
        // a missing manager throws.
        var availabilityManager = NodeRunner.GetAvailabilityManager(true);

        // Reads the values that match the category, property and value, and returns signal values
        // keyed per item. Only the values are logged, but the whole result is pushed.
        var signalValues = await connector.ReadAsync(category: DataItemCategory,
                                                     property: DataItemProperty,
                                                     propertyValue: DataItemPropertyValue,
                                                     availabilityManager: availabilityManager,
                                                     cancellationToken);

        context.Diagnostics.WriteResult(signalValues.Values,
                                        true);
        // ConfigureAwait(false) lets the push continuation run without returning to the captured
        // context.
        await NodeRunner.PushValuesToAllOutputsAsync(signalValues,
                                                     context.Diagnostics,
                                                     cancellationToken)
                        .ConfigureAwait(continueOnCapturedContext: false);
    }

    /// <summary>
    /// The four push and pull permissions come from MTConnectReaderDetail; the counts below are
    /// fixed here.
    /// </summary>
    bool IProcessingNodeRuleSet.CanPullFromSourceNode => MTConnectReaderDetail.CanPullFromSourceNode;
    bool IProcessingNodeRuleSet.CanSourcePushToThisNode => MTConnectReaderDetail.CanSourcePushToThisNode;
    bool IProcessingNodeRuleSet.CanTargetPullFromThisNode => MTConnectReaderDetail.CanTargetPullFromThisNode;
    bool IProcessingNodeRuleSet.CanPushToTargetNode => MTConnectReaderDetail.CanPushToTargetNode;
    bool IProcessingNodeRuleSet.IsPullableInputRequired => false;
    /// <summary>
    /// A minimum and maximum of zero inputs makes the reader a pure source: nothing can be
    /// connected into it.
    /// </summary>
    byte IProcessingNodeRuleSet.MinInputCount => 0;
    byte IProcessingNodeRuleSet.MaxInputCount => 0;
    // one output is enough
    byte IProcessingNodeRuleSet.MinOutputCount => 1;
    /// <summary>
    /// At most ten outputs; PushValuesToAllOutputsAsync sends the same values to each of them.
    /// </summary>
    byte IProcessingNodeRuleSet.MaxOutputCount => 10;

    /// <summary>
    /// Reference to the device's key, aliased in persistence to MTConnectDevice.Id. It is hidden in
    /// the UI and not copied when the object is cloned.
    /// </summary>
    [RefId]
    [NonCloneable]
    [PersistentAlias($"{MTConnectDevicePropertyName}.Id")]
    [Browsable(false)]
    public int? MTConnectDeviceRefId
    {
        get => MTConnectDevice?.Id;
        set
        {
            // Assignments made while the object is loading are ignored, because the device
            // reference itself is loaded through its own property.
            if (IsLoading)
                return;
            // Null clears the device. Any other key must exist in the session, otherwise an
            // InvalidOperationException naming the type and key is thrown and the device is left
            // unchanged.
            if (value is null)
                MTConnectDevice = null;
            else
                MTConnectDevice = ElrivioSession.GetObjectByKey<MTConnectDevice>(value.Value)
                                  ?? throw new InvalidOperationException(message: $"The record of type '{nameof(MTConnectDevice)}' with the key '{value}' was not found!");
        }
    }

    /// <summary>
    /// Exposes the configured device, or null, as this node's data source.
    /// </summary>
    DataSource? IDataSourceProvider.DataSource => MTConnectDevice;

    #endregion Runtime
}
