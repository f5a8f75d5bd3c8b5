/*
 * Defines a persisted Snap7 data source: a device's host, port, rack and slot plus a
 * keep-connection flag. Defaults are applied on construction, and a save rule requires the host,
 * port, rack and slot combination to be unique. The same settings are exported to JSON and read
 * back, reported as monitoring-relevant, and packed into a Snap7Parameters value that Snap7Reader
 * passes to the connector repository. RegisterEntity repeats the attribute metadata for the
 * framework's model builder, including the one-to-many association whose name must match the one
 * on Snap7Reader. Apart from AfterConstructionInternal, the lifecycle overrides only forward to
 * the base class.
 */
using DevExpress.ExpressApp.Model;
using DevExpress.Persistent.Base;
using DevExpress.Persistent.Validation;
using DevExpress.Xpo;
using VELTETOR.BOMES.Persistent.Connectors;
using VELTETOR.BOMES.Persistent.FactoryData;
using VELTETOR.BOMES.Persistent.Localization;
using VELTETOR.Enterprise;
using VELTETOR.Enterprise.BusinessModelling;
using VELTETOR.Enterprise.Xpo;
using VELTETOR.Enterprise.Xpo.Model;
using VELTETOR.Enterprise.Xpo.Model.Core;
using VELTETOR.Utils;
using System;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;
using System.Text.Json.Nodes;

#nullable enable

namespace VELTETOR.BOMES.Persistent
{
   /// <summary>
   /// Uniqueness is checked on save against the combination of Host, Port, Rack and Slot, so two
   /// records may share a host as long as port, rack or slot differ. The inheritance and
   /// deferred-deletion settings are repeated in RegisterEntity.
   /// </summary>
   [ModelDefault("IsVisibleInDashboards", "True"),
    MapInheritance(MapInheritanceType.ParentTable),
    DeferredDeletion(true),
    RuleCombinationOfPropertiesIsUnique("VR_" + nameof(Snap7Device) + "_Unique_data_source", DefaultContexts.Save, nameof(Host) + ", " + nameof(Port) + ", " + nameof(Rack) + ", " + nameof(Slot), Name = "Unique data source")]
   public sealed class Snap7Device : DataSource, IDeviceDetail
   {
      /// <summary>
      /// Values assigned to new records in AfterConstructionInternal; LoadFromJsonNode does not
      /// fall back to them for missing keys.
      /// </summary>
      public const bool KeepConnectionDefaultValue = true;
      public const int PortDefaultValue = 102;
      public const int RackDefaultValue = 0;
      public const int SlotDefaultValue = 1;

      /// <summary>
      /// Required on save. The setter passes the value through TrimToEmptyString before storing it,
      /// and the size attribute uses the same HostPropertySize constant as RegisterEntity.
      /// </summary>
      [RuleRequiredField("VR_" + nameof(Snap7Device) + $"_{nameof(Host)}_RequiredField", DefaultContexts.Save)]
      [NonCloneable]
      [Size(HostPropertySize)]
      public string Host
      {
         get => host;
         set => SetPropertyValue(nameof(Host), ref host, value.TrimToEmptyString());
      }
      public const string HostPropertyName = nameof(Host);
      public const int HostPropertySize = 255;
      private string host = string.Empty;      

      /// <summary>
      /// ImmediatePostData makes the UI post a change of this flag right away instead of waiting
      /// for the editor to lose focus.
      /// </summary>
      [ImmediatePostData(true)]
      public bool KeepConnection
      {
         get => keepConnection;
         set => SetPropertyValue(nameof(KeepConnection), ref keepConnection, value);
      }
      public const string KeepConnectionPropertyName = nameof(KeepConnection);
      private bool keepConnection;

      /// <summary>
      /// A save rule limits the value to 0 through int.MaxValue, so only negative numbers fail;
      /// Rack and Slot below use the same setup.
      /// </summary>
      [ModelDefault("DisplayFormat", "#,0.##"),
      ModelDefault("EditMask", ""),
      ModelDefault("MinValue", "0"),
      RuleRange("VR_" + nameof(Snap7Device) + $"_{nameof(Port)}_Range", DefaultContexts.Save, "0", "2147483647", ParametersMode.Value)]
      public int Port
      {
         get => port;
         set => SetPropertyValue(nameof(Port), ref port, value);
      }
      public const string PortPropertyName = nameof(Port);
      private int port;

      [ModelDefault("DisplayFormat", "#,0.##"),
      ModelDefault("EditMask", ""),
      ModelDefault("MinValue", "0"),
      RuleRange("VR_" + nameof(Snap7Device) + $"_{nameof(Rack)}_Range", DefaultContexts.Save, "0", "2147483647", ParametersMode.Value)]
      public int Rack
      {
         get => rack;
         set => SetPropertyValue(nameof(Rack), ref rack, value);
      }
      public const string RackPropertyName = nameof(Rack);
      private int rack;

      [ModelDefault("DisplayFormat", "#,0.##"),
      ModelDefault("EditMask", ""),
      ModelDefault("MinValue", "0"),
      RuleRange("VR_" + nameof(Snap7Device) + $"_{nameof(Slot)}_Range", DefaultContexts.Save, "0", "2147483647", ParametersMode.Value)]
      public int Slot
      {
         get => slot;
         set => SetPropertyValue(nameof(Slot), ref slot, value);
      }
      public const string SlotPropertyName = nameof(Slot);
      private int slot;

      /// <summary>
      /// Readers that point at this device; the association name must equal the one on
      /// Snap7Reader.Snap7Device for the two sides to pair.
      /// </summary>
      [Association("Snap7Reader-" + nameof(Snap7Device))]
      public XPCollection<Snap7Reader> Snap7Reader => GetCollection<Snap7Reader>(Snap7ReaderPropertyName);
      public const string Snap7ReaderPropertyName = nameof(Snap7Reader);

      /// <summary>
      /// Used both directly and by the constructor delegate registered in RegisterEntity.
      /// </summary>
      public Snap7Device(Session session) : base(session)
      {
      }

      /// <summary>
      /// Base runs first, then the four device settings get their defaults: KeepConnection true,
      /// Port 102, Rack 0, Slot 1.
      /// </summary>
      protected override void AfterConstructionInternal()
      {
         base.AfterConstructionInternal();
         KeepConnection = KeepConnectionDefaultValue;
         Port = PortDefaultValue;
         Rack = RackDefaultValue;
         Slot = SlotDefaultValue;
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

      public override void InitializePersistentPropertyCalculations(CalculatedProperty property)
      {
         base.InitializePersistentPropertyCalculations(property);
      }

      protected override void CheckModel()
      {
         base.CheckModel();
      }

      /// <summary>
      /// Adds the five device settings to the base JSON under their property-name constants, the
      /// same keys LoadFromJsonNode reads.
      /// </summary>
      public override JsonObject ToJsonObject()
      {
         JsonObject json = base.ToJsonObject();
         json[HostPropertyName] = this.Host;
         json[KeepConnectionPropertyName] = this.KeepConnection;
         json[PortPropertyName] = this.Port;
         json[RackPropertyName] = this.Rack;
         json[SlotPropertyName] = this.Slot;
         return json;
      }

      /// <summary>
      /// Each key is optional: a missing or null key gives false for KeepConnection and 0 for the
      /// numbers, not the construction defaults, so a node without Port loads Port 0. GetValue
      /// throws if a key holds a JSON value of another type.
      /// </summary>
      public override void LoadFromJsonNode(JsonNode jsonNode)
      {
         base.LoadFromJsonNode(jsonNode);
         this.Host = jsonNode[HostPropertyName]?.GetValue<string>();
         this.KeepConnection = jsonNode[KeepConnectionPropertyName]?.GetValue<bool>() ?? false;
         this.Port = jsonNode[PortPropertyName]?.GetValue<int>() ?? default;
         this.Rack = jsonNode[RackPropertyName]?.GetValue<int>() ?? default;
         this.Slot = jsonNode[SlotPropertyName]?.GetValue<int>() ?? default;
      }

      /// <summary>
      /// Names whose changes matter to the monitoring service; all five persisted settings are
      /// listed, and the reader association is not.
      /// </summary>
      protected override System.Collections.Generic.IEnumerable<string> GetMonitoringServiceRelevantProperties()
      {
         yield return HostPropertyName;
         yield return PortPropertyName;
         yield return RackPropertyName;
         yield return SlotPropertyName;
         yield return KeepConnectionPropertyName;
      }

      /// <summary>
      /// Base-class hook; returns the same parameters as ToDeviceParameters.
      /// </summary>
      public override DataSourceParameters ToDataSourceParamters()
         => this.ToDeviceParameters();

      /// <summary>
      /// Snapshot of Id and the connection settings in the order the Snap7Parameters constructor
      /// takes them; Snap7Reader uses it to get its connector.
      /// </summary>
      public Snap7Parameters ToDeviceParameters()
      {
         return new Snap7Parameters(Id, Host, Port, Rack, Slot, KeepConnection);
      }

      /// <summary>
      /// Registers the type with the model builder as a child of DataSource stored in the parent
      /// table. Getters and setters go through the public properties, so SetPropertyValue change
      /// handling still runs when the framework writes a value.
      /// </summary>
      public static void RegisterEntity(ModelBuilder modelBuilder)
      {
         EntityBuilder<Snap7Device> entity = modelBuilder.Entity<Snap7Device>()
            .Parent(modelBuilder.Entity<DataSource>())
            .MapInheritance(MapInheritanceType.ParentTable)
            .DeferredDeletion(true)
            .OptimisticLocking(true)
            .IsAuditable(true)
            .IsNotifiable(true)
            .TypeId(new Guid("3372881f-7d0f-426b-93f8-1d24f69ff018"));
         // Creates instances from the framework session by passing on its XPO Session.
         entity.Constructor(elrivioSession => new Snap7Device(elrivioSession.Session));
         // Host keeps its size limit and non-cloneable flag here too, matching the attributes on
         // the property.
         entity.Property<string>(HostPropertyName)
            .MemberType(ElrivioMemberType.Persistent)
            .Getter(x => x.Host)
            .Setter((obj, value) => obj.Host = value)
            .Size(HostPropertySize)
            .NonCloneable(true)
            .IsAuditable(true)
            .IsNotifiable(true);
         entity.Property<bool>(KeepConnectionPropertyName)
            .MemberType(ElrivioMemberType.Persistent)
            .Getter(x => x.KeepConnection)
            .Setter((obj, value) => obj.KeepConnection = value)
            .IsAuditable(true)
            .IsNotifiable(true);
         entity.Property<int>(PortPropertyName)
            .MemberType(ElrivioMemberType.Persistent)
            .Getter(x => x.Port)
            .Setter((obj, value) => obj.Port = value)
            .IsAuditable(true)
            .IsNotifiable(true);
         entity.Property<int>(RackPropertyName)
            .MemberType(ElrivioMemberType.Persistent)
            .Getter(x => x.Rack)
            .Setter((obj, value) => obj.Rack = value)
            .IsAuditable(true)
            .IsNotifiable(true);
         entity.Property<int>(SlotPropertyName)
            .MemberType(ElrivioMemberType.Persistent)
            .Getter(x => x.Slot)
            .Setter((obj, value) => obj.Slot = value)
            .IsAuditable(true)
            .IsNotifiable(true);
         // One-to-many side of the pairing with Snap7Reader.Snap7Device; registered with a getter
         // only, since the collection object itself is never replaced.
         entity.Property<XPCollection<Snap7Reader>>(Snap7ReaderPropertyName)
            .Association("Snap7Reader-" + nameof(Snap7Device), AssociationType.OneToMany)
            .Getter(x => x.Snap7Reader);
      }

   }
}
