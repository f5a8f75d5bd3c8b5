namespace VELTETOR.BOMES.Persistent;

/// <summary>
/// Kind of a metric. Numbering starts at 1: the default value 0 is a plain metric.
/// </summary>
public enum MetricType : byte
{
    Availability = 1,
    SoftwareAvailability = 2,
}
