/*
 * Builds the tables and columns of a SQL data source. Field, Table, Column and Relation elements
 * are collected from anywhere below the source node. Each table receives all of them and picks its
 * own columns, and every column is then flattened into one map keyed by its field name.
 */
using System.Linq.Expressions;
using System.Xml;
using DevExpress.ExpressApp;
using VELTETOR.Enterprise.Xpo;

namespace VELTETOR.Enterprise.Validation.Dashboards;

internal sealed class DashboardValidationSQLDataSource : DashboardValidationDataSource {
    public List<SqlTable> Tables { get; }
    public Dictionary<string, SqlTableColumn> Columns { get; }

    public DashboardValidationSQLDataSource(IElrivioSession session, XmlElement dataSourceNode) : base(dataSourceNode) {
        this.Tables = new List<SqlTable>();
        this.Columns = new Dictionary<string, SqlTableColumn>();

        #region FIELDS
        var fieldList = dataSourceNode.GetElementsByTagName("Field");
        #endregion

        #region TABLES
        var tableList = dataSourceNode.GetElementsByTagName("Table");
        #endregion

        #region COLUMNS
        var columnList = dataSourceNode.GetElementsByTagName("Column");
        #endregion

        #region RELATION
        var relationList = dataSourceNode.GetElementsByTagName("Relation");
        #endregion

        foreach (XmlElement table in tableList) {
            var t = new SqlTable(session, table, fieldList, columnList, relationList);
            this.Tables.Add(t);

            foreach (var column in t.Columns) {
                var key = column.FieldName;

                // A column with neither alias nor name gets a fresh Guid key, so it is still kept.
                // Equal field names across tables overwrite, leaving the last one.
                if (string.IsNullOrWhiteSpace(key))
                    key = Guid.NewGuid().ToString();
                this.Columns[key] = column;
            }
        }
    }
}
