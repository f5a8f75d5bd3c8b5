/*
 * Metric value shape: a read-only long id, plus a settable timestamp and double value.
 */
namespace VELTETOR.BOMES.Persistent.FactoryData;
public interface IBaseMetricValue
{
    long Id { get; }
    DateTime Timestamp { get; set; }
    double Value { get; set; }
}
