// Stands in for DevExpress.Xpo.DB (MSSqlConnectionProvider, PostgreSqlConnectionProvider, SQLiteConnectionProvider and their factories), written from this project's callers.
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;
using DevExpress.Data.Filtering;

namespace DevExpress.Xpo.DB
{
    /// <summary>MS SQL Server dialect: [schema].[table] names, T-SQL functions and types.</summary>
    public class MSSqlConnectionProvider : ConnectionProviderSql
    {
        public const string XpoProviderTypeString = "MSSqlServer";

        public MSSqlConnectionProvider(IDbConnection connection, AutoCreateOption autoCreateOption) : base(connection, autoCreateOption)
        {
            ObjectsOwner = "dbo";
        }

        public override string FormatTable(string schema, string tableName) => MsSqlFormatterHelper.FormatTable(schema, tableName);

        public override string FormatTable(string schema, string tableName, string tableAlias) => MsSqlFormatterHelper.FormatTable(schema, tableName, tableAlias);

        public override string FormatColumn(string columnName) => MsSqlFormatterHelper.FormatColumn(columnName);

        public override string FormatColumn(string columnName, string tableAlias) => MsSqlFormatterHelper.FormatColumn(columnName, tableAlias);

        public override string FormatSelect(string selectedPropertiesSql, string fromSql, string whereSql, string orderBySql, string groupBySql, string havingSql, int skipSelectedRecords, int topSelectedRecords)
        {
            var top = skipSelectedRecords == 0 && topSelectedRecords > 0 ? "top " + topSelectedRecords.ToString(CultureInfo.InvariantCulture) + " " : string.Empty;
            var sql = "select " + top + selectedPropertiesSql + " from " + fromSql;
            if (!string.IsNullOrEmpty(whereSql)) sql += " where " + whereSql;
            if (!string.IsNullOrEmpty(groupBySql)) sql += " group by " + groupBySql;
            if (!string.IsNullOrEmpty(havingSql)) sql += " having " + havingSql;
            if (!string.IsNullOrEmpty(orderBySql)) sql += " order by " + orderBySql;
            if (skipSelectedRecords > 0)
            {
                if (string.IsNullOrEmpty(orderBySql)) sql += " order by (select null)";
                sql += " offset " + skipSelectedRecords.ToString(CultureInfo.InvariantCulture) + " rows";
                if (topSelectedRecords > 0) sql += " fetch next " + topSelectedRecords.ToString(CultureInfo.InvariantCulture) + " rows only";
            }

            return sql;
        }

        protected override string FormatFunctionCore(FunctionOperatorType operatorType, string[] operands) => MsSqlFormatterHelper.FormatFunction(operatorType, operands);

        protected override string GetSqlCreateColumnType(DBTable table, DBColumn column)
        {
            if (!string.IsNullOrEmpty(column.DBTypeName))
            {
                return column.DBTypeName;
            }

            switch (column.ColumnType)
            {
                case DBColumnType.Boolean: return "bit";
                case DBColumnType.Byte: return "tinyint";
                case DBColumnType.SByte: return "numeric(3,0)";
                case DBColumnType.Char: return "nchar(1)";
                case DBColumnType.Decimal: return "money";
                case DBColumnType.Double: return "double precision";
                case DBColumnType.Single: return "float";
                case DBColumnType.Int32: return "int";
                case DBColumnType.UInt32: return "numeric(10,0)";
                case DBColumnType.Int16: return "smallint";
                case DBColumnType.UInt16: return "numeric(5,0)";
                case DBColumnType.Int64: return "bigint";
                case DBColumnType.UInt64: return "numeric(20,0)";
                case DBColumnType.String: return column.Size > 0 && column.Size <= 4000 ? "nvarchar(" + column.Size.ToString(CultureInfo.InvariantCulture) + ")" : "nvarchar(max)";
                case DBColumnType.DateTime: return "datetime";
                case DBColumnType.Guid: return "uniqueidentifier";
                case DBColumnType.TimeSpan: return "float";
                case DBColumnType.DateTimeOffset: return "datetimeoffset";
                case DBColumnType.DateOnly: return "date";
                case DBColumnType.TimeOnly: return "time";
                case DBColumnType.ByteArray: return "varbinary(max)";
                default: return "sql_variant";
            }
        }

        public override string GetSqlCreateColumnFullAttributes(DBTable table, DBColumn column, bool forTableCreate)
        {
            var result = base.GetSqlCreateColumnFullAttributes(table, column, forTableCreate);
            return column.IsIdentity && column.ColumnType != DBColumnType.Guid ? result.Replace(" NOT NULL", " IDENTITY NOT NULL") : result;
        }

        protected override string FormatInsertIdentity(string insertSql, string identityColumn) => insertSql + ";select scope_identity()";

        public static string GetConnectionString(string server, string userId, string password, string database)
        {
            return $"{XpoProviderTypeParameterName}={XpoProviderTypeString};data source={server};user id={userId};password={password};initial catalog={database};Persist Security Info=true";
        }

        public static string GetConnectionString(string server, string database)
        {
            return $"{XpoProviderTypeParameterName}={XpoProviderTypeString};data source={server};integrated security=SSPI;initial catalog={database}";
        }
    }

    /// <summary>PostgreSQL dialect: "schema"."table" names, PostgreSQL functions and types.</summary>
    public class PostgreSqlConnectionProvider : ConnectionProviderSql
    {
        public const string XpoProviderTypeString = "Postgres";

        public PostgreSqlConnectionProvider(IDbConnection connection, AutoCreateOption autoCreateOption) : base(connection, autoCreateOption)
        {
            ObjectsOwner = "public";
        }

        public override int MaxIdentifierLength => 63;

        public override string FormatTable(string schema, string tableName) => PostgreSqlFormatterHelper.FormatTable(schema, tableName);

        public override string FormatTable(string schema, string tableName, string tableAlias) => PostgreSqlFormatterHelper.FormatTable(schema, tableName, tableAlias);

        public override string FormatColumn(string columnName) => PostgreSqlFormatterHelper.FormatColumn(columnName);

        public override string FormatColumn(string columnName, string tableAlias) => PostgreSqlFormatterHelper.FormatColumn(columnName, tableAlias);

        public override string FormatBinary(BinaryOperatorType operatorType, string leftOperand, string rightOperand) => PostgreSqlFormatterHelper.FormatBinary(operatorType, leftOperand, rightOperand);

        public override string FormatFunction(FunctionOperatorType operatorType, params string[] operands) => base.FormatFunction(operatorType, operands);

        public override string FormatFunction(ProcessParameter processParameter, FunctionOperatorType operatorType, params object[] operands)
        {
            return PostgreSqlFormatterHelper.FormatFunction(processParameter, operatorType, operands) ?? base.FormatFunction(processParameter, operatorType, operands);
        }

        protected override string FormatFunctionCore(FunctionOperatorType operatorType, string[] operands) => PostgreSqlFormatterHelper.FormatFunction(operatorType, operands);

        /// <summary>
        /// Moments with an offset go as UTC, the only offset PostgreSQL's client takes for timestamptz; unsigned and
        /// signed bytes (also as enum values) go as the next wider signed number, which PostgreSQL's client writes.
        /// </summary>
        protected override object ConvertToDbParameter(object clientValue, TypeCode clientValueTypeCode)
        {
            object value = clientValue is DateTimeOffset moment ? moment.ToUniversalTime() : base.ConvertToDbParameter(clientValue, clientValueTypeCode);
            return value switch
            {
                byte b => (short)b,
                sbyte b => (short)b,
                ushort u => (int)u,
                uint u => (long)u,
                ulong u => (decimal)u,
                _ => value,
            };
        }

        public override string GetParameterName(OperandValue parameter, int index, ref bool createParameter)
        {
            createParameter = true;
            return "@p" + index.ToString(CultureInfo.InvariantCulture);
        }

        protected override string GetSqlCreateColumnType(DBTable table, DBColumn column)
        {
            if (!string.IsNullOrEmpty(column.DBTypeName))
            {
                // a key of a given type (e.g. smallint) still numbers itself
                return column.IsIdentity ? column.DBTypeName + " generated by default as identity" : column.DBTypeName;
            }

            switch (column.ColumnType)
            {
                case DBColumnType.Boolean: return "bool";
                case DBColumnType.Byte: return "smallint";
                case DBColumnType.SByte: return "smallint";
                case DBColumnType.Char: return "char(1)";
                case DBColumnType.Decimal: return "numeric(28,8)";
                case DBColumnType.Double: return "double precision";
                case DBColumnType.Single: return "real";
                case DBColumnType.Int32: return column.IsIdentity ? "serial" : "int4";
                case DBColumnType.UInt32: return "numeric(10,0)";
                case DBColumnType.Int16: return "int2";
                case DBColumnType.UInt16: return "numeric(5,0)";
                case DBColumnType.Int64: return column.IsIdentity ? "bigserial" : "int8";
                case DBColumnType.UInt64: return "numeric(20,0)";
                case DBColumnType.String: return column.Size > 0 && column.Size <= 10485760 ? "varchar(" + column.Size.ToString(CultureInfo.InvariantCulture) + ")" : "text";
                case DBColumnType.DateTime: return "timestamp";
                case DBColumnType.Guid: return "uuid";
                case DBColumnType.TimeSpan: return "double precision";
                case DBColumnType.DateTimeOffset: return "timestamptz";
                case DBColumnType.DateOnly: return "date";
                case DBColumnType.TimeOnly: return "time";
                case DBColumnType.ByteArray: return "bytea";
                default: return "text";
            }
        }

        public static string GetConnectionString(string server, string userId, string password, string database)
        {
            return $"{XpoProviderTypeParameterName}={XpoProviderTypeString};Server={server};User ID={userId};Password={password};Database={database};Encoding=UNICODE";
        }

        public static string GetConnectionString(string server, int port, string userId, string password, string database)
        {
            return $"{XpoProviderTypeParameterName}={XpoProviderTypeString};Server={server};Port={port.ToString(CultureInfo.InvariantCulture)};User ID={userId};Password={password};Database={database};Encoding=UNICODE";
        }
    }

    /// <summary>SQLite dialect: "table" names and SQLite types.</summary>
    public class SQLiteConnectionProvider : ConnectionProviderSql
    {
        public const string XpoProviderTypeString = "SQLite";

        public SQLiteConnectionProvider(IDbConnection connection, AutoCreateOption autoCreateOption) : base(connection, autoCreateOption)
        {
        }

        public override string FormatTable(string schema, string tableName) => "\"" + tableName + "\"";

        public override string FormatTable(string schema, string tableName, string tableAlias) => FormatTable(schema, tableName) + " " + tableAlias;

        public override string FormatColumn(string columnName) => "\"" + columnName + "\"";

        public override string FormatColumn(string columnName, string tableAlias) => string.IsNullOrEmpty(tableAlias) ? FormatColumn(columnName) : tableAlias + ".\"" + columnName + "\"";

        protected override string GetSqlCreateColumnType(DBTable table, DBColumn column)
        {
            switch (column.ColumnType)
            {
                case DBColumnType.String: return "text";
                case DBColumnType.ByteArray: return "blob";
                case DBColumnType.Double:
                case DBColumnType.Single:
                case DBColumnType.Decimal: return "real";
                case DBColumnType.DateTime: return "datetime";
                case DBColumnType.Guid: return "char(36)";
                default: return "integer";
            }
        }
    }

    /// <summary>Describes the MS SQL Server provider; stores are made through the provider registered under <see cref="ProviderKey"/>.</summary>
    public class MSSqlProviderFactory : SqlProviderFactory
    {
        public override string ProviderKey => MSSqlConnectionProvider.XpoProviderTypeString;

        public override bool HasIntegratedSecurity => true;

        public override IDataStore CreateProviderFromConnection(IDbConnection connection, AutoCreateOption autoCreateOption) => new MSSqlConnectionProvider(connection, autoCreateOption);

        public override string GetConnectionString(Dictionary<string, string> parameters)
        {
            parameters.TryGetValue(ServerParamID, out var server);
            parameters.TryGetValue(DatabaseParamID, out var database);
            parameters.TryGetValue(UseIntegratedSecurityParamID, out var integrated);
            if (bool.TryParse(integrated, out var useIntegrated) && useIntegrated)
            {
                return $"data source={server};integrated security=SSPI;initial catalog={database}";
            }

            parameters.TryGetValue(UserIDParamID, out var user);
            parameters.TryGetValue(PasswordParamID, out var password);
            return $"data source={server};user id={user};password={password};initial catalog={database};Persist Security Info=true";
        }
    }

    /// <summary>Describes the PostgreSQL provider; stores are made through the provider registered under <see cref="ProviderKey"/>.</summary>
    public class PostgreSqlProviderFactory : SqlProviderFactory
    {
        public override string ProviderKey => PostgreSqlConnectionProvider.XpoProviderTypeString;

        public override IDataStore CreateProviderFromConnection(IDbConnection connection, AutoCreateOption autoCreateOption) => new PostgreSqlConnectionProvider(connection, autoCreateOption);

        public override string GetConnectionString(Dictionary<string, string> parameters)
        {
            parameters.TryGetValue(ServerParamID, out var server);
            parameters.TryGetValue(DatabaseParamID, out var database);
            parameters.TryGetValue(UserIDParamID, out var user);
            parameters.TryGetValue(PasswordParamID, out var password);
            var port = parameters.TryGetValue(PortParamID, out var p) && !string.IsNullOrEmpty(p) ? ";Port=" + p : string.Empty;
            return $"Server={server}{port};User ID={user};Password={password};Database={database};Encoding=UNICODE";
        }
    }

    /// <summary>Common part of the server-based provider factories.</summary>
    public abstract class SqlProviderFactory : ProviderFactory
    {
        public override IDataStore CreateProviderFromString(string connectionString, AutoCreateOption autoCreateOption, out IDisposable[] objectsToDisposeOnDisconnect)
        {
            return DataStoreBase.QueryDataStore($"{DataStoreBase.XpoProviderTypeParameterName}={ProviderKey};{connectionString}", autoCreateOption, out objectsToDisposeOnDisconnect);
        }

        public override IDataStore CreateProvider(Dictionary<string, string> parameters, AutoCreateOption autoCreateOption, out IDisposable[] objectsToDisposeOnDisconnect)
        {
            return CreateProviderFromString(GetConnectionString(parameters), autoCreateOption, out objectsToDisposeOnDisconnect);
        }

        /// <summary>Listing databases needs a server query; this build lists none.</summary>
        public override string[] GetDatabases(string server, string userId, string password) => Array.Empty<string>();

        public override string FileFilter => null;

        public override bool HasIntegratedSecurity => false;

        public override bool HasMultipleDatabases => true;

        public override bool HasPassword => true;

        public override bool HasUserName => true;

        public override bool IsFilebased => false;

        public override bool IsServerbased => true;

        public override bool MeanSchemaGeneration => true;
    }
}
