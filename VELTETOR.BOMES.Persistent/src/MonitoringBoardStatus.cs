namespace VELTETOR.BOMES.Persistent;

/// <summary>
/// Status of a monitoring board instance in the runner; written to MonitoringBoardInstanceInfo as its number. Active and Inactive are the names the connectors use for Started and Stopped.
/// </summary>
public enum MonitoringBoardStatus : byte
{
    Stopped = 0,
    Starting = 1,
    Started = 2,
    Running = Started,
    SuspiciouslyRunning = 3,
    Pausing = 4,
    Paused = 5,
    PauseTimeExpired = 6,
    Stopping = 7,
    Detached = 8,
    Active = Started,
    Inactive = Stopped,
}
