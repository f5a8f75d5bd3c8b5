/*
 * Describes one selected SQL column: its field name, the type declared by the matching Field
 * element, and the persistent member mapped to it. The field name is the alias when one is set,
 * otherwise the column name. For example, Name "Amt" with Alias "Total" looks up the Field named
 * "Total" but the member whose MappingField is "Amt".
 */
using System.Xml;
using DevExpress.ExpressApp;
using DevExpress.Xpo.Metadata;

namespace VELTETOR.Enterprise.Validation.Dashboards;

internal sealed class SqlTableColumn {
    public string Alias { get; }
    public string Name { get; }
    public string OriginalType { get; }
    public Type Type { get; }
    public string OriginalTable { get; }
    public SqlTable SqlTable { get; }
    public string FieldName { get; }
    public XPMemberInfo MemberInfo { get; }
    public SqlTableColumn(XmlNode columNode, XmlNodeList fieldList, SqlTable table) {

        this.Name = columNode.Attributes["Name"]?.InnerText;
        this.OriginalTable = columNode.Attributes["Table"]?.InnerText;
        this.SqlTable = table;

        this.Alias = columNode.Attributes["Alias"]?.InnerText;

        this.FieldName = this.Name;

        if (!string.IsNullOrWhiteSpace(this.Alias))
            this.FieldName = this.Alias;

        foreach (XmlNode field in fieldList) {

            // Only the first Field with a matching name is used.
            if (field.Attributes["Name"]?.InnerText != this.FieldName)
                continue;

            #region Get Type
            this.OriginalType = field.Attributes["Type"]?.InnerText;

            break;
            #endregion
        }

        if (!string.IsNullOrWhiteSpace(this.OriginalType)) {
            XafTypesInfo.Instance.FindTypeInfo(this.OriginalType);

            // Type stays null when the declared type name cannot be resolved, while OriginalType
            // keeps the text.
            this.Type = Type.GetType(this.OriginalType, false);
        }

        if (table.ClassInfo != null)
            this.MemberInfo = table.ClassInfo.Members.FirstOrDefault(x => x.MappingField == this.Name);

    }
}
