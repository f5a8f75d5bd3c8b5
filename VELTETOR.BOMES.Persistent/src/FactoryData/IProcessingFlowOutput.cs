/*
 * An output flow end that adds a settable OutputFromNode reference to the base end.
 */
namespace VELTETOR.BOMES.Persistent.FactoryData;
public interface IProcessingFlowOutput : IProcessingFlowEnd
{
    IProcessingNode OutputFromNode { get; set; }
}
