/*
 * Extracts a JSON string property as a DateTime and describes the function to the criteria editor
 * as taking two string operands. In memory a string is tried first as a DateTime and then through
 * an invariant-culture parse. Each provider's SQL first checks that the value can become a
 * timestamp and yields NULL otherwise, so bad text gives NULL instead of a database error.
 */
using DevExpress.Data.Filtering;
using System;
using System.Globalization;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace VELTETOR.Enterprise.Xpo.FunctionOperators
{
    public class ExtractDateTimeFromJsonOperator : BaseExtractFromJsonOperator, ICustomFunctionOperatorBrowsable, ICustomFunctionDisplayAttributes
    {
        public const string FunctionName = "ExtractDateTimeFromJson";

        protected override string OperatorNameInternal { get; } = FunctionName;
        protected override Type ResultTypeInternal { get; } = typeof(DateTime);

        protected override string GetMssqlFormatCore(string jsonData, string key)
        {
            // The length test keeps empty strings away from the cast, since SQL Server casts an
            // empty string to its base date instead of failing; TRY_CAST turns other unparsable
            // text into NULL.
            return $"CASE " +
                   $"WHEN LEN(JSON_VALUE({jsonData}, '$.{key}')) > 0 " +
                   $"THEN TRY_CAST(JSON_VALUE({jsonData}, '$.{key}') AS DATETIME) " +
                   $"ELSE NULL END";
        }

        protected override string GetPostgresFormatCore(string jsonData, string key)
        {
            // returns NULL if it is not timestamp type
            var valueReader = $"{jsonData}->>{key}";
            // pg_input_is_valid tests the text first, so the ::timestamp cast only runs on text
            // that will parse; ->> needs the key as the quoted literal.
            return $"CASE WHEN pg_input_is_valid({valueReader}, 'timestamp') " +
                   $"THEN ({valueReader})::timestamp " +
                   $"ELSE NULL END";
        }

        /// <summary>
        /// json_type checks the stored type first, so numbers and booleans give NULL without
        /// reaching datetime(), which itself yields NULL for text it cannot read.
        /// </summary>
        protected override string GetSqliteFormatCore(string jsonData, string key)
        {
            // returns NULL if it is not a TEXT
            return $"CASE " +
                   $"WHEN json_type({jsonData}, '$.{key}') = 'text' " +
                   $"THEN datetime(json_extract({jsonData}, '$.{key}')) " +
                   $"ELSE NULL END";
        }

        /// <summary>
        /// Only string values are considered. TryGetValue&lt;DateTime&gt; handles values that
        /// already convert, such as ISO 8601 text; the fallback parse uses invariant culture, and
        /// RoundtripKind keeps the kind the text states, so a trailing Z gives a Utc value.
        /// </summary>
        public static DateTime? GetDateTimeFromJsonValue(JsonValue jsonValue)
        {
            if (jsonValue.GetValueKind() == JsonValueKind.String)
            {
                if (jsonValue.TryGetValue<DateTime>(out var valueDateTime))
                    return valueDateTime;

                if (DateTime.TryParse(jsonValue.GetValue<string>(), CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind, out valueDateTime))
                    return valueDateTime;
            }

            return null;
        }

        protected override object GetValueFromJson(JsonNode jsonNode)
        {
            if (jsonNode is JsonValue jsonValue)
                return GetDateTimeFromJsonValue(jsonValue);

            return null;
        }

        protected override object GetValueFromJson(JsonElement jsonElement)
        {
            var kind = jsonElement.ValueKind;
            switch (kind)
            {
                case JsonValueKind.String:
                    // Like the JsonNode path, tries ISO 8601 first, then a culture-invariant parse;
                    // unparsable strings give null.
                    if (jsonElement.TryGetDateTime(out var valueDateTime))
                        return valueDateTime;
                    if (DateTime.TryParse(jsonElement.GetString(), CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind, out valueDateTime))
                        return valueDateTime;
                    return null;

                default:
                    return null;
            }
        }

        /// <summary>
        /// These browsable members let the criteria editor list the function; both count checks fix
        /// it at exactly two operands.
        /// </summary>
        public bool IsValidOperandCount(int count)
        {
            return count == 2;
        }

        /// <summary>
        /// Both operands are declared as string here, matching the JSON data and string key that
        /// Evaluate expects.
        /// </summary>
        public bool IsValidOperandType(int operandIndex, int operandCount, Type type)
        {
            if (operandIndex == 0 && type == typeof(string))
                return true;
            else if (operandIndex == 1 && type == typeof(string))
                return true;

            return false;
        }

        public int MinOperandCount => 2;

        public int MaxOperandCount => 2;

        public string Description => "aaa";

        public FunctionCategory Category => FunctionCategory.All;

        public string DisplayName => "ExtractDateTimeFromJsonOperator";

        public object Image => "BO_Person";
    }
}
