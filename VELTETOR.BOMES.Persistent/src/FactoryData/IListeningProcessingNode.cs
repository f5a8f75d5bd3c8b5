namespace VELTETOR.BOMES.Persistent.FactoryData;
/// <summary>
/// A node that receives values from its data source when they arrive, rather than on a schedule.
/// </summary>
public interface IListeningProcessingNode : IProcessingNodeRuleSet, IDataSourceProvider
{
}
