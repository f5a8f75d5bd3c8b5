/*
 * An input flow end that adds a settable InputToNode reference to the base end.
 */
namespace VELTETOR.BOMES.Persistent.FactoryData;
public interface IProcessingFlowInput : IProcessingFlowEnd
{
    IProcessingNode InputToNode { get; set; }
}
