namespace VELTETOR.BOMES.Persistent.FactoryData;
public enum MonitoringBoardLifecycleEvent
{
    Register,
    Unregister,
}
