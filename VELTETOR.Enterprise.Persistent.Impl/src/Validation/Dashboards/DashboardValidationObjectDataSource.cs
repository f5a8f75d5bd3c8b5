/*
 * Adds to the base data source the type named by the Type attribute of the child DataSource
 * element. OriginalType keeps the text even when Type.GetType cannot find the type and DataType is
 * null. Both stay null when the child or attribute is missing or blank.
 */
using System.Xml;

namespace VELTETOR.Enterprise.Validation.Dashboards;

internal sealed class DashboardValidationObjectDataSource : DashboardValidationDataSource {
    public Type DataType { get; }
    public string OriginalType { get; }
    public DashboardValidationObjectDataSource(XmlElement dataSourceNode) : base(dataSourceNode) {

        XmlElement dataSourceXmlElement = dataSourceNode["DataSource"];

        if (dataSourceXmlElement is not null) {
            #region TYPE
            string typeString = dataSourceXmlElement.Attributes?["Type"]?.InnerText;

            if (!string.IsNullOrWhiteSpace(typeString)) {
                this.OriginalType = typeString;
                this.DataType = Type.GetType(typeString);
            }
            #endregion

        }
    }
}
