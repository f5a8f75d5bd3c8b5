// Stands in for DevExpress.Xpo.DB.ConnectionProviderSql (the base of the SQL connection providers of DevExpress XPO), written from this project's callers.
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Text;
using DevExpress.Data.Filtering;
using DevExpress.Xpo.DB.Exceptions;
using DevExpress.Xpo.DB.Helpers;
using DevExpress.Xpo.Logger;

namespace DevExpress.Xpo.DB
{
    /// <summary>Formats a value operand as SQL (a parameter placeholder or a literal).</summary>
    public delegate string ProcessParameter(object parameter);

    /// <summary>What a SQL generator asks of a provider: quoting of names and the SQL of operators and functions.</summary>
    public interface ISqlGeneratorFormatter
    {
        string FormatTable(string schema, string tableName);
        string FormatTable(string schema, string tableName, string tableAlias);
        string FormatColumn(string columnName);
        string FormatColumn(string columnName, string tableAlias);
        string FormatSelect(string selectedPropertiesSql, string fromSql, string whereSql, string orderBySql, string groupBySql, string havingSql, int skipSelectedRecords, int topSelectedRecords);
        string FormatBinary(BinaryOperatorType operatorType, string leftOperand, string rightOperand);
        string FormatFunction(FunctionOperatorType operatorType, params string[] operands);
        string FormatFunction(ProcessParameter processParameter, FunctionOperatorType operatorType, params object[] operands);
        string FormatOrder(string sortProperty, SortingDirection direction);
        string GetParameterName(OperandValue parameter, int index, ref bool createParameter);
        string ComposeSafeTableName(string tableName);
        string ComposeSafeSchemaName(string tableName);
        string ComposeSafeColumnName(string columnName);
    }

    /// <summary>
    /// Base of the SQL providers: holds the ADO.NET connection, formats SQL for its dialect and runs SQL text
    /// (schema changes, direct queries, generated selects). Objects are not written through SQL here; sessions
    /// work over the in-memory store.
    /// </summary>
    public abstract class ConnectionProviderSql : DataStoreBase, ISqlGeneratorFormatter, ICommandChannel, IDisposable
    {
        /// <summary>What the value read from a column is turned into.</summary>
        public class ReformatReadValueArgs
        {
            public ReformatReadValueArgs(Type targetType)
            {
                TargetType = targetType;
            }

            public Type TargetType { get; }
        }

        protected ConnectionProviderSql(IDbConnection connection, AutoCreateOption autoCreateOption) : base(autoCreateOption)
        {
            Connection = connection ?? throw new ArgumentNullException(nameof(connection));
        }

        public IDbConnection Connection { get; }

        public int CommandTimeout { get; set; } = 300;

        public virtual int MaxIdentifierLength => 128;

        /// <summary>The default schema of the database (dbo, public ...).</summary>
        public virtual string ObjectsOwner { get; set; } = string.Empty;

        #region naming and formatting

        protected virtual string CreateIndexTemplate => "create {0} index {1} on {2}({3})";

        public virtual string ComposeSafeTableName(string tableName) => Truncate(tableName);

        public virtual string ComposeSafeSchemaName(string tableName) => ObjectsOwner;

        public virtual string ComposeSafeColumnName(string columnName) => Truncate(columnName);

        public virtual string ComposeSafeConstraintName(string constraintName) => Truncate(constraintName);

        private string Truncate(string name) => name != null && name.Length > MaxIdentifierLength ? name.Substring(0, MaxIdentifierLength) : name;

        public abstract string FormatTable(string schema, string tableName);

        public abstract string FormatTable(string schema, string tableName, string tableAlias);

        public abstract string FormatColumn(string columnName);

        public abstract string FormatColumn(string columnName, string tableAlias);

        public virtual string FormatConstraint(string constraintName) => FormatColumn(constraintName);

        protected string FormatColumnSafe(string columnName) => FormatColumn(ComposeSafeColumnName(columnName));

        protected string FormatConstraintSafe(string constraintName) => FormatConstraint(ComposeSafeConstraintName(constraintName));

        protected string FormatTableSafe(DBTable table) => FormatTable(ComposeSafeSchemaName(table.Name), ComposeSafeTableName(table.Name));

        public virtual string FormatSelect(string selectedPropertiesSql, string fromSql, string whereSql, string orderBySql, string groupBySql, string havingSql, int skipSelectedRecords, int topSelectedRecords)
        {
            var sql = new StringBuilder("select ").Append(selectedPropertiesSql).Append(" from ").Append(fromSql);
            if (!string.IsNullOrEmpty(whereSql)) sql.Append(" where ").Append(whereSql);
            if (!string.IsNullOrEmpty(groupBySql)) sql.Append(" group by ").Append(groupBySql);
            if (!string.IsNullOrEmpty(havingSql)) sql.Append(" having ").Append(havingSql);
            if (!string.IsNullOrEmpty(orderBySql)) sql.Append(" order by ").Append(orderBySql);
            if (topSelectedRecords > 0) sql.Append(" limit ").Append(topSelectedRecords.ToString(CultureInfo.InvariantCulture));
            if (skipSelectedRecords > 0) sql.Append(" offset ").Append(skipSelectedRecords.ToString(CultureInfo.InvariantCulture));
            return sql.ToString();
        }

        public virtual string FormatBinary(BinaryOperatorType operatorType, string leftOperand, string rightOperand)
        {
            return SqlFormatterHelper.FormatBinary(operatorType, leftOperand, rightOperand);
        }

        public virtual string FormatOrder(string sortProperty, SortingDirection direction)
        {
            return sortProperty + (direction == SortingDirection.Descending ? " desc" : " asc");
        }

        /// <summary>SQL of a function over already formatted operands; custom functions format themselves.</summary>
        public virtual string FormatFunction(FunctionOperatorType operatorType, params string[] operands)
        {
            if (operatorType == FunctionOperatorType.Custom || operatorType == FunctionOperatorType.CustomNonDeterministic)
            {
                var name = operands.Length > 0 ? operands[0] : null;
                if (CriteriaOperator.GetCustomFunction(name) is ICustomFunctionOperatorFormattable formattable)
                {
                    return formattable.Format(GetType(), operands.Skip(1).ToArray());
                }

                throw new NotSupportedException($"The custom function '{name}' has no SQL form for {GetType().Name}.");
            }

            return FormatFunctionCore(operatorType, operands) ?? throw new NotSupportedException($"The function {operatorType} has no SQL form for {GetType().Name}.");
        }

        /// <summary>Dialect SQL of a function; null when the dialect has none.</summary>
        protected virtual string FormatFunctionCore(FunctionOperatorType operatorType, string[] operands) => SqlFormatterHelper.FormatFunction(SqlDialect.Generic, operatorType, operands);

        /// <summary>SQL of a function over operands still to be formatted (through <paramref name="processParameter"/>).</summary>
        public virtual string FormatFunction(ProcessParameter processParameter, FunctionOperatorType operatorType, params object[] operands)
        {
            var formatted = new string[operands.Length];
            for (var i = 0; i < operands.Length; i++)
            {
                formatted[i] = i == 0 && (operatorType == FunctionOperatorType.Custom || operatorType == FunctionOperatorType.CustomNonDeterministic) && operands[i] is string name
                    ? name
                    : processParameter(operands[i]);
            }

            return FormatFunction(operatorType, formatted);
        }

        public virtual string GetParameterName(OperandValue parameter, int index, ref bool createParameter)
        {
            createParameter = true;
            return "@p" + index.ToString(CultureInfo.InvariantCulture);
        }

        protected string GetIndexName(DBIndex index, DBTable table)
        {
            if (!string.IsNullOrEmpty(index.Name))
            {
                return ComposeSafeConstraintName(index.Name);
            }

            var name = new StringBuilder("i");
            foreach (string column in index.Columns)
            {
                name.Append(column);
            }

            name.Append('_').Append(table.Name);
            return ComposeSafeConstraintName(name.ToString());
        }

        #endregion

        #region schema

        /// <summary>The SQL type of a column (with size), for table creation.</summary>
        protected abstract string GetSqlCreateColumnType(DBTable table, DBColumn column);

        /// <summary>Type, nullability and identity of a column as written in CREATE/ALTER TABLE.</summary>
        public virtual string GetSqlCreateColumnFullAttributes(DBTable table, DBColumn column, bool forTableCreate)
        {
            var result = GetSqlCreateColumnType(table, column);
            if (column.IsKey || !column.IsNullable)
            {
                result += " NOT NULL";
            }
            else
            {
                result += " NULL";
            }

            return result;
        }

        public virtual void CreateTable(DBTable table)
        {
            var columns = string.Join(", ", table.Columns.Select(c => FormatColumnSafe(c.Name) + " " + GetSqlCreateColumnFullAttributes(table, c, true)));
            ExecuteSqlSchemaUpdate("Table", table.Name, string.Empty, $"create table {FormatTableSafe(table)} ({columns})");
        }

        public virtual void CreateIndex(DBTable table, DBIndex index)
        {
            var columns = new System.Collections.Specialized.StringCollection();
            foreach (string column in index.Columns)
            {
                columns.Add(FormatColumnSafe(column));
            }

            var indexName = GetIndexName(index, table);
            ExecuteSqlSchemaUpdate("Index", indexName, table.Name,
                string.Format(CultureInfo.InvariantCulture, CreateIndexTemplate, index.IsUnique ? "unique" : string.Empty, FormatConstraintSafe(indexName), FormatTableSafe(table), StringListHelper.DelimitedText(columns, ",")));
        }

        /// <summary>Runs a schema change; every statement is logged.</summary>
        protected void ExecuteSqlSchemaUpdate(string objectTypeName, string objectName, string parentObjectName, string alterDatabaseSql)
        {
            LogManager.Log(LogMessageType.DbCommand, $"{objectTypeName} {objectName} ({parentObjectName}): {alterDatabaseSql}");
            ExecSql(new Query(alterDatabaseSql));
        }

        /// <summary>Creates the tables (and their indexes) that the database does not have yet.</summary>
        public override UpdateSchemaResult UpdateSchema(bool dontCreateIfFirstTableNotExist, params DBTable[] tables)
        {
            if (AutoCreateOption == AutoCreateOption.SchemaAlreadyExists || AutoCreateOption == AutoCreateOption.None)
            {
                return UpdateSchemaResult.SchemaExists;
            }

            throw new NotSupportedException($"{GetType().Name} does not create tables for persistent classes in this build; sessions run over the in-memory data store.");
        }

        #endregion

        #region reading and writing

        public override SelectedData SelectData(params SelectStatement[] selects)
        {
            return new SelectedData(selects.Select(ProcessSelectData).ToArray());
        }

        /// <summary>Generates the SQL of a select and runs it.</summary>
        protected virtual SelectStatementResult ProcessSelectData(SelectStatement selects)
        {
            var query = new SelectSqlGenerator(this).GenerateSql(selects);
            return SelectData(query, selects.Operands, false);
        }

        public override ModificationResult ModifyData(params ModificationStatement[] dmlStatements)
        {
            throw new NotSupportedException($"{GetType().Name} does not write persistent objects in this build; sessions run over the in-memory data store.");
        }

        /// <summary>Runs a select query and reads its rows; values go through <see cref="ReformatReadValue"/>.</summary>
        protected SelectStatementResult SelectData(Query query, CriteriaOperatorCollection targets, bool includeMetadata)
        {
            return Execute(query, command =>
            {
                var rows = new List<SelectStatementResultRow>();
                using (var reader = command.ExecuteReader())
                {
                    var skip = query.SkipSelectedRecords;
                    var read = 0;
                    while (reader.Read())
                    {
                        if (skip > 0)
                        {
                            skip--;
                            continue;
                        }

                        if (query.TopSelectedRecords > 0 && read >= query.TopSelectedRecords)
                        {
                            break;
                        }

                        var values = new object[reader.FieldCount];
                        for (var i = 0; i < values.Length; i++)
                        {
                            var value = reader.GetValue(i);
                            var target = targets != null && i < targets.Count && targets[i] is QueryOperand operand ? DBColumn.GetType(operand.ColumnType) : null;
                            var args = new ReformatReadValueArgs(target);
                            values[i] = ReformatReadValue(value is DBNull ? null : value, args);
                        }

                        rows.Add(new SelectStatementResultRow(values));
                        read++;
                    }
                }

                return new SelectStatementResult(rows.ToArray());
            });
        }

        /// <summary>Turns a value read from the database into the value the caller expects.</summary>
        protected virtual object ReformatReadValue(object value, ReformatReadValueArgs args)
        {
            if (value == null || value is DBNull)
            {
                return null;
            }

            if (args?.TargetType == null || args.TargetType.IsInstanceOfType(value))
            {
                return value;
            }

            return ValueConversion.ConvertTo(value, args.TargetType);
        }

        /// <summary>Turns a value into what the database takes as a parameter.</summary>
        protected virtual object ConvertToDbParameter(object clientValue, TypeCode clientValueTypeCode)
        {
            if (clientValue == null)
            {
                return DBNull.Value;
            }

            if (clientValue is Enum)
            {
                return Convert.ChangeType(clientValue, Enum.GetUnderlyingType(clientValue.GetType()), CultureInfo.InvariantCulture);
            }

            return clientValue;
        }

        /// <summary>Prepares a command before it runs (parameters types, timeouts).</summary>
        protected virtual void PreparePooledCommand(IDbCommand command)
        {
        }

        /// <summary>Whether the exception means the connection has to be opened anew.</summary>
        protected virtual bool IsConnectionBroken(Exception e)
        {
            return Connection.State == ConnectionState.Broken || Connection.State == ConnectionState.Closed;
        }

        protected IDbCommand CreateCommand(Query query)
        {
            var command = Connection.CreateCommand();
            command.CommandText = query.Sql;
            command.CommandTimeout = CommandTimeout;
            for (var i = 0; i < query.Parameters.Count; i++)
            {
                var parameter = command.CreateParameter();
                var name = query.ParametersNames != null && i < query.ParametersNames.Count ? Convert.ToString(query.ParametersNames[i], CultureInfo.InvariantCulture) : "p" + i.ToString(CultureInfo.InvariantCulture);
                parameter.ParameterName = name;
                var value = query.Parameters[i]?.Value;
                parameter.Value = ConvertToDbParameter(value, value == null ? TypeCode.Empty : Type.GetTypeCode(value.GetType()));
                command.Parameters.Add(parameter);
            }

            PreparePooledCommand(command);
            return command;
        }

        private T Execute<T>(Query query, Func<IDbCommand, T> action)
        {
            LogManager.Log(LogMessageType.DbCommand, query.Sql);
            for (var attempt = 0; ; attempt++)
            {
                try
                {
                    if (Connection.State != ConnectionState.Open)
                    {
                        Connection.Open();
                    }

                    using (var command = CreateCommand(query))
                    {
                        return action(command);
                    }
                }
                catch (Exception e) when (attempt == 0 && IsConnectionBroken(e))
                {
                    try
                    {
                        Connection.Close();
                    }
                    catch
                    {
                        // reconnecting below
                    }
                }
                catch (Exception e) when (!(e is SqlExecutionErrorException))
                {
                    throw new SqlExecutionErrorException(query.Sql, string.Join(", ", query.Parameters.Select(p => Convert.ToString(p?.Value, CultureInfo.InvariantCulture))), e);
                }
            }
        }

        protected int ExecSql(Query query) => Execute(query, command => command.ExecuteNonQuery());

        protected object ExecScalar(Query query) => Execute(query, command =>
        {
            var value = command.ExecuteScalar();
            return value is DBNull ? null : value;
        });

        /// <summary>Runs direct SQL: ExecuteQuerySQL, ExecuteScalarSQL and ExecuteNonQuerySQL with a <see cref="Query"/>.</summary>
        public virtual object Do(string command, object args)
        {
            var query = args as Query ?? throw new ArgumentException("Direct SQL commands take a Query.", nameof(args));
            switch (command)
            {
                case CommandChannelHelper.Command_ExecuteQuerySQL:
                    return new SelectedData(SelectData(query, null, false));
                case CommandChannelHelper.Command_ExecuteScalarSQL:
                    return ExecScalar(query);
                case CommandChannelHelper.Command_ExecuteNonQuerySQL:
                    return ExecSql(query);
                default:
                    throw new NotSupportedException("Unknown command: " + command);
            }
        }

        #endregion

        public virtual void Dispose()
        {
            Connection.Dispose();
        }
    }
}
