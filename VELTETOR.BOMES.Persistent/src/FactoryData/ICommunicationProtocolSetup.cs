namespace VELTETOR.BOMES.Persistent.FactoryData;
/// <summary>
/// A node that reads a device through a communication protocol of its data source.
/// </summary>
public interface ICommunicationProtocolSetup : IProcessingNodeRuleSet, IDataSourceProvider
{
}
