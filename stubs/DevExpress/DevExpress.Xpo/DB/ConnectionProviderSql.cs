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
    /// Base of the SQL providers: holds the ADO.NET connection and stores objects through SQL that it writes with
    /// its own formatting members (which the dialects and the project's providers override): tables and columns
    /// from the schema, selects with joins, grouping and paging, inserts, updates and deletes with values as
    /// parameters; it also runs direct SQL.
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

        /// <summary>The transaction of the running <see cref="ModifyData"/>; commands run in it.</summary>
        private IDbTransaction transaction;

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

        /// <summary>Creates the table with its columns and its primary key (the key columns).</summary>
        public virtual void CreateTable(DBTable table)
        {
            var columns = string.Join(", ", table.Columns.Select(c => FormatColumnSafe(c.Name) + " " + GetSqlCreateColumnFullAttributes(table, c, true)));
            var key = table.Columns.Where(c => c.IsKey).Select(c => FormatColumnSafe(c.Name)).ToList();
            if (key.Count > 0)
            {
                columns += $", constraint {FormatConstraintSafe("PK_" + table.Name)} primary key ({string.Join(", ", key)})";
            }

            ExecuteSqlSchemaUpdate("Table", table.Name, string.Empty, $"create table {FormatTableSafe(table)} ({columns})");
        }

        /// <summary>Adds a column to a table that exists.</summary>
        public virtual void CreateColumn(DBTable table, DBColumn column)
        {
            ExecuteSqlSchemaUpdate("Column", column.Name, table.Name, $"alter table {FormatTableSafe(table)} add {FormatColumnSafe(column.Name)} {GetSqlCreateColumnFullAttributes(table, column, false)}");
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

        /// <summary>
        /// Creates the tables (with their indexes) that the database does not have yet and adds the columns missing
        /// from tables it has, with the indexes over those columns; nothing is changed or dropped. Without an
        /// option that allows creating, the schema is taken as it is.
        /// </summary>
        public override UpdateSchemaResult UpdateSchema(bool dontCreateIfFirstTableNotExist, params DBTable[] tables)
        {
            // With AutoCreateOption.None this stub returns SchemaExists without looking at the
            // database, unlike XPO, which compares the schema and throws
            // SchemaCorrectionNeededException when a table or column is missing; only
            // SchemaAlreadyExists skips the check there.
            if (AutoCreateOption == AutoCreateOption.SchemaAlreadyExists || AutoCreateOption == AutoCreateOption.None || tables == null || tables.Length == 0)
            {
                return UpdateSchemaResult.SchemaExists;
            }

            var existing = GetStorageColumns();
            if (dontCreateIfFirstTableNotExist && !existing.ContainsKey(ComposeSafeTableName(tables[0].Name)))
            {
                return UpdateSchemaResult.FirstTableNotExists;
            }

            foreach (var table in tables)
            {
                if (!existing.TryGetValue(ComposeSafeTableName(table.Name), out var columns))
                {
                    CreateTable(table);
                    table.Indexes.ForEach(index => CreateIndex(table, index));
                    existing[ComposeSafeTableName(table.Name)] = new HashSet<string>(table.Columns.Select(c => ComposeSafeColumnName(c.Name)), StringComparer.OrdinalIgnoreCase);
                    continue;
                }

                var added = table.Columns.Where(c => columns.Add(ComposeSafeColumnName(c.Name))).ToList();
                added.ForEach(column => CreateColumn(table, column));
                table.Indexes.Where(index => added.Any(c => index.Columns.Contains(c.Name))).ToList().ForEach(index => CreateIndex(table, index));
            }

            return UpdateSchemaResult.SchemaExists;
        }

        /// <summary>The column names of the tables in the default schema (<see cref="ObjectsOwner"/>), by table name.</summary>
        protected virtual Dictionary<string, HashSet<string>> GetStorageColumns()
        {
            var query = new Query("select table_name, column_name from information_schema.columns where table_schema = @p0", new QueryParameterCollection(new OperandValue(ObjectsOwner)), new List<string> { "@p0" });
            var result = new Dictionary<string, HashSet<string>>(StringComparer.OrdinalIgnoreCase);
            foreach (var row in SelectData(query, null, false).Rows)
            {
                var table = Convert.ToString(row.Values[0], CultureInfo.InvariantCulture);
                if (!result.TryGetValue(table, out var columns))
                {
                    result[table] = columns = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
                }

                columns.Add(Convert.ToString(row.Values[1], CultureInfo.InvariantCulture));
            }

            return result;
        }

        #endregion

        #region reading and writing

        public override SelectedData SelectData(params SelectStatement[] selects)
        {
            return new SelectedData(selects.Select(ProcessSelectData).ToArray());
        }

        /// <summary>Whether the criteria has an SQL form in this provider's dialect (custom functions may have none).</summary>
        internal bool CanFormat(CriteriaOperator criteria)
        {
            try
            {
                new SelectSqlGenerator(this).Process(criteria);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>Generates the SQL of a select and runs it.</summary>
        protected virtual SelectStatementResult ProcessSelectData(SelectStatement selects)
        {
            var query = new SelectSqlGenerator(this).GenerateSql(selects);
            return SelectData(query, selects.Operands, false);
        }

        /// <summary>
        /// Runs the statements in one transaction, rolled back when one fails: inserts read back the identity the
        /// database gives, and a statement that expects a count of changed rows fails on another (the optimistic
        /// lock check).
        /// </summary>
        public override ModificationResult ModifyData(params ModificationStatement[] dmlStatements)
        {
            var identities = new List<ParameterValue>();
            OpenConnection();
            transaction = Connection.BeginTransaction();
            try
            {
                foreach (var statement in dmlStatements ?? Array.Empty<ModificationStatement>())
                {
                    var query = new ModificationSqlGenerator(this).GenerateSql(statement);
                    if (statement is InsertStatement insert && insert.IdentityParameter != null)
                    {
                        var identity = ExecScalar(new Query(FormatInsertIdentity(query.Sql, FormatColumnSafe(insert.IdentityColumn)), query.Parameters, query.ParametersNames));
                        insert.IdentityParameter.Value = ReformatReadValue(identity, new ReformatReadValueArgs(DBColumn.GetType(insert.IdentityColumnType)));
                        identities.Add(new ParameterValue(insert.IdentityParameter.Tag) { Value = insert.IdentityParameter.Value });
                        InMemoryDataStore.CheckRecordsAffected(statement, 1);
                    }
                    else
                    {
                        InMemoryDataStore.CheckRecordsAffected(statement, ExecSql(query));
                    }
                }

                transaction.Commit();
            }
            catch
            {
                try
                {
                    transaction.Rollback();
                }
                catch (Exception)
                {
                    // the connection may be gone with the failure; the first exception tells why
                }

                throw;
            }
            finally
            {
                transaction.Dispose();
                transaction = null;
            }

            return new ModificationResult(identities);
        }

        /// <summary>The SQL of an insert that returns the identity the database gives to <paramref name="identityColumn"/>.</summary>
        protected virtual string FormatInsertIdentity(string insertSql, string identityColumn) => insertSql + " returning " + identityColumn;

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

            switch (clientValue)
            {
                case Enum _:
                    return Convert.ChangeType(clientValue, Enum.GetUnderlyingType(clientValue.GetType()), CultureInfo.InvariantCulture);
                case TimeSpan span:
                    // stored as seconds, as the TimeSpan columns are numbers
                    return span.TotalSeconds;
                case DateTime dateTime:
                    // stored as given: the columns hold no time zone
                    return DateTime.SpecifyKind(dateTime, DateTimeKind.Unspecified);
                case char c:
                    return c.ToString();
                default:
                    return clientValue;
            }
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
            command.Transaction = transaction;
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

        private void OpenConnection()
        {
            if (Connection.State != ConnectionState.Open)
            {
                Connection.Open();
            }
        }

        private T Execute<T>(Query query, Func<IDbCommand, T> action)
        {
            LogManager.Log(LogMessageType.DbCommand, $"Executing sql '{query.Sql}'" + (query.Parameters.Count == 0 ? "" : $" with parameters {{{string.Join(",", query.Parameters.Select(p => Convert.ToString(p?.Value, CultureInfo.CurrentCulture)))}}}"));
            for (var attempt = 0; ; attempt++)
            {
                try
                {
                    OpenConnection();
                    using (var command = CreateCommand(query))
                    {
                        return action(command);
                    }
                }
                catch (Exception e) when (attempt == 0 && transaction == null && IsConnectionBroken(e))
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
            // Only the three direct-SQL commands are understood in this stub; the XPO provider
            // also takes stored procedure calls and queries with metadata through the same
            // channel, which end in NotSupportedException here.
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
