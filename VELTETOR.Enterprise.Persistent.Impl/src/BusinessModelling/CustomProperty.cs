/*
 * Declares the custom property type with its save-time validation and its UI appearance rules. It
 * also computes values derived from the definition. GetDefaultJsonValue turns the DefaultValue
 * text into a typed JSON value according to DataType. IsDefaultValueValid feeds a validation rule
 * by attempting that conversion. GetExpression yields either the stored expression or a criteria
 * call that extracts the value from a JSON member. AvailablePropertyTypes limits the offered kinds
 * by the schema and by a static switch.
 */
#pragma warning disable CA1303, CS0649

using VELTETOR.Enterprise.BusinessModelling.Attributes;
using VELTETOR.Enterprise.BusinessModelling.UI;
using VELTETOR.Enterprise.Xpo;
using VELTETOR.Enterprise.Xpo.BusinessModelling.UI;
using VELTETOR.Enterprise.Xpo.Model;
using VELTETOR.Enterprise.Xpo.Model.Core;
using VELTETOR.Enterprise.Xpo.Validation.Rules;
using VELTETOR.Utils;
using VELTETOR.Utils.Converters;
using VELTETOR.Utils.Metadata;

using DevExpress.Data.Filtering;
using DevExpress.ExpressApp.Model;
using DevExpress.Persistent.Base;
using DevExpress.Persistent.Validation;
using DevExpress.Xpo;

using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Text.Json.Nodes;

namespace VELTETOR.Enterprise.BusinessModelling
{
	#region CHANGE

	// The appearance criteria compare PropertyType with raw enum numbers: 2 is Expression and 0 is
	// Json, while CalculatedJson (1) matches none of these rules. The default-value rule passes
	// only when IsDefaultValueValid is True.
	[RuleCriteria("VR_CustomProperty_" + CronExpressionPropertyName + "_Valid", DefaultContexts.Save, "IsValidCronExpression(" + CronExpressionPropertyName + ")",
		Name = CronExpressionPropertyName + "_Valid",
		CustomMessageTemplate = "Must be valid Cron expression.",
		UsedProperties = CronExpressionPropertyName)]
	[RuleCombinationOfPropertiesIsUnique("VR_CustomProperty_CustomProperty_Name_Schema_Unique", DefaultContexts.Save, nameof(Name) + ", " + nameof(CustomPropertySchema),
		Name = "CustomProperty_Name_Schema_Unique")]
	[RuleCombinationOfPropertiesIsUnique("VR_CustomProperty_Property_" + nameof(Code) + "_must_be_unique_within_schema", DefaultContexts.Save, nameof(CustomPropertySchema) + ", " + nameof(Code),
		Name = "Property " + nameof(Code) + " must be unique within schema")]
	[RuleCriteria("VR_CustomProperty_Valid_" + DefaultValuePropertyName, DefaultContexts.Save, $"{nameof(IsDefaultValueValid)} = True",
		Name = "Valid_" + DefaultValuePropertyName,
		CustomMessageTemplate = "Default Value is not vaid for selected data type",
		UsedProperties = DefaultValuePropertyName)]
	[AppearanceRule("CA_" + PropertyTypePropertyName + "_Expression_HiddenItems", DevExpress.ExpressApp.ConditionalAppearance.AppearanceItemType.ViewItem,
		TargetItems = "ReadOnly, " + DefaultValuePropertyName + ", " + AllowOnlyPredefinedItemsPropertyName + ", " + CustomPropertyItemsPropertyName + ", " + TargetCriteriaPropertyName + ", " + CronExpressionPropertyName + ", " + CronDescriptionPropertyName + ", " + WriteLastCalculationDatePropertyName,
		Context = "Any", Criteria = PropertyTypePropertyName + "=2", Visibility = DevExpress.ExpressApp.Editors.ViewItemVisibility.Hide)]
	[AppearanceRule("CA_" + PropertyTypePropertyName + "_Json_HiddenItems", DevExpress.ExpressApp.ConditionalAppearance.AppearanceItemType.ViewItem,
		TargetItems = "" + ExpressionPropertyName + ", " + CronExpressionPropertyName + ", " + CronDescriptionPropertyName + ", " + TargetCriteriaPropertyName + ", " + WriteLastCalculationDatePropertyName,
		Context = "Any", Criteria = PropertyTypePropertyName + "=0", Visibility = DevExpress.ExpressApp.Editors.ViewItemVisibility.Hide)]
	[AppearanceRule("CA_" + ReadOnlyPropertyName + "_HiddenItems", DevExpress.ExpressApp.ConditionalAppearance.AppearanceItemType.ViewItem,
		TargetItems = "" + AllowOnlyPredefinedItemsPropertyName + ", " + CustomPropertyItemsPropertyName + "",
		Context = "Any", Criteria = $"{ReadOnlyPropertyName}=true", Visibility = DevExpress.ExpressApp.Editors.ViewItemVisibility.Hide)]
	#endregion CHANGE
	[ModelDefault("IsVisibleInDashboards", "True")]
	[DeferredDeletion(true)]
	public sealed partial class CustomProperty : ElrivioBaseObject, ICronExpressionOwner, ICustomPropertiesModule, IInt32ApplicationObject, IElrivioApplicationObject, IElrivioRootObject, IAuditingSupported, IGuidIdentifiedObject, IDateInsertUpdate, IDateInsert, IDateUpdate, IGuidIdentifiedEditableObject, IIdOriginalSupported, INotificationSupported, IObjectOwnerAndLastAuthor, IObjectLastUpdateAuthor, IObjectOwner, INamingSupported, INamedObject, IInt32IdentifiedObject, IIntIdentifiedObject
	{
		#region Constants

		// The same separator is used to join item names when calculating and to split them in
		// ParseCalculatedPredefinedValues, so the two must stay identical.
		private const string _separator = "|;|";

		public const string ExpressionTargetTypePropertyName = "ExpressionTargetType";

		public const string RecalculationCriteriaTargetTypePropertyName = "ExpressionTargetType";

		#endregion Constants

		#region Public Properties

		// Returns null when no schema is set or the schema has no supported object type.
		[Browsable(false)]
		public Type? ExpressionTargetType
			=> CustomPropertySchema?.SupportedObjectType?.SystemType;

		[Browsable(false)]
		public Type? RecalculationCriteriaTargetType
			=> CustomPropertySchema?.SupportedObjectType?.SystemType;

		// Shared by all instances. A null value, or a function returning false, keeps
		// CalculatedJson out of AvailablePropertyTypes.
		[EditorBrowsable(EditorBrowsableState.Never)]
		public static Func<bool>? EnableCalculatedJsonInXafFunction { get; set; }

		#endregion Public Properties

		#region Public Methods

		// Example: "A|;|B" yields "A" and then "B", and empty segments are removed. A null or
		// whitespace value yields nothing. Splitting is deferred until the sequence is enumerated.
		public IEnumerable<string> ParseCalculatedPredefinedValues()
		{
			if (!string.IsNullOrWhiteSpace(CalculatedPredefinedValues))
			{
				foreach (var pair in CalculatedPredefinedValues!.Split(_separator, StringSplitOptions.RemoveEmptyEntries))
				{
					yield return (pair);
				}
			}
		}

		// A blank DefaultValue counts as valid. Otherwise the property is valid only if
		// GetDefaultJsonValue completes without throwing.
		[Browsable(false)]
		public bool IsDefaultValueValid
		{
			get
			{
				if (!string.IsNullOrWhiteSpace(DefaultValue))
				{
					try
					{
						GetDefaultJsonValue();
					}
					catch (Exception)
					{
						return false;
					}
				}

				return true;
			}
		}

		/// <summary>
		/// Returns <see cref="JsonValue"/> corresponding to the type and value of <see cref="DefaultValue"/>.
		/// </summary>
		public JsonValue GetDefaultJsonValue()
		{
			// A blank DefaultValue gives a JSON null typed for the data type. Any conversion
			// failure is rethrown as InvalidOperationException with the original as the inner
			// exception.
			try
			{
				if (DataType == CustomPropertyDataType.Boolean)
				{
					if (string.IsNullOrWhiteSpace(DefaultValue))
					{
						return JsonValue.Create<bool?>(default);
					}
					else
					{
						return JsonValue.Create(DefaultConverter.ToBoolean(DefaultValue!, false));
					}
				}
				else if (DataType == CustomPropertyDataType.Integer)
				{
					if (string.IsNullOrWhiteSpace(DefaultValue))
					{
						return JsonValue.Create<int?>(default);
					}
					else
					{
						return JsonValue.Create(DefaultConverter.ConvertToTypeFromNotNull<int>(DefaultValue!));
					}
				}
				else if (DataType == CustomPropertyDataType.Double)
				{
					if (string.IsNullOrWhiteSpace(DefaultValue))
					{
						return JsonValue.Create<double?>(default);
					}
					else
					{
						return JsonValue.Create(DefaultConverter.ConvertToTypeFromNotNull<double>(DefaultValue!));
					}
				}
				else if (DataType == CustomPropertyDataType.String)
				{
					if (string.IsNullOrWhiteSpace(DefaultValue))
					{
						return JsonValue.Create<string?>(default);
					}
					else
					{
						return JsonValue.Create(DefaultValue);
					}
				}
				else if (DataType == CustomPropertyDataType.DateTime)
				{
					if (string.IsNullOrWhiteSpace(DefaultValue))
					{
						return JsonValue.Create<DateTime?>(default);
					}

					try
					{
						// The text is first tried as a criteria evaluated against this object. If
						// the result converts to DateTime, the returned value is the marker prefix
						// plus the original text, not a concrete date.
						var obj = Evaluate(CriteriaOperator.Parse(DefaultValue));

						if (obj is not null)
						{
							// The converted value is discarded. The call only checks
							// convertibility, and a failure lands in the empty catch, so parsing
							// falls through to the literal attempts.
							DefaultConverter.ConvertToTypeFromNotNull<DateTime>(obj);
							return JsonValue.Create("DT_Criteria|" + DefaultValue);
						}
					}
					catch (Exception) { } // OK
					// The Czech culture is tried before English, so text that fits both formats is
					// read with Czech day and month order. DefaultConverter is the last resort,
					// and its failure reaches the outer catch.
					if (DateTime.TryParse(DefaultValue, CultureInfo.GetCultureInfo("cs"), DateTimeStyles.None, out DateTime dt))
					{
						return JsonValue.Create(dt);
					}
					else if (DateTime.TryParse(DefaultValue, CultureInfo.GetCultureInfo("en"), DateTimeStyles.None, out dt))
					{
						return JsonValue.Create(dt);
					}
					else
					{
						return JsonValue.Create(DefaultConverter.ConvertToTypeFromNotNull<DateTime>(DefaultValue!));
					}
				}
			}
			catch (Exception ex)
			{
				throw new InvalidOperationException($"Unable to parse JSON value of type {DataType} from value: '{DefaultValue ?? ""}'.", ex);
			}

			// Reached only when DataType matches none of the five handled values.
			throw new InvalidOperationException($"Unable to parse JSON value of type {DataType} from value: '{DefaultValue ?? ""}'.");
		}

		/// <summary>
		/// Returns an expression based on the <see cref="PropertyType"/> definition of the property.
		/// </summary>
		/// <param name="pathToJsonMember">Path to the JSON member holding the values of custom properties. If null or empty, then "CustomPropertiesJson" is used.</param>
		public string GetExpression(string? pathToJsonMember = "CustomPropertiesJson")
		{
			// For Expression properties the stored text is returned as is, and pathToJsonMember is
			// ignored.
			if (PropertyType == CustomPropertyType.Expression)
			{
				return Expression!;
			}

			// A null, empty or whitespace path falls back to the default member name.
			if (string.IsNullOrWhiteSpace(pathToJsonMember))
			{
				pathToJsonMember = "CustomPropertiesJson";
			}

			return GetExtractExpression(pathToJsonMember!, DataType, Code!);
		}

		// Expression is always offered. Json requires a schema with JSON properties enabled, and
		// CalculatedJson additionally requires the static function to return true.
		public IEnumerable AvailablePropertyTypes()
		{
			yield return CustomPropertyType.Expression;

			if (CustomPropertySchema != null && CustomPropertySchema.JsonPropertiesEnabled)
			{
				yield return CustomPropertyType.Json;
				if (EnableCalculatedJsonInXafFunction?.Invoke() == true)
				{
					yield return CustomPropertyType.CalculatedJson;
				}
			}
		}

		#endregion Public Methods

		#region Private Methods

		// Example: String, "CustomPropertiesJson" and code "Abc" give
		// "ToStr(ExtractStringFromJson([CustomPropertiesJson], 'Abc'))". Integer wraps the number
		// extraction in ToInt, while Double returns it unwrapped. Any other data type throws.
		private static string GetExtractExpression(string pathToJsonData, CustomPropertyDataType dataType, string code)
		{
			return dataType switch
			{
				CustomPropertyDataType.String => $"ToStr(ExtractStringFromJson([{pathToJsonData}], '{code}'))",
				CustomPropertyDataType.Boolean => $"ExtractBooleanFromJson([{pathToJsonData}], '{code}')",
				CustomPropertyDataType.Integer => $"ToInt(ExtractNumberFromJson([{pathToJsonData}], '{code}'))",
				CustomPropertyDataType.Double => $"ExtractNumberFromJson([{pathToJsonData}], '{code}')",
				CustomPropertyDataType.DateTime => $"ExtractDateTimeFromJson([{pathToJsonData}], '{code}')",
				_ => throw ElrivioNotSupportedException.Create(dataType),
			};
		}

		#endregion Private Methods
	}
}
