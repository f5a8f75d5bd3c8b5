/*
 * Defines a processing node that reads one SNMP object from its linked SnmpDevice and pushes the
 * timestamped readings to its outputs. When the node runs, it gets a connector for the device's
 * parameters, reads by Identifier and Index with the device's community string, and hands the
 * sorted readings to the node runner. Board validation reports a missing device and checks that
 * Identifier is a dotted list of unsigned numbers shaped like an object identifier. The node takes
 * no inputs and has one to ten outputs. Edits to the identifier, index or device register a
 * monitoring board version.
 */
using DevExpress.Data.Filtering;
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
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text.Json.Nodes;
using System.Threading;
using System.Threading.Tasks;

namespace VELTETOR.BOMES.Persistent;

[MapInheritance(MapInheritanceType.ParentTable)]
[DeferredDeletion(true)]
[ModelDefault("IsVisibleInDashboards", "True")]
public sealed class SnmpReader : ExecutableNode, ICommunicationProtocolSetup, IIdOriginalSupported,
    IClassExtender, IProcessingNodeRuleSet, IDataSourceProvider
{
    /// <summary>
    /// Specifies the x.1.1.1.2 identifier.
    /// x is between 0 and 2.
    /// </summary>
    /// <remarks>
    /// See X.X.X in <see href="https://en.wikipedia.org/wiki/Object_identifier"/> for more details.
    /// </remarks>
    public const string IdentifierPropertyName = "Identifier";
    public const int IdentifierPropertySize = 255;
    public const string IndexPropertyName = "Index";
    public const string SnmpDevicePropertyName = "SnmpDevice";

    /// <summary>
    /// Split character for Identifier. ValidateIdentifier drops the empty pieces that this split
    /// produces.
    /// </summary>
    private static readonly char[] separator = {'.'};

    public SnmpReader(Session session) : base(session)
    {}

    [NonPersistent]
    public string FullIdentifier => Index == 0 ? Identifier : $"{Identifier}.{Index}";

    /// <summary>
    /// Throws before any connector is used when the device is missing or deleted. The message takes
    /// the device name, which is null when the device is missing.
    /// </summary>
    protected override async Task ExecuteAsyncCore(NodeExecutionContext context,
        CancellationToken cancellationToken = default)
    {
        if (SnmpDevice == null || SnmpDevice.IsDeleted)
        {
            throw new InvalidOperationException(
                string.Format(LocalizationResource.Common_DeviceIsEmptyOrDeleted, SnmpDevice?.Name)
            );
        }

        // The connector comes from a shared repository keyed by the device parameters. Those
        // parameters exclude the community string, which is why ReadAsync receives it as a
        // separate argument.
        ISnmpConnector snmpConnector = ConnectorRepository.GetSnmpConnectorRepository()
            .GetConnector(SnmpDevice!.ToDeviceParameters());

        if (context.Diagnostics.IsDiagnosticEnabled)
        {
            context.Diagnostics.WriteInfo($"Reading value [Identifier: {Identifier}, Index: {Index}]");
        }

        DataSourceAvailabilityManager dataSourceAvailabilityManager = NodeRunner.GetAvailabilityManager();
        // Identifier and Index go to the connector separately, not as FullIdentifier. The results
        // come back keyed and sorted by timestamp. The run's StartDate and the runner's
        // availability manager are passed along with them.
        SortedList<DateTime, ISignalValue> readings =
            await snmpConnector.ReadAsync(
                context.StartDate,
                Index,
                Identifier,
                SnmpDevice.CommunityString,
                dataSourceAvailabilityManager,
                cancellationToken);
        context.Diagnostics.WriteResult(readings.Values);

        // Diagnostics record the values before the push to every output, so they show what was
        // read even when a push throws.
        await NodeRunner.PushValuesToAllOutputsAsync(readings, context.Diagnostics, cancellationToken)
            .ConfigureAwait(false);
    }

    /// <summary>
    /// Adds to the base rules instead of replacing them. A missing or deleted device adds a rule
    /// that uses the localized caption of the SnmpDevice member, and the identifier checks run in
    /// either case.
    /// </summary>
    public override HashSet<BrokenBoardRule> GetBrokenBoardRules()
    {
        HashSet<BrokenBoardRule> brokenBoardRules = base.GetBrokenBoardRules();
        if (SnmpDevice.IsNullOrDeleted())
        {
            string memberTranslation =
                XpoCache.FindTranslation(TypeInfo.Type, SnmpDevicePropertyName, null);
            brokenBoardRules.Add(new BrokenBoardRule(this,
                string.Format(LocalizationResource.Common_MemberIsMissing, memberTranslation)));
        }

        ValidateIdentifier(brokenBoardRules, this);

        return brokenBoardRules;
    }

    private static void ValidateIdentifier(
        HashSet<BrokenBoardRule> rules,
        SnmpReader reader)
    {
        string identifier = reader.Identifier;
        if (string.IsNullOrWhiteSpace(reader.Identifier))
        {
            rules.Add(new BrokenBoardRule(reader, "Identifier is missing!"));
            return;
        }

        string[] parameters = identifier.Split(separator);
        var parsedParams = new List<uint>();
        foreach (string parameterText in parameters.Where(s => !string.IsNullOrEmpty(s)))
        {
            if (!uint.TryParse(parameterText, out uint parsedParameterText))
            {
                rules.Add(new BrokenBoardRule(reader,
                    "Identifier's parameter " + parameterText + " is out of 32 bit unsigned integer range!"));
                return;
            }

            parsedParams.Add(parsedParameterText);
        }

        uint[] p = parsedParams.ToArray();
        if (p.Length < 2)
        {
            rules.Add(new BrokenBoardRule(reader, "The length of the shortest Identifier is two."));
            return;
        }

        if (p[0] > 2)
        {
            rules.Add(new BrokenBoardRule(reader, "The first sub-identifier must be 0, 1, or 2."));
            return;
        }

        if (p[1] > 39)
        {
            rules.Add(new BrokenBoardRule(reader, "The second sub-identifier must be less than 40."));
        }
    }

    /// <summary>
    /// The device is exported by its Code, not its key. LoadFromJsonNode resolves the device by
    /// that same code.
    /// </summary>
    public sealed override JsonObject ToJsonObject()
    {
        JsonObject jsonObject = base.ToJsonObject();

        jsonObject[IdentifierPropertyName] = Identifier;
        jsonObject[IndexPropertyName] = Index;
        jsonObject[SnmpDevicePropertyName] = SnmpDevice?.Code;

        return jsonObject;
    }

    public sealed override void LoadFromJsonNode(JsonNode jsonNode)
    {
        base.LoadFromJsonNode(jsonNode);

        Identifier = jsonNode[IdentifierPropertyName]?.GetValue<string>();
        // A missing Index becomes 0, so FullIdentifier is then Identifier alone.
        Index = jsonNode[IndexPropertyName]?.GetValue<int>() ?? 0;

        SnmpDevice = JsonExportHelper.FindDataSourceByCode<SnmpDevice>(ElrivioSession, jsonNode, SnmpDevicePropertyName);
    }

    DataSource? IDataSourceProvider.DataSource => SnmpDevice;

    /// <summary>
    /// The node wiring rules come from the shared SnmpReaderDetail setup. The counts below describe
    /// a source node with no inputs and between one and ten outputs.
    /// </summary>
    bool IProcessingNodeRuleSet.CanPullFromSourceNode => ProcessingNodeSetup.SnmpReaderDetail.CanPullFromSourceNode;
    bool IProcessingNodeRuleSet.CanSourcePushToThisNode => ProcessingNodeSetup.SnmpReaderDetail.CanSourcePushToThisNode;
    bool IProcessingNodeRuleSet.CanTargetPullFromThisNode =>
        ProcessingNodeSetup.SnmpReaderDetail.CanTargetPullFromThisNode;
    bool IProcessingNodeRuleSet.CanPushToTargetNode => ProcessingNodeSetup.SnmpReaderDetail.CanPushToTargetNode;
    bool IProcessingNodeRuleSet.IsPullableInputRequired => false;
    byte IProcessingNodeRuleSet.MinInputCount => 0;
    byte IProcessingNodeRuleSet.MaxInputCount => 0;
    byte IProcessingNodeRuleSet.MinOutputCount => 1;
    byte IProcessingNodeRuleSet.MaxOutputCount => 10;

    [Size(IdentifierPropertySize)]
    public string Identifier
    {
        get => identifier;
        set => SetPropertyValue(IdentifierPropertyName, ref identifier, value.TrimToEmptyString());
    }

    [ModelDefault("EditMask", "")]
    [ModelDefault("DisplayFormat", "#,0.##")]
    public int Index
    {
        get => index;
        set => SetPropertyValue(IndexPropertyName, ref index, value);
    }

    [Association("SnmpReaders-SnmpDevice")]
    [ImmediatePostData]
    public SnmpDevice? SnmpDevice
    {
        get => snmpDevice;
        set => SetPropertyValue(SnmpDevicePropertyName, ref snmpDevice, value);
    }

    /// <summary>
    /// Exposes the linked device's key. When read, the value is taken from SnmpDevice, and the
    /// persistent alias maps it to SnmpDevice.Id in queries.
    /// </summary>
    [Browsable(false)]
    [PersistentAlias(nameof(SnmpDevice) + "." + nameof(SnmpDevice.Id))]
    [RefId]
    [NonCloneable]
    public int? SnmpDeviceRefId
    {
        get => SnmpDevice?.Id;
        // Assignments during loading are ignored, because the value follows from SnmpDevice. Null
        // clears the device. A key that matches no SnmpDevice in the session throws instead of
        // changing SnmpDevice.
        set
        {
            if (IsLoading)
            {
                return;
            }

            if (value == null)
            {
                SnmpDevice = null;
                return;
            }

            int keyValue = value.Value;
            SnmpDevice = ElrivioSession.GetObjectByKey<SnmpDevice>(keyValue, false) ??
                         throw new InvalidOperationException(
                             $"The record of type 'SnmpDevice' with the key '{value}' was not found!");
        }
    }


    #region Generated code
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

    protected override void OnChangedInternal(ElrivioMemberInfo memberInfo, string propertyName, object oldValue,
        object newValue)
    {
        base.OnChangedInternal(memberInfo, propertyName, oldValue, newValue);
        OnChangedCore(memberInfo, propertyName, oldValue, newValue);
    }

    /// <summary>
    /// Only changes to Identifier, Index or SnmpDevice register a new monitoring board version.
    /// Changes to any other property pass through without one.
    /// </summary>
    private void OnChangedCore(ElrivioMemberInfo memberInfo, string propertyName, object oldValue, object newValue)
    {
        if (propertyName == nameof(Identifier)
            || propertyName == nameof(Index)
            || propertyName == nameof(SnmpDevice))
        {
            FactoryDataExtension.TryRegisterMonitoringBoardVersioning(this);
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
    /// The SnmpDevice reference is registered as the Single side of the association name that
    /// SnmpDevice registers as Aggregating.
    /// </summary>
    public static void RegisterEntity(ModelBuilder modelBuilder)
    {
        EntityBuilder<SnmpReader> entity = modelBuilder.Entity<SnmpReader>()
            .Parent(modelBuilder.Entity<ExecutableNode>()).MapInheritance(MapInheritanceType.ParentTable)
            .DeferredDeletion(true).OptimisticLocking(true).IsAuditable(true).IsNotifiable(true)
            .TypeId(new Guid("6526C378-77F7-4A53-A7C3-93704FD6FF08"));

        entity.Constructor(x => new SnmpReader(x.Session));

        entity.Property<string>(IdentifierPropertyName).MemberType(ElrivioMemberType.None)
            .Getter(x => x.Identifier)
            .Setter((obj, value) => obj.Identifier = value)
            .Size(IdentifierPropertySize).IsAuditable(true).IsNotifiable(true);
        entity.Property<int>(IndexPropertyName).MemberType(ElrivioMemberType.None)
            .Getter(x => x.Index)
            .Setter((obj, value) => obj.Index = value)
            .IsAuditable(true).IsNotifiable(true);
        entity.Property<SnmpDevice>(SnmpDevicePropertyName).MemberType(ElrivioMemberType.None)
            .Association("SnmpReaders-SnmpDevice", AssociationType.Single)
            .Getter(x => x.SnmpDevice)
            .Setter((obj, value) => obj.SnmpDevice = value)
            .IsAuditable(true).IsNotifiable(true);
    }


    /// <summary>
    /// Identifier starts as an empty string, so its getter does not return null on a fresh node.
    /// </summary>
    private string identifier = string.Empty;
    private int index;
    private SnmpDevice? snmpDevice;
    #endregion GeneratedCode
}
