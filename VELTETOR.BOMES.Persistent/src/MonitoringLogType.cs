namespace VELTETOR.BOMES.Persistent;

/// <summary>
/// Kind of a monitoring log record.
/// </summary>
public enum MonitoringLogType
{
    Error = 0,
}
