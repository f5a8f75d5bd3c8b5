/*
 * Reports the result type of a board transition alongside an optional status detail and an
 * optional error, either of which may be null.
 */
namespace VELTETOR.BOMES.Persistent.Messaging;

using VELTETOR.BOMES.Persistent.FactoryData;

public class MonitoringBoardTransitionResponse
{
    public MonitoringBoardStatusDetail? Detail { get; set; }
    public ErrorResponse? Error { get; set; }
    public MonitoringBoardTransitionResultType TransitionResult { get; set; }
}
