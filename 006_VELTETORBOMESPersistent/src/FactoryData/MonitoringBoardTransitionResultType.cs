namespace VELTETOR.BOMES.Persistent.FactoryData;
/// <summary>
/// InternalServerError is set to 500 explicitly; the other members count up from 0.
/// </summary>
public enum MonitoringBoardTransitionResultType
{
    Successful,
    AlreadyApplied,
    InTransition,
    NotFound,
    InternalServerError = 500,
}
