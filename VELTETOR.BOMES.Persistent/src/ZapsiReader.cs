/*
 * Defines a board node that reads values of one data type and pin from a linked Zapsi device and
 * pushes them to every output. The data type, pin and device link are persisted and mirrored in
 * RegisterEntity, and a change to any of them registers a board versioning entry. ToJsonObject
 * exports the device by code and LoadFromJsonNode reads it back. ExecuteAsyncCore needs a live
 * device: it gets a connector for the device parameters, reads and reports the values, then pushes
 * them on, and GetBrokenBoardRules flags a missing device before that point. The connection rules
 * are fixed at no inputs and one to ten outputs.
 */
using DevExpress.ExpressApp.Model;
using DevExpress.Persistent.Base;
using DevExpress.Xpo;
using VELTETOR.BOMES.Persistent.Connectors;
using VELTETOR.BOMES.Persistent.FactoryData;
using static VELTETOR.BOMES.Persistent.FactoryData.ProcessingNodeSetup;
using VELTETOR.BOMES.Persistent.Localization;
using VELTETOR.Enterprise;
using VELTETOR.Enterprise.BusinessModelling;
using VELTETOR.Enterprise.BusinessModelling.Attributes;
using VELTETOR.Enterprise.Xpo;
using VELTETOR.Enterprise.Xpo.Model;
using VELTETOR.Enterprise.Xpo.Model.Core;
using System;
using System.ComponentModel;
using System.Threading;
using System.Threading.Tasks;

#nullable enable

namespace VELTETOR.BOMES.Persistent
{
   /// <summary>
   /// Reads one pin of a Zapsi device, from its analog or its digital data file, on the node's
   /// recurrence and pushes the values to its outputs.
   /// </summary>
   [ModelDefault("IsVisibleInDashboards", "True"),
    MapInheritance(MapInheritanceType.ParentTable),
    DeferredDeletion(true)]
   public sealed class ZapsiReader : ExecutableNode, ICommunicationProtocolSetup, IProcessingNodeRuleSet, IDataSourceProvider
   {
      [ImmediatePostData(true)]
      public ZapsiDataType DataType
      {
         get => dataType;
         set => SetPropertyValue(nameof(DataType), ref dataType, value);
      }
      public const string DataTypePropertyName = nameof(DataType);
      private ZapsiDataType dataType;

      /// <summary>
      /// Pin of the device, 1 to 6 as the device files list them.
      /// </summary>
      [ModelDefault("DisplayFormat", "#,0.##")]
      [ModelDefault("EditMask", "")]
      public byte PinNumber
      {
         get => pinNumber;
         set => SetPropertyValue(nameof(PinNumber), ref pinNumber, value);
      }
      public const string PinNumberPropertyName = nameof(PinNumber);
      private byte pinNumber;

      [ImmediatePostData(true)]
      [Association("ZapsiReaders-" + nameof(ZapsiDevice))]
      public ZapsiDevice? ZapsiDevice
      {
         get => zapsiDevice;
         set => SetPropertyValue(nameof(ZapsiDevice), ref zapsiDevice, value);
      }
      public const string ZapsiDevicePropertyName = nameof(ZapsiDevice);
      private ZapsiDevice? zapsiDevice;

      [Browsable(false), NonCloneable]
      [PersistentAlias(nameof(ZapsiDevice) + "." + nameof(ZapsiDevice.Id)), RefId]
      public int? ZapsiDeviceRefId
      {
         // The id is derived from the device link and is null when no device is linked. The setter
         // ignores values while loading, clears the link on null and throws when no device has the
         // key.
         get => ZapsiDevice?.Id;
         set
         {
            if (IsLoading) return;
            if (value is null)
            {
               ZapsiDevice = null;
               return;
            }
            ZapsiDevice = ElrivioSession.GetObjectByKey<ZapsiDevice>(value.Value) ?? throw new InvalidOperationException($"The record of type '{nameof(ZapsiDevice)}' with the key '{value}' was not found!");
         }
      }

      public ZapsiReader(Session session) : base(session)
      {
      }

      protected override void OnChangedInternal(ElrivioMemberInfo memberInfo, string propertyName, object oldValue, object newValue)
      {
         base.OnChangedInternal(memberInfo, propertyName, oldValue, newValue);
         // A change of what is read or from which device changes the board version.
         if (propertyName == DataTypePropertyName
             || propertyName == PinNumberPropertyName
             || propertyName == ZapsiDevicePropertyName)
         {
            FactoryDataExtension.TryRegisterMonitoringBoardVersioning(this);
         }
      }

      public override void LoadFromJsonNode(System.Text.Json.Nodes.JsonNode jsonNode)
      {
         base.LoadFromJsonNode(jsonNode);
         // A missing pin becomes 0. A value that cannot be read as a byte makes GetValue<byte>
         // throw.
         this.PinNumber = jsonNode[PinNumberPropertyName]?.GetValue<byte>() ?? default;
         // Enum.TryParse fails on a missing key, so DataType then keeps its current value. It also
         // accepts a numeric string such as "1".
         if (Enum.TryParse(jsonNode[DataTypePropertyName]?.GetValue<string>(), out ZapsiDataType type))
         {
            this.DataType = type;
         }
         // The device is only looked up by code and never created, so an unknown code or a missing
         // key leaves ZapsiDevice null.
         this.ZapsiDevice = JsonExportHelper.FindDataSourceByCode<ZapsiDevice>(this.ElrivioSession, jsonNode, ZapsiDevicePropertyName);
      }

      public override System.Text.Json.Nodes.JsonObject ToJsonObject()
      {
         System.Text.Json.Nodes.JsonObject json = base.ToJsonObject();
         // Only the device code is written, not the dotted keys of AddDataSourceToJsonObject, and
         // it is null when no device is linked. These three keys are exactly the ones
         // LoadFromJsonNode reads.
         json[PinNumberPropertyName] = this.PinNumber;
         json[DataTypePropertyName] = this.DataType.ToString();
         json[ZapsiDevicePropertyName] = this.ZapsiDevice?.Code;
         return json;
      }

      protected override async Task ExecuteAsyncCore(NodeExecutionContext context, CancellationToken cancellationToken = default)
      {
         // A missing or deleted device stops execution with an exception before any connector is
         // requested. The message gets the device name, or empty text when there is no device.
         if (this.ZapsiDevice is null || this.ZapsiDevice.IsDeleted)
         {
            throw new InvalidOperationException(string.Format(LocalizationResource.Common_DeviceIsEmptyOrDeleted, this.ZapsiDevice?.Name));
         }

         // The connector comes from the Zapsi repository for this device's parameters, and the
         // read uses this node's data type and pin.
         var connector = ConnectorRepository.GetZapsiConnectorRepository().GetConnector(this.ZapsiDevice.ToDeviceParameters());
         var availabilityManager = NodeRunner.GetAvailabilityManager(true);
         var values = await connector.ReadAsync(this.DataType, this.PinNumber, availabilityManager, cancellationToken).ConfigureAwait(false);
         // The values are reported to the diagnostics before they are pushed, so they appear there
         // even if pushing fails.
         context.Diagnostics.WriteResult(values.Values, true);
         await NodeRunner.PushValuesToAllOutputsAsync(values, context.Diagnostics, cancellationToken).ConfigureAwait(false);
      }

      public override System.Collections.Generic.HashSet<BrokenBoardRule> GetBrokenBoardRules()
      {
         var result = base.GetBrokenBoardRules();
         // A null or deleted device adds one rule, whose message names the property by its
         // translated caption.
         if (ZapsiDevice.IsNullOrDeleted())
         {
            string zapsiDevicePropertyNameTranslated = XpoCache.FindTranslation(this.TypeInfo.Type, nameof(ZapsiDevice))!;
            result.Add(new BrokenBoardRule(this, string.Format(LocalizationResource.Common_MemberIsMissing, zapsiDevicePropertyNameTranslated)));
         }
         return result;
      }

      bool IProcessingNodeRuleSet.CanPullFromSourceNode => ZapsiReaderDetail.CanPullFromSourceNode;

      bool IProcessingNodeRuleSet.CanSourcePushToThisNode => ZapsiReaderDetail.CanSourcePushToThisNode;

      bool IProcessingNodeRuleSet.CanTargetPullFromThisNode => ZapsiReaderDetail.CanTargetPullFromThisNode;

      bool IProcessingNodeRuleSet.CanPushToTargetNode => ZapsiReaderDetail.CanPushToTargetNode;

      /// <summary>
      /// FunctionNode stores these limits, but a reader has fixed ones: no inputs at all and no
      /// pull requirement.
      /// </summary>
      bool IProcessingNodeRuleSet.IsPullableInputRequired => false;

      byte IProcessingNodeRuleSet.MinInputCount => 0;

      byte IProcessingNodeRuleSet.MaxInputCount => 0;

      /// <summary>
      /// Every reader must feed between one and ten outputs.
      /// </summary>
      byte IProcessingNodeRuleSet.MinOutputCount => 1;

      byte IProcessingNodeRuleSet.MaxOutputCount => 10;

      /// <summary>
      /// The null-forgiving operator only silences the compiler, so this returns null when no
      /// device is linked.
      /// </summary>
      DataSource IDataSourceProvider.DataSource => this.ZapsiDevice!;

      public static void RegisterEntity(ModelBuilder modelBuilder)
      {
         // The mappings match the attributes on the properties. The association name must equal
         // the one on the ZapsiDevice property.
         EntityBuilder<ZapsiReader> entity = modelBuilder.Entity<ZapsiReader>()
            .Parent(modelBuilder.Entity<ExecutableNode>())
            .MapInheritance(MapInheritanceType.ParentTable)
            .DeferredDeletion(true)
            .OptimisticLocking(true)
            .IsAuditable(true)
            .IsNotifiable(true)
            .TypeId(new Guid("620bb3d3-65ba-441c-a365-6e92bd1db9c6"));
         entity.Constructor(elrivioSession => new ZapsiReader(elrivioSession.Session));
         entity.Property<ZapsiDataType>(DataTypePropertyName)
            .MemberType(ElrivioMemberType.Persistent)
            .Getter(x => x.DataType)
            .Setter((obj, value) => obj.DataType = value)
            .IsAuditable(true)
            .IsNotifiable(true);
         entity.Property<byte>(PinNumberPropertyName)
            .MemberType(ElrivioMemberType.Persistent)
            .Getter(x => x.PinNumber)
            .Setter((obj, value) => obj.PinNumber = value)
            .IsAuditable(true)
            .IsNotifiable(true);
         entity.Property<ZapsiDevice>(ZapsiDevicePropertyName)
            .MemberType(ElrivioMemberType.Persistent)
            .Association("ZapsiReaders-" + nameof(ZapsiDevice), AssociationType.ManyToOne)
            .Getter(x => x.ZapsiDevice!)
            .Setter((obj, value) => obj.ZapsiDevice = value)
            .IsAuditable(true)
            .IsNotifiable(true);
      }
   }
}
