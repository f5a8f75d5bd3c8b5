namespace VELTETOR.BOMES.Persistent.FactoryData;
/// <summary>
/// Output end of a flow that carries a code and a priority among the outputs of its node.
/// </summary>
public interface IPrioritizedProcessingFlowOutput : IPrioritizedProcessingFlowEnd, IProcessingFlowOutput
{
}
