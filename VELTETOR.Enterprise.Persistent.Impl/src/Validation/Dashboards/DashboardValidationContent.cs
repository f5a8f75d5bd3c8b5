/*
 * Parses dashboard XML into the parameters, data sources and items that validation checks against
 * one another. The constructor loads the text, then scans the whole document by tag name in a
 * fixed order. Parameter elements come first. ObjectDataSource, SqlDataSource and XPObjectSource
 * elements then go into one DataSources list in that order, followed by the children of every
 * Items element. The session is passed only to SQL data sources, which use it to match tables to
 * persistent classes.
 */
using System.Xml;
using VELTETOR.Enterprise.Xpo;

namespace VELTETOR.Enterprise.Validation.Dashboards;

internal sealed class DashboardValidationContent {
    public string OriginalContentXml { get; }
    public List<DashboardValidationDataSource> DataSources { get; }
    public List<DashboardValidationItem> Items { get; }
    public List<DashboardValidationParameter> Parameters { get; }
    public DashboardValidationContent(IElrivioSession session, string contentInnerXml) {
        XmlDocument xmlDoc = new XmlDocument();

        // LoadXml throws XmlException on malformed text, so the constructor fails before any list
        // is filled.
        xmlDoc.LoadXml(contentInnerXml);

        this.OriginalContentXml = contentInnerXml;
        this.DataSources = new List<DashboardValidationDataSource>();
        this.Items = new List<DashboardValidationItem>();
        this.Parameters = new List<DashboardValidationParameter>();

        #region 1. Parameters
        // GetElementsByTagName matches at any depth, so nested elements with this name are
        // gathered too.
        var parameterList = xmlDoc.GetElementsByTagName("Parameter");

        if (parameterList != null) {

            foreach (XmlElement xmlElementParameterNode in parameterList) {
                DashboardValidationParameter parameter = new DashboardValidationParameter(xmlElementParameterNode);

                this.Parameters.Add(parameter);
            }
        }
        #endregion

        #region Data sources

        #region ObjectDataSource
        //you can have more object data sources on a dashboard
        var objectDisindexedDataSourceList = xmlDoc.GetElementsByTagName("ObjectDataSource");

        if (objectDisindexedDataSourceList != null) {
            foreach (XmlElement objectDataSourceXmlElement in objectDisindexedDataSourceList) {
                DashboardValidationDataSource dataSource = new DashboardValidationObjectDataSource(objectDataSourceXmlElement);
                this.DataSources.Add(dataSource);
            }
        }
        #endregion

        #region SqllDataSource
        //you can have more sql data sources in a dashboard
        var sqlDataSourceList = xmlDoc.GetElementsByTagName("SqlDataSource");

        if (sqlDataSourceList != null) {

            foreach (XmlElement sqlDataSourceNode in sqlDataSourceList) {
                DashboardValidationDataSource dataSource = new DashboardValidationSQLDataSource(session, sqlDataSourceNode);

                this.DataSources.Add(dataSource);
            }
        }
        #endregion

        #region XpoDataSource
        var XpoDataSourceList = xmlDoc.GetElementsByTagName("XPObjectSource");

        if (XpoDataSourceList != null) {
            foreach (XmlElement adoCommandSourceNode in XpoDataSourceList) {
                DashboardValidationDataSource dataSource = new DashboardValidationXpoDataSource(adoCommandSourceNode);
                this.DataSources.Add(dataSource);
            }
        }
        #endregion

        #endregion

        #region Get Items
        var itemsList = xmlDoc.GetElementsByTagName("Items");

        if (itemsList != null) {
            foreach (XmlElement item in itemsList) {
                foreach (XmlElement itemNode in item.ChildNodes) {
                    // Only direct children of each Items element become items, apart from
                    // TabContainer and ComboBox elements, which are skipped.
                    if (itemNode.Name == "TabContainer")
                        continue;

                    if (itemNode.Name == "ComboBox")
                        continue;

                    DashboardValidationItem validationItem = new DashboardValidationItem(itemNode);

                    this.Items.Add(validationItem);
                }
            }
        }
        #endregion
    }

    public bool HasParameter(string name, bool includeParametersPrefixInSearch = true) {
        // With the prefix, a parameter named Year matches "Parameters.Year" but not "Year";
        // without it only the bare name matches. Both comparisons are case-sensitive.
        if (includeParametersPrefixInSearch)
            return this.Parameters.Any(x => "Parameters." + x.Name == name);
        return this.Parameters.Any(x => x.Name == name);
    }
}
