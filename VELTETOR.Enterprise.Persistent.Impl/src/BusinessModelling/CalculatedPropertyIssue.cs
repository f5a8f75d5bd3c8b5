/*
 * Stores one persisted record per reported issue with a calculated property: which owner (an
 * integer id plus a business model type), which property name, and a pair of strings for the
 * actual and correct values, stamped with insert and update times. The class attributes and
 * RegisterEntity describe the same metadata twice (own table, no optimistic locking, no deferred
 * deletion, not audited or notified, hidden from new and edit), so a change to one must be
 * mirrored in the other. Only OnSavingInternal adds behaviour: it writes the timestamps. Every
 * other lifecycle override just calls its base.
 */
using System;
using DevExpress.Xpo;
using DevExpress.Xpo.Metadata;
using DevExpress.Data.Filtering;
using System.ComponentModel;
using System.Linq;
using DevExpress.Data;
using DevExpress.Persistent.Base;
using DevExpress.ExpressApp.Model;
using VELTETOR.Utils;
using VELTETOR.Enterprise.BusinessModelling.Attributes;
using VELTETOR.Enterprise.Xpo;
using VELTETOR.Enterprise.Xpo.ValueConverters;
using VELTETOR.Enterprise.Xpo.Model;
using VELTETOR.Enterprise.Xpo.Model.Core;

namespace VELTETOR.Enterprise.BusinessModelling
{
	[ModelDefault("AllowNew", "False")]
	[ModelDefault("AllowEdit", "False")]
	[OptimisticLocking(false)]
	[DeferredDeletion(false)]
	public sealed class CalculatedPropertyIssue : ElrivioBaseObject, IDateInsertUpdate, IDateInsert, IDateUpdate, IIntIdentifiedObject
	{
		#region PropertyNames

		/// <summary>
		/// These size constants feed both the Size attributes on the properties and the fluent Size
		/// calls in RegisterEntity, so changing one here resizes both mappings.
		/// </summary>
		public const string ActualValuePropertyName = "ActualValue";
		public const int ActualValuePropertySize = 255;

		public const string CorrectValuePropertyName = "CorrectValue";
		public const int CorrectValuePropertySize = 255;

		/// <summary>
		/// The field is stored under the column name "DateInsert". The public DateInsert property
		/// is a read-only alias over it, so OnSavingInternal is the only place that writes it.
		/// </summary>
		[Persistent(DateInsertPropertyName)]
		[ValueConverter(typeof(GeneralDateTimeConverter))]
		private DateTime dateInsert;
		public const string DateInsertPropertyName = "DateInsert";

		[Persistent(DateUpdatePropertyName)]
		[ValueConverter(typeof(GeneralDateTimeConverter))]
		private DateTime dateUpdate;
		public const string DateUpdatePropertyName = "DateUpdate";

		/// <summary>
		/// The field carries no Persistent attribute. It is mapped through the Id property, whose
		/// Key(true) lets XPO generate the value.
		/// </summary>
		private int id;
		public const string IdPropertyName = "Id";

		private int ownerId;
		public const string OwnerIdPropertyName = "OwnerId";

		private BusinessModelType ownerType;
		public const string OwnerTypePropertyName = "OwnerType";

		public const string PropertyNamePropertyName = "PropertyName";
		public const int PropertyNamePropertySize = 255;

		public const string OwnerTypeFullNamePropertyName = "OwnerTypeFullName";
		/// <summary>
		/// Finds the TypeObject row whose Id equals this object's OwnerType column (the ^ refers to
		/// the outer object) and returns that row's FullName. The in-memory expression is the same
		/// text.
		/// </summary>
		public const string OwnerTypeFullNameAliasExpression = "[<TypeObject>][Id = [^.OwnerType]].Single([FullName])";
		public const string OwnerTypeFullNameAliasExpressionInMemory = "[<TypeObject>][Id = [^.OwnerType]].Single([FullName])";

		#endregion

		#region Persistent Properties

		[Size(ActualValuePropertySize)]
		public string ActualValue
		{
			get => actualValue;
			// The incoming value passes through TrimToEmptyString before SetPropertyValue compares
			// it and stores it, so surrounding whitespace never reaches the 255-character column.
			set => SetPropertyValue(ActualValuePropertyName, ref actualValue, value.TrimToEmptyString());
		}

		#region Cloned

		[Size(CorrectValuePropertySize)]
		public string CorrectValue
		{
			get => correctValue;
			set => SetPropertyValue(CorrectValuePropertyName, ref correctValue, value.TrimToEmptyString());
		}

		#endregion

		#region Non auditable

		[ModelDefault("DisplayFormat", "G")]
		[ModelDefault("EditMask", "G")]
		[ElrivioVisibleInDetailView(false)]
		[ElrivioVisibleInListView(false)]
		[ElrivioVisibleInLookupListView(false)]
		[NonCloneable]
		[PersistentAlias("dateInsert")]
		[ReadOnlyPersistentProperty]
		public DateTime DateInsert => dateInsert;

		#endregion

		#region Non auditable

		[ModelDefault("DisplayFormat", "G")]
		[ModelDefault("EditMask", "G")]
		[ElrivioVisibleInDetailView(false)]
		[ElrivioVisibleInListView(false)]
		[ElrivioVisibleInLookupListView(false)]
		[IgnoreSystemObjectValidation]
		[LockingDisabled]
		[NonCloneable]
		[PersistentAlias("dateUpdate")]
		[ReadOnlyPersistentProperty]
		public DateTime DateUpdate => dateUpdate;

		#endregion

		#region Non auditable

		[ModelDefault("DisplayFormat", "#,0.##")]
		[ModelDefault("EditMask", "")]
		[Key(true)]
		[ElrivioVisibleInDetailView(false)]
		[ElrivioVisibleInListView(false)]
		[ElrivioVisibleInLookupListView(false)]
		public int Id
		{
			get => id;
			// This assigns the field directly instead of calling SetPropertyValue, so no change
			// notification is raised when the key is set.
			set => id = value;
		}

		#endregion

		#region Non auditable
		[ModelDefault("DisplayFormat", "#,0.##")]
		[ModelDefault("EditMask", "")]
		[Indexed(Unique = false)]
		public int OwnerId
		{
			get => ownerId;
			set => SetPropertyValue(OwnerIdPropertyName, ref ownerId, value);
		}
		#endregion

		#region Non auditable
		/// <summary>
		/// The converter turns the BusinessModelType into a storable value and back.
		/// OwnerTypeFullNameAliasExpression compares that stored value against TypeObject Id.
		/// </summary>
		[ValueConverter(typeof(BusinessModelTypeValueConverter))]
		public BusinessModelType OwnerType
		{
			get => ownerType;
			set => SetPropertyValue(OwnerTypePropertyName, ref ownerType, value);
		}
		#endregion

		#region Non auditable

		[Size(PropertyNamePropertySize)]
		public string PropertyName
		{
			get => propertyName;
			set => SetPropertyValue(PropertyNamePropertyName, ref propertyName, value.TrimToEmptyString());
		}

		#endregion

		#region Non auditable

		/// <summary>
		/// Queries evaluate the alias expression in the database. The C# getter instead asks
		/// OwnerType for its full name and returns null when OwnerType is null.
		/// </summary>
		[Browsable(false)]
		[PersistentAlias(OwnerTypeFullNameAliasExpression)]
		public string OwnerTypeFullName => OwnerType?.GetFullName();

		#endregion

		#endregion

		/// <summary>
		/// The string fields start empty, so a newly constructed object whose setters have not run
		/// yet reads "" rather than null.
		/// </summary>
		private string actualValue = string.Empty;
		private string correctValue = string.Empty;
		private string propertyName = string.Empty;

		public CalculatedPropertyIssue(Session session) : base(session)
		{
		}

		#region Cycle Methods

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
		}

		protected override void OnSavingInternal()
		{
			base.OnSavingInternal();

			// Now is read once, so on the first save DateInsert and DateUpdate get the same
			// instant. For example, a new object saved at 10:00 gets both set to 10:00, and a
			// later save at 11:00 moves only DateUpdate.
			var now = DateTimeProvider.Now;

			// IsNewObject limits DateInsert to the first save. After that, only DateUpdate
			// changes.
			if (IsNewObject)
				SetPropertyValue(DateInsertPropertyName, ref dateInsert, now);

			SetPropertyValue(DateUpdatePropertyName, ref dateUpdate, now);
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


		#endregion

		#region OrmInfo

		/// <summary>
		/// Every property mapped here repeats what its attributes declare. The GUID passed to
		/// TypeId fixes the entity's type identity, and the Constructor lambda builds instances
		/// from the session. The date properties are ReadOnlyPersistent with a getter only, and
		/// OwnerTypeFullName registers both its database and in-memory alias expressions.
		/// </summary>
		public static void RegisterEntity(ModelBuilder modelBuilder)
		{
			modelBuilder
				.Entity<CalculatedPropertyIssue>()
				.MapInheritance(MapInheritanceType.OwnTable)
				.DeferredDeletion(false)
				.OptimisticLocking(false)
				.IsAuditable(false)
				.IsNotifiable(false)
				.TypeId(new Guid("466d81f6-9365-447a-ba00-d1dcecf6beeb"))
				.Constructor(x => new CalculatedPropertyIssue(x.Session))
				.ModelSource(XpoModelSource.Model)
				.Property<string>(ActualValuePropertyName).MemberType(ElrivioMemberType.Persistent).Getter(x => x.ActualValue).Setter((obj, value) => obj.ActualValue = value).Size(ActualValuePropertySize).IsAuditable(false).IsNotifiable(false)
				.Property<string>(CorrectValuePropertyName).MemberType(ElrivioMemberType.Persistent).Getter(x => x.CorrectValue).Setter((obj, value) => obj.CorrectValue = value).Size(CorrectValuePropertySize).IsAuditable(false).IsNotifiable(false)
				.Property<DateTime>(DateInsertPropertyName).MemberType(ElrivioMemberType.ReadOnlyPersistent).Getter(x => x.DateInsert).ValueConverter(typeof(GeneralDateTimeConverter)).NonCloneable().IsAuditable(false).IsNotifiable(false)
				.Property<DateTime>(DateUpdatePropertyName).MemberType(ElrivioMemberType.ReadOnlyPersistent).Getter(x => x.DateUpdate).ValueConverter(typeof(GeneralDateTimeConverter)).NonCloneable().IsAuditable(false).IsNotifiable(false)
				.Property<int>(IdPropertyName).MemberType(ElrivioMemberType.Persistent).Getter(x => x.Id).Setter((obj, value) => obj.Id = value).Key(true).IsAuditable(false).IsNotifiable(false)
				.Property<int>(OwnerIdPropertyName).MemberType(ElrivioMemberType.Persistent).Getter(x => x.OwnerId).Setter((obj, value) => { obj.OwnerId = value; }).IsAuditable(false).IsNotifiable(false)
				.Property<BusinessModelType>(OwnerTypePropertyName).MemberType(ElrivioMemberType.Persistent).Getter(x => x.OwnerType).Setter((obj, value) => { obj.OwnerType = value; }).ValueConverter(typeof(BusinessModelTypeValueConverter)).IsAuditable(false).IsNotifiable(false)
				.Property<string>(OwnerTypeFullNamePropertyName).MemberType(ElrivioMemberType.PersistentAlias).Getter(x => x.OwnerTypeFullName).PersistentAlias(OwnerTypeFullNameAliasExpression, OwnerTypeFullNameAliasExpressionInMemory).IsAuditable(false).IsNotifiable(false)
				.Property<string>(PropertyNamePropertyName).MemberType(ElrivioMemberType.Persistent).Getter(x => x.PropertyName).Setter((obj, value) => obj.PropertyName = value).Size(PropertyNamePropertySize).IsAuditable(false).IsNotifiable(false)
			;

		}
		#endregion
	}
}
