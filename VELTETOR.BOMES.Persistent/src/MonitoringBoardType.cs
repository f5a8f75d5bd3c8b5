namespace VELTETOR.BOMES.Persistent;

/// <summary>
/// Design board or deployed instance.
/// </summary>
public enum MonitoringBoardType : byte
{
    Board = 0,
    Instance = 1,
}
