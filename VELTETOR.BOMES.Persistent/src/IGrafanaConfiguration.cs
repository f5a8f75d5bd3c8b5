namespace VELTETOR.BOMES.Persistent;

/// <summary>
/// Where the Grafana dashboards of the metrics are found.
/// </summary>
public interface IGrafanaConfiguration
{
    string BaseUrl { get; set; }

    string MetricDashboard { get; set; }
}
