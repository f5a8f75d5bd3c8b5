/*
 * Describes one end of a processing flow: its node, its flow and its direction, pull, push and
 * active flags, and async pull and push calls.
 */
using VELTETOR.BOMES.Persistent.FactoryData.Interactions;
using VELTETOR.Enterprise.Xpo;

namespace VELTETOR.BOMES.Persistent.FactoryData;
public interface IProcessingFlowEnd
{
    IProcessingNode ProcessingNode { get; }
    ProcessingFlow ProcessingFlow { get; }
    ProcessingFlowDirection Direction { get; }
    bool IsPullMethodSupported { get; }
    bool IsPushMethodSupported { get; }

    /// <summary>
    /// Returns the end on the other side, typed as IProcessingFlowEnd.
    /// </summary>
    IProcessingFlowEnd GetOppositeFlowEnd();

    bool IsActive { get; }
    Task<IPullResponse> PullAsync(IPullRequest pullRequest, CancellationToken cancellationToken = default);
    Task<PushResponse> PushAsync(IPushRequest pushRequest, CancellationToken cancellationToken = default);
}
