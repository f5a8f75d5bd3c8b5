/*
 * Defines the persistence behaviour and model registration of a custom property record. On
 * construction it stamps identity, owner and default flags, and it queues a recalculation of the
 * predefined-values text. That text is produced by the update action attached in
 * InitializePropertyCalculation, which joins item names with the shared separator. Changes to the
 * default value or the schema reference ask the affected schemas to recalculate their data
 * template. Saving fills in audit dates and the last author. RegisterEntity describes every mapped
 * member to the model builder, including which ones are read-only, aggregated or excluded from
 * cloning.
 */
#pragma warning disable CA1303, CA1812, CS0618

using VELTETOR.Enterprise.BusinessModelling.Attributes;
using VELTETOR.Enterprise.Xpo;
using VELTETOR.Enterprise.Xpo.BusinessModelling.UI;
using VELTETOR.Enterprise.Xpo.Model;
using VELTETOR.Enterprise.Xpo.Model.Core;
using VELTETOR.Enterprise.Xpo.ValueConverters;
using VELTETOR.Utils;
using VELTETOR.Utils.Converters;
using VELTETOR.Utils.Metadata;

using DevExpress.Xpo;
using DevExpress.Xpo.Metadata;

using System;
using System.Linq;

namespace VELTETOR.Enterprise.BusinessModelling
{
	public sealed partial class CustomProperty
	{
		#region Constructors

		public CustomProperty(Session session) : base(session)
		{
		}

		#endregion Constructors

		#region Public Methods

		/// <summary>
		/// The base setup runs first, and then the local hook is added. Only the calculated
		/// predefined-values property gets an update action; every other calculated property keeps
		/// whatever the base assigned.
		/// </summary>
		public override void InitializePersistentPropertyCalculations(CalculatedProperty property)
		{
			base.InitializePersistentPropertyCalculations(property);

			InitializePropertyCalculation(property);
		}

		#endregion Public Methods

		#region Protected Methods

		/// <summary>
		/// Runs once for a newly created object, not for one loaded from storage. IdOriginal is
		/// derived from the Guid just assigned, so both identify the object consistently from the
		/// start.
		/// </summary>
		protected override void AfterConstructionInternal()
		{
			base.AfterConstructionInternal();

			Guid = ElrivioObjectMetadata.SessionIdentificator;
			IdOriginal = Guid.ToString();

			// When no auditable user is available, the owner id is set to null and the owner name
			// to an empty string rather than left unset.
			var currentUser = ElrivioSession.GetAuditableCurrentUserFromSecurity();
			if (currentUser is not null)
			{
				ObjectOwnerId = currentUser.Id;
				ObjectOwnerName = currentUser.Name;
			}
			else
			{
				ObjectOwnerId = null;
				ObjectOwnerName = string.Empty;
			}

			AllowOnlyPredefinedItems = AllowOnlyPredefinedItemsDefaultValue;

			WriteLastCalculationDate = WriteLastCalculationDateDefaultValue;

			// Queues a recalculation of the predefined-values text, so a new object gets its value
			// from the update action attached in InitializePropertyCalculation.
			this.RegisterPropertyUpdateRequest(CalculatedPredefinedValuesPropertyName);
		}

		/// <summary>
		/// The base handling runs before the local reaction, so schema update requests are raised
		/// after the base has processed the change.
		/// </summary>
		protected override void OnChangedInternal(ElrivioMemberInfo memberInfo, string propertyName, object oldValue, object newValue)
		{
			base.OnChangedInternal(memberInfo, propertyName, oldValue, newValue);

			OnChangedCore(memberInfo, propertyName, oldValue, newValue);
		}

		/// <summary>
		/// A schema with PropertyScope is deleted together with this property. A schema with any
		/// other scope survives, and only the reference to it is cleared.
		/// </summary>
		protected override void OnDeletedInternal()
		{
			base.OnDeletedInternal();

			if (CustomPropertySchema != null)
			{
				if (CustomPropertySchema.Scope == CustomPropertySchemaScope.PropertyScope)
				{
					CustomPropertySchema.Delete();
				}

				CustomPropertySchema = null;
			}
		}

		protected override void OnDeletingInternal()
		{
			base.OnDeletingInternal();
		}

		protected override void OnLoaded()
		{
			base.OnLoaded();
		}

		protected override void OnLoading()
		{
			base.OnLoading();
		}

		protected override void OnSavedInternal()
		{
			base.OnSavedInternal();
		}

		/// <summary>
		/// Prepares audit data just before the object is written.
		/// </summary>
		protected override void OnSavingInternal()
		{
			base.OnSavingInternal();

			// Restores IdOriginal from the Guid if it was cleared or was never set, for example on
			// an object created without AfterConstructionInternal running.
			if (string.IsNullOrWhiteSpace(IdOriginal))
			{
				IdOriginal = Guid.ToString();
			}

			// Without a current user the null-conditional yields null, so the last author name is
			// stored as null.
			ObjectLastUpdateAuthorName = ElrivioSession.GetAuditableCurrentUserFromSecurity()?.Name;

			// The time is read once, so on the first save DateInsert and DateUpdate receive the
			// identical value. They are written through SetPropertyValue because both are
			// registered with getters only.
			var now = DateTimeProvider.Now;

			if (IsNewObject)
			{
				SetPropertyValue(DateInsertPropertyName, ref dateInsert, now);
			}

			SetPropertyValue(DateUpdatePropertyName, ref dateUpdate, now);
		}

		#endregion Protected Methods

		#region Private Methods

		protected override void CheckModel()
		{
			base.CheckModel();
		}

		/// <summary>
		/// The execution of this method must be ensured in one object instance only. Call this in overridden <see cref="InitializePersistentPropertyCalculations(CalculatedProperty)"/>.
		/// </summary>
		private void InitializePropertyCalculation(CalculatedProperty property)
		{
			// Example: items named "A", "  " and "B" produce "A|;|B" because blank names are
			// dropped. With no named items the action returns an empty string.
			if (property.PropertyName == CalculatedPredefinedValuesPropertyName)
			{
				// The lambda reads CustomPropertyItems each time it is invoked, so the result
				// reflects the item collection at evaluation time, not at setup.
				property.UpdateAction = () =>
				{
					var itemNames = CustomPropertyItems
						.Where(item => !string.IsNullOrWhiteSpace(item.Name))
						.Select(item => item.Name)
						.ToArray();

					if (itemNames.Length != 0)
					{
						return string.Join(_separator, itemNames);
					}

					return string.Empty;
				};
			}
		}

		/// <summary>
		/// When property is changed.
		/// </summary>
		private void OnChangedCore(ElrivioMemberInfo memberInfo, string propertyName, object oldValue, object newValue)
		{
			// A changed default value asks the current schema, if there is one, to recalculate its
			// DataTemplateJson property.
			if (propertyName == DefaultValuePropertyName)
			{
				CustomPropertySchema?.RegisterPropertyUpdateRequest(CustomPropertySchema.DataTemplateJsonPropertyName);
			}
			else if (propertyName == CustomPropertySchemaPropertyName)
			{
				// When the schema reference changes, both the old and the new schema are asked to
				// recalculate DataTemplateJson: the first loses this property and the second gains
				// it. A null on either side is skipped by the type pattern.
				if (oldValue is CustomPropertySchema oldSchema)
				{
					oldSchema.RegisterPropertyUpdateRequest(CustomPropertySchema.DataTemplateJsonPropertyName);
				}

				if (newValue is CustomPropertySchema newSchema)
				{
					newSchema.RegisterPropertyUpdateRequest(CustomPropertySchema.DataTemplateJsonPropertyName);
				}
			}
		}

		#endregion Private Methods

		#region ELRIVIO model registration

		/// <summary>
		/// Hides the base registration and describes this type to the model builder. Members
		/// registered without a setter, namely CalculatedPredefinedValues, DateInsert, DateUpdate
		/// and CustomPropertyItems, cannot be written through the model. Members marked
		/// NonCloneable, such as Guid, IdOriginal, the dates and the owner fields, are excluded
		/// from cloning.
		/// </summary>
		public static new void RegisterEntity(ModelBuilder modelBuilder)
		{
			// Uses parent-table inheritance, deferred deletion and optimistic locking, and gives a
			// constant type id, so every registration reports the same identifier.
			var entity = modelBuilder.Entity<CustomProperty>().MapInheritance(DevExpress.Xpo.MapInheritanceType.ParentTable).DeferredDeletion(true).OptimisticLocking(true).IsAuditable(true).IsNotifiable(true).TypeId(new Guid("{c147f465-f345-459a-8782-9af16407a5df}"));
			// Supplies the factory the model uses to create instances bound to a session.
			entity.Constructor(x => new CustomProperty(x.Session));
			//* AllowOnlyPredefinedItems
			entity.Property<bool>(AllowOnlyPredefinedItemsPropertyName)
				.MemberType(ElrivioMemberType.ValueType)
				.Getter(x => x.AllowOnlyPredefinedItems)
				.Setter((obj, value) => obj.AllowOnlyPredefinedItems = value)
				.IsAuditable(true)
				.IsNotifiable(true);
			//* CalculatedPredefinedValues
			entity.Property<string>(CalculatedPredefinedValuesPropertyName)
				.MemberType(ElrivioMemberType.ExpressionTransformation)
				.Getter(x => x.CalculatedPredefinedValues)
				.Size(CalculatedPredefinedValuesPropertySize)
				.IsAuditable(true)
				.IsNotifiable(false);
			//* Code
			entity.Property<string>(CodePropertyName)
				.MemberType(ElrivioMemberType.ValueType)
				.Getter(x => x.Code)
				.Setter((obj, value) => obj.Code = value)
				.Size(CodePropertySize)
				.IsAuditable(true)
				.IsNotifiable(true);
			//* CronDescription
			entity.Property<string>(CronDescriptionPropertyName)
				.MemberType(ElrivioMemberType.ValueType)
				.Getter(x => x.CronDescription)
				.Setter((obj, value) => obj.CronDescription = value)
				.Size(CronDescriptionPropertySize)
				.IsAuditable(true)
				.IsNotifiable(true);
			//* CronExpression
			entity.Property<string>(CronExpressionPropertyName)
				.MemberType(ElrivioMemberType.ValueType)
				.Getter(x => x.CronExpression)
				.Setter((obj, value) => obj.CronExpression = value)
				.Size(CronExpressionPropertySize)
				.IsAuditable(true)
				.IsNotifiable(true);
			//* DateInsert
			entity.Property<DateTime>(DateInsertPropertyName)
				.MemberType(ElrivioMemberType.PersistentAlias)
				.Getter(x => x.DateInsert)
				.ValueConverter(typeof(GeneralDateTimeConverter))
				.NonCloneable(true)
				.IsAuditable(false)
				.IsNotifiable(false);
			//* DateUpdate
			entity.Property<DateTime>(DateUpdatePropertyName)
				.MemberType(ElrivioMemberType.PersistentAlias)
				.Getter(x => x.DateUpdate)
				.ValueConverter(typeof(GeneralDateTimeConverter))
				.NonCloneable(true)
				.IsAuditable(false)
				.IsNotifiable(false);
			//* DefaultValue
			entity.Property<string>(DefaultValuePropertyName)
				.MemberType(ElrivioMemberType.ValueType)
				.Getter(x => x.DefaultValue)
				.Setter((obj, value) => obj.DefaultValue = value)
				.Size(DefaultValuePropertySize)
				.IsAuditable(true)
				.IsNotifiable(true);
			//* Description
			entity.Property<string>(DescriptionPropertyName)
				.MemberType(ElrivioMemberType.ValueType)
				.Getter(x => x.Description)
				.Setter((obj, value) => obj.Description = value)
				.Size(DescriptionPropertySize)
				.IsAuditable(true)
				.IsNotifiable(true);
			//* DisplayFormat
			entity.Property<string>(DisplayFormatPropertyName)
				.MemberType(ElrivioMemberType.ValueType)
				.Getter(x => x.DisplayFormat)
				.Setter((obj, value) => obj.DisplayFormat = value)
				.Size(DisplayFormatPropertySize)
				.IsAuditable(true)
				.IsNotifiable(true);
			//* EditMask
			entity.Property<string>(EditMaskPropertyName)
				.MemberType(ElrivioMemberType.ValueType)
				.Getter(x => x.EditMask)
				.Setter((obj, value) => obj.EditMask = value)
				.Size(EditMaskPropertySize)
				.IsAuditable(true)
				.IsNotifiable(true);
			//* Expression
			entity.Property<string>(ExpressionPropertyName)
				.MemberType(ElrivioMemberType.ValueType)
				.Getter(x => x.Expression)
				.Setter((obj, value) => obj.Expression = value)
				.Size(ExpressionPropertySize)
				.IsAuditable(true)
				.IsNotifiable(true);
			//* Guid
			entity.Property<Guid>(GuidPropertyName)
				.MemberType(ElrivioMemberType.ValueType)
				.Getter(x => x.Guid)
				.Setter((obj, value) => obj.Guid = value)
				.NonCloneable(true)
				.IsAuditable(true)
				.IsNotifiable(false);
			//* Id
			entity.Property<int>(IdPropertyName)
				.MemberType(ElrivioMemberType.ValueType)
				.Getter(x => x.Id)
				.Setter((obj, value) => obj.Id = value)
				.Key(true)
				.IsAuditable(false)
				.IsNotifiable(false);
			//* IdOriginal
			entity.Property<string>(IdOriginalPropertyName)
				.MemberType(ElrivioMemberType.ValueType)
				.Getter(x => x.IdOriginal)
				.Setter((obj, value) => obj.IdOriginal = value)
				.Size(IdOriginalPropertySize)
				.NonCloneable(true)
				.IsAuditable(true)
				.IsNotifiable(false);
			//* Name
			entity.Property<string>(NamePropertyName)
				.MemberType(ElrivioMemberType.ValueType)
				.Getter(x => x.Name)
				.Setter((obj, value) => obj.Name = value)
				.Size(NamePropertySize)
				.IsAuditable(true)
				.IsNotifiable(true);
			//* ObjectLastUpdateAuthorName
			entity.Property<string>(ObjectLastUpdateAuthorNamePropertyName)
				.MemberType(ElrivioMemberType.ValueType)
				.Getter(x => x.ObjectLastUpdateAuthorName)
				.Setter((obj, value) => obj.ObjectLastUpdateAuthorName = value)
				.Size(ObjectLastUpdateAuthorNamePropertySize)
				.NonCloneable(true)
				.IsAuditable(false)
				.IsNotifiable(false);
			//* ObjectOwnerId
			entity.Property<int?>(ObjectOwnerIdPropertyName)
				.MemberType(ElrivioMemberType.ValueType)
				.Getter(x => x.ObjectOwnerId)
				.Setter((obj, value) => obj.ObjectOwnerId = value)
				.NonCloneable(true)
				.IsAuditable(false)
				.IsNotifiable(false);
			//* ObjectOwnerName
			entity.Property<string>(ObjectOwnerNamePropertyName)
				.MemberType(ElrivioMemberType.ValueType)
				.Getter(x => x.ObjectOwnerName)
				.Setter((obj, value) => obj.ObjectOwnerName = value)
				.Size(ObjectOwnerNamePropertySize)
				.NonCloneable(true)
				.IsAuditable(false)
				.IsNotifiable(false);
			//* ReadOnly
			entity.Property<bool>(ReadOnlyPropertyName)
				.MemberType(ElrivioMemberType.ValueType)
				.Getter(x => x.ReadOnly)
				.Setter((obj, value) => obj.ReadOnly = value)
				.IsAuditable(true)
				.IsNotifiable(true);
			//* TargetCriteria
			entity.Property<string>(TargetCriteriaPropertyName)
				.MemberType(ElrivioMemberType.ValueType)
				.Getter(x => x.TargetCriteria)
				.Setter((obj, value) => obj.TargetCriteria = value)
				.Size(TargetCriteriaPropertySize)
				.IsAuditable(true)
				.IsNotifiable(true);
			//* WriteLastCalculationDate
			entity.Property<bool>(WriteLastCalculationDatePropertyName)
				.MemberType(ElrivioMemberType.ValueType)
				.Getter(x => x.WriteLastCalculationDate)
				.Setter((obj, value) => obj.WriteLastCalculationDate = value)
				.IsAuditable(true)
				.IsNotifiable(true);
			//* CustomPropertyCategory
			entity.Property<CustomPropertyCategory>(CustomPropertyCategoryPropertyName)
				.MemberType(ElrivioMemberType.ValueType)
				.Association("CustomProperties-" + nameof(CustomPropertyCategory), AssociationType.OneToMany)
				.Getter(x => x.CustomPropertyCategory)
				.Setter((obj, value) => obj.CustomPropertyCategory = value)
				.IsAuditable(true)
				.IsNotifiable(true);
			//* CustomPropertyItems
			entity.Property<XPCollection<CustomPropertyItem>>(CustomPropertyItemsPropertyName)
				.Association("CustomPropertyItems-" + nameof(CustomProperty), AssociationType.Aggregate)
				.Aggregated(true)
				.Getter(x => x.CustomPropertyItems);
			//* CustomPropertySchema
			entity.Property<CustomPropertySchema>(CustomPropertySchemaPropertyName)
				.MemberType(ElrivioMemberType.ValueType)
				.Association("CustomProperties-" + nameof(CustomPropertySchema), AssociationType.OneToMany)
				.Getter(x => x.CustomPropertySchema)
				.Setter((obj, value) => obj.CustomPropertySchema = value)
				.IsAuditable(true)
				.IsNotifiable(true);
			//* DataType
			entity.Property<CustomPropertyDataType>(DataTypePropertyName)
				.MemberType(ElrivioMemberType.ValueType)
				.Getter(x => x.DataType)
				.Setter((obj, value) => obj.DataType = value)
				.IsAuditable(true)
				.IsNotifiable(true);
			//* PropertyType
			entity.Property<CustomPropertyType>(PropertyTypePropertyName)
				.MemberType(ElrivioMemberType.ValueType)
				.Getter(x => x.PropertyType)
				.Setter((obj, value) => obj.PropertyType = value)
				.IsAuditable(true)
				.IsNotifiable(true);
			entity.ModelSource(XpoModelSource.Merged);
		}

		#endregion ELRIVIO model registration
	}
}
