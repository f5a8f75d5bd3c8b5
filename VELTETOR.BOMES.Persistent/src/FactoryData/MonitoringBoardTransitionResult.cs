/*
 * Holds the outcome of a monitoring board transition: a result type, the board instance and a
 * status detail. The session and the processing-node lookup both go through the board instance, so
 * both yield null when no instance is set.
 */
using VELTETOR.Enterprise.Xpo;
using VELTETOR.BOMES.Persistent.Messaging;

namespace VELTETOR.BOMES.Persistent.FactoryData;

public class MonitoringBoardTransitionResult
{
    public MonitoringBoardTransitionResultType ResultType { get; set; }
    public MonitoringBoardInstance MonitoringBoardInstance { get; set; }
    public MonitoringBoardStatusDetail Detail { get; set; }

    public IElrivioSession ElrivioSession => MonitoringBoardInstance?.ElrivioSession;

    public T GetProcessingNode<T>(T processingNode) where T : ProcessingNode =>
        MonitoringBoardInstance?.GetProcessingNode(processingNode);
}
