using System;
using System.Xml;
namespace VELTETOR.Enterprise.Validation.Dashboards;
/// <summary>
/// Calculated field for dashboards.
/// </summary>
internal sealed class DashboardCalculatedField
{
    /// <summary>
    /// Name of the field.
    /// </summary>
    /// <value>String</value>
    public String? Name { get; }
    /// <summary>
    /// Expression for the field.
    /// </summary>
    /// <value>String</value>
    public String? Expression { get; }
    /// <summary>
    /// Creates new DashboardCalculatedField instance.
    /// </summary>
    /// <param name="calculatedFieldNode">Parse fields from.</param>
    public DashboardCalculatedField(XmlNode calculatedFieldNode)
    {
        // A missing attribute, or a node without attributes, leaves the value null rather than
        // throwing.
        Name = calculatedFieldNode.Attributes?["Name"]?.InnerText;
        Expression = calculatedFieldNode.Attributes?["Expression"]?.InnerText;
    }
}
