/*
 * Describes one problem found in dashboard XML and turns it into an English message. The first
 * constructor takes any error type and a property name. The second is fixed to PropertyNotFound
 * and also stores the type name that ComposeExplanation puts into that message.
 */
namespace VELTETOR.Enterprise.Validation.Dashboards;

public class DashboardXmlError {
    private string PropertyValue { get; set; }
    public string PropertyName { get; }
    public DashboardXmlErrorType ErrorType { get; }

    public DashboardXmlError(DashboardXmlErrorType errorType, string propertyName) {
        this.ErrorType = errorType;
        this.PropertyName = propertyName;
    }

    /// <summary>
    /// E.g. ("Amount", "Order") explains as "Property 'Amount' was not found in type 'Order' ",
    /// with the trailing space included.
    /// </summary>
    public DashboardXmlError(string notFoundPropertyName, string notFoundInType) {
        this.ErrorType = DashboardXmlErrorType.PropertyNotFound;
        this.PropertyValue = notFoundInType;
        this.PropertyName = notFoundPropertyName;
    }

    public string ComposeExplanation() {
        string explanation = null;

        switch (this.ErrorType) {
            case DashboardXmlErrorType.MissingNode:
                explanation = $"Required xml node '{this.PropertyName}' is missing";
                break;
            case DashboardXmlErrorType.IsNull:
                explanation = $"{this.PropertyName} is null or white space";
                break;
            case DashboardXmlErrorType.InvalidCriteria:
                explanation = $"Invalid criteria: {this.PropertyName}";
                break;
            case DashboardXmlErrorType.MissingDataSource:
                explanation = $"Data source '{this.PropertyName}' was not found";
                break;
            case DashboardXmlErrorType.MissingDocumentElement:
                explanation = $"This xml is not for Dashboard. Xml document for dashboard must have root node '{this.PropertyName}'";
                break;
            case DashboardXmlErrorType.PropertyNotFound:
                explanation = $"Property '{this.PropertyName}' was not found in type '{this.PropertyValue}' ";
                break;
            case DashboardXmlErrorType.TypeNotFound:
                explanation = $"Type '{this.PropertyName}' was not found";
                break;
        }

        // Null for any error type the switch does not list.
        return explanation;
    }
}
