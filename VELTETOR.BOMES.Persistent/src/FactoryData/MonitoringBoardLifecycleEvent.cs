namespace VELTETOR.BOMES.Persistent.FactoryData;
/// <summary>
/// A board is registered when it starts and unregistered when it pauses or stops; Start (for the
/// listeners) and Started (for the jobs) are the names its handlers use for Register.
/// </summary>
public enum MonitoringBoardLifecycleEvent
{
    Register,
    Unregister,
    Start = Register,
    Started = Register,
}
