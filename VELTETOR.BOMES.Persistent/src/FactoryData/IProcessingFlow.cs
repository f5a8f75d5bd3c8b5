/*
 * Describes a flow that links one input end and one output end. It has a settable flow type and
 * active flag, read-only pull and push support flags, and async pull and push calls.
 */
using VELTETOR.BOMES.Persistent.FactoryData.Interactions;
using System.Threading.Tasks;

namespace VELTETOR.BOMES.Persistent.FactoryData;

public interface IProcessingFlow
{
    FlowType FlowType { get; set; }
    bool IsPullMethodSupported { get; }
    bool IsPushMethodSupported { get; }
    bool IsActive { get; set; }
    /// <summary>
    /// Both ends are settable, so a flow's endpoints can be reassigned after creation.
    /// </summary>
    IProcessingFlowInput ProcessingFlowInput { get; set; }
    IProcessingFlowOutput ProcessingFlowOutput { get; set; }
    Task<IPullResponse> PullAsync(IPullRequest pullRequest, CancellationToken cancellationToken = default);
    Task<PushResponse> PushAsync(IPushRequest pushRequest, CancellationToken cancellationToken = default);
}
