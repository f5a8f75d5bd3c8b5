/*
 * Defines the abstract base for stored metric readings: a numeric Value, a measurement Timestamp,
 * the DateRecorded time when the object was created, and a long Id key. Both date setters pass
 * their input through FloorToSecond before storing it. On construction, DateRecorded takes the
 * provider's current time and Timestamp starts at ModelInfo.ZERO_DATE_TIME. RegisterEntity repeats
 * the attribute settings in the fluent model: its own table, abstract, with no deferred deletion,
 * locking, auditing or notification.
 */
using DevExpress.ExpressApp.DC;
using DevExpress.ExpressApp.Model;
using DevExpress.Persistent.Validation;
using DevExpress.Xpo;

using VELTETOR.BOMES.Persistent.FactoryData;
using VELTETOR.Enterprise.BusinessModelling;
using VELTETOR.Enterprise.BusinessModelling.Attributes;
using VELTETOR.Enterprise.Xpo;
using VELTETOR.Enterprise.Xpo.Model;
using VELTETOR.Enterprise.Xpo.Model.Core;
using VELTETOR.Enterprise.Xpo.ValueConverters;
using VELTETOR.Utils;

using System;
using System.Diagnostics;


namespace VELTETOR.BOMES.Persistent
{
	[OptimisticLocking(false)]
	[DeferredDeletion(false)]
	[ModelDefault("AllowEdit", "False")]
	[ModelDefault("AllowDelete", "False")]
	[ModelDefault("AllowNew", "False")]
	[ModelDefault("AllowDelete", "False")]
	[ModelDefault("IsVisibleInDashboards", "True")]
	[DebuggerDisplay("{Value} ({Timestamp})")]
	[NonPersistent]
	public abstract class BaseMetricValue : ElrivioBaseObject, IBaseMetricValue
	{
		#region Members

		private DateTime dateRecorded;
		public const string DateRecordedPropertyName = nameof(DateRecorded);

		private long id;
		public const string IdPropertyName = nameof(Id);

		private DateTime timestamp;
		public const string TimestampPropertyName = nameof(Timestamp);

		private double _value;
		public const string ValuePropertyName = nameof(Value);

		#endregion Members

		#region Properties

		/// <summary>
		/// Name is the ToString text, so a Value of 3.5 reads as "3.5 (" plus the timestamp text
		/// plus ")".
		/// </summary>
		public string Name => ToString();

		public override string ToString() => $"{Value} ({this.TimestampToString()})";

		/// <summary>
		/// This is a getter rather than a stored field, so each new object reads the provider's
		/// time at its own construction.
		/// </summary>
		public static DateTime DateRecordedDefaultValue => DateTimeProvider.Now;

		[ModelDefault("EditMask", "G")]
		[ModelDefault("DisplayFormat", "G")]
		[ModelDefault("AllowEdit", "False")]
		[Indexed(Unique = false)]
		[ValueConverter(typeof(GeneralDateTimeConverter))]
		public DateTime DateRecorded
		{
			get => dateRecorded;
			// SetPropertyValue receives the floored value, so change tracking compares and stores
			// that value rather than the raw one assigned.
			set => SetPropertyValue(DateRecordedPropertyName, ref dateRecorded, value.FloorToSecond());
		}

		/// <summary>
		/// Id is the key and is hidden from detail, lookup and list views.
		/// </summary>
		[Key(true)]
		[ModelDefault("EditMask", "")]
		[ModelDefault("DisplayFormat", "#,0.##")]
		[ElrivioVisibleInDetailView(false)]
		[ElrivioVisibleInLookupListView(false)]
		[ElrivioVisibleInListView(false)]
		public long Id
		{
			get => id;
			// Plain assignment, so setting Id raises no property-change notification, unlike the
			// other setters.
			set => id = value;
		}

		/// <summary>
		/// The required-field rule runs only in the Save context, so an unset Timestamp is checked
		/// when saving, not while editing.
		/// </summary>
		[ModelDefault("EditMask", "G")]
		[ModelDefault("DisplayFormat", "G")]
		[RuleRequiredField("VR_BaseMetricValue_Timestamp_RequiredField", DefaultContexts.Save, CustomMessageTemplate = "The measurement date must be entered.")]
		[Indexed(Unique = false)]
		[ValueConverter(typeof(GeneralDateTimeConverter))]
		public DateTime Timestamp
		{
			get => timestamp;
			set => SetPropertyValue(TimestampPropertyName, ref timestamp, value.FloorToSecond());
		}

		[ModelDefault("EditMask", "")]
		[ModelDefault("DisplayFormat", "#,0.##")]
		public double Value
		{
			get => _value;
			set => SetPropertyValue(ValuePropertyName, ref _value, value);
		}

		#endregion Properties

		#region Constructor

		/// <summary>
		/// Creating objects through an XPO session requires this constructor.
		/// </summary>
		public BaseMetricValue(Session session) : base(session)
		{
		}

		#endregion Constructor

		#region EventHandler

		/// <summary>
		/// DateRecorded is set after base initialization, and Timestamp is set after it in
		/// AfterConstructionCore.
		/// </summary>
		protected override void AfterConstructionInternal()
		{
			base.AfterConstructionInternal();

			DateRecorded = DateRecordedDefaultValue;

			AfterConstructionCore();
		}

		private void AfterConstructionCore()
		{
			#region Initialize Properties

			// Timestamp keeps this placeholder until a caller assigns the real measurement time.
			Timestamp = ModelInfo.ZERO_DATE_TIME;
			#endregion Initialize Properties
		}

		/// <summary>
		/// The lifecycle overrides from here through CheckModel only call their base
		/// implementations and add no behavior.
		/// </summary>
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

		#endregion EventHandler

		#region IPersistentCalculation Implementation

		public override void InitializePersistentPropertyCalculations(CalculatedProperty property)
		{
			base.InitializePersistentPropertyCalculations(property);
		}

		#endregion IPersistentCalculation Implementation

		#region IModelCheck Implementation

		protected override void CheckModel()
		{
			base.CheckModel();
		}

		#endregion IModelCheck Implementation

		#region Model Registration

		/// <summary>
		/// The new modifier hides the base RegisterEntity, so this mapping applies only when it is
		/// called through this type.
		/// </summary>
		public static new void RegisterEntity(ModelBuilder modelBuilder)
		{
			// The fixed TypeId Guid identifies this entity in the model, and OwnTable maps each
			// subclass to a separate table.
			EntityBuilder<BaseMetricValue> entity = modelBuilder.Entity<BaseMetricValue>().MapInheritance(DevExpress.Xpo.MapInheritanceType.OwnTable)
				.DeferredDeletion(false)
				.OptimisticLocking(false)
				.IsAuditable(false)
				.IsNotifiable(false)
				.TypeId(new Guid("fae0ff1a-8ff0-4b4a-a0d6-f12ce34725cd"))
				;
			// Marking the entity abstract keeps the model from creating BaseMetricValue instances
			// directly.
			entity.IsAbstract(true);

			// Property 'DateRecordedPropertyName'
			entity.Property<DateTime>(DateRecordedPropertyName)
				.MemberType(ElrivioMemberType.Persistent)
				.Getter(x => x.DateRecorded)
				.Setter((obj, value) => obj.DateRecorded = value)
				.ValueConverter(typeof(GeneralDateTimeConverter))
				.IsAuditable(false)
				.IsNotifiable(false);

			// Property 'IdPropertyName'
			entity.Property<long>(IdPropertyName)
				.MemberType(ElrivioMemberType.Persistent)
				.Getter(x => x.Id)
				.Setter((obj, value) => obj.Id = value)
				.Key(true)
				.IsAuditable(false)
				.IsNotifiable(false);

			// Property 'TimestampPropertyName'
			entity.Property<DateTime>(TimestampPropertyName)
				.MemberType(ElrivioMemberType.Persistent)
				.Getter(x => x.Timestamp)
				.Setter((obj, value) => obj.Timestamp = value)
				.ValueConverter(typeof(GeneralDateTimeConverter))
				.IsAuditable(false)
				.IsNotifiable(false);

			// Property 'ValuePropertyName'
			entity.Property<double>(ValuePropertyName)
				.MemberType(ElrivioMemberType.Persistent)
				.Getter(x => x.Value)
				.Setter((obj, value) => obj.Value = value)
				.IsAuditable(false)
				.IsNotifiable(false)
				;
		}

		#endregion Model Registration
	}
}
