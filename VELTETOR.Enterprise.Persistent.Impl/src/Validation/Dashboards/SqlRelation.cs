/*
 * A plain holder linking a source table and key column to a target table and key column.
 */
namespace VELTETOR.Enterprise.Validation.Dashboards;

internal sealed class SqlRelation {
    public SqlTable Source { get; set; }
    public string SourceKey { get; set; }
    public SqlTable Target { get; set; }
    public string TargetKey { get; set; }
}
