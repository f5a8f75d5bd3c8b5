/*
 * Extracts a JSON property as text. The XpoJsonObject path and all three SQL forms also turn
 * numbers and booleans into strings, while JSON passed in as a plain string yields only string
 * values. The function is listed for the criteria editor with two string operands.
 */
using DevExpress.Data.Filtering;
using VELTETOR.Utils;
using System;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace VELTETOR.Enterprise.Xpo.FunctionOperators
{
    public class ExtractStringFromJsonOperator : BaseExtractFromJsonOperator, ICustomFunctionOperatorBrowsable, ICustomFunctionDisplayAttributes
    {
        public const string FunctionName = "ExtractStringFromJson";

        protected override string OperatorNameInternal { get; } = FunctionName;
        protected override Type ResultTypeInternal { get; } = typeof(string);

        protected override string GetMssqlFormatCore(string jsonData, string key)
        {
            // JSON_VALUE returns scalars as text and gives NULL for objects and arrays.
            return $"JSON_VALUE({jsonData}, '$.{key}')";
        }

        protected override string GetPostgresFormatCore(string jsonData, string key)
        {
            // converts any type to a string
            return $"({jsonData}->>{key})";
        }

        protected override string GetSqliteFormatCore(string jsonData, string key)
        {
            // json_extract returns numbers as numbers and objects or arrays as JSON text; the cast
            // turns each of these into TEXT.
            return $"CAST(json_extract({jsonData}, '$.{key}') AS TEXT)";
        }

        /// <summary>
        /// Booleans give "True" and "False", the same text bool.ToString produces; JSON null,
        /// objects and arrays give null.
        /// </summary>
        public static string GetStringFromJsonValue(JsonValue jsonValue)
        {
            switch (jsonValue.GetValueKind())
            {
                case JsonValueKind.String:
                    return jsonValue.GetValue<string>();

                case JsonValueKind.Number:
                    // Numbers are read as double and written with the current culture, so 3.5
                    // gives "3,5" under a comma culture; when the double read fails, the raw JSON
                    // text goes through CorrectNumberDecimalSeparator.
                    return jsonValue.TryGetValue<double>(out var value) ? value.ToString() : jsonValue.ToString().CorrectNumberDecimalSeparator();

                case JsonValueKind.True:
                    return "True";

                case JsonValueKind.False:
                    return "False";

                default:
                    return null;
            }
        }

        protected override object GetValueFromJson(JsonNode jsonNode)
        {
            if (jsonNode is JsonValue jsonValue)
                return GetStringFromJsonValue(jsonValue);

            return null;
        }

        /// <summary>
        /// Only JSON strings come back here; numbers and booleans give null, unlike
        /// GetStringFromJsonValue.
        /// </summary>
        protected override object GetValueFromJson(JsonElement jsonElement)
        {
            switch (jsonElement.ValueKind)
            {
                case JsonValueKind.String:
                    return jsonElement.GetString();

                default:
                    return null;
            }
        }

        public bool IsValidOperandCount(int count)
        {
            return count == 2;
        }

        /// <summary>
        /// Operand 0 is the JSON data and operand 1 the key, and both must be typed as string.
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

        public string DisplayName => "ExtractStringFromJsonOperator";

        public object Image => "BO_Person";
    }
}
