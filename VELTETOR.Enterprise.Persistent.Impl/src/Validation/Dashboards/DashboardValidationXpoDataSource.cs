/*
 * Adds to the base data source the entity type named by the text of the child EntityType element.
 * OriginalType keeps that text, while Type is null when the name cannot be resolved.
 */
using System.Xml;

namespace VELTETOR.Enterprise.Validation.Dashboards;

internal sealed class DashboardValidationXpoDataSource : DashboardValidationDataSource {
    public string OriginalType { get; }
    public Type Type { get; }
    public DashboardValidationXpoDataSource(XmlElement dataSourceNode) : base(dataSourceNode) {

        XmlElement entityTypeXmlElement = dataSourceNode["EntityType"];

        if (entityTypeXmlElement is not null) {

            this.OriginalType = entityTypeXmlElement.InnerText;
            this.Type = Type.GetType(entityTypeXmlElement.InnerText, false);
        }
    }
}
