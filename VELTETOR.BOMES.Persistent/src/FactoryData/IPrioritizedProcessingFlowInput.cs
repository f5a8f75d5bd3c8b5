namespace VELTETOR.BOMES.Persistent.FactoryData;
/// <summary>
/// Input end of a flow that carries a code and a priority among the inputs of its node.
/// </summary>
public interface IPrioritizedProcessingFlowInput : IPrioritizedProcessingFlowEnd, IProcessingFlowInput
{
}
