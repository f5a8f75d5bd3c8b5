/*
 * Exposes a node's outputs as a sequence of prioritized flow outputs.
 */
using System.Collections.Generic;

namespace VELTETOR.BOMES.Persistent.FactoryData;
public interface IProcessingNodeWithPrioritizedOutputs
{
    IEnumerable<IPrioritizedProcessingFlowOutput> PrioritizedOutputs { get; }
}
