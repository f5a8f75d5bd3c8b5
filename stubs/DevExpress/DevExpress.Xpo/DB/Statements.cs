// Stands in for DevExpress.Xpo.DB (statements, query operands and results of DevExpress XPO), written from this project's callers.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DevExpress.Data.Filtering;

namespace DevExpress.Xpo.DB
{
    /// <summary>What a data store may create when a table or column is missing.</summary>
    public enum AutoCreateOption
    {
        DatabaseAndSchema,
        SchemaOnly,
        None,
        SchemaAlreadyExists
    }

    public enum UpdateSchemaResult
    {
        SchemaExists,
        FirstTableNotExists
    }

    public enum SortingDirection
    {
        Ascending,
        Descending
    }

    public enum JoinType
    {
        Inner,
        LeftOuter
    }

    /// <summary>A column of a table in a statement (by column name and table alias). In criteria it acts as a property of the row.</summary>
    public class QueryOperand : OperandProperty
    {
        private string columnName;

        public QueryOperand() { }

        public QueryOperand(string columnName, string nodeAlias) : this(columnName, nodeAlias, DBColumnType.Unknown) { }

        public QueryOperand(string columnName, string nodeAlias, DBColumnType columnType) : base(columnName)
        {
            this.columnName = columnName;
            NodeAlias = nodeAlias;
            ColumnType = columnType;
        }

        public QueryOperand(DBColumn column, string nodeAlias) : this(column.Name, nodeAlias, column.ColumnType) { }

        public string ColumnName
        {
            get => columnName;
            set
            {
                columnName = value;
                PropertyName = value;
            }
        }

        public string NodeAlias { get; set; }

        public DBColumnType ColumnType { get; set; }

        public override string ToString() => string.IsNullOrEmpty(NodeAlias) ? "[" + ColumnName + "]" : NodeAlias + ".[" + ColumnName + "]";
    }

    /// <summary>A value passed with a statement; identities are returned as parameter values tagged like the statement's identity parameter.</summary>
    public class ParameterValue : OperandValue
    {
        public ParameterValue() { }

        public ParameterValue(int tag)
        {
            Tag = tag;
        }

        public int Tag { get; set; }

        public int Size { get; set; }
    }

    /// <summary>Values of the parameters of a statement or SQL text.</summary>
    public class QueryParameterCollection : List<OperandValue>
    {
        public QueryParameterCollection() { }

        public QueryParameterCollection(params OperandValue[] parameters) : base(parameters ?? Array.Empty<OperandValue>()) { }
    }

    public class SortingColumn
    {
        public SortingColumn() { }

        public SortingColumn(CriteriaOperator property, SortingDirection direction)
        {
            Property = property;
            Direction = direction;
        }

        public SortingColumn(string columnName, string nodeAlias, SortingDirection direction) : this(new QueryOperand(columnName, nodeAlias), direction) { }

        public CriteriaOperator Property { get; set; }
        public SortingDirection Direction { get; set; }
    }

    public class QuerySortingCollection : List<SortingColumn>
    {
    }

    /// <summary>A table (with alias) in a statement, and the tables joined to it.</summary>
    public class JoinNode
    {
        public JoinNode() { }

        public JoinNode(DBTable table, string alias, JoinType type = JoinType.Inner)
        {
            Table = table;
            Alias = alias;
            Type = type;
        }

        public DBTable Table { get; set; }
        public string Alias { get; set; }
        public JoinType Type { get; set; }
        public CriteriaOperator Condition { get; set; }
        public List<JoinNode> SubNodes { get; } = new List<JoinNode>();
    }

    /// <summary>A statement over one table: the columns or expressions it works on.</summary>
    public abstract class BaseStatement : JoinNode
    {
        protected BaseStatement() { }

        protected BaseStatement(DBTable table, string alias) : base(table, alias) { }

        public CriteriaOperatorCollection Operands { get; } = new CriteriaOperatorCollection();

        /// <summary>Name of the table the statement works on.</summary>
        public string TableName => Table?.Name;
    }

    /// <summary>Reads rows: the operands are the selected columns or expressions.</summary>
    public class SelectStatement : BaseStatement
    {
        public SelectStatement() { }

        public SelectStatement(DBTable table, string alias) : base(table, alias) { }

        public QuerySortingCollection SortProperties { get; } = new QuerySortingCollection();
        public CriteriaOperatorCollection GroupProperties { get; } = new CriteriaOperatorCollection();
        public CriteriaOperator GroupCondition { get; set; }
        public int SkipSelectedRecords { get; set; }
        public int TopSelectedRecords { get; set; }

        public override string ToString() => $"select {string.Join(", ", Operands.Select(o => o?.ToString()))} from {TableName} where {Condition}";
    }

    /// <summary>Changes rows; when <see cref="RecordsAffected"/> is not zero, another count of changed rows fails the statement.</summary>
    public abstract class ModificationStatement : BaseStatement
    {
        protected ModificationStatement() { }

        protected ModificationStatement(DBTable table, string alias) : base(table, alias) { }

        public int RecordsAffected { get; set; }

        public QueryParameterCollection Parameters { get; } = new QueryParameterCollection();
    }

    /// <summary>Adds a row: the operands name the columns, the parameters hold their values (same order).</summary>
    public class InsertStatement : ModificationStatement
    {
        public InsertStatement() { }

        public InsertStatement(DBTable table, string alias) : base(table, alias) { }

        /// <summary>When set, the store numbers the <see cref="IdentityColumn"/> and returns the number tagged like this parameter.</summary>
        public ParameterValue IdentityParameter { get; set; }
        public string IdentityColumn { get; set; }
        public DBColumnType IdentityColumnType { get; set; }

        public override string ToString() => $"insert into {TableName} ({string.Join(", ", Operands.Select(o => o?.ToString()))})";
    }

    /// <summary>Changes the rows matching the condition: the operands name the columns, the parameters hold their new values.</summary>
    public class UpdateStatement : ModificationStatement
    {
        public UpdateStatement() { }

        public UpdateStatement(DBTable table, string alias) : base(table, alias) { }

        public override string ToString() => $"update {TableName} set {string.Join(", ", Operands.Select(o => o?.ToString()))} where {Condition}";
    }

    /// <summary>Removes the rows matching the condition.</summary>
    public class DeleteStatement : ModificationStatement
    {
        public DeleteStatement() { }

        public DeleteStatement(DBTable table, string alias) : base(table, alias) { }

        public override string ToString() => $"delete from {TableName} where {Condition}";
    }

    public class SelectStatementResultRow
    {
        public SelectStatementResultRow() { }

        public SelectStatementResultRow(object[] values)
        {
            Values = values;
        }

        public object[] Values { get; set; }
    }

    /// <summary>Rows read by one select.</summary>
    public class SelectStatementResult
    {
        public SelectStatementResult() : this(Array.Empty<SelectStatementResultRow>()) { }

        public SelectStatementResult(params SelectStatementResultRow[] rows)
        {
            Rows = rows ?? Array.Empty<SelectStatementResultRow>();
        }

        public SelectStatementResult(ICollection rows)
        {
            Rows = rows == null ? Array.Empty<SelectStatementResultRow>() : rows.Cast<object>().Select(r => r as SelectStatementResultRow ?? new SelectStatementResultRow((object[])r)).ToArray();
        }

        public SelectStatementResult(IEnumerable<object[]> rows)
        {
            Rows = rows.Select(r => new SelectStatementResultRow(r)).ToArray();
        }

        public SelectStatementResultRow[] Rows { get; set; }
    }

    /// <summary>Results of selects, one per statement.</summary>
    public class SelectedData
    {
        public SelectedData() : this(Array.Empty<SelectStatementResult>()) { }

        public SelectedData(params SelectStatementResult[] resultSet)
        {
            ResultSet = resultSet ?? Array.Empty<SelectStatementResult>();
        }

        public SelectStatementResult[] ResultSet { get; set; }
    }

    /// <summary>Result of modifications: the identities the store assigned.</summary>
    public class ModificationResult
    {
        public ModificationResult() : this(Array.Empty<ParameterValue>()) { }

        public ModificationResult(params ParameterValue[] identities)
        {
            Identities = identities ?? Array.Empty<ParameterValue>();
        }

        public ModificationResult(IEnumerable<ParameterValue> identities) : this(identities?.ToArray()) { }

        public ParameterValue[] Identities { get; set; }
    }

    /// <summary>SQL text with its parameters, as a SQL generator produces it.</summary>
    public class Query
    {
        public Query(string sql) : this(sql, new QueryParameterCollection(), new List<string>()) { }

        public Query(string sql, QueryParameterCollection parameters, IList parametersNames)
        {
            Sql = sql;
            Parameters = parameters ?? new QueryParameterCollection();
            ParametersNames = parametersNames ?? new List<string>();
        }

        public Query(string sql, QueryParameterCollection parameters, IList parametersNames, int skipSelectedRecords, int topSelectedRecords)
            : this(sql, parameters, parametersNames)
        {
            SkipSelectedRecords = skipSelectedRecords;
            TopSelectedRecords = topSelectedRecords;
        }

        public string Sql { get; }
        public QueryParameterCollection Parameters { get; }
        public IList ParametersNames { get; }
        public int SkipSelectedRecords { get; set; }
        public int TopSelectedRecords { get; set; }

        public override string ToString() => Sql;
    }
}
