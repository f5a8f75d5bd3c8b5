/*
 * Declares the stored and computed members of a custom property definition, each as a name
 * constant, sometimes a size or default constant, a backing field and a property. Most setters
 * write through SetPropertyValue under their name constant, and OnChangedCore, the class-level
 * rules and RegisterEntity all use those same constants, so a constant's text and its property
 * must stay in step. The audit, owner and date members are filled by the construction and saving
 * hooks rather than by users. The two RefId properties expose references as integer keys and turn
 * keys back into objects through the session.
 */
#pragma warning disable CA1303, CS0618

using VELTETOR.Enterprise.BusinessModelling.Attributes;
using VELTETOR.Enterprise.Xpo;
using VELTETOR.Enterprise.Xpo.BusinessModelling.UI;
using VELTETOR.Enterprise.Xpo.Validation.Rules;
using VELTETOR.Enterprise.Xpo.ValueConverters;
using VELTETOR.Utils;

using DevExpress.ExpressApp.Editors;
using DevExpress.ExpressApp.Model;
using DevExpress.Persistent.Base;
using DevExpress.Persistent.Validation;
using DevExpress.Xpo;

using System;
using System.ComponentModel;
using System.Text.Json.Nodes;

namespace VELTETOR.Enterprise.BusinessModelling
{
	public sealed partial class CustomProperty
	{
		#region AllowOnlyPredefinedItems

		public const string AllowOnlyPredefinedItemsPropertyName = "AllowOnlyPredefinedItems";

		/// <summary>
		/// Applied by AfterConstructionInternal to new objects only; loaded objects keep their
		/// stored value.
		/// </summary>
		public const bool AllowOnlyPredefinedItemsDefaultValue = false;

		private bool allowOnlyPredefinedItems;

		[ImmediatePostData]
		public bool AllowOnlyPredefinedItems
		{
			get => allowOnlyPredefinedItems;
			// ImmediatePostData makes the view re-evaluate the appearance rules as soon as this
			// changes.
			set => SetPropertyValue(AllowOnlyPredefinedItemsPropertyName, ref allowOnlyPredefinedItems, value);
		}

		#endregion AllowOnlyPredefinedItems

		#region Code

		public const string CodePropertyName = "Code";

		public const int CodePropertySize = 255;

		private string code = string.Empty;

		/// <summary>
		/// Code is the JSON key that GetExpression puts into the extraction expression, and it must
		/// also be unique within one schema, so editing it changes which stored JSON member is
		/// read.
		/// </summary>
		[RuleRequiredField("VR_CustomProperty_" + CodePropertyName + "_RequiredField", DefaultContexts.Save, Name = "RequiredField")]
		[Size(CodePropertySize)]
		public string Code
		{
			get => code;
			// All string setters store trimmed values with null turned into empty, so stored
			// strings are never null.
			set => SetPropertyValue(CodePropertyName, ref code, value.TrimToEmptyString());
		}

		#endregion Code

		#region CronDescription

		/// <summary>
		/// Hidden by the appearance rules for the Expression and Json property types, like
		/// CronExpression.
		/// </summary>
		public const string CronDescriptionPropertyName = "CronDescription";

		public const int CronDescriptionPropertySize = 255;

		private string cronDescription = string.Empty;

		[Size(CronDescriptionPropertySize)]
		public string CronDescription
		{
			get => cronDescription;
			set => SetPropertyValue(CronDescriptionPropertyName, ref cronDescription, value.TrimToEmptyString());
		}

		#endregion CronDescription

		#region CronExpression

		/// <summary>
		/// Declared size for the cron text; the class-level rule also checks it with
		/// IsValidCronExpression on save.
		/// </summary>
		public const string CronExpressionPropertyName = "CronExpression";

		public const int CronExpressionPropertySize = 100;

		private string cronExpression = string.Empty;

		/// <summary>
		/// Not localizable, because the cron text is parsed by the scheduler rule and must not vary
		/// by language.
		/// </summary>
		[LocalizableData(false)]
		[EditorAlias("ELRIVIO CronExpressionTemplatePropertyEditor")]
		[Size(CronExpressionPropertySize)]
		public string CronExpression
		{
			get => cronExpression;
			set => SetPropertyValue(CronExpressionPropertyName, ref cronExpression, value.TrimToEmptyString());
		}

		#endregion CronExpression

		#region DataType

		public const string DataTypePropertyName = "DataType";

		/// <summary>
		/// Starts at the enum's zero value; GetDefaultJsonValue and GetExtractExpression both
		/// branch on this value, and GetExtractExpression throws for one it does not handle.
		/// </summary>
		private CustomPropertyDataType dataType = default;

		/// <summary>
		/// ImmediatePostData matters here because IsDefaultValueValid depends on DataType and must
		/// be re-checked as soon as it changes.
		/// </summary>
		[ImmediatePostData]
		public CustomPropertyDataType DataType
		{
			get => dataType;
			set => SetPropertyValue(DataTypePropertyName, ref dataType, value);
		}

		#endregion DataType

		#region DateInsert

		/// <summary>
		/// Timestamp of the first save. OnSavingInternal writes it only while IsNewObject is true,
		/// using the same value it writes to DateUpdate.
		/// </summary>
		public const string DateInsertPropertyName = "DateInsert";

		/// <summary>
		/// Written only from OnSavingInternal through the field. The public property is read-only.
		/// </summary>
		[Persistent(DateInsertPropertyName)]
		[ValueConverter(typeof(GeneralDateTimeConverter))]
		private DateTime dateInsert;

		[ModelDefault(ModelDefaultProperty.DisplayFormat, ElrivioFormat.CustomDateTime.GeneralDateTimeFormat)]
		[ModelDefault(ModelDefaultProperty.EditMask, ElrivioFormat.CustomDateTime.GeneralDateTimeFormat)]
		[ElrivioVisibleInDetailView(false)]
		[ElrivioVisibleInListView(false)]
		[ElrivioVisibleInLookupListView(false)]
		[NonCloneable]
		[PersistentAlias(nameof(dateInsert))]
		[ReadOnlyPersistentProperty]
		public DateTime DateInsert => dateInsert;

		#endregion DateInsert

		#region DateUpdate

		public const string DateUpdatePropertyName = "DateUpdate";

		/// <summary>
		/// Written on every save by OnSavingInternal through the field, as DateInsert is; the
		/// public property has no setter.
		/// </summary>
		[Persistent(DateUpdatePropertyName)]
		[ValueConverter(typeof(GeneralDateTimeConverter))]
		private DateTime dateUpdate;

		[ModelDefault(ModelDefaultProperty.DisplayFormat, ElrivioFormat.CustomDateTime.GeneralDateTimeFormat)]
		[ModelDefault(ModelDefaultProperty.EditMask, ElrivioFormat.CustomDateTime.GeneralDateTimeFormat)]
		[ElrivioVisibleInDetailView(false)]
		[ElrivioVisibleInListView(false)]
		[ElrivioVisibleInLookupListView(false)]
		[IgnoreSystemObjectValidation]
		[LockingDisabled]
		[NonCloneable]
		[PersistentAlias(nameof(dateUpdate))]
		[ReadOnlyPersistentProperty]
		public DateTime DateUpdate => dateUpdate;

		#endregion DateUpdate

		#region DefaultValue

		/// <summary>
		/// A change to DefaultValue makes OnChangedCore ask the current schema to rebuild its data
		/// template. On save the value must also pass IsDefaultValueValid for the chosen DataType;
		/// a DateTime default may be a criteria expression.
		/// </summary>
		public const string DefaultValuePropertyName = "DefaultValue";

		public const int DefaultValuePropertySize = 255;

		private string defaultValue = string.Empty;

		[Size(DefaultValuePropertySize)]
		public string DefaultValue
		{
			get => defaultValue;
			set => SetPropertyValue(DefaultValuePropertyName, ref defaultValue, value.TrimToEmptyString());
		}

		#endregion DefaultValue

		#region Description

		/// <summary>
		/// The widest plain text field here, with a declared size of 2000.
		/// </summary>
		public const string DescriptionPropertyName = "Description";

		public const int DescriptionPropertySize = 2000;

		private string description = string.Empty;

		[Size(DescriptionPropertySize)]
		public string Description
		{
			get => description;
			set => SetPropertyValue(DescriptionPropertyName, ref description, value.TrimToEmptyString());
		}

		#endregion Description

		#region DisplayFormat

		public const string DisplayFormatPropertyName = "DisplayFormat";

		public const int DisplayFormatPropertySize = 50;

		private string displayFormat = string.Empty;

		[Size(DisplayFormatPropertySize)]
		public string DisplayFormat
		{
			get => displayFormat;
			set => SetPropertyValue(DisplayFormatPropertyName, ref displayFormat, value.TrimToEmptyString());
		}

		#endregion DisplayFormat

		#region EditMask

		public const string EditMaskPropertyName = "EditMask";

		public const int EditMaskPropertySize = 50;

		private string editMask = string.Empty;

		[Size(EditMaskPropertySize)]
		public string EditMask
		{
			get => editMask;
			set => SetPropertyValue(EditMaskPropertyName, ref editMask, value.TrimToEmptyString());
		}

		#endregion EditMask

		#region Expression

		public const string ExpressionPropertyName = "Expression";

		public const int ExpressionPropertySize = 2000;

		/// <summary>
		/// Holds the criteria text for Expression properties. RuleValidCriteria checks it as
		/// criteria, and CriteriaOptions points the editor at ExpressionTargetType, which is null
		/// until a schema with an object type is set.
		/// </summary>
		private string expression = string.Empty;

		/// <summary>
		/// Required only when PropertyType is 1 (CalculatedJson) or 2 (Expression). Json properties
		/// may leave it empty.
		/// </summary>
		[RuleRequiredField("VR_CustomProperty_" + ExpressionPropertyName + "_RequiredField", DefaultContexts.Save, Name = "RequiredField", TargetCriteria = PropertyTypePropertyName + " = 1 OR " + PropertyTypePropertyName + " = 2")]
		[RuleValidCriteria]
		[EditorAlias(nameof(ElrivioEditorAliases.StringPropertyEditor))]
		[Size(ExpressionPropertySize)]
		[CriteriaOptions(ExpressionTargetTypePropertyName)]
		public string Expression
		{
			get => expression;
			set => SetPropertyValue(ExpressionPropertyName, ref expression, value.TrimToEmptyString());
		}

		#endregion Expression

		#region Guid

		/// <summary>
		/// Set from ElrivioObjectMetadata.SessionIdentificator when the object is constructed;
		/// IdOriginal copies its text.
		/// </summary>
		public const string GuidPropertyName = "Guid";

		private Guid guid;

		/// <summary>
		/// The unique index covers Guid together with GCRecord, not Guid alone.
		/// </summary>
		[ElrivioVisibleInDetailView(false)]
		[ElrivioVisibleInListView(false)]
		[ElrivioVisibleInLookupListView(false)]
		[IndexedAttribute("GCRecord", Unique = true)]
		[NonCloneable]
		public Guid Guid
		{
			get => guid;
			set => SetPropertyValue(GuidPropertyName, ref guid, value);
		}

		#endregion Guid

		#region Id

		public const string IdPropertyName = "Id";

		/// <summary>
		/// Filled by the database key generator, so it stays zero on an object that has not been
		/// saved.
		/// </summary>
		private int id;

		[ElrivioVisibleInDetailView(false)]
		[ElrivioVisibleInListView(false)]
		[ElrivioVisibleInLookupListView(false)]
		[Key(autoGenerate: true)]
		[ModelDefault(ModelDefaultProperty.DisplayFormat, "#,0.##")]
		[ModelDefault(ModelDefaultProperty.EditMask, "")]
		public int Id
		{
			get => id;
			// Key assigned by the database. The setter bypasses change tracking on purpose.
			set => id = value;
		}

		#endregion Id

		#region IdOriginal

		/// <summary>
		/// Copied from Guid at construction and restored from Guid in OnSavingInternal whenever it
		/// is blank, so a saved record never has it empty.
		/// </summary>
		public const string IdOriginalPropertyName = "IdOriginal";

		public const int IdOriginalPropertySize = 255;

		private string idOriginal = string.Empty;

		/// <summary>
		/// Like Guid, unique only together with GCRecord; the model default turns editing off in
		/// the UI.
		/// </summary>
		[ElrivioVisibleInDetailView(false)]
		[ElrivioVisibleInListView(false)]
		[ElrivioVisibleInLookupListView(false)]
		[IndexedAttribute("GCRecord", Unique = true)]
		[ModelDefault(ModelDefaultProperty.AllowEdit, ModelDefaultValue.False)]
		[NonCloneable]
		[Size(IdOriginalPropertySize)]
		[LocalizableData(false)]
		public string IdOriginal
		{
			get => idOriginal;
			set => SetPropertyValue(IdOriginalPropertyName, ref idOriginal, value.TrimToEmptyString());
		}

		#endregion IdOriginal

		#region Name

		public const string NamePropertyName = "Name";

		public const int NamePropertySize = 255;

		private string name = string.Empty;

		/// <summary>
		/// Required on save and unique together with CustomPropertySchema by a class-level rule, so
		/// two schemas may each hold a property of the same name.
		/// </summary>
		[RuleRequiredField("VR_CustomProperty_" + NamePropertyName + "_RequiredField", DefaultContexts.Save, Name = "RequiredField")]
		[Size(NamePropertySize)]
		public string Name
		{
			get => name;
			set => SetPropertyValue(NamePropertyName, ref name, value.TrimToEmptyString());
		}

		#endregion Name

		#region ObjectLastUpdateAuthorName

		/// <summary>
		/// Overwritten on every save with the current auditable user's name, and becomes empty when
		/// there is no such user.
		/// </summary>
		public const string ObjectLastUpdateAuthorNamePropertyName = "ObjectLastUpdateAuthorName";

		public const int ObjectLastUpdateAuthorNamePropertySize = 100;

		private string objectLastUpdateAuthorName = string.Empty;

		[ElrivioVisibleInDetailView(false)]
		[ElrivioVisibleInListView(false)]
		[ElrivioVisibleInLookupListView(false)]
		[IgnoreSystemObjectValidation]
		[LockingDisabled]
		[ModelDefault(ModelDefaultProperty.AllowEdit, ModelDefaultValue.False)]
		[NonCloneable]
		[Size(ObjectLastUpdateAuthorNamePropertySize)]
		public string ObjectLastUpdateAuthorName
		{
			get => objectLastUpdateAuthorName;
			set => SetPropertyValue(ObjectLastUpdateAuthorNamePropertyName, ref objectLastUpdateAuthorName, value.TrimToEmptyString());
		}

		#endregion ObjectLastUpdateAuthorName

		#region ObjectOwnerId

		public const string ObjectOwnerIdPropertyName = "ObjectOwnerId";

		/// <summary>
		/// Set at construction to the auditable user's Id, or null when no user is available; it is
		/// not changed on later saves.
		/// </summary>
		private int? objectOwnerId;

		[ElrivioVisibleInDetailView(false)]
		[ElrivioVisibleInListView(false)]
		[ElrivioVisibleInLookupListView(false)]
		[ModelDefault(ModelDefaultProperty.AllowEdit, ModelDefaultValue.False)]
		[ModelDefault(ModelDefaultProperty.DisplayFormat, "#,0.##")]
		[ModelDefault(ModelDefaultProperty.EditMask, "")]
		[NonCloneable]
		public int? ObjectOwnerId
		{
			get => objectOwnerId;
			set => SetPropertyValue(ObjectOwnerIdPropertyName, ref objectOwnerId, value);
		}

		#endregion ObjectOwnerId

		#region ObjectOwnerName

		public const string ObjectOwnerNamePropertyName = "ObjectOwnerName";

		public const int ObjectOwnerNamePropertySize = 100;

		/// <summary>
		/// Filled at construction together with ObjectOwnerId, and set to empty when no user is
		/// available.
		/// </summary>
		private string objectOwnerName = string.Empty;

		[ElrivioVisibleInDetailView(false)]
		[ElrivioVisibleInListView(false)]
		[ElrivioVisibleInLookupListView(false)]
		[ModelDefault(ModelDefaultProperty.AllowEdit, ModelDefaultValue.False)]
		[NonCloneable]
		[Size(ObjectOwnerNamePropertySize)]
		public string ObjectOwnerName
		{
			get => objectOwnerName;
			set => SetPropertyValue(ObjectOwnerNamePropertyName, ref objectOwnerName, value.TrimToEmptyString());
		}

		#endregion ObjectOwnerName

		#region PropertyType

		public const string PropertyTypePropertyName = "PropertyType";

		/// <summary>
		/// Starts at the enum's zero value, which the PropertyType=0 appearance rule matches,
		/// whether or not AvailablePropertyTypes offers that value.
		/// </summary>
		private CustomPropertyType propertyType = default;

		/// <summary>
		/// The editor lists only the values yielded by AvailablePropertyTypes, which depend on the
		/// schema and on EnableCalculatedJsonInXafFunction. ImmediatePostData lets the appearance
		/// rules that hide fields by PropertyType apply as soon as it changes.
		/// </summary>
		[ImmediatePostData]
		[EnumPropertyEditorOptions(DataSourceMethod = nameof(AvailablePropertyTypes))]
		public CustomPropertyType PropertyType
		{
			get => propertyType;
			set => SetPropertyValue(PropertyTypePropertyName, ref propertyType, value);
		}

		#endregion PropertyType

		#region ReadOnly

		public const string ReadOnlyPropertyName = "ReadOnly";

		private bool readOnly;

		/// <summary>
		/// When true, an appearance rule hides AllowOnlyPredefinedItems and CustomPropertyItems;
		/// ImmediatePostData applies that at once.
		/// </summary>
		[ImmediatePostData]
		public bool ReadOnly
		{
			get => readOnly;
			set => SetPropertyValue(ReadOnlyPropertyName, ref readOnly, value);
		}

		#endregion ReadOnly

		#region TargetCriteria

		public const string TargetCriteriaPropertyName = "TargetCriteria";

		public const int TargetCriteriaPropertySize = 2000;

		/// <summary>
		/// Criteria text written against ExpressionTargetType, like Expression, but edited with the
		/// criteria editor; hidden for the Expression and Json property types.
		/// </summary>
		private string targetCriteria = string.Empty;

		[RuleValidCriteria]
		[EditorAlias(nameof(ElrivioEditorAliases.CriteriaPropertyEditor))]
		[Size(TargetCriteriaPropertySize)]
		[CriteriaOptions(ExpressionTargetTypePropertyName)]
		public string TargetCriteria
		{
			get => targetCriteria;
			set => SetPropertyValue(TargetCriteriaPropertyName, ref targetCriteria, value.TrimToEmptyString());
		}

		#endregion TargetCriteria

		#region WriteLastCalculationDate

		public const string WriteLastCalculationDatePropertyName = "WriteLastCalculationDate";

		/// <summary>
		/// The field itself starts as false, so only objects that pass through
		/// AfterConstructionInternal receive this value.
		/// </summary>
		public const bool WriteLastCalculationDateDefaultValue = true;

		private bool writeLastCalculationDate;

		[ImmediatePostData]
		public bool WriteLastCalculationDate
		{
			get => writeLastCalculationDate;
			set => SetPropertyValue(WriteLastCalculationDatePropertyName, ref writeLastCalculationDate, value);
		}

		#endregion WriteLastCalculationDate

		#region CalculatedPredefinedValues
		/// <summary>
		/// as allowed values
		/// </summary>
		public const string CalculatedPredefinedValuesPropertyName = "CalculatedPredefinedValues";

		/// <summary>
		/// The joined item names with their three-character separators are stored in a column of
		/// this declared size.
		/// </summary>
		public const int CalculatedPredefinedValuesPropertySize = 2000;

		[Persistent(CalculatedPredefinedValuesPropertyName)]
		[Size(CalculatedPredefinedValuesPropertySize)]
		private string calculatedPredefinedValues = string.Empty;

		/// <summary>
		/// Read-only computed value stored in its own column. It is recalculated by the
		/// UpdateAction set in InitializePropertyCalculation, as the item names joined with
		/// _separator.
		/// </summary>
		[Browsable(false)]
		[PersistentAlias(nameof(calculatedPredefinedValues))]
		public string? CalculatedPredefinedValues
			=> this.GetCalculatedPropertyValue(CalculatedPredefinedValuesPropertyName, ref calculatedPredefinedValues);

		#endregion CalculatedPredefinedValues

		#region CustomPropertyCategory

		public const string CustomPropertyCategoryPropertyName = "CustomPropertyCategory";

		/// <summary>
		/// Changing the category through this property also updates CustomPropertyCategoryRefId,
		/// whose getter reads it.
		/// </summary>
		private CustomPropertyCategory? customPropertyCategory;

		[Association("CustomProperties-" + nameof(CustomPropertyCategory))]
		[ImmediatePostData]
		public CustomPropertyCategory? CustomPropertyCategory
		{
			get => customPropertyCategory;
			set => SetPropertyValue(CustomPropertyCategoryPropertyName, ref customPropertyCategory, value);
		}

		/// <summary>
		/// PersistentAlias maps this key onto CustomPropertyCategory.Id, so criteria can filter by
		/// the key; it reads null when no category is set.
		/// </summary>
		[Browsable(false)]
		[NonCloneable]
		[PersistentAlias(CustomPropertyCategoryPropertyName + "." + nameof(CustomPropertyCategory.Id))]
		[RefId]
		public int? CustomPropertyCategoryRefId
		{
			get => CustomPropertyCategory?.Id;
			// Example: setting 5 loads category 5 from the session, setting null clears the
			// reference, and while loading the value is dropped.
			set
			{
				// Ignored during loading, because the reference itself is loaded through the
				// association.
				if (IsLoading)
				{
					return;
				}

				if (value == null)
				{
					CustomPropertyCategory = null;
				}
				else
				{
					// Resolves the key without creating a new object. An unknown key throws rather
					// than leaving the category null.
					CustomPropertyCategory = ((IElrivioDataAccessor)ElrivioSession).GetObjectByKey<CustomPropertyCategory>(value.Value, false) ?? throw new InvalidOperationException($"The record of type '{nameof(BusinessModelling.CustomPropertyCategory)}' with the key '{value}' was not found!");
				}
			}
		}

		#endregion CustomPropertyCategory

		#region CustomPropertyItems

		public const string CustomPropertyItemsPropertyName = "CustomPropertyItems";

		/// <summary>
		/// Aggregated, so the items are owned by this property and saved and deleted with it.
		/// </summary>
		[Association("CustomPropertyItems-" + nameof(CustomProperty))]
		[Aggregated]
		public XPCollection<CustomPropertyItem> CustomPropertyItems => GetCollection<CustomPropertyItem>(CustomPropertyItemsPropertyName);

		#endregion CustomPropertyItems

		#region CustomPropertySchema

		public const string CustomPropertySchemaPropertyName = "CustomPropertySchema";

		/// <summary>
		/// Setting a new schema makes OnChangedCore ask both the old and the new schema to rebuild
		/// their data templates. On deletion a schema scoped to this property alone is deleted too.
		/// </summary>
		private CustomPropertySchema? customPropertySchema;

		/// <summary>
		/// A schema is mandatory on save, and both key rules and the expression target type depend
		/// on it.
		/// </summary>
		[RuleRequiredField("VR_CustomProperty_" + CustomPropertySchemaPropertyName + "_RequiredField", DefaultContexts.Save, Name = "RequiredField - aggregated composite")]
		[Association("CustomProperties-" + nameof(CustomPropertySchema))]
		[ImmediatePostData]
		public CustomPropertySchema? CustomPropertySchema
		{
			// AvailablePropertyTypes offers Json only when this schema has JsonPropertiesEnabled,
			// so swapping schemas can change which property types the editor offers.
			get => customPropertySchema;
			set => SetPropertyValue(CustomPropertySchemaPropertyName, ref customPropertySchema, value);
		}

		/// <summary>
		/// Same key mapping as CustomPropertyCategoryRefId, here onto CustomPropertySchema.Id.
		/// </summary>
		[Browsable(false)]
		[NonCloneable]
		[PersistentAlias(CustomPropertySchemaPropertyName + "." + nameof(CustomPropertySchema.Id))]
		[RefId]
		public int? CustomPropertySchemaRefId
		{
			get => CustomPropertySchema?.Id;
			set
			{
				// Ignored during loading, because the association loads the reference itself.
				if (IsLoading)
				{
					return;
				}

				if (value == null)
				{
					CustomPropertySchema = null;
				}
				else
				{
					// An unknown schema key throws instead of silently clearing the reference.
					CustomPropertySchema = ((IElrivioDataAccessor)ElrivioSession).GetObjectByKey<CustomPropertySchema>(value.Value, false) ?? throw new InvalidOperationException($"The record of type '{nameof(BusinessModelling.CustomPropertySchema)}' with the key '{value}' was not found!");
				}
			}
		}

		#endregion CustomPropertySchema
	}
}
