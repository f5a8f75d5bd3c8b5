namespace VELTETOR.BOMES.Persistent;

/// <summary>
/// Whether the task server starts a board instance on boot.
/// </summary>
public enum MonitoringBoardStartupType : byte
{
    Boot = 0,
    Disabled = 1,
}
