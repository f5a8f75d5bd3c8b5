/*
 * Extracts a JSON boolean as a Boolean, giving null in memory and NULL in SQL whenever the
 * property holds anything other than true or false.
 */
using System;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace VELTETOR.Enterprise.Xpo.FunctionOperators
{
    public class ExtractBooleanFromJsonOperator : BaseExtractFromJsonOperator
    {
        protected override string OperatorNameInternal { get; } = "ExtractBooleanFromJson";
        protected override Type ResultTypeInternal { get; } = typeof(Boolean);

        protected override string GetMssqlFormatCore(string jsonData, string key)
        {
            // JSON_VALUE returns booleans as the text 'true' or 'false', which the CASE maps to 1
            // and 0; other text and missing keys fall through to NULL.
            return $"CASE JSON_VALUE({jsonData}, '$.{key}') " +
                   $"WHEN 'true' THEN 1 " +
                   $"WHEN 'false' THEN 0 " +
                   $"ELSE NULL END";
        }

        protected override string GetPostgresFormatCore(string jsonData, string key)
        {
            // returns NULL if value of key is not a boolean type
            return $"CASE " +
                   $"WHEN (jsonb_typeof({jsonData}->{key}) = 'boolean') " +
                   $"THEN ({jsonData}->>{key})::boolean " +
                   $"ELSE NULL END";
        }

        protected override string GetSqliteFormatCore(string jsonData, string key)
        {
            // json_type can only accept one value, thus prefixing value with '$.'
            // prefix is not required when using json_extract.
            return $"CASE json_type({jsonData}, '$.{key}') " +
                   $"WHEN 'true' THEN 1 " +
                   $"WHEN 'false' THEN 0 " +
                   $"ELSE NULL END";
        }

        /// <summary>
        /// Public so other code can apply the same rule to a JsonValue: only the True and False
        /// kinds convert, and a string such as "true" gives null.
        /// </summary>
        public static bool? GetBooleanFromJsonValue(JsonValue jsonValue)
        {
            switch (jsonValue.GetValueKind())
            {
                case JsonValueKind.True:
                case JsonValueKind.False:
                    return jsonValue.GetValue<bool>();

                default:
                    return null;
            }
        }

        protected override object GetValueFromJson(JsonNode jsonNode)
        {
            // A JSON null property yields a null node, and objects or arrays are not JsonValue, so
            // both give null.
            if (jsonNode is JsonValue jsonValue)
                return GetBooleanFromJsonValue(jsonValue);

            return null;
        }

        protected override object GetValueFromJson(JsonElement jsonElement)
        {
            switch (jsonElement.ValueKind)
            {
                case JsonValueKind.True:
                case JsonValueKind.False:
                    return jsonElement.GetBoolean();

                default:
                    return null;
            }
        }
    }
}
