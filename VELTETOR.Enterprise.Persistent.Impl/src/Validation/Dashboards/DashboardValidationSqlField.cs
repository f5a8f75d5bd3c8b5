/*
 * A settable holder for a single SQL field name.
 */
namespace VELTETOR.Enterprise.Validation.Dashboards;

public class DashboardValidationSqlField {
    public string Name { get; set; }
}
