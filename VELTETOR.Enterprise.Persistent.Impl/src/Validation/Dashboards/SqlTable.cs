/*
 * Represents one table of a SQL data source. It is matched by name to the first persistent class
 * in the session's dictionary whose TableName equals it, and it owns the columns whose Table
 * attribute names it. ClassInfo is null when no class maps to the table.
 */
using System.Xml;
using DevExpress.Xpo.Metadata;
using VELTETOR.Enterprise.Xpo;

namespace VELTETOR.Enterprise.Validation.Dashboards;

internal sealed class SqlTable {
    public string Name { get; }
    public XPClassInfo ClassInfo { get; }
    public List<SqlRelation> Relations { get; }
    public List<SqlTableColumn> Columns { get; }

    public SqlTable(IElrivioSession session, XmlNode tableNode, XmlNodeList fieldList, XmlNodeList columnList, XmlNodeList relationList) {
        this.Relations = new List<SqlRelation>();
        this.Columns = new List<SqlTableColumn>();

        this.Name = tableNode.Attributes["Name"]?.InnerText;

        this.ClassInfo = session.Dictionary.Classes.OfType<XPClassInfo>().FirstOrDefault(x => x.TableName == this.Name);

        // A table with no name gets no columns, even if columns have a blank Table attribute.
        if (!string.IsNullOrWhiteSpace(this.Name)) {
            #region COLUMNS
            foreach (XmlNode columnNode in columnList) {
                if (columnNode.Attributes["Table"]?.InnerText != this.Name)
                    continue;

                var c = new SqlTableColumn(columnNode, fieldList, this);

                this.Columns.Add(c);
            }
            #endregion
        }
    }
}
