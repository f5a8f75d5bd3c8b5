namespace VELTETOR.BOMES.Persistent.FactoryData;
/// <summary>
/// InternalServerError is set to 500 explicitly; the other members count up from 0. Success and
/// ProcessingError are the names the task server uses for Successful and InternalServerError.
/// </summary>
public enum MonitoringBoardTransitionResultType
{
    Successful,
    AlreadyApplied,
    InTransition,
    NotFound,
    InternalServerError = 500,
    Success = Successful,
    ProcessingError = InternalServerError,
}
