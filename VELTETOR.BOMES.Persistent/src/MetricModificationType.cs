namespace VELTETOR.BOMES.Persistent;

/// <summary>
/// Change recorded on a metric value.
/// </summary>
public enum MetricModificationType : byte
{
    Update = 0,
    Invalidate = 1,
    Insert = 2,
}
