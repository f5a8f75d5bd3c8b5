/*
 * Exposes a node's inputs as a sequence of prioritized flow inputs.
 */
using System.Collections.Generic;

namespace VELTETOR.BOMES.Persistent.FactoryData;
public interface IProcessingNodeWithPrioritizedInputs
{
    IEnumerable<IPrioritizedProcessingFlowInput> PrioritizedInputs { get; }
}
