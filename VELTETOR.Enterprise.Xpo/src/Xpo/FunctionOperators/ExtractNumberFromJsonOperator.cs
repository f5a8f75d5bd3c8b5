using System;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace VELTETOR.Enterprise.Xpo.FunctionOperators
{
    /// <summary>
    /// Reads a JSON number as a double; other JSON types give null.
    /// </summary>
    public class ExtractNumberFromJsonOperator : BaseExtractFromJsonOperator
    {
        protected override string OperatorNameInternal { get; } = "ExtractNumberFromJson";
        protected override Type ResultTypeInternal { get; } = typeof(double);

        /// <summary>
        /// TRY_CAST yields NULL for text that is not numeric; a numeric string is still converted.
        /// </summary>
        protected override string GetMssqlFormatCore(string jsonData, string key)
        {
            // returns NULL if value of key is not a number type
            return $"TRY_CAST(JSON_VALUE({jsonData}, '$.{key}') AS FLOAT)";
        }

        /// <summary>
        /// Checking jsonb_typeof first keeps the cast from failing on non-number values.
        /// </summary>
        protected override string GetPostgresFormatCore(string jsonData, string key)
        {
            // "::numeric" type casting is allowed only on json values with number type,
            // otherwise progress would throw: null value in column "my_name" of relation "Employee" violates not-null constraint

            // returns NULL if value of key is not a number type
            return $"CASE " +
                   $"WHEN (jsonb_typeof({jsonData}->{key}) = 'number') " +
                   $"THEN ({jsonData}->>{key})::double precision " +
                   $"ELSE NULL END";
        }

        /// <summary>
        /// SQLite splits numbers into integer and real types, so both are accepted.
        /// </summary>
        protected override string GetSqliteFormatCore(string jsonData, string key)
        {
            // returns NULL if value of key is not a number type
            return $"CASE " +
                   $"WHEN json_type({jsonData}, '$.{key}') IN ('integer', 'real') " +
                   $"THEN CAST(json_extract({jsonData}, '$.{key}') AS REAL) " +
                   $"ELSE NULL END";
        }

        /// <summary>
        /// double is tried first; int and decimal only cover numbers the double read rejected.
        /// </summary>
        public static double? GetDoubleValueFromJson(JsonValue jsonValue)
        {
            var kind = jsonValue.GetValueKind();
            switch (kind)
            {
                case JsonValueKind.Number:
                    if (jsonValue.TryGetValue<double>(out var valueD))
                        return valueD;

                    if (jsonValue.TryGetValue<int>(out var valueI))
                        return Convert.ToDouble(valueI);

                    if (jsonValue.TryGetValue<decimal>(out var valueDec))
                        return Convert.ToDouble(valueDec);

                    return null;

                default:
                    return null;
            }
        }

        protected override object GetValueFromJson(JsonNode jsonNode)
        {
            if (jsonNode is JsonValue jsonValue)
                return GetDoubleValueFromJson(jsonValue);

            return null;
        }

        /// <summary>
        /// TryGetDouble succeeds for any finite JSON number, so the later branches seldom apply.
        /// </summary>
        protected override object GetValueFromJson(JsonElement jsonElement)
        {
            var kind = jsonElement.ValueKind;
            switch (kind)
            {
                case JsonValueKind.Number:
                    if (jsonElement.TryGetDouble(out var valueD))
                        return valueD;

                    if (jsonElement.TryGetInt32(out var valueI))
                        return Convert.ToDouble(valueI);

                    if (jsonElement.TryGetDecimal(out var valueDec))
                        return Convert.ToDouble(valueDec);

                    return null;

                default:
                    return null;
            }
        }
    }
}
