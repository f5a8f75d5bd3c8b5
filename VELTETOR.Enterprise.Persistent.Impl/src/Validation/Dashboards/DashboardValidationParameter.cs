/*
 * Holds the Name and Value attribute texts of one dashboard Parameter element, each null when its
 * attribute is missing.
 */
using System.Xml;

namespace VELTETOR.Enterprise.Validation.Dashboards;

public class DashboardValidationParameter {
    public string Name { get; }
    public string Value { get; }

    public DashboardValidationParameter(XmlElement parameterNode) {

        this.Name = parameterNode.Attributes?["Name"]?.InnerText;
        this.Value = parameterNode.Attributes?["Value"]?.InnerText;
    }
}
