/*
 * Base for the parsed data sources: reads the ComponentName attribute as the name and gathers
 * every CalculatedField element found at any depth below the source node. Subclasses then add only
 * what is specific to their kind.
 */
using System.Xml;

namespace VELTETOR.Enterprise.Validation.Dashboards;

internal abstract class DashboardValidationDataSource {
    public string Name { get; }
    public List<DashboardCalculatedField> CalculatedFields { get; }
    public DashboardValidationDataSource(XmlElement dataSourceNode) {
        this.CalculatedFields = new List<DashboardCalculatedField>();

        this.Name = dataSourceNode.Attributes?["ComponentName"]?.InnerText;

        #region CALCULATED FIELDS
        var calculatedFields = dataSourceNode.GetElementsByTagName("CalculatedField");

        if (calculatedFields != null) {
            foreach (XmlNode calculatedFieldElement in calculatedFields) {
                this.CalculatedFields.Add(new DashboardCalculatedField(calculatedFieldElement));
            }
        }
        #endregion


    }

    public bool HasCalculatedField(string name) {
        // Exact, case-sensitive match on the field name.
        return this.CalculatedFields.Any(x => x.Name == name);
    }
}
