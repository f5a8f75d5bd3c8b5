/*
 * Holds the DataMember, Expression and DateTimeGroupInterval attribute texts of one dashboard XML
 * node; any attribute the node lacks leaves its property null.
 */
using System.Xml;

namespace VELTETOR.Enterprise.Validation.Dashboards;

internal sealed class DashboardDataMember {
    public string Name { get; }
    public string Expression { get; }
    public string DateTimeGroupInterval { get; }
    public DashboardDataMember(XmlNode xmlElement) {
        this.Name = xmlElement.Attributes["DataMember"]?.InnerText;
        this.Expression = xmlElement.Attributes["Expression"]?.InnerText;
        this.DateTimeGroupInterval = xmlElement.Attributes["DateTimeGroupInterval"]?.InnerText;
    }
}
