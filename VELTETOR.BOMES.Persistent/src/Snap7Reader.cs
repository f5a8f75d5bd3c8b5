/*
 * Defines a processing node that reads one field from a data block of a linked Snap7Device and
 * pushes the result to its outputs. DBNumber, StartByte and Snap7FieldType describe what to read.
 * On execution, the device's parameters select a connector from the Snap7 connector repository,
 * and the read result is written to diagnostics and then sent to all outputs. A change to any of
 * the four read settings calls TryRegisterMonitoringBoardVersioning. JSON export stores the device
 * by its Code and import resolves it by that code. The rule-set members allow no inputs and one to
 * ten outputs.
 */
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
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;

#nullable enable

namespace VELTETOR.BOMES.Persistent
{
   /// <summary>
   /// Besides being an ExecutableNode, the node acts as protocol setup, node rule set and
   /// data-source provider; its attributes match the settings repeated in RegisterEntity.
   /// </summary>
   [ModelDefault("IsVisibleInDashboards", "True"),
    MapInheritance(MapInheritanceType.ParentTable),
    DeferredDeletion(true)]
   public sealed class Snap7Reader : ExecutableNode, ICommunicationProtocolSetup, IProcessingNodeRuleSet, IDataSourceProvider
   {
      /// <summary>
      /// Assigned to StartByte on construction; DBNumber and Snap7FieldType keep their type
      /// defaults.
      /// </summary>
      public const uint StartByteDefaultValue = 0;

      /// <summary>
      /// Unsigned, so negative numbers cannot be stored; passed unchanged to ReadAsync as the block
      /// number.
      /// </summary>
      [ModelDefault("DisplayFormat", "#,0.##")]
      [ModelDefault("EditMask", "")]
      public uint DBNumber
      {
         get => dBNumber;
         set => SetPropertyValue(nameof(DBNumber), ref dBNumber, value);
      }
      public const string DBNumberPropertyName = nameof(DBNumber);
      private uint dBNumber;

      /// <summary>
      /// Posted immediately in the UI and stored in JSON by enum name.
      /// </summary>
      [ImmediatePostData(true)]
      public Snap7FieldType Snap7FieldType
      {
         get => snap7FieldType;
         set => SetPropertyValue(nameof(Snap7FieldType), ref snap7FieldType, value);
      }
      public const string Snap7FieldTypePropertyName = nameof(Snap7FieldType);
      private Snap7FieldType snap7FieldType;

      /// <summary>
      /// Passed to ReadAsync together with DBNumber and the field type.
      /// </summary>
      [ModelDefault("DisplayFormat", "#,0.##")]
      [ModelDefault("EditMask", "")]
      public uint StartByte
      {
         get => startByte;
         set => SetPropertyValue(nameof(StartByte), ref startByte, value);
      }
      public const string StartBytePropertyName = nameof(StartByte);
      private uint startByte;

      /// <summary>
      /// Many-to-one side of the association whose other side is Snap7Device.Snap7Reader; null
      /// until a device is chosen, and execution rejects a null device.
      /// </summary>
      [ImmediatePostData(true)]
      [Association("Snap7Reader-" + nameof(Snap7Device))]
      public Snap7Device? Snap7Device
      {
         get => snap7Device;
         set => SetPropertyValue(nameof(Snap7Device), ref snap7Device, value);
      }
      public const string Snap7DevicePropertyName = nameof(Snap7Device);
      private Snap7Device? snap7Device;

      /// <summary>
      /// Hidden id view of Snap7Device: the persistent alias maps it to the device's Id in queries,
      /// and the getter gives null when no device is set.
      /// </summary>
      [Browsable(false), NonCloneable]
      [PersistentAlias(nameof(Snap7Device) + "." + nameof(Snap7Device.Id)), RefId]
      public int? Snap7DeviceRefId
      {
         get => Snap7Device?.Id;
         set
         {
            // Writes during loading are dropped; the value then comes only from the Snap7Device
            // reference.
            if (IsLoading) return;
            if (value is null)
            {
               Snap7Device = null;
               return;
            }
            // A key with no matching record throws InvalidOperationException instead of clearing
            // the device, e.g. setting 42 when no Snap7Device has Id 42.
            Snap7Device = ElrivioSession.GetObjectByKey<Snap7Device>(value.Value) ?? throw new InvalidOperationException($"The record of type '{nameof(Snap7Device)}' with the key '{value}' was not found!");
         }
      }

      public Snap7Reader(Session session) : base(session)
      {
      }

      /// <summary>
      /// Base first, then StartByte gets its default of 0.
      /// </summary>
      protected override void AfterConstructionInternal()
      {
         base.AfterConstructionInternal();
         StartByte = StartByteDefaultValue;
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
         // Base handling runs before the monitoring check.
         OnChangedCore(memberInfo, propertyName, oldValue, newValue);
      }

      /// <summary>
      /// Only the four read settings count: changing StartByte from 0 to 4 calls the versioning
      /// hook, while a change to any other property does not.
      /// </summary>
      private void OnChangedCore(ElrivioMemberInfo memberInfo, string propertyName, object oldValue, object newValue)
      {
         bool isMonitoringRelevant = propertyName == DBNumberPropertyName
            || propertyName == StartBytePropertyName
            || propertyName == Snap7FieldTypePropertyName
            || propertyName == Snap7DevicePropertyName;
         if (isMonitoringRelevant)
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

      public override void InitializePersistentPropertyCalculations(CalculatedProperty property)
      {
         base.InitializePersistentPropertyCalculations(property);
      }

      protected override void CheckModel()
      {
         base.CheckModel();
      }

      /// <summary>
      /// Base fields are read first. Numeric keys default to 0 when missing; the field type is only
      /// replaced when the stored string parses, so a missing or unknown name keeps the current
      /// value.
      /// </summary>
      public override void LoadFromJsonNode(System.Text.Json.Nodes.JsonNode jsonNode)
      {
         base.LoadFromJsonNode(jsonNode);
         this.DBNumber = jsonNode[DBNumberPropertyName]?.GetValue<uint>() ?? default;
         this.StartByte = jsonNode[StartBytePropertyName]?.GetValue<uint>() ?? default;
         // Enum.TryParse returns false for null, so an absent key leaves Snap7FieldType untouched;
         // numeric strings also parse.
         if (Enum.TryParse(jsonNode[Snap7FieldTypePropertyName]?.GetValue<string>(), out Snap7FieldType fieldType))
         {
            this.Snap7FieldType = fieldType;
         }
         // The device is looked up by the code stored under this key, which is what ToJsonObject
         // writes.
         this.Snap7Device = JsonExportHelper.FindDataSourceByCode<Snap7Device>(this.ElrivioSession, jsonNode, Snap7DevicePropertyName);
      }

      public override System.Text.Json.Nodes.JsonObject ToJsonObject()
      {
         System.Text.Json.Nodes.JsonObject json = base.ToJsonObject();
         json[DBNumberPropertyName] = this.DBNumber;
         json[StartBytePropertyName] = this.StartByte;
         // Written as its name so LoadFromJsonNode can parse it back with Enum.TryParse.
         json[Snap7FieldTypePropertyName] = this.Snap7FieldType.ToString();
         // Stores the device Code rather than its Id, or null when no device is linked.
         json[Snap7DevicePropertyName] = this.Snap7Device?.Code;
         return json;
      }

      /// <summary>
      /// Fails before reading if the device is missing or deleted; the localized message gets the
      /// device name, which formats as empty when the device is null.
      /// </summary>
      protected override async Task ExecuteAsyncCore(NodeExecutionContext context, CancellationToken cancellationToken = default)
      {
         if (this.Snap7Device is null || this.Snap7Device.IsDeleted)
         {
            throw new InvalidOperationException(string.Format(LocalizationResource.Common_DeviceIsEmptyOrDeleted, this.Snap7Device?.Name));
         }

         // The connector is requested for the device's current parameters, so host, port, rack,
         // slot and keep-connection are all part of the lookup.
         var connector = ConnectorRepository.GetSnap7ConnectorRepository().GetConnector(this.Snap7Device.ToDeviceParameters());
         var availabilityManager = NodeRunner.GetAvailabilityManager(true);
         // Reads using the context start date, the data block number, the start byte and the field
         // type.
         var taskResult = await connector.ReadAsync(context.StartDate, this.DBNumber, this.StartByte, this.Snap7FieldType, availabilityManager);
         // Values go to diagnostics before they are pushed, so they are recorded even if pushing
         // fails.
         context.Diagnostics.WriteResult(taskResult.Values, true);
         await NodeRunner.PushValuesToAllOutputsAsync(taskResult, context.Diagnostics, cancellationToken).ConfigureAwait(false);
      }

      /// <summary>
      /// Adds one broken rule when the device is null or deleted, naming the member by its
      /// translated caption; the other rules come from the base.
      /// </summary>
      public override System.Collections.Generic.HashSet<BrokenBoardRule> GetBrokenBoardRules()
      {
         var result = base.GetBrokenBoardRules();

         if (Snap7Device.IsNullOrDeleted())
         {
            string snap7DevicePropertyNameTranslated = XpoCache.FindTranslation(this.TypeInfo.Type, nameof(Snap7Device))!;
            result.Add(new BrokenBoardRule(this, string.Format(LocalizationResource.Common_MemberIsMissing, snap7DevicePropertyNameTranslated)));
         }


         return result;
      }



      /// <summary>
      /// The four push and pull flags are taken from Snap7ReaderDetail, while the counts below are
      /// fixed here.
      /// </summary>
      bool IProcessingNodeRuleSet.CanPullFromSourceNode => Snap7ReaderDetail.CanPullFromSourceNode;

      bool IProcessingNodeRuleSet.CanSourcePushToThisNode => Snap7ReaderDetail.CanSourcePushToThisNode;

      bool IProcessingNodeRuleSet.CanTargetPullFromThisNode => Snap7ReaderDetail.CanTargetPullFromThisNode;

      bool IProcessingNodeRuleSet.CanPushToTargetNode => Snap7ReaderDetail.CanPushToTargetNode;

      /// <summary>
      /// The node takes no inputs and must have between one and ten outputs.
      /// </summary>
      bool IProcessingNodeRuleSet.IsPullableInputRequired => false;

      byte IProcessingNodeRuleSet.MinInputCount => 0;

      byte IProcessingNodeRuleSet.MaxInputCount => 0;

      byte IProcessingNodeRuleSet.MinOutputCount => 1;

      byte IProcessingNodeRuleSet.MaxOutputCount => 10;

      /// <summary>
      /// Exposes the linked device as the data source, as is.
      /// </summary>
      DataSource IDataSourceProvider.DataSource => this.Snap7Device!;

      /// <summary>
      /// Registers the node as a child of ExecutableNode in the parent table. Accessors go through
      /// the public properties, so change handling, including the monitoring hook, still runs.
      /// </summary>
      public static void RegisterEntity(ModelBuilder modelBuilder)
      {
         EntityBuilder<Snap7Reader> entity = modelBuilder.Entity<Snap7Reader>()
            .Parent(modelBuilder.Entity<ExecutableNode>())
            .MapInheritance(MapInheritanceType.ParentTable)
            .DeferredDeletion(true)
            .OptimisticLocking(true)
            .IsAuditable(true)
            .IsNotifiable(true)
            .TypeId(new Guid("ddf00c38-4b64-4fe2-829f-40a80da5118e"));
         entity.Constructor(elrivioSession => new Snap7Reader(elrivioSession.Session));
         entity.Property<uint>(DBNumberPropertyName)
            .MemberType(ElrivioMemberType.Persistent)
            .Getter(x => x.DBNumber)
            .Setter((obj, value) => obj.DBNumber = value)
            .IsAuditable(true)
            .IsNotifiable(true);
         entity.Property<uint>(StartBytePropertyName)
            .MemberType(ElrivioMemberType.Persistent)
            .Getter(x => x.StartByte)
            .Setter((obj, value) => obj.StartByte = value)
            .IsAuditable(true)
            .IsNotifiable(true);
         // Many-to-one half of the association, using the same name string as the collection on
         // Snap7Device.
         entity.Property<Snap7Device>(Snap7DevicePropertyName)
            .MemberType(ElrivioMemberType.Persistent)
            .Association("Snap7Reader-" + nameof(Snap7Device), AssociationType.ManyToOne)
            .Getter(x => x.Snap7Device!)
            .Setter((obj, value) => obj.Snap7Device = value)
            .IsAuditable(true)
            .IsNotifiable(true);
         entity.Property<Snap7FieldType>(Snap7FieldTypePropertyName)
            .MemberType(ElrivioMemberType.Persistent)
            .Getter(x => x.Snap7FieldType)
            .Setter((obj, value) => obj.Snap7FieldType = value)
            .IsAuditable(true)
            .IsNotifiable(true);
      }
   }
}
