/*
 * Shared core of the JSON extraction criteria functions: Evaluate reads one top-level property in
 * memory, and Format writes SQL that reads it in the database. Subclasses choose the result type
 * and name, turn the found JsonNode or JsonElement into a value, and supply the SQL for each
 * provider. Format trims the key per provider first, so subclasses get a bare key for MSSQL and
 * SQLite but the quoted literal for PostgreSQL.
 */
using DevExpress.Data.Filtering;
using DevExpress.Xpo.DB;
using VELTETOR.Enterprise.BusinessModelling;
using VELTETOR.Utils;
using System;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace VELTETOR.Enterprise.Xpo.FunctionOperators
{
    public abstract class BaseExtractFromJsonOperator : ICustomFunctionOperatorFormattable
    {
        protected abstract Type ResultTypeInternal { get; }
        protected abstract string OperatorNameInternal { get; }

        protected abstract string GetPostgresFormatCore(string jsonData, string key);
        protected abstract string GetMssqlFormatCore(string jsonData, string key);
        protected abstract object GetValueFromJson(JsonNode jsonNode);
        protected abstract object GetValueFromJson(JsonElement jsonElement);

        /// <summary>
        /// Operand 0 is the JSON and operand 1 the property name. The name is matched only against
        /// top-level properties, and a missing property gives null.
        /// </summary>
        public object Evaluate(params object[] operands)
        {
            var path = (string)operands[1];
            var jsonDoc = operands[0];

            if (jsonDoc is XpoJsonObject xpoJsonObject)
            {
                var jsonObject = xpoJsonObject.GetJsonObject();
                if (jsonObject.TryGetPropertyValue(path, out var jsonNodeResult))
                    return this.GetValueFromJson(jsonNodeResult);
            }
            else if (jsonDoc is string jsonString)
            {
                // Parsing throws on malformed JSON, and TryGetProperty throws when the root is not
                // an object.
                using var jsonDocument = JsonDocument.Parse(jsonString);

                var element = jsonDocument.RootElement;
                if (element.TryGetProperty(path, out var jsonElementResult))
                    return this.GetValueFromJson(jsonElementResult);
            }
            else
            {
                // A null first operand also lands here, since it matches neither type pattern.
                throw new NotSupportedException($"Only following types are supported for first " +
                    $"operand of {GetType().Name}.{nameof(Evaluate)} method. " +
                    $"This type has been provided: {operands[0]?.GetType().FullName}.");
            }

            return null;
        }

        public string Format(Type providerType, params string[] operands)
        {
            var jsonData = operands[0];
            var key = operands[1];

            if (typeof(MSSqlConnectionProvider).IsAssignableFrom(providerType))
            {
                // The key arrives as SQL string literal text; its N' prefix and closing quote are
                // trimmed so it can sit inside the '$.key' path.
                key = NormalizeKeyForMssql(key);
                return this.GetMssqlFormatCore(jsonData, key);
            }
            else if (typeof(PostgreSqlConnectionProvider).IsAssignableFrom(providerType))
            {
                // PostgreSQL keeps the quoted literal, because the subclasses place it right after
                // -> or ->>, where it has to stay a quoted key.
                return this.GetPostgresFormatCore(jsonData, key);
            }
            else if (typeof(SQLiteConnectionProvider).IsAssignableFrom(providerType))
            {
                key = NormalizeKeyForSqlite(key);
                return this.GetSqliteFormatCore(jsonData, key);
            }
            else
            {
                throw new InvalidOperationException("Provider type '" + providerType.Name + "' is not supported yet!");
            }
        }

        private static string NormalizeKeyForSqlite(string key)
        {
            // Trim removes every leading and trailing single quote, so 'age' becomes age; null
            // stays null.
            return key?.Trim('\'');
        }

        private static string NormalizeKeyForMssql(string key)
        {
            return key.TrimStart("N'")
                                   .TrimEnd("'");
        }

        public Type ResultType(params Type[] operands)
        {
            return this.ResultTypeInternal;
        }

        /// <summary>
        /// Default SQLite form; jsonData Data and key age give json_extract(Data, '$.age').
        /// </summary>
        protected virtual string GetSqliteFormatCore(string jsonData, string key)
        {
            return $"json_extract({jsonData}, '$.{key}')";
        }

        public string Name => OperatorNameInternal;
    }
}
