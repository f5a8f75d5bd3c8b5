/*
 * Describes one column of a spreadsheet export (caption, bound property path, value type, width,
 * sort order) and turns raw values into exported values. The constructor and SetDisplayFormat both
 * recompute the translation kind, so the column type and display format together pick the branch
 * GetTranslation takes. Subclasses supply ParsePropertyPathInternal, which GetProprtyPathCriteria
 * calls only for columns that can load data.
 */
namespace VELTETOR.Enterprise.Xpo.Export;

using DevExpress.Data;
using DevExpress.Xpo;
using VELTETOR.Utils;

public abstract class BaseExportColumn
{
	/// <summary>
	/// GetProprtyPathCriteria wraps this text in single quotes, so the criteria for a column that
	/// cannot load data evaluates to this constant string.
	/// </summary>
	public const string UnloadedDataDisplayText = "--";

	public string Caption { get; set; }
	public string FieldName { get; }
	public Type ColumnType { get; }
	public bool CanLoadData { get; }
	public string DisplayFormat { get; private set; }
	public SortDirection SortOrder { get; set; }
	public int WidthInCharacters { get; set; }
	public Dictionary<string, string> LocalizationEnumMap { get; }

	public Dictionary<Type, string> LocalizationTypeMap { get; }

	public ExportTranslationColumnType ExportTranslationColumnType { get; private set; }


	public BaseExportColumn(string caption, string fieldName, Type columnType, bool canLoadData)
	{
		ElrivioArgumentException.ThrowIfNull(columnType, nameof(columnType));

		Caption = caption;
		FieldName = fieldName;
		ColumnType = columnType;
		// Boolean columns, nullable or not, start 8 characters wide and all others start at 30;
		// callers may change the width later.
		if (ColumnType == typeof(bool) || ColumnType == typeof(bool?))
		{
			WidthInCharacters = 8;
		}
		else
		{
			WidthInCharacters = 30;
		}
		CanLoadData = canLoadData;
		LocalizationEnumMap = new Dictionary<string, string>(50);
		LocalizationTypeMap = new Dictionary<Type, string>(50);
		UpdateExportTranslationColumnType();
	}

	public void SetDisplayFormat(string displayFormat)
	{
		DisplayFormat = displayFormat;
		UpdateExportTranslationColumnType();
	}

	/// <summary>
	/// Null passes through unchanged in every case. Boolean gives "1" only for true and "0"
	/// otherwise. Type and Enum try their localization map first and fall back to the full type
	/// name or the enum's ToString, so the enum map is keyed by member name, e.g. "Active".
	/// </summary>
	public virtual object GetTranslation(object value)
	{
		if (value != null)
		{
			switch (ExportTranslationColumnType)
			{
				case ExportTranslationColumnType.NoTranslation:
					return value;
				case ExportTranslationColumnType.Boolean:
					if ((value as bool?) == true)
						return "1";

					return "0";
				case ExportTranslationColumnType.Type:
					var type = (Type)value;
					if (LocalizationTypeMap.TryGetValue(type, out string translatedType))
						return translatedType;

					return type.FullName;

				case ExportTranslationColumnType.BusinessModelType:
					var businessModelType = value as BusinessModelType;
					return businessModelType.GetTranslation();
				case ExportTranslationColumnType.Enum:
					if (LocalizationEnumMap.TryGetValue(value.ToString(), out string translatedValue))
						return translatedValue;

					return value.ToString();

				case ExportTranslationColumnType.Object:
					return value.ToString();
			}
		}

		return value;
	}

	public void UpdateSortOrderFromColumnSortOrder(ColumnSortOrder sortOrder)
	{
		switch (sortOrder)
		{
			case ColumnSortOrder.None:
				SortOrder = SortDirection.None;
				break;
			case ColumnSortOrder.Ascending:
				SortOrder = SortDirection.Ascending;
				break;
			case ColumnSortOrder.Descending:
				SortOrder = SortDirection.Descending;
				break;
			default:
				break;
		}
	}

	public string GetProprtyPathCriteria()
	{
		if (!CanLoadData)
			return $"'{UnloadedDataDisplayText}'";

		return ParsePropertyPathInternal(FieldName);
	}

	#region Internal methods

	private void UpdateExportTranslationColumnType()
	{
		ExportTranslationColumnType? type = null;

		// A display format turns off all translation: this branch is skipped and the kind falls
		// back to NoTranslation. Type and BusinessModelType are tested before the TypeCode switch
		// because a Type has TypeCode.Object and would otherwise land in the Object case. Strings,
		// dates and numbers end as NoTranslation.
		if (string.IsNullOrWhiteSpace(DisplayFormat))
		{
			var columnType = Nullable.GetUnderlyingType(ColumnType);
			if (columnType == null)
				columnType = ColumnType;

			if (columnType == typeof(Type))
				type = ExportTranslationColumnType.Type;
			else if (columnType == typeof(BusinessModelType))
				type = ExportTranslationColumnType.BusinessModelType;
			else if (columnType.IsEnum)
				type = ExportTranslationColumnType.Enum;
			else if (!TypeUtils.IsNumericType(columnType))
			{
				var typeCode = Type.GetTypeCode(columnType);
				switch (typeCode)
				{
					case TypeCode.Boolean:
						type = ExportTranslationColumnType.Boolean;
						break;
					case TypeCode.Object:
						type = ExportTranslationColumnType.Object;
						break;
				}
			}
		}

		if (type != null)
			ExportTranslationColumnType = type.Value;
		else
			ExportTranslationColumnType = ExportTranslationColumnType.NoTranslation;
	}

	protected abstract string ParsePropertyPathInternal(string propertyPath);

	#endregion
}
