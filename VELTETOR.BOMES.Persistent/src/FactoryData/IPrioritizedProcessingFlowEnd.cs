/*
 * A flow end that also carries a code and a settable integer priority.
 */
using VELTETOR.Enterprise.BusinessModelling;

namespace VELTETOR.BOMES.Persistent.FactoryData;
public interface IPrioritizedProcessingFlowEnd : IProcessingFlowEnd, ICodeIdentifiedEditableObject
{
    int Priority { get; set; }
}
