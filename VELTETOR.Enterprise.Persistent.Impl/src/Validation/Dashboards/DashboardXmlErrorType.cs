/*
 * Kinds of fault found in dashboard XML: missing parts, null values, unknown types or properties,
 * and invalid criteria.
 */
namespace VELTETOR.Enterprise.Validation.Dashboards
{
    public enum DashboardXmlErrorType
    {
        MissingNode,
        IsNull,
        MissingDocumentElement,
        TypeNotFound,
        PropertyNotFound,
        InvalidCriteria,
        MissingDataSource
    }
}
