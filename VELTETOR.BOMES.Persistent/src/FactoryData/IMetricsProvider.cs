/*
 * Exposes the implementer's Metric objects as a read-only enumerable sequence.
 */
namespace VELTETOR.BOMES.Persistent.FactoryData;
public interface IMetricsProvider
{
    IEnumerable<Metric> Metrics { get; }
}
