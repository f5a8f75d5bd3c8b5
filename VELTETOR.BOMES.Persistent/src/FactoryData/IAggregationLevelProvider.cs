/*
 * Exposes a readable and settable aggregation level on the implementing object.
 */
namespace VELTETOR.BOMES.Persistent.FactoryData;
public interface IAggregationLevelProvider
{
    AggregationLevel AggregationLevel { get; set; }
}
