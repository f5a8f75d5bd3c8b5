// Stands in for DevExpress.Xpo.DB.InMemoryDataStore (the in-memory data store of DevExpress XPO), written from this project's callers.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.IO;
using System.Linq;
using DevExpress.Data.Filtering;
using DevExpress.Data.Filtering.Helpers;
using DevExpress.Xpo.DB.Exceptions;
using DevExpress.Xpo.Logger;

namespace DevExpress.Xpo.DB
{
    /// <summary>
    /// A data store keeping its tables in memory. Tables and columns are created as statements and schema updates
    /// need them; the content can be written to and read from an XML file.
    /// </summary>
    public class InMemoryDataStore : DataStoreBase, IDataStoreForTests
    {
        public const string XpoProviderTypeString = "InMemoryDataStore";

        private readonly object sync = new object();
        private readonly Dictionary<string, MemTable> tables = new Dictionary<string, MemTable>(StringComparer.OrdinalIgnoreCase);

        public InMemoryDataStore() : this(AutoCreateOption.DatabaseAndSchema, false) { }

        public InMemoryDataStore(AutoCreateOption autoCreateOption) : this(autoCreateOption, false) { }

        public InMemoryDataStore(AutoCreateOption autoCreateOption, bool caseSensitive) : base(autoCreateOption)
        {
            CaseSensitive = caseSensitive;
        }

        /// <summary>Whether string comparisons in conditions and sorting respect case.</summary>
        public bool CaseSensitive { get; }

        /// <summary>A connection string for a store that lives in memory only (no file).</summary>
        public static string GetConnectionStringInMemory(bool caseSensitive)
        {
            return $"{XpoProviderTypeParameterName}={XpoProviderTypeString};CaseSensitive={caseSensitive}";
        }

        /// <summary>A connection string for a store kept in the given XML file.</summary>
        public static string GetConnectionString(string fileName)
        {
            return $"{XpoProviderTypeParameterName}={XpoProviderTypeString};Data Source={fileName}";
        }

        /// <summary>Creates a store from a connection string as registered for "InMemoryDataStore".</summary>
        public static IDataStore CreateProviderFromString(string connectionString, AutoCreateOption autoCreateOption, out IDisposable[] objectsToDisposeOnDisconnect)
        {
            objectsToDisposeOnDisconnect = Array.Empty<IDisposable>();
            var builder = new System.Data.Common.DbConnectionStringBuilder { ConnectionString = connectionString ?? string.Empty };
            var caseSensitive = builder.TryGetValue("CaseSensitive", out var cs) && bool.TryParse(Convert.ToString(cs, CultureInfo.InvariantCulture), out var b) && b;
            var store = new InMemoryDataStore(autoCreateOption, caseSensitive);
            if (builder.TryGetValue("Data Source", out var file) && !string.IsNullOrEmpty(Convert.ToString(file, CultureInfo.InvariantCulture)))
            {
                var fileName = Convert.ToString(file, CultureInfo.InvariantCulture);
                if (File.Exists(fileName) && new FileInfo(fileName).Length > 0)
                {
                    store.ReadXml(fileName);
                }
            }

            return store;
        }

        #region schema

        public override UpdateSchemaResult UpdateSchema(bool dontCreateIfFirstTableNotExist, params DBTable[] tablesToUpdate)
        {
            lock (sync)
            {
                if (dontCreateIfFirstTableNotExist && tablesToUpdate != null && tablesToUpdate.Length > 0 && !tables.ContainsKey(tablesToUpdate[0].Name))
                {
                    return UpdateSchemaResult.FirstTableNotExists;
                }

                foreach (var table in tablesToUpdate ?? Array.Empty<DBTable>())
                {
                    EnsureTable(table);
                }

                return UpdateSchemaResult.SchemaExists;
            }
        }

        private MemTable EnsureTable(DBTable table)
        {
            if (!tables.TryGetValue(table.Name, out var memTable))
            {
                memTable = new MemTable(table.Name);
                tables[table.Name] = memTable;
                LogManager.Log(LogMessageType.Statement, "create table " + table.Name);
            }

            foreach (var column in table.Columns)
            {
                memTable.EnsureColumn(column);
            }

            return memTable;
        }

        private MemTable FindTable(string name) => name != null && tables.TryGetValue(name, out var table) ? table : null;

        #endregion

        #region select

        public override SelectedData SelectData(params SelectStatement[] selects)
        {
            lock (sync)
            {
                var results = new List<SelectStatementResult>();
                foreach (var select in selects ?? Array.Empty<SelectStatement>())
                {
                    LogManager.Log(LogMessageType.Statement, select.ToString());
                    results.Add(SelectCore(select));
                }

                return new SelectedData(results.ToArray());
            }
        }

        private SelectStatementResult SelectCore(SelectStatement select)
        {
            if (select.SubNodes.Count > 0)
            {
                // A select with join sub-nodes (for example a condition that reaches through a
                // reference property) throws NotSupportedException in this stub, unlike the XPO
                // InMemoryDataStore, which evaluates such joined selects and returns their rows.
                throw new NotSupportedException("The in-memory data store reads one table per select; joined tables are not supported.");
            }

            var table = FindTable(select.Table?.Name);
            if (table == null)
            {
                return new SelectStatementResult();
            }

            IEnumerable<RowContext> rows = table.Rows.Select(r => new RowContext(table, r)).ToList();
            if (TryMatchColumnEquals(table, select.Condition, out var column, out var value))
            {
                // a lookup by one column value (as sessions read objects by key) needs no evaluator
                var normalized = MemTable.Normalize(value, table.GetColumnType(column));
                rows = table.Rows.Where(r => Equals(table.GetValue(r, column), normalized)).Select(r => new RowContext(table, r)).ToList();
            }
            else if (!ReferenceEquals(select.Condition, null))
            {
                var evaluator = new ExpressionEvaluator(RowDescriptor.Instance, select.Condition, CaseSensitive);
                rows = rows.Where(r => evaluator.Fit(r)).ToList();
            }

            if (select.GroupProperties.Count > 0)
            {
                return SelectGrouped(select, rows.ToList());
            }

            rows = Sort(rows, select.SortProperties);
            if (select.SkipSelectedRecords > 0)
            {
                rows = rows.Skip(select.SkipSelectedRecords);
            }

            if (select.TopSelectedRecords > 0)
            {
                rows = rows.Take(select.TopSelectedRecords);
            }

            var evaluators = select.Operands.Select(o => o is QueryOperand ? null : new ExpressionEvaluator(RowDescriptor.Instance, o, CaseSensitive)).ToArray();
            var result = new List<SelectStatementResultRow>();
            foreach (var row in rows)
            {
                var values = new object[select.Operands.Count];
                for (var i = 0; i < values.Length; i++)
                {
                    values[i] = select.Operands[i] is QueryOperand qo ? row.GetValue(qo.ColumnName) : evaluators[i].Evaluate(row);
                }

                result.Add(new SelectStatementResultRow(values));
            }

            return new SelectStatementResult(result.ToArray());
        }

        private static bool TryMatchColumnEquals(MemTable table, CriteriaOperator condition, out string column, out object value)
        {
            column = null;
            value = null;
            if (condition is BinaryOperator binary && binary.OperatorType == BinaryOperatorType.Equal
                && binary.LeftOperand is QueryOperand operand && binary.RightOperand is OperandValue operandValue
                && operandValue.Value != null && !(operandValue.Value is string) && table.HasColumn(operand.ColumnName))
            {
                column = operand.ColumnName;
                value = operandValue.Value;
                return true;
            }

            return false;
        }

        private SelectStatementResult SelectGrouped(SelectStatement select, List<RowContext> rows)
        {
            var keyEvaluators = select.GroupProperties.Select(g => g is QueryOperand ? null : new ExpressionEvaluator(RowDescriptor.Instance, g, CaseSensitive)).ToArray();
            object[] KeyOf(RowContext row) => select.GroupProperties.Select((g, i) => g is QueryOperand qo ? row.GetValue(qo.ColumnName) : keyEvaluators[i].Evaluate(row)).ToArray();

            var groups = rows.GroupBy(KeyOf, new ArrayComparer(CaseSensitive)).ToList();
            var result = new List<SelectStatementResultRow>();
            foreach (var group in groups)
            {
                var first = group.First();
                var values = new object[select.Operands.Count];
                for (var i = 0; i < values.Length; i++)
                {
                    var operand = select.Operands[i];
                    if (operand is QueryOperand qo)
                    {
                        values[i] = first.GetValue(qo.ColumnName);
                    }
                    else if (operand is AggregateOperand)
                    {
                        values[i] = new ExpressionEvaluator(RowDescriptor.Instance, operand, CaseSensitive).EvaluateOnObjects(group.ToList());
                    }
                    else
                    {
                        values[i] = new ExpressionEvaluator(RowDescriptor.Instance, operand, CaseSensitive).Evaluate(first);
                    }
                }

                result.Add(new SelectStatementResultRow(values));
            }

            IEnumerable<SelectStatementResultRow> resultRows = result;
            if (select.SkipSelectedRecords > 0)
            {
                resultRows = resultRows.Skip(select.SkipSelectedRecords);
            }

            if (select.TopSelectedRecords > 0)
            {
                resultRows = resultRows.Take(select.TopSelectedRecords);
            }

            return new SelectStatementResult(resultRows.ToArray());
        }

        private IEnumerable<RowContext> Sort(IEnumerable<RowContext> rows, QuerySortingCollection sorting)
        {
            if (sorting == null || sorting.Count == 0)
            {
                return rows;
            }

            IOrderedEnumerable<RowContext> ordered = null;
            var comparer = new ValueComparer(CaseSensitive);
            foreach (var column in sorting)
            {
                var property = column.Property;
                Func<RowContext, object> key;
                if (property is QueryOperand qo)
                {
                    key = r => r.GetValue(qo.ColumnName);
                }
                else
                {
                    var evaluator = new ExpressionEvaluator(RowDescriptor.Instance, property, CaseSensitive);
                    key = r => evaluator.Evaluate(r);
                }

                if (ordered == null)
                {
                    ordered = column.Direction == SortingDirection.Descending ? rows.OrderByDescending(key, comparer) : rows.OrderBy(key, comparer);
                }
                else
                {
                    ordered = column.Direction == SortingDirection.Descending ? ordered.ThenByDescending(key, comparer) : ordered.ThenBy(key, comparer);
                }
            }

            return ordered;
        }

        #endregion

        #region modify

        public override ModificationResult ModifyData(params ModificationStatement[] dmlStatements)
        {
            lock (sync)
            {
                var undo = new Dictionary<MemTable, MemTableSnapshot>();
                var identities = new List<ParameterValue>();
                try
                {
                    foreach (var statement in dmlStatements ?? Array.Empty<ModificationStatement>())
                    {
                        LogManager.Log(LogMessageType.Statement, statement.ToString());
                        var table = statement.Table != null ? EnsureTable(statement.Table) : null;
                        if (table == null)
                        {
                            throw new ArgumentException("A modification statement must name its table.");
                        }

                        if (!undo.ContainsKey(table))
                        {
                            undo[table] = table.Snapshot();
                        }

                        switch (statement)
                        {
                            case InsertStatement insert:
                                Insert(table, insert, identities);
                                break;
                            case UpdateStatement update:
                                Update(table, update);
                                break;
                            case DeleteStatement delete:
                                Delete(table, delete);
                                break;
                            default:
                                throw new NotSupportedException("Unknown modification statement: " + statement.GetType().FullName);
                        }
                    }
                }
                catch
                {
                    foreach (var pair in undo)
                    {
                        pair.Key.Restore(pair.Value);
                    }

                    throw;
                }

                return new ModificationResult(identities.ToArray());
            }
        }

        private void Insert(MemTable table, InsertStatement insert, List<ParameterValue> identities)
        {
            for (var i = 0; i < insert.Operands.Count; i++)
            {
                if (insert.Operands[i] is QueryOperand qo)
                {
                    table.EnsureColumn(qo.ColumnName, qo.ColumnType);
                }
            }

            var row = table.NewRow();
            for (var i = 0; i < insert.Operands.Count; i++)
            {
                if (insert.Operands[i] is QueryOperand qo)
                {
                    var value = i < insert.Parameters.Count ? insert.Parameters[i]?.Value : null;
                    table.SetValue(row, qo.ColumnName, value);
                }
            }

            var identityColumn = insert.IdentityParameter != null ? (insert.IdentityColumn ?? table.KeyColumn) : table.IdentityColumn;
            if (identityColumn != null)
            {
                table.EnsureColumn(identityColumn, insert.IdentityParameter != null ? insert.IdentityColumnType : DBColumnType.Int32);
                var current = table.GetValue(row, identityColumn);
                if (current == null)
                {
                    var type = table.GetColumnType(identityColumn);
                    object next = type == DBColumnType.Guid ? (object)Guid.NewGuid() : table.NextIdentity();
                    table.SetValue(row, identityColumn, next);
                }
                else
                {
                    table.NoteIdentity(current);
                }

                if (insert.IdentityParameter != null)
                {
                    // later statements of the batch refer to the new row through this same parameter
                    insert.IdentityParameter.Value = table.GetValue(row, identityColumn);
                    identities.Add(new ParameterValue(insert.IdentityParameter.Tag) { Value = insert.IdentityParameter.Value });
                }
            }

            if (table.KeyColumn != null)
            {
                var key = table.GetValue(row, table.KeyColumn);
                if (key != null && table.Rows.Any(r => Equals(table.GetValue(r, table.KeyColumn), key)))
                {
                    throw new ConstraintViolationException(insert.ToString(), $"A row with the key '{key}' already exists in the table '{table.Name}'.");
                }
            }

            table.Rows.Add(row);
            CheckRecordsAffected(insert, 1);
        }

        private void Update(MemTable table, UpdateStatement update)
        {
            for (var i = 0; i < update.Operands.Count; i++)
            {
                if (update.Operands[i] is QueryOperand qo)
                {
                    table.EnsureColumn(qo.ColumnName, qo.ColumnType);
                }
            }

            var matching = Match(table, update.Condition);
            foreach (var row in matching)
            {
                for (var i = 0; i < update.Operands.Count; i++)
                {
                    if (update.Operands[i] is QueryOperand qo)
                    {
                        var value = i < update.Parameters.Count ? update.Parameters[i]?.Value : null;
                        if (value is CriteriaOperator expression && !(value is OperandValue))
                        {
                            value = new ExpressionEvaluator(RowDescriptor.Instance, expression, CaseSensitive).Evaluate(new RowContext(table, row));
                        }

                        table.SetValue(row, qo.ColumnName, value);
                    }
                }
            }

            CheckRecordsAffected(update, matching.Count);
        }

        private void Delete(MemTable table, DeleteStatement delete)
        {
            var matching = Match(table, delete.Condition);
            var set = new HashSet<object[]>(matching);
            table.Rows.RemoveAll(set.Contains);
            CheckRecordsAffected(delete, matching.Count);
        }

        private List<object[]> Match(MemTable table, CriteriaOperator condition)
        {
            if (ReferenceEquals(condition, null))
            {
                return table.Rows.ToList();
            }

            var evaluator = new ExpressionEvaluator(RowDescriptor.Instance, condition, CaseSensitive);
            return table.Rows.Where(r => evaluator.Fit(new RowContext(table, r))).ToList();
        }

        internal static void CheckRecordsAffected(ModificationStatement statement, int actual)
        {
            // A delete that removed rows is accepted: generated deletes over class hierarchies carry the count of
            // the whole hierarchy on the statement of every table.
            if (statement.RecordsAffected != 0 && statement.RecordsAffected != actual && !(statement is DeleteStatement && actual > 0))
            {
                throw new LockingException($"Expected {statement.RecordsAffected} row(s) to change but {actual} did: {statement}");
            }
        }

        #endregion

        #region maintenance

        /// <summary>Removes every row; the tables (and this store object) stay.</summary>
        public void ClearDatabase()
        {
            lock (sync)
            {
                foreach (var table in tables.Values)
                {
                    table.Rows.Clear();
                    table.ResetIdentity();
                }
            }
        }

        /// <summary>Replaces the content of this store with a copy of another store's content.</summary>
        public void ReadFromInMemoryDataStore(InMemoryDataStore source)
        {
            if (source == null)
            {
                throw new ArgumentNullException(nameof(source));
            }

            if (ReferenceEquals(source, this))
            {
                return;
            }

            List<MemTable> copies;
            lock (source.sync)
            {
                copies = source.tables.Values.Select(t => t.Clone()).ToList();
            }

            lock (sync)
            {
                tables.Clear();
                foreach (var copy in copies)
                {
                    tables[copy.Name] = copy;
                }
            }
        }

        /// <summary>Writes the tables, with their schema, to an XML file.</summary>
        public void WriteXml(string fileName)
        {
            using (var stream = File.Create(fileName))
            {
                WriteXml(stream);
            }
        }

        public void WriteXml(Stream stream)
        {
            DataSet dataSet;
            lock (sync)
            {
                dataSet = ToDataSet();
            }

            dataSet.WriteXml(stream, XmlWriteMode.WriteSchema);
        }

        /// <summary>Replaces the content of this store with the tables of an XML file written by <see cref="WriteXml(string)"/>.</summary>
        public void ReadXml(string fileName)
        {
            using (var stream = File.OpenRead(fileName))
            {
                ReadXml(stream);
            }
        }

        public void ReadXml(Stream stream)
        {
            var dataSet = new DataSet();
            dataSet.ReadXml(stream, XmlReadMode.ReadSchema);
            lock (sync)
            {
                FromDataSet(dataSet);
            }
        }

        private DataSet ToDataSet()
        {
            var dataSet = new DataSet("InMemoryDataStore") { Locale = CultureInfo.InvariantCulture };
            foreach (var table in tables.Values)
            {
                var dataTable = new DataTable(table.Name) { Locale = CultureInfo.InvariantCulture };
                foreach (var column in table.Columns)
                {
                    var clrType = DBColumn.GetType(column.ColumnType) ?? table.InferType(column.Name) ?? typeof(string);
                    var dataColumn = new DataColumn(column.Name, clrType);
                    if (clrType == typeof(DateTime))
                    {
                        dataColumn.DateTimeMode = DataSetDateTime.Unspecified;
                    }

                    dataColumn.ExtendedProperties["ColumnType"] = column.ColumnType.ToString();
                    dataColumn.ExtendedProperties["Size"] = column.Size.ToString(CultureInfo.InvariantCulture);
                    dataColumn.ExtendedProperties["IsKey"] = column.IsKey.ToString();
                    dataColumn.ExtendedProperties["IsIdentity"] = column.IsIdentity.ToString();
                    dataTable.Columns.Add(dataColumn);
                }

                dataTable.ExtendedProperties["LastIdentity"] = table.LastIdentity.ToString(CultureInfo.InvariantCulture);
                foreach (var row in table.Rows)
                {
                    var dataRow = dataTable.NewRow();
                    for (var i = 0; i < table.Columns.Count; i++)
                    {
                        var value = i < row.Length ? row[i] : null;
                        var dataColumn = dataTable.Columns[i];
                        if (value == null)
                        {
                            dataRow[i] = DBNull.Value;
                        }
                        else if (dataColumn.DataType.IsInstanceOfType(value))
                        {
                            dataRow[i] = value;
                        }
                        else
                        {
                            dataRow[i] = dataColumn.DataType == typeof(string) ? Convert.ToString(value, CultureInfo.InvariantCulture) : MemTable.ConvertTo(value, dataColumn.DataType);
                        }
                    }

                    dataTable.Rows.Add(dataRow);
                }

                dataSet.Tables.Add(dataTable);
            }

            return dataSet;
        }

        private void FromDataSet(DataSet dataSet)
        {
            tables.Clear();
            foreach (DataTable dataTable in dataSet.Tables)
            {
                var table = new MemTable(dataTable.TableName);
                foreach (DataColumn dataColumn in dataTable.Columns)
                {
                    var columnType = DBColumn.GetColumnType(dataColumn.DataType);
                    if (dataColumn.ExtendedProperties["ColumnType"] is string typeName && Enum.TryParse(typeName, out DBColumnType parsed))
                    {
                        columnType = parsed;
                    }

                    var column = new DBColumn(dataColumn.ColumnName, false, null, 0, columnType);
                    if (dataColumn.ExtendedProperties["Size"] is string size && int.TryParse(size, NumberStyles.Integer, CultureInfo.InvariantCulture, out var s))
                    {
                        column.Size = s;
                    }

                    column.IsKey = dataColumn.ExtendedProperties["IsKey"] is string isKey && bool.TryParse(isKey, out var k) && k;
                    column.IsIdentity = dataColumn.ExtendedProperties["IsIdentity"] is string isIdentity && bool.TryParse(isIdentity, out var id) && id;
                    table.EnsureColumn(column);
                }

                foreach (DataRow dataRow in dataTable.Rows)
                {
                    var row = table.NewRow();
                    for (var i = 0; i < dataTable.Columns.Count; i++)
                    {
                        var value = dataRow[i];
                        table.SetValue(row, dataTable.Columns[i].ColumnName, value is DBNull ? null : value);
                    }

                    table.Rows.Add(row);
                    if (table.IdentityColumn != null)
                    {
                        table.NoteIdentity(table.GetValue(row, table.IdentityColumn));
                    }
                }

                if (dataTable.ExtendedProperties["LastIdentity"] is string last && long.TryParse(last, NumberStyles.Integer, CultureInfo.InvariantCulture, out var lastIdentity))
                {
                    table.NoteIdentity(lastIdentity);
                }

                tables[table.Name] = table;
            }
        }

        #endregion

        #region row model

        internal sealed class MemTableSnapshot
        {
            public List<DBColumn> Columns;
            public List<object[]> Rows;
            public long LastIdentity;
        }

        /// <summary>A table: columns, rows (arrays aligned with the columns) and the last identity handed out.</summary>
        internal sealed class MemTable
        {
            private readonly Dictionary<string, int> columnIndex = new Dictionary<string, int>(StringComparer.OrdinalIgnoreCase);

            public MemTable(string name)
            {
                Name = name;
            }

            public string Name { get; }
            public List<DBColumn> Columns { get; private set; } = new List<DBColumn>();
            public List<object[]> Rows { get; private set; } = new List<object[]>();
            public long LastIdentity { get; private set; }
            public string KeyColumn => Columns.FirstOrDefault(c => c.IsKey)?.Name;
            public string IdentityColumn => Columns.FirstOrDefault(c => c.IsIdentity)?.Name;

            public void EnsureColumn(DBColumn column)
            {
                if (columnIndex.TryGetValue(column.Name, out var index))
                {
                    var existing = Columns[index];
                    if (existing.ColumnType == DBColumnType.Unknown && column.ColumnType != DBColumnType.Unknown)
                    {
                        existing.ColumnType = column.ColumnType;
                    }

                    existing.IsKey |= column.IsKey;
                    existing.IsIdentity |= column.IsIdentity;
                    return;
                }

                Columns.Add(new DBColumn(column.Name, column.IsKey, column.DBTypeName, column.Size, column.ColumnType) { IsIdentity = column.IsIdentity });
                columnIndex[column.Name] = Columns.Count - 1;
                for (var i = 0; i < Rows.Count; i++)
                {
                    var row = Rows[i];
                    Array.Resize(ref row, Columns.Count);
                    Rows[i] = row;
                }
            }

            public void EnsureColumn(string name, DBColumnType type)
            {
                if (!columnIndex.ContainsKey(name))
                {
                    EnsureColumn(new DBColumn(name, false, null, 0, type));
                }
            }

            public DBColumnType GetColumnType(string name) => columnIndex.TryGetValue(name, out var i) ? Columns[i].ColumnType : DBColumnType.Unknown;

            public object[] NewRow() => new object[Columns.Count];

            public object GetValue(object[] row, string column)
            {
                if (!columnIndex.TryGetValue(column, out var i))
                {
                    throw new InvalidOperationException($"The table '{Name}' has no column '{column}'.");
                }

                return i < row.Length ? row[i] : null;
            }

            public bool HasColumn(string column) => columnIndex.ContainsKey(column);

            public void SetValue(object[] row, string column, object value)
            {
                if (!columnIndex.TryGetValue(column, out var i))
                {
                    EnsureColumn(column, DBColumn.GetColumnType(value?.GetType()));
                    i = columnIndex[column];
                }

                if (i >= row.Length)
                {
                    throw new InvalidOperationException("Row shorter than the table.");
                }

                row[i] = Normalize(value, Columns[i].ColumnType);
            }

            public long NextIdentity() => ++LastIdentity;

            public void NoteIdentity(object value)
            {
                if (value == null || value is Guid)
                {
                    return;
                }

                try
                {
                    var number = Convert.ToInt64(value, CultureInfo.InvariantCulture);
                    if (number > LastIdentity)
                    {
                        LastIdentity = number;
                    }
                }
                catch (FormatException)
                {
                }
                catch (InvalidCastException)
                {
                }
            }

            public void ResetIdentity() => LastIdentity = 0;

            public Type InferType(string column)
            {
                if (!columnIndex.TryGetValue(column, out var i))
                {
                    return null;
                }

                var sample = Rows.Select(r => i < r.Length ? r[i] : null).FirstOrDefault(v => v != null);
                return sample != null && DBColumn.GetColumnType(sample.GetType()) != DBColumnType.Unknown ? sample.GetType() : null;
            }

            public MemTableSnapshot Snapshot() => new MemTableSnapshot
            {
                Columns = Columns.Select(c => new DBColumn(c.Name, c.IsKey, c.DBTypeName, c.Size, c.ColumnType) { IsIdentity = c.IsIdentity }).ToList(),
                Rows = Rows.Select(r => (object[])r.Clone()).ToList(),
                LastIdentity = LastIdentity
            };

            public void Restore(MemTableSnapshot snapshot)
            {
                Columns = snapshot.Columns;
                Rows = snapshot.Rows;
                LastIdentity = snapshot.LastIdentity;
                columnIndex.Clear();
                for (var i = 0; i < Columns.Count; i++)
                {
                    columnIndex[Columns[i].Name] = i;
                }
            }

            public MemTable Clone()
            {
                var copy = new MemTable(Name);
                copy.Restore(Snapshot());
                return copy;
            }

            /// <summary>Brings a value to the column's type (enums to numbers, numbers to the column's width).</summary>
            public static object Normalize(object value, DBColumnType type)
            {
                if (value == null || value is DBNull)
                {
                    return null;
                }

                if (value is Enum)
                {
                    value = Convert.ChangeType(value, Enum.GetUnderlyingType(value.GetType()), CultureInfo.InvariantCulture);
                }

                var target = DBColumn.GetType(type);
                if (target == null || target.IsInstanceOfType(value))
                {
                    return value;
                }

                return ConvertTo(value, target);
            }

            public static object ConvertTo(object value, Type target)
            {
                try
                {
                    if (target == typeof(Guid))
                    {
                        return value is string s ? Guid.Parse(s) : value is byte[] bytes ? new Guid(bytes) : value;
                    }

                    if (target == typeof(TimeSpan))
                    {
                        return value is string s ? TimeSpan.Parse(s, CultureInfo.InvariantCulture) : value is double d ? TimeSpan.FromSeconds(d) : value;
                    }

                    if (target == typeof(DateTimeOffset))
                    {
                        return value is DateTime dt ? new DateTimeOffset(dt) : value is string s ? DateTimeOffset.Parse(s, CultureInfo.InvariantCulture) : value;
                    }

                    if (target == typeof(byte[]))
                    {
                        return value is string s ? Convert.FromBase64String(s) : value;
                    }

                    if (value is IConvertible && typeof(IConvertible).IsAssignableFrom(target))
                    {
                        return Convert.ChangeType(value, target, CultureInfo.InvariantCulture);
                    }
                }
                catch (FormatException)
                {
                }
                catch (InvalidCastException)
                {
                }
                catch (OverflowException)
                {
                }

                return value;
            }
        }

        /// <summary>One row as criteria see it: column names are its properties.</summary>
        internal sealed class RowContext
        {
            private readonly MemTable table;
            private readonly object[] row;

            public RowContext(MemTable table, object[] row)
            {
                this.table = table;
                this.row = row;
            }

            public object GetValue(string column) => table.HasColumn(column) ? table.GetValue(row, column) : throw new InvalidOperationException($"The table '{table.Name}' has no column '{column}'.");
        }

        private sealed class RowDescriptor : EvaluatorContextDescriptor
        {
            public static readonly RowDescriptor Instance = new RowDescriptor();

            public override object GetPropertyValue(object source, string propertyPath)
            {
                if (source is RowContext row)
                {
                    var dot = propertyPath.LastIndexOf('.');
                    return row.GetValue(dot >= 0 ? propertyPath.Substring(dot + 1) : propertyPath);
                }

                return null;
            }

            public override IEnumerable GetCollection(object source, string collectionPath) => null;
        }

        /// <summary>Orders values of possibly different numeric types; nulls first.</summary>
        internal sealed class ValueComparer : IComparer<object>
        {
            private readonly bool caseSensitive;

            public ValueComparer(bool caseSensitive)
            {
                this.caseSensitive = caseSensitive;
            }

            public int Compare(object x, object y)
            {
                if (x == null || x is DBNull)
                {
                    return y == null || y is DBNull ? 0 : -1;
                }

                if (y == null || y is DBNull)
                {
                    return 1;
                }

                if (x is string sx && y is string sy)
                {
                    return caseSensitive ? string.CompareOrdinal(sx, sy) : string.Compare(sx, sy, StringComparison.OrdinalIgnoreCase);
                }

                if (x is Enum)
                {
                    x = Convert.ChangeType(x, Enum.GetUnderlyingType(x.GetType()), CultureInfo.InvariantCulture);
                }

                if (y is Enum)
                {
                    y = Convert.ChangeType(y, Enum.GetUnderlyingType(y.GetType()), CultureInfo.InvariantCulture);
                }

                if (x.GetType() != y.GetType() && IsNumber(x) && IsNumber(y))
                {
                    return Convert.ToDecimal(x, CultureInfo.InvariantCulture).CompareTo(Convert.ToDecimal(y, CultureInfo.InvariantCulture));
                }

                if (x is IComparable comparable && x.GetType() == y.GetType())
                {
                    return comparable.CompareTo(y);
                }

                return string.CompareOrdinal(Convert.ToString(x, CultureInfo.InvariantCulture), Convert.ToString(y, CultureInfo.InvariantCulture));
            }

            private static bool IsNumber(object value)
            {
                switch (Type.GetTypeCode(value.GetType()))
                {
                    case TypeCode.Byte:
                    case TypeCode.SByte:
                    case TypeCode.Int16:
                    case TypeCode.UInt16:
                    case TypeCode.Int32:
                    case TypeCode.UInt32:
                    case TypeCode.Int64:
                    case TypeCode.UInt64:
                    case TypeCode.Decimal:
                    case TypeCode.Double:
                    case TypeCode.Single:
                        return true;
                    default:
                        return false;
                }
            }
        }

        private sealed class ArrayComparer : IEqualityComparer<object[]>
        {
            private readonly ValueComparer comparer;

            public ArrayComparer(bool caseSensitive)
            {
                comparer = new ValueComparer(caseSensitive);
            }

            public bool Equals(object[] x, object[] y) => x.Length == y.Length && x.Zip(y, (a, b) => comparer.Compare(a, b) == 0).All(e => e);

            public int GetHashCode(object[] obj) => obj.Aggregate(17, (h, v) => h * 31 + (v is string s ? s.ToUpperInvariant().GetHashCode() : v?.GetHashCode() ?? 0));
        }

        #endregion
    }
}
